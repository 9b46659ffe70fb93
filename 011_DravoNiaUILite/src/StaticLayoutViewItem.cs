/*
 * Item container for StaticLayoutView that moves into the cell the panel gives it and animates
 * from its previous place. StaticLayoutPanel calls SetArrangeBounds with the cell for the item's
 * Order, which comes from the DataContext. The first call only arranges. Later calls arrange at
 * once and, when the bounds changed, compute scale and offset values that describe the old place
 * relative to the new one. ScaleTranslateLayout writes those values into three template settings
 * objects and switches visual states, so the template can transition from them to the final place
 * over MoveDuration.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// デフォルトの <see cref="StaticLayoutView"/> アイテムコンテナです。
    /// </summary>
    [TemplateVisualState(Name = "PositionUpdating", GroupName = "PositioningStates")]
    [TemplateVisualState(Name = "PositionDecided", GroupName = "PositioningStates")]
    public sealed class StaticLayoutViewItem : ContentControl, ILayoutViewItem
    {
        /// <summary>
        /// <see cref="MoveDuration"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty MoveDurationProperty = DependencyProperty.Register(
            "MoveDuration", typeof (Duration), typeof (StaticLayoutViewItem), new PropertyMetadata(default(Duration)));

        /// <summary>
        /// _isTemplateAvailable holds back animation until OnApplyTemplate. _hasLayoutBounds tells
        /// whether _layoutBounds holds a previous arrangement to animate from.
        /// </summary>
        bool _isTemplateAvailable = false;
        bool _hasLayoutBounds = false;
        Rect _layoutBounds = new Rect();

        /// <summary>
        /// 「移動」状態の遷移時間を取得します。
        /// </summary>
        public Duration MoveDuration
        {
            get { return (Duration) GetValue(MoveDurationProperty); }
            private set { SetValue(MoveDurationProperty, value); }
        }

        /// <summary>
        /// 目的地、開始方法、開始時間を指定して、コンテンツのアニメーションを開始します。
        /// </summary>
        public void ScaleTranslateLayout(ScaleTranslation fromContent, ScaleTranslation fromCaptionBackground, Point fromCaptionContent, TimeSpan duration)
        {
            // Before OnApplyTemplate the call is dropped, and the item stays where Arrange put it.
            if (!_isTemplateAvailable) { return; }

            // The control enters PositionUpdating without a transition first, so the later switch
            // to PositionDecided runs its transition every time. Going to the state the control is
            // already in would change nothing.
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            // MoveDuration and the settings receive the starting values and the duration between
            // the two state changes.
            MoveDuration = new Duration(duration);

            ContentLayoutTemplateSettings.Translation = fromContent.Translation;
            ContentLayoutTemplateSettings.ScaleX = fromContent.ScaleX;
            ContentLayoutTemplateSettings.ScaleY = fromContent.ScaleY;

            CaptionBackgroundLayoutTemplateSettings.Translation = fromCaptionBackground.Translation;
            CaptionBackgroundLayoutTemplateSettings.ScaleX = fromCaptionBackground.ScaleX;
            CaptionBackgroundLayoutTemplateSettings.ScaleY = fromCaptionBackground.ScaleY;

            CaptionContentLayoutTemplateSettings.Translation = fromCaptionContent;

            VisualStateManager.GoToState(this, "PositionDecided", true);
        }

        /// <summary>
        /// アニメーションのコンテンツ部分の補間方法を取得します。
        /// </summary>
        public ScaleTranslationLayoutTemplateSettings ContentLayoutTemplateSettings { get; private set; }
        /// <summary>
        /// アニメーションのキャプション背景部分の補間方法を取得します。
        /// </summary>
        public ScaleTranslationLayoutTemplateSettings CaptionBackgroundLayoutTemplateSettings { get; private set; }
        /// <summary>
        /// アニメーションのキャプション文字列部分の補間方法を取得します。
        /// </summary>
        public TranslationLayoutTemplateSettings CaptionContentLayoutTemplateSettings { get; private set; }

        /// <summary>
        /// <see cref="StaticLayoutViewItem"/> クラスのインスタンスを作成します。
        /// </summary>
        public StaticLayoutViewItem()
        {
            DefaultStyleKey = typeof (StaticLayoutViewItem);

            ContentLayoutTemplateSettings = new ScaleTranslationLayoutTemplateSettings();
            CaptionBackgroundLayoutTemplateSettings = new ScaleTranslationLayoutTemplateSettings();
            CaptionContentLayoutTemplateSettings = new TranslationLayoutTemplateSettings();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _isTemplateAvailable = true;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// この ReSorter アイテムコンテナに対応するコンテンツが、およそ、どこに配列されるか知らせます。
        /// このメソッドは、実際に配列が終了したとは限らず、トランジションが必要ならトランジションは最初に実行され<br />
        /// <see cref="FrameworkElement.Measure(Size)"/> や <see cref="UIElement.Arrange(Foundation.Rect)"/> <br />
        /// など、標準の配列パスを使って、アイテムを配列するのではなく、明示的にメソッドをオーバで引っ枯ることが可能です。
        /// </summary>
        public void SetArrangeBounds(Rect finalBounds)
        {
            // The first bounds have no earlier place to animate from, so they are recorded and
            // arranged directly.
            if (!_hasLayoutBounds)
            {
                _layoutBounds = finalBounds;
                _hasLayoutBounds = true;
                base.Arrange(finalBounds);
                return;
            }

            var oldBounds = _layoutBounds;
            var newBounds = finalBounds;
            _layoutBounds = finalBounds;
            // The item is arranged at its final bounds right away; the values set below only
            // describe where the animation starts.
            base.Arrange(finalBounds);


            // An empty new size is skipped, since it would make the old-to-new ratios divide by
            // zero. So is a change of 1e-10 or less on every edge.
            if (newBounds.Width > 0.0 && newBounds.Height > 0.0)
            {
                if (
                        Math.Abs(oldBounds.X - newBounds.X) > 0.0000000001 ||
                        Math.Abs(oldBounds.Y - newBounds.Y) > 0.0000000001 ||
                        Math.Abs(oldBounds.Width - newBounds.Width) > 0.0000000001 ||
                        Math.Abs(oldBounds.Height - newBounds.Height) > 0.0000000001)
                {
                    // These are ratios of old size to new size. Moving from a 200 x 150 cell to a
                    // 100 x 75 cell gives 2 on both axes.
                    var scaleX = oldBounds.Width / newBounds.Width;
                    var scaleY = oldBounds.Height / newBounds.Height;

                    // Caption アニメーションは全体アニメーションとは独立に動く。
                    var notLinkedScaleX = scaleX;

                    // For cells at (0, 0, 200, 150) and (200, 0, 100, 75), captionOffset is (-200,
                    // 75) and captionCenterOffset is (-150, 75). The 25 and 12.5 cancel out, so
                    // both Y values equal the old Bottom minus the new Bottom.
                    var captionOffset = new Point(
                        oldBounds.X - newBounds.X,
                        oldBounds.Bottom - 25 - (newBounds.Bottom - 25));
                    var captionCenterOffset = new Point(
                        oldBounds.X + oldBounds.Width * 0.5 - (newBounds.X + newBounds.Width * 0.5),
                        oldBounds.Bottom - 12.5 - (newBounds.Bottom - 12.5));

                    // When the data reports a non-zero ContentSize, scale and offset are taken
                    // from rects that Math2D.CreateUniformRect fits inside the old and new bounds,
                    // not from the bounds themselves.
                    var contentData = DataContext as IContentViewData;
                    if (contentData != null)
                    {
                        var contentSize = contentData.ContentSize;
                        if (Math.Abs(contentSize.Width) > 0.0000000001 && Math.Abs(contentSize.Height) > 0.0000000001)
                        {
                            var tentativeNewBounds = Math2D.CreateUniformRect(contentSize, newBounds);
                            var tentativeOldBounds = Math2D.CreateUniformRect(contentSize, oldBounds);

                            var diffWidth = tentativeNewBounds.Width - tentativeOldBounds.Width;
                            var diffHeight = tentativeNewBounds.Height - tentativeOldBounds.Height;
                            double newScale;
                            // One uniform scale is used for both axes, taken from the axis whose
                            // fitted size changed more. For example, a width change of 50 and a
                            // height change of 30 select the width ratio.
                            if (Math.Abs(diffWidth) > Math.Abs(diffHeight))
                            {
                                newScale = tentativeOldBounds.Width / tentativeNewBounds.Width;
                            }
                            else
                            {
                                newScale = tentativeOldBounds.Height / tentativeNewBounds.Height;
                            }

                            var offset = Math2D.Subtract(Math2D.Center(tentativeOldBounds), Math2D.Center(tentativeNewBounds));

                            // The content gets the uniform scale, the caption background scales
                            // only on X, and the caption text only moves. Both branches run for
                            // 768 ms.
                            ScaleTranslateLayout(
                                new ScaleTranslation(newScale, newScale, offset),
                                new ScaleTranslation(notLinkedScaleX, 1, captionOffset),
                                captionCenterOffset,
                                TimeSpan.FromMilliseconds(768));

                            return;
                        }
                    }

                    {
                        // Fallback for data without a usable ContentSize: the content scales per
                        // axis by the raw bounds ratios and moves by the difference of the bounds'
                        // centers.
                        var offset = Math2D.Subtract(Math2D.Center(oldBounds), Math2D.Center(newBounds));
                        ScaleTranslateLayout(
                            new ScaleTranslation(scaleX, scaleY, offset),
                            new ScaleTranslation(notLinkedScaleX, 1, captionOffset),
                            captionCenterOffset,
                            TimeSpan.FromMilliseconds(768));
                    }
                }
            }
        }

        /// <summary>
        /// StaticLayoutPanel reads this to pick the cell. The value comes from a DataContext that
        /// is an ILayoutItemSource, and is 0 otherwise, so all such items share the first cell.
        /// Assigned values are discarded.
        /// </summary>
        public int Order
        {
            get
            {
                var content = DataContext as ILayoutItemSource;
                return content == null ? 0 : content.Order;
            }
            set { }
        }
    }
}
