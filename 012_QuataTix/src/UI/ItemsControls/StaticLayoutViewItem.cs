/*
 * Animates a content control from its old position and size to a new one each time it is given new
 * layout bounds. SetArrangeBounds arranges the control at once in the new rect. It then works out
 * the scales and offsets that map the new rect back onto the old one and passes them to
 * ScaleTranslateLayout. That method writes them into three settings objects exposed as public
 * properties (content, caption background, caption content) and switches visual states so the
 * template can play the move over MoveDuration. Nothing animates before OnApplyTemplate has run,
 * and the first bounds only record a starting rect.
 */
#region Using Directives

using System;
using QuataTix.UI;
using QuataTix.UI.ItemsControls;
using QuataTix.UI.Transitions;
using DravoNia.UI;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

#endregion

namespace QuataTix.UI.ItemsControls
{
    #region Using Directives

    using Math = System.Math;

    #endregion



    [TemplateVisualState(GroupName = "PositioningStates", Name = "PositionUpdating")]
	[TemplateVisualState(GroupName = "PositioningStates", Name = "PositionDecided")]
	public sealed class StaticLayoutViewItem : ContentControl, ILayoutViewItem
	{
        #region Fields

        /// <summary>
        /// Set once the template has been applied. Until then ScaleTranslateLayout returns early,
        /// so bounds changes are arranged without animation.
        /// </summary>
        private bool _isTemplateAvailable;

        /// <summary>
        /// False until the first SetArrangeBounds call. That call only records the bounds, because
        /// there is no earlier rect to animate from.
        /// </summary>
        bool _hasLayoutBounds = false;

        /// <summary>
        /// Bounds from the most recent SetArrangeBounds call, used as the "from" rect of the next
        /// move.
        /// </summary>
        Rect _layoutBounds;
        #endregion



        #region Dependency Properties

        /// <summary>
        /// Outside code can only read this, because the CLR property has a private setter;
        /// ScaleTranslateLayout sets it to the requested duration.
        /// </summary>
        public static readonly DependencyProperty MoveDurationProperty=DependencyProperty.Register("MoveDuration", typeof(Duration), typeof(StaticLayoutViewItem), new PropertyMetadata(default(Duration)));

        public Duration MoveDuration
        {

            get { return (Duration)GetValue(MoveDurationProperty); }
            private set { SetValue(MoveDurationProperty, value); } 
        }

        #endregion

        #region Regulars


        /// <summary>
        /// Each argument holds the offset and scale that make a part appear where it was before,
        /// relative to its new layout.
        /// </summary>
        public void ScaleTranslateLayout(ScaleTranslation fromContent, ScaleTranslation fromCaptionBackground, Point fromCaptionContent, TimeSpan duration)
        {


            if (!_isTemplateAvailable)
            {
                return;
            }
            // Goes to PositionUpdating without a transition first, so the later GoToState to
            // PositionDecided is a real state change and runs its transition even if the control
            // was already in PositionDecided.
            VisualStateManager.GoToState(this, "PositionUpdating", false);


            MoveDuration = new Duration(duration);

            this.ContentLayoutTemplateSettings.Translation = fromContent.Translation;
            this.ContentLayoutTemplateSettings.ScaleX = fromContent.ScaleX;
            this.ContentLayoutTemplateSettings.ScaleY = fromContent.ScaleY;

            this.CaptionBackgroundLayoutTemplateSettings.Translation = fromCaptionBackground.Translation;
            this.CaptionBackgroundLayoutTemplateSettings.ScaleX = fromCaptionBackground.ScaleX;
            this.CaptionBackgroundLayoutTemplateSettings.ScaleY = fromCaptionBackground.ScaleY;

            // Caption content is only moved, never scaled.
            this.CaptionContentLayoutTemplateSettings.Translation = fromCaptionContent;

            
            VisualStateManager.GoToState(this, "PositionDecided", true);



		}

        #endregion

		#region Properties

        public ScaleTranslationLayoutTemplateSettings ContentLayoutTemplateSettings
        {
            get;
            private set;
        }

        public ScaleTranslationLayoutTemplateSettings CaptionBackgroundLayoutTemplateSettings
        {
            get;
            private set;
        }

        public TranslationLayoutTemplateSettings CaptionContentLayoutTemplateSettings
        {
            get;
            private set;
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Creates the three settings objects once. Their setters are private, so the same
        /// instances last for the life of the control.
        /// </summary>
        public StaticLayoutViewItem()
		{
			this.DefaultStyleKey = typeof(StaticLayoutViewItem);
            this.ContentLayoutTemplateSettings = new ScaleTranslationLayoutTemplateSettings();
            this.CaptionBackgroundLayoutTemplateSettings = new ScaleTranslationLayoutTemplateSettings();
            this.CaptionContentLayoutTemplateSettings = new TranslationLayoutTemplateSettings();
        }

        #endregion
        #region Overrides / Event Handlers

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            _isTemplateAvailable = true;
        }

        protected override Size ArrangeOverride(Size finalSize) {
            

            return base.ArrangeOverride(finalSize);
        }

        #endregion

        #region Implements ILayoutViewItem

        /// <summary>
        /// Read from the DataContext when it implements ILayoutItemSource, otherwise 0; the setter
        /// ignores any value.
        /// </summary>
        public int Order
        {
            get
            {
                var source= this.DataContext as ILayoutItemSource;
                if (source == null)
                {
                    return 0;
                }

                return source.Order;
            }

            set
            {
            }
        }


        /// <summary>
        /// From the second call on, animates from the previous bounds when the rect has changed and
        /// the new size is non-zero. Either way the control is arranged in finalBounds first.
        /// </summary>
        public void SetArrangeBounds(Rect finalBounds) {
            

            if (_hasLayoutBounds == false) {
                _layoutBounds = finalBounds;
                _hasLayoutBounds = true;
                this.Arrange(finalBounds);
            }
            else {
                Rect fromRect = _layoutBounds;
                Rect toBounds = finalBounds;

                _layoutBounds = finalBounds;
                this.Arrange(finalBounds);

                // A zero width or height is skipped, because scaleX and scaleY divide by the new
                // size.
                if (finalBounds.Width > 0 && finalBounds.Height > 0) {




                    // Changes of 1e-10 or less in every coordinate count as no move, and no
                    // animation starts.
                    if (Math.Abs(fromRect.X - toBounds.X) > 0.0000000001 ||
                        Math.Abs(fromRect.Y - toBounds.Y) > 0.0000000001 ||
                        Math.Abs(fromRect.Width - toBounds.Width) > 0.0000000001 ||
                        Math.Abs(fromRect.Height - toBounds.Height) > 0.0000000001) {

                        // Old size over new size: moving from a 200-wide rect to a 100-wide one
                        // gives scaleX 2, which makes the new layout look as wide as the old one.
                        double scaleX = fromRect.Width / toBounds.Width;
                        double scaleY = fromRect.Height / toBounds.Height;

                        const double ContentDeviationMargin = 25;
                        const double DecoratorDeviationMargin = 12.5;

                        // X is the difference between the left edges. For Y the 25 margin is
                        // subtracted on both sides and cancels, so Y is just fromRect.Bottom -
                        // toBounds.Bottom.
                        var captionBackgroundTranslate = new Point(fromRect.X - toBounds.X, fromRect.Bottom - ContentDeviationMargin - (toBounds.Bottom - ContentDeviationMargin));


                        // X compares horizontal centres and Y compares bottoms, where the 12.5
                        // cancels. Example: moving from (0,0,200,100) to (100,50,100,100) gives X
                        // = 100 - 150 = -50 and Y = 100 - 150 = -50.
                        var captionContentTranslate = new Point(fromRect.X + fromRect.Width * 0.5 - (toBounds.X + toBounds.Width * 0.5), fromRect.Bottom - DecoratorDeviationMargin - (toBounds.Bottom - DecoratorDeviationMargin));






                        // When the DataContext gives a non-zero ContentSize, the content is scaled
                        // uniformly from areas fitted to that size, not stretched on each axis
                        // separately.
                        var contentData = this.DataContext as IContentViewData;
                        if (contentData != null) {
                            var contentSize = contentData.ContentSize;

                            if (Math.Abs(contentSize.Width) > 0.0000000001 && Math.Abs(contentSize.Height) > 0.0000000001) {
                                // srcContentArea comes from the new bounds and dstContentArea from
                                // the old ones, so the ratios below are old over new, like scaleX
                                // and scaleY.
                                var srcContentArea = Math2D.CreateUniformRect(contentSize, toBounds);
                                var dstContentArea = Math2D.CreateUniformRect(contentSize, fromRect);


                                var diffWidth = srcContentArea.Width - dstContentArea.Width;
                                var diffHeight = srcContentArea.Height - dstContentArea.Height;

                                double scale;
                                // One scale is used for both axes, taken from the axis whose
                                // fitted size changes more.
                                if (Math.Abs(diffWidth) > Math.Abs(diffHeight)) {
                                    scale = dstContentArea.Width / srcContentArea.Width;
                                }
                                else {
                                    scale = dstContentArea.Height / srcContentArea.Height;
                                }

                                // Moves the content by the difference between the centres of the
                                // old and new fitted areas.
                                var translate = Math2D.Subtract(Math2D.Center(dstContentArea), Math2D.Center(srcContentArea));





                                // The caption background is scaled horizontally only (ScaleY 1).
                                // Both branches use a 768 ms move.
                                this.ScaleTranslateLayout(new ScaleTranslation(scale, scale, translate), new ScaleTranslation(scaleX, 1, captionBackgroundTranslate), captionContentTranslate, TimeSpan.FromMilliseconds(768));

                                // Returning here skips the fallback below, which stretches each
                                // axis on its own.
                                return;
                            }
                        }

                        // Fallback when there is no usable content size: width and height scale
                        // independently, and the content moves by the difference between the rect
                        // centres.
                        var contentTranslate = Math2D.Subtract(Math2D.Center(fromRect), Math2D.Center(toBounds));



                        this.ScaleTranslateLayout(new ScaleTranslation(scaleX, scaleY, contentTranslate), new ScaleTranslation(scaleX, 1, captionBackgroundTranslate), captionContentTranslate, TimeSpan.FromMilliseconds(768));
                    }
                }






            }





        }



        #endregion
    }
}
