/*
 * Positions an InfoBox relative to this control by offsetting the template's ContentPresenter with
 * Canvas coordinates computed from the InfoBox's reported size. UpdateAnchor does the work. It
 * runs again when Placement changes, when the template is applied, and from the size-change
 * handlers. It does nothing until both the ContentPresenter and an InfoBox exist. Changes to the
 * InfoBox property are passed on to OnInfoBoxChanged.
 */
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace QuataTix.UI.Controls
{
    [ContentProperty(Name = "InfoBox")]
    public sealed partial class InfoBoxAnchor
        : ContentControl
    {
        #region Placement -- 依存関係プロパティ

        /// <summary>
        /// The default is Top; changing the value runs UpdateAnchor again.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty
            = DependencyProperty.Register(
                "Placement",
                typeof(InfoBoxPlacement),
                typeof(InfoBoxAnchor),
                new PropertyMetadata(InfoBoxPlacement.Top, OnPlacementPropertyChanged)
            );
        public InfoBoxPlacement Placement
        {
            get { return (InfoBoxPlacement)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        #endregion

        #region InfoBox -- 依存関係プロパティ

        public static readonly DependencyProperty InfoBoxProperty
            = DependencyProperty.Register(
                "InfoBox",
                typeof(InfoBox),
                typeof(InfoBoxAnchor),
                new PropertyMetadata(null, OnInfoBoxPropertyChanged)
            );

        public InfoBox InfoBox
        {
            get { return (InfoBox)GetValue(InfoBoxProperty); }
            set { SetValue(InfoBoxProperty, value); }
        }

        #endregion

        #region ContentPresenter -- 実体化されたテンプレート

        private ContentPresenter ContentPresenter { get; set; }

        #endregion

        #region 依存関係プロパティのチェンジハンドラ

        private static void OnPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as InfoBoxAnchor)?.UpdateAnchor();
        }

        private static void OnInfoBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as InfoBoxAnchor)?.OnInfoBoxChanged(e);
        }

        /// <summary>
        /// Runs UpdateAnchor again, since a new InfoBox size changes the Ensure values it reads.
        /// </summary>
        private void infoBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAnchor();
        }
        #endregion

        #region 座標を制御する

        private void InfoBoxAnchor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAnchor();
        }

        /// <summary>
        /// Example: an InfoBox reporting 200x50 gets Left -100 and Top -50. It is then centered
        /// horizontally on the canvas origin, and its bottom edge sits on the origin's row.
        /// </summary>
        private void UpdateAnchor()
        {
            if ((ContentPresenter != null) && (this.InfoBox != null))
            {
                Canvas.SetLeft(ContentPresenter, -this.InfoBox.EnsureWidth / 2.0);
                // Only Top sets a vertical offset; any other placement leaves the previous Top
                // value untouched.
                switch (this.Placement)
                {
                    case InfoBoxPlacement.Top:
                        Canvas.SetTop(ContentPresenter, -this.InfoBox.EnsureHeight);
                        break;
                }
            }
        }
        #endregion

        #region -- Template のリソースの取得など

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // ContentPresenter is null until this point, so UpdateAnchor runs again now that it
            // can take effect.
            this.ContentPresenter = GetTemplateChild("ContentPresenter") as ContentPresenter;
            UpdateAnchor();
        }
        #endregion
    }
}
