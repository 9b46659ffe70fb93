/*
 * Maps each item in a card list to the DataTemplate for its card view model type.
 * SelectTemplateCore filters out anything that is not a CardViewModel, and SelectCardFrameTemplate
 * checks the card's runtime type against the known kinds in a fixed order. A kind with no template
 * set falls back to UnknownTemplate. The templates are plain settable properties, so the selector
 * only works once whoever declares it has filled them in.
 */
using QuataTix.ViewModels.Cards;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Views.Controls
{
    public sealed class CardTemplateSelector : DataTemplateSelector
    {
        #region UnknownTemplate (DataTemplate 依存関係プロパティ)

        /// <summary>
        /// Fallback for non-card items, card types not listed below, and any card whose own
        /// template is unset; if this one is also unset the selector returns null.
        /// </summary>
        public DataTemplate UnknownTemplate
        {
            get;
            set;
        }

        #endregion UnknownTemplate (DataTemplate 依存関係プロパティ)
        
        #region PictureTemplate (DataTemplate 依存関係プロパティ)

        /// <summary>
        /// <see cref="PictureCardViewModel"/>に関連付けるテンプレートを指定・取得します。
        /// </summary>
        public DataTemplate PictureTemplate
        {
            get;
            set;
        }

        #endregion PictureTemplate (DataTemplate 依存関係プロパティ)

        #region PdfPageTemplate (DataTemplate 依存関係プロパティ)

        public DataTemplate PdfPageTemplate
        {
            get;
            set;
        }

        #endregion PdfPageTemplate (DataTemplate 依存関係プロパティ)

        #region WebPageTemplate (DataTemplate 依存関係プロパティ)

        public DataTemplate WebPageTemplate
        {
            get;
            set;
        }

        #endregion WebPageTemplate (DataTemplate 依存関係プロパティ)

        #region TitleTemplate (DataTemplate 依存関係プロパティ)

        public DataTemplate TitleTemplate
        {
            get;
            set;
        }

        #endregion TitleTemplate (DataTemplate 依存関係プロパティ)

        #region DrawnTemplate (DataTemplate 依存関係プロパティ)

        public DataTemplate DrawnTemplate
        {
            get;
            set;
        }

        #endregion DrawnTemplate (DataTemplate 依存関係プロパティ)

        #region VideoTemplate (DataTemplate 依存関係プロパティ)

        public DataTemplate VideoTemplate
        {
            get;
            set;
        }

        #endregion VideoTemplate (DataTemplate 依存関係プロパティ)

        #region MapTemplate (DataTemplate 依存関係プロパティ)

        public DataTemplate MapTemplate
        {
            get;
            set;
        }

        #endregion MapTemplate (DataTemplate 依存関係プロパティ)

        #region AudioTemplate (DataTemplate 依存関係プロパティ)

        public DataTemplate AudioTemplate
        {
            get;
            set;
        }

        #endregion AudioTemplate (DataTemplate 依存関係プロパティ)

        /// <summary>
        /// The type tests run top to bottom and the first match wins, so a view model deriving from
        /// two listed types gets the template of whichever test comes first.
        /// </summary>
        private DataTemplate SelectCardFrameTemplate(CardViewModel frame)
        {
            if (frame == null)
            {
                return this.UnknownTemplate;
            }
            else if (frame is PictureCardViewModel)
            {
                // Each matched kind falls back separately: with PictureTemplate unset, a
                // PictureCardViewModel still renders with UnknownTemplate instead of getting null.
                return this.PictureTemplate ?? this.UnknownTemplate;
            }
            else if (frame is VideoCardViewModel)
            {
                return this.VideoTemplate ?? this.UnknownTemplate;
            }
            else if (frame is PdfPageCardViewModel)
            {
                return this.PdfPageTemplate ?? this.UnknownTemplate;
            }
            else if (frame is WebPageCardViewModel)
            {
                return this.WebPageTemplate ?? this.UnknownTemplate;
            }
            else if (frame is TitleCardViewModel)
            {
                return this.TitleTemplate ?? this.UnknownTemplate;
            }
            else if (frame is DrawnCardViewModel)
            {
                return this.DrawnTemplate ?? this.UnknownTemplate;
            }
            else if (frame is MapCardViewModel)
            {
                return this.MapTemplate ?? this.UnknownTemplate;
            }
            else if (frame is AudioCardViewModel)
            {
                return this.AudioTemplate ?? this.UnknownTemplate;
            }
            else
            {
                // Reached by a CardViewModel subtype that matches none of the tests above.
                return this.UnknownTemplate;
            }
        }

        /// <summary>
        /// The choice depends only on the item's type; the container argument is ignored. For
        /// example, a plain string item fails the cast and gets UnknownTemplate.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject dependencyObject)
        {
            var frame = item as CardViewModel;

            if (frame != null)
            {
                return this.SelectCardFrameTemplate(frame);
            }
            else
            {
                return this.UnknownTemplate;
            }
        }
    }
}
