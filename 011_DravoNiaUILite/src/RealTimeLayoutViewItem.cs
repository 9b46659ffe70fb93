/*
 * Animates an item from the rectangle it last showed to each new rectangle its owner passes to
 * SetArrangeBounds. Drag offsets are kept in DragTemplateSettings. Each part's starting scale and
 * translation is kept in five other settings objects that the control template reads.
 * SetArrangeBounds works out those starting values and hands them to ScaleTranslateLayout, which
 * zeroes the drag offset and switches visual state. Visual state calls are skipped until
 * OnApplyTemplate has run, but the layout-mode flag is still recorded so that OnApplyTemplate can
 * apply it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace DravoNia.UI.Lite
{
    [TemplateVisualState(Name="LayoutFixed", GroupName="LayoutStates")]
    [TemplateVisualState(Name="LayoutChanging", GroupName="LayoutStates")]
    [TemplateVisualState(Name="PositionUpdating", GroupName="PositioningStates")]
    [TemplateVisualState(Name="PositionDecided", GroupName="PositioningStates")]
    public sealed class RealTimeLayoutViewItem : ContentControl, ILayoutViewItem
    {
        #region Public API
        #region Move

        /// <summary>
        /// Holds the duration last passed to the timed Translate overload or to
        /// ScaleTranslateLayout. The setter is private, so only those two calls change it.
        /// </summary>
        public static readonly DependencyProperty MoveDurationProperty =
            DependencyProperty.Register(
            "MoveDuration",
            typeof(Duration),
            typeof(RealTimeLayoutViewItem),
            new PropertyMetadata(default(Duration)));

        public Duration MoveDuration
        {
            get { return (Duration)this.GetValue(MoveDurationProperty); }
            private set { this.SetValue(MoveDurationProperty, value); }
        }

        /// <summary>
        /// Timed move: records the current drag offset as the old position, stores the new
        /// duration, then makes toPosition the current offset. Does nothing before the template is
        /// applied.
        /// </summary>
        public void Translate(Point toPosition, TimeSpan duration)
        {
            if (!this._isTemplateAvailable)
            {
                return;
            }

            // Entering PositionUpdating first means the later PositionDecided call is a real state
            // change on every call. GoToState does not re-run a state the control is already in.
            this.DragTemplateSettings.PendingTranslation = this.DragTemplateSettings.CurrentTranslation;
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            // Note: アニメーションの設定
            this.MoveDuration = new Duration(duration);

            // Previous keeps the offset from before the call and Current takes the target. For
            // example, a move from (0,0) to (40,10) leaves Previous at (0,0) and Current at
            // (40,10) when PositionDecided is entered with transitions on.
            this.DragTemplateSettings.PreviousTranslation = this.DragTemplateSettings.PendingTranslation;
            this.DragTemplateSettings.CurrentTranslation = toPosition;
            VisualStateManager.GoToState(this, "PositionDecided", true);
        }

        /// <summary>
        /// Immediate move: Previous and Current both become targetPosition and no transition is
        /// used, so the template gets no distance between two positions.
        /// </summary>
        public void Translate(Point targetPosition)
        {
            if (!this._isTemplateAvailable)
            {
                return;
            }

            this.DragTemplateSettings.PendingTranslation = this.DragTemplateSettings.CurrentTranslation;
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            this.DragTemplateSettings.PreviousTranslation = targetPosition;
            this.DragTemplateSettings.CurrentTranslation = targetPosition;
            VisualStateManager.GoToState(this, "PositionDecided", false);
        }

        /// <summary>
        /// Sets the drag offset to zero and loads each part's starting offset, meaning where that
        /// part appeared before the latest arrange, relative to its new place. Then it enters
        /// PositionInitialized with transitions on. Skipped until the template exists.
        /// </summary>
        public void ScaleTranslateLayout(ScaleTranslation fromBackground, ScaleTranslation fromContent, ScaleTranslation fromCaptionBackground, Point fromCaptionContent, Point fromButton, TimeSpan duration)
        {
            if (!this._isTemplateAvailable)
            {
                return;
            }
            this.DragTemplateSettings.PendingTranslation = new Point(0.0, 0.0);
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            this.MoveDuration = new Duration(duration);

            this.DragTemplateSettings.PreviousTranslation = new Point(0.0, 0.0);
            this.DragTemplateSettings.CurrentTranslation = new Point(0.0, 0.0);

            this.BackgroundLayoutTemplateSettings.Translation = fromBackground.Translation;
            this.BackgroundLayoutTemplateSettings.ScaleX = fromBackground.ScaleX;
            this.BackgroundLayoutTemplateSettings.ScaleY = fromBackground.ScaleY;
            this.ContentLayoutTemplateSettings.Translation = fromContent.Translation;
            this.ContentLayoutTemplateSettings.ScaleX = fromContent.ScaleX;
            this.ContentLayoutTemplateSettings.ScaleY = fromContent.ScaleY;
            this.CaptionBackgroundLayoutTemplateSettings.Translation = fromCaptionBackground.Translation;
            this.CaptionBackgroundLayoutTemplateSettings.ScaleX = fromCaptionBackground.ScaleX;
            this.CaptionBackgroundLayoutTemplateSettings.ScaleY = fromCaptionBackground.ScaleY;
            this.CaptionContentLayoutTemplateSettings.Translation = fromCaptionContent;
            this.ButtonLayoutTemplateSettings.Translation = fromButton;

            VisualStateManager.GoToState(this, "PositionInitialized", true);
        }
        #endregion

        /// <summary>
        /// The command is created once in the constructor and its setter is private, so it stays
        /// the same for the life of the item.
        /// </summary>
        public static readonly DependencyProperty RemoveCommandProperty =
            DependencyProperty.Register(
            "RemoveCommand",
            typeof(System.Windows.Input.ICommand),
            typeof(RealTimeLayoutViewItem),
            new PropertyMetadata(null));

        public System.Windows.Input.ICommand RemoveCommand
        {
            get { return (System.Windows.Input.ICommand)this.GetValue(RemoveCommandProperty); }
            private set { this.SetValue(RemoveCommandProperty, value); }
        }

        public DragLayoutTemplateSettings DragTemplateSettings { get; private set; }
        public ScaleTranslationLayoutTemplateSettings BackgroundLayoutTemplateSettings { get; private set; }
        public ScaleTranslationLayoutTemplateSettings ContentLayoutTemplateSettings { get; private set; }
        public ScaleTranslationLayoutTemplateSettings CaptionBackgroundLayoutTemplateSettings { get; private set; }
        public TranslationLayoutTemplateSettings CaptionContentLayoutTemplateSettings { get; private set; }
        public TranslationLayoutTemplateSettings ButtonLayoutTemplateSettings { get; private set; }

        // Order Property
        private int _order;

        /// <summary>
        /// Setting Order also writes the value into the DataContext when that is an
        /// ILayoutItemSource. Any other DataContext leaves only the local field changed.
        /// </summary>
        public int Order
        {
            get
            {
                return this._order;
            }
            set
            {
                this._order = value;
                var vm = this.DataContext as ILayoutItemSource;
                if (vm != null)
                {
                    vm.Order = this._order;
                }
            }
        }


        public RealTimeLayoutViewItem()
        {
            this.DefaultStyleKey = typeof(RealTimeLayoutViewItem);

            this.DragTemplateSettings = new DragLayoutTemplateSettings();
            this.BackgroundLayoutTemplateSettings = new ScaleTranslationLayoutTemplateSettings();
            this.ContentLayoutTemplateSettings = new ScaleTranslationLayoutTemplateSettings();
            this.CaptionBackgroundLayoutTemplateSettings = new ScaleTranslationLayoutTemplateSettings();
            this.CaptionContentLayoutTemplateSettings = new TranslationLayoutTemplateSettings();
            this.ButtonLayoutTemplateSettings = new TranslationLayoutTemplateSettings();

            // Executing this command runs Remove.
            this.RemoveCommand = UnsafeCommandFactory.FromSyncHandler(new ProcessState(), this.Remove);
        }

        /// <summary>
        /// Remove passes this item to this callback. When it is null, remove requests are ignored.
        /// </summary>
        internal Action<RealTimeLayoutViewItem> RemoveItemAction { get; set; }

        private void Remove()
        {
            var action = this.RemoveItemAction;
            if (action == null)
            {
                return;
            }

            action(this);
        }
        #endregion

        /// <summary>
        /// Marks the template as usable, then applies the layout mode recorded by any earlier
        /// ChangeState call, with no transition.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._isTemplateAvailable = true;
            this.ChangeState(this._isLayoutMode, false);
        }

        #region LayoutModeState

        private bool _isTemplateAvailable;

        /// <summary>
        /// Stores the mode before the template check, so a call made before OnApplyTemplate is not
        /// lost. Layout mode maps to LayoutChanging, otherwise to LayoutFixed.
        /// </summary>
        internal void ChangeState(bool isLayoutMode, bool useTransition)
        {
            // Note: init
            this._isLayoutMode = isLayoutMode;

            if (!this._isTemplateAvailable)
            {
                return;
            }

            // Note: update
            if (isLayoutMode)
            {
                VisualStateManager.GoToState(this, "LayoutChanging", useTransition);
            }
            else
            {
                VisualStateManager.GoToState(this, "LayoutFixed", useTransition);
            }
        }
        #endregion

        #region Properties

        internal int DragStartOrder { get; set; }

        internal Point DragStartTranslation { get; set; }

        internal Point DragStartPointerPosition { get; set; }

        #endregion

        /// <summary>
        /// Every arrange pass resets the drag offset to (0,0) without animation, so no drag
        /// translation survives a layout pass.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var rt = base.ArrangeOverride(finalSize);
            this.Translate(new Point(0.0, 0.0));
            return rt;
        }

        /// <summary>
        /// Gives the last arranged rectangle shifted by the current drag offset. For example,
        /// bounds (10,20,100,50) with offset (5,-3) give (15,17,100,50). Before the first
        /// SetArrangeBounds call it returns Rect.Empty.
        /// </summary>
        private Rect CurrentBounds
        {
            get
            {
                if (!this._hasLayoutBounds)
                {
                    return Rect.Empty;
                }

                // 移動中であった場合、移動アニメーションのバウンド領域を取り出す
                var diff = this.DragTemplateSettings.CurrentTranslation;
                var apply = new Rect(
                    this._layoutBounds.X + diff.X,
                    this._layoutBounds.Y + diff.Y,
                    this._layoutBounds.Width,
                    this._layoutBounds.Height);

                return apply;
            }
        }

        bool _isLayoutMode;
        bool _hasLayoutBounds;
        Rect _layoutBounds;

        /// <summary>
        /// Arranges the item at finalBounds. After the first call, it also computes how every part
        /// must be offset and scaled to look as it did before, and starts a 768 ms animation back
        /// from there.
        /// </summary>
        public void SetArrangeBounds(Rect finalBounds)
        {
            if (!this._hasLayoutBounds)
            {
                this._layoutBounds = finalBounds;
                this._hasLayoutBounds = true;

                // On the first call there is no earlier rectangle, so the item is placed directly
                // with no animation.
                this.Arrange(finalBounds);
                return;
            }

            // The old rectangle must be read before _layoutBounds is overwritten on the next
            // lines. After that, CurrentBounds already reflects the new bounds.
            var from = this.CurrentBounds;

            var to = finalBounds;
            this._layoutBounds = finalBounds;
            this.Arrange(finalBounds);

            if (this._isLayoutMode)
            {
                // In layout mode both rectangles shrink to 70% around their own centers. For
                // example, from = (0,0,200,100) becomes (30,15,140,70).
                var extended = from.Width * 0.7;
                var extendedY = from.Height * 0.7;
                from = new Rect(from.X + (from.Width - extended) * 0.5, from.Y + (from.Height - extendedY) * 0.5, extended, extendedY);

                var extended2 = to.Width * 0.7;
                var extendedY2 = to.Height * 0.7;
                to = new Rect(to.X + (to.Width - extended2) * 0.5, to.Y + (to.Height - extendedY2) * 0.5, extended2, extendedY2);
            }

            // どちらにもきちんとした領域が与えられていない場合
            if (!(finalBounds.Width > 0.0 && finalBounds.Height > 0.0))
            {
                // A target with no positive width and height gets no animation, although the
                // bounds were already stored and arranged above.
                return;
            }

            // 領域に変更がない場合
            if (!(Math.Abs(from.X - to.X) > 1E-10 || Math.Abs(from.Y - to.Y) > 1E-10
                || Math.Abs(from.Width - to.Width) > 1E-10 || Math.Abs(from.Height - to.Height) > 1E-10))
            {
                // If every edge value is within 1E-10 of the target, nothing moved and no
                // animation starts.
                return;
            }

            // 拡大率を算出
            var backgroundScaleX = from.Width / to.Width;
            var backgroundScaleY = from.Height / to.Height;

            // 左上の移動量
            var leftTopDiff = Math2D.Subtract(Math2D.LeftTop(from), Math2D.LeftTop(to));
            // The layout-mode offsets were measured between the 70% rectangles, so dividing by 0.7
            // brings them back to full size. For example, a 14-pixel shift becomes 20.
            if (this._isLayoutMode)
            {
                leftTopDiff = Math2D.Divide(leftTopDiff, 0.7);
            }

            // 右上の移動量
            var rightTopDiff = Math2D.Subtract(Math2D.RightTop(from), Math2D.RightTop(to));
            if (this._isLayoutMode)
            {
                rightTopDiff = Math2D.Divide(rightTopDiff, 0.7);
            }

            // 中心位置の移動量
            var fromContentScale = backgroundScaleX;
            var fromCaptionBackgroundScale = new Point(from.X - to.X, from.Bottom - 25.0 - (to.Bottom - 25.0));
            if (this._isLayoutMode)
            {
                fromCaptionBackgroundScale = Math2D.Divide(fromCaptionBackgroundScale, 0.7);
            }

            var centerDiff = new Point(from.X + from.Width * 0.5 - (to.X + to.Width * 0.5), from.Bottom - 12.5 - (to.Bottom - 12.5));
            if (this._isLayoutMode)
            {
                centerDiff = Math2D.Divide(centerDiff, 0.7);
            }

            // 画像付きのポジション移動
            var cvm = this.DataContext as IContentViewData;
            // When the DataContext reports a content size with both sides non-zero, the content
            // keeps its own aspect ratio with a single uniform scale, instead of the background's
            // X and Y scales.
            if (cvm != null)
            {
                var size = cvm.ContentSize;
                if (Math.Abs(size.Width) > 1E-10 && Math.Abs(size.Height) > 1E-10)
                {
                    // Math2D.CreateUniformRect is called with the content size and the new
                    // rectangle to give rectFrom, and with the old rectangle to give rectTo. The
                    // center difference below is rectTo's center minus rectFrom's center, matching
                    // how the other offsets subtract the new position from the old one.
                    var rectFrom = Math2D.CreateUniformRect(size, to);
                    var rectTo = Math2D.CreateUniformRect(size, from);
                    var widthDiff = rectFrom.Width - rectTo.Width;
                    var heightDiff = rectFrom.Height - rectTo.Height;
                    double scale;
                    // The scale is taken along whichever axis changes more. For example, fitted
                    // widths 80 to 120 against heights 60 to 70 use the width ratio.
                    if (Math.Abs(widthDiff) > Math.Abs(heightDiff))
                    {
                        scale = rectTo.Width / rectFrom.Width;
                    }
                    else
                    {
                        scale = rectTo.Height / rectFrom.Height;
                    }

                    var centerToDiff = Math2D.Subtract(Math2D.Center(rectTo), Math2D.Center(rectFrom));
                    if (this._isLayoutMode)
                    {
                        centerToDiff = Math2D.Divide(centerToDiff, 0.7);
                    }

                    this.ScaleTranslateLayout(
                        new ScaleTranslation(backgroundScaleX, backgroundScaleY, leftTopDiff),
                        new ScaleTranslation(scale, scale, centerToDiff),
                        new ScaleTranslation(fromContentScale, 1.0, fromCaptionBackgroundScale),
                        centerDiff,
                        rightTopDiff,
                        TimeSpan.FromMilliseconds(768.0));

                    return;
                }
            }

            // 画像なしのポジション移動
            var apply2 = Math2D.Subtract(Math2D.Center(from), Math2D.Center(to));
            // With no usable content size, the content scales like the background and moves by the
            // shift between the two rectangle centers.
            if (this._isLayoutMode)
            {
                apply2 = Math2D.Divide(apply2, 0.7);
            }
            this.ScaleTranslateLayout(
                new ScaleTranslation(backgroundScaleX, backgroundScaleY, leftTopDiff),
                new ScaleTranslation(backgroundScaleX, backgroundScaleY, apply2),
                new ScaleTranslation(fromContentScale, 1.0, fromCaptionBackgroundScale),
                centerDiff,
                rightTopDiff,
                TimeSpan.FromMilliseconds(768.0));

            return;
        }
    }
}
