/*
 * Shows a list of pages as a horizontal strip that scrolls one page at a time, driven by touch
 * manipulation or by setting SelectedIndex. Past the last usable page it reveals an extra
 * under-content layer. MeasureOverride records the per-page AvailableSize that FlipWizardPanel
 * reads, and OnApplyTemplate caches the animations of the template's PositioningStates group; the
 * index-based scrolls wait until both have happened. Each scroll writes the shared _currentOffset
 * into those animations and switches to PositionUpdating, then to PositionDecided. Drag deltas
 * pick _nextIndex, and EndFlipping commits it to ActiveIndex, whose change callback scrolls the
 * strip.
 */
using System;
using System.Linq;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;
using DravoNia.Foundation;
namespace DravoNia.UI.Lite
{
    // Note: この ItemsControl クラスは仮想化を実装していないことに注意してください。内部的に使用してインスタンスプールの代替とします。
    public sealed class FlipWizardView : ItemsControl
    {
        /// <summary>
        /// The default of 0 shows the first page. The value grows negative as later pages come into
        /// view, because an offset is -Width * index.
        /// </summary>
        public static readonly DependencyProperty DisplayOffsetProperty =
            DependencyProperty.Register(nameof(DisplayOffset),
                typeof(double),
                typeof(FlipWizardView),
                new PropertyMetadata(0.0, OnDisplayOffsetPropertyChanged));

        private static void OnDisplayOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FlipWizardView)?.OnDisplayOffsetChanged();
        }

        /// <summary>
        /// Stays 0 while any item page is in view, and rises to 1 as the strip scrolls one full
        /// page past the last item.
        /// </summary>
        public double UnderContentDisplayRaito { get; private set; }
        public event EventHandler UnderContentDisplayRaitoChanged;

        private void OnDisplayOffsetChanged()
        {
            var displayOffset = this.DisplayOffset;
            var items = this.Items;
            if (items == null) return;
            // Example: with width 300 and 3 items, offset -750 gives 750/300 - 2 = 0.5. Offset
            // -600, the last page, gives 0, and -900 or beyond clamps to 1.
            var newDisplayRate = Math.Max(0.0, Math.Min(1.0, -displayOffset / this.AvailableSize.Width - (items.Count - 1)));
            // The event fires only when the change exceeds a tiny tolerance, so repeated updates
            // at the same position do not raise it.
            if (Math.Abs(newDisplayRate - this.UnderContentDisplayRaito) < 0.0000000001) return;
            this.UnderContentDisplayRaito = newDisplayRate;
            this.UnderContentDisplayRaitoChanged?.Invoke(this, EventArgs.Empty);
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(FlipWizardView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsAnimationSuspendedProperty =
            DependencyProperty.Register(nameof(IsAnimationSuspended), typeof(bool), typeof(FlipWizardView), new PropertyMetadata(false));

        /// <summary>
        /// Changes go through OnSelectedIndexPropertyChanged, which animates unless
        /// IsAnimationSuspended is set. The value is not clamped when it is set.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(FlipWizardView), new PropertyMetadata(0, OnSelectedIndexPropertyChanged));

        /// <summary>
        /// The number of leading items that are usable. Items at or beyond this count are collapsed
        /// and disabled, and an ActiveIndex at or past it enables the under-content.
        /// </summary>
        public static readonly DependencyProperty AvailableItemCountProperty =
            DependencyProperty.Register(nameof(AvailableItemCount), typeof(int), typeof(FlipWizardView), new PropertyMetadata(0, OnAvailableItemCountPropertyChanged));

        /// <summary>
        /// ArrangeOverride keeps this rectangle at origin 0,0 with the arranged size.
        /// </summary>
        public static readonly DependencyProperty ClipRectProperty =
            DependencyProperty.Register(nameof(ClipRect), typeof(Rect), typeof(FlipWizardView), new PropertyMetadata(default(Rect)));

        public static readonly DependencyProperty UnderContentProperty =
            DependencyProperty.Register(nameof(UnderContent), typeof(object), typeof(FlipWizardView), new PropertyMetadata(null));

        public static readonly DependencyProperty IsUnderContentEnabledProperty =
            DependencyProperty.Register(nameof(IsUnderContentEnabled), typeof(bool), typeof(FlipWizardView), new PropertyMetadata(false));

        /// <summary>
        /// Used in place of SelectedIndex when DesignMode is enabled. At run time its callback does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty DesignTimeIndexProperty =
            DependencyProperty.Register(nameof(DesignTimeIndex), typeof(int), typeof(FlipWizardView), new PropertyMetadata(0, OnDesignTimeIndexPropertyChanged));
        private static void OnDesignTimeIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DesignMode.DesignModeEnabled) return;
            (d as FlipWizardView)?.OnActiveIndexChanged();
        }

        public static readonly DependencyProperty HeaderContentProperty =
            DependencyProperty.Register(nameof(HeaderContent), typeof(object), typeof(FlipWizardView), new PropertyMetadata(null));

        public static readonly DependencyProperty BackgroundContentProperty =
            DependencyProperty.Register(nameof(BackgroundContent), typeof(object), typeof(FlipWizardView), new PropertyMetadata(null));

        //===============================================================
        public int DesignTimeIndex
        {
            get { return (int)this.GetValue(DesignTimeIndexProperty); }
            set { this.SetValue(DesignTimeIndexProperty, value); }
        }
        /// <summary>
        /// The one index that all paging logic uses. It reads and writes DesignTimeIndex in the
        /// designer and SelectedIndex otherwise, so setting it fires the matching property callback
        /// and its scroll.
        /// </summary>
        private int ActiveIndex
        {
            get
            {
                if (DesignMode.DesignModeEnabled) return this.DesignTimeIndex;
                return this.SelectedIndex;
            }
            set
            {
                if (DesignMode.DesignModeEnabled)
                {
                    this.DesignTimeIndex = value;
                    return;
                }
                this.SelectedIndex = value;
            }
        }
        public object HeaderContent
        {
            get { return this.GetValue(HeaderContentProperty); }
            set { this.SetValue(HeaderContentProperty, value); }
        }
        public object BackgroundContent
        {
            get { return this.GetValue(BackgroundContentProperty); }
            set { this.SetValue(BackgroundContentProperty, value); }
        }

        public FlipWizardView()
        {
            DefaultStyleKey = typeof(FlipWizardView);
            // One accumulator is reused for every drag. OnManipulationDelta begins accumulation on
            // it, and EndFlipping ends it.
            this._flipAccumulator = new VirtualFlipAccumulator();
        }

        /// <summary>
        /// 表示しているコンテンツの横方向のオフセット値を取得します。
        /// 尚、この表示オフセット値は、表示上それぞれのコンテンツが何個分の横幅でオフセットされているかを表します。
        /// つまり、カレント割当アイテム数ではなく、ListViewItems.Count を参照しています。
        /// </summary>
        public double DisplayOffset
        {
            get { return (double)this.GetValue(DisplayOffsetProperty); }
            set { this.SetValue(DisplayOffsetProperty, value); }
        }

        //===============================================================
        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        public bool IsAnimationSuspended
        {
            get { return (bool)this.GetValue(IsAnimationSuspendedProperty); }
            set { this.SetValue(IsAnimationSuspendedProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)this.GetValue(SelectedIndexProperty); }
            set { this.SetValue(SelectedIndexProperty, value); }
        }

        public int AvailableItemCount
        {
            get { return (int)this.GetValue(AvailableItemCountProperty); }
            set { this.SetValue(AvailableItemCountProperty, value); }
        }

        /// <summary>
        /// The strip width over the usable items, never less than one page. Width 300 with 4
        /// available items gives 1200, and 0 items still gives 300. It is 0 until both size and
        /// template are known.
        /// </summary>
        private double ScrollableWidth
        {
            get
            {
                if (!this._isSizeAvailable || !this._isTemplateAvailable) return 0;
                return this.AvailableSize.Width * Math.Max(1, this.AvailableItemCount);
            }
        }

        public Rect ClipRect
        {
            get { return (Rect)this.GetValue(ClipRectProperty); }
            set { this.SetValue(ClipRectProperty, value); }
        }

        public object UnderContent
        {
            get { return this.GetValue(UnderContentProperty); }
            set { this.SetValue(UnderContentProperty, value); }
        }

        public bool IsUnderContentEnabled
        {
            get { return (bool)this.GetValue(IsUnderContentEnabledProperty); }
            private set { this.SetValue(IsUnderContentEnabledProperty, value); }
        }

        /// <summary>
        /// コンポーネントが利用できる横幅を取得します。ただし、複数レイアウトを並べているケースでの横幅に相当します。
        /// つまり、それぞれのアイテムの横幅に相当し、自身の使う横幅は Width x ListItems.Count となります
        /// </summary>
        public Size AvailableSize { get; private set; }

        //-----------------------------------------------------------------------
        // Private Members
        //-----------------------------------------------------------------------
        //===============================================================
        private readonly VirtualFlipAccumulator _flipAccumulator;
        /// <summary>
        /// The target X of the strip. After an index scroll it is -Width * index. It is updated
        /// before the animation runs, so it holds where the strip is heading.
        /// </summary>
        private double _currentOffset;
        /// <summary>
        /// Set at manipulation start unless the view is read-only. It is cleared by EndFlipping.
        /// </summary>
        private bool _inManipulation;
        /// <summary>
        /// Set at the first usable delta, when accumulation begins. Because of this, a drag with no
        /// accepted delta ends without changing the page.
        /// </summary>
        private bool _isManipulationHandled;
        private bool _isSizeAvailable;
        private bool _isTemplateAvailable;
        /// <summary>
        /// The page chosen during the drag, which EndFlipping commits.
        /// </summary>
        private int _nextIndex;
        /// <summary>
        /// Animations cached from the template. The DisplayX copies carry the same values to
        /// DisplayOffset.
        /// </summary>
        private DoubleAnimationUsingKeyFrames _positionDecidedAnimationDisplayX;
        private DoubleAnimationUsingKeyFrames _positionDecidedAnimationX;
        private DoubleAnimation _positionDecidedTransitionAnimationDisplayX;
        private DoubleAnimation _positionDecidedTransitionAnimationX;
        private DoubleAnimationUsingKeyFrames _positionUpdatingAnimationDisplayX;
        private DoubleAnimationUsingKeyFrames _positionUpdatingAnimationX;

        //===============================================================
        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // SelectedIndex is ignored in the designer, where DesignTimeIndex drives the view
            // instead.
            if (DesignMode.DesignModeEnabled) return;
            (d as FlipWizardView)?.OnActiveIndexChanged();
        }

        private void OnActiveIndexChanged()
        {
            if (this.Items != null)
            {
                var itemsCount = this.Items.Count;
                for (var i = 0; i < itemsCount; ++i)
                {
                    var item = this.ContainerFromIndex(i) as FlipWizardViewItem;
                    if (item == null) continue;
                    // Only the active page accepts input, and only when it lies within
                    // AvailableItemCount. Containers not yet generated are skipped;
                    // PrepareContainerForItemOverride sets them later.
                    item.IsEnabled = (i == this.ActiveIndex) && (i < this.AvailableItemCount);
                }
            }
            this.UpdateUnderContentState();
            // The scroll is animated unless IsAnimationSuspended is set, in which case the strip
            // jumps straight to the page.
            this.UpdateDisplayItems(!this.IsAnimationSuspended);
        }

        private void UpdateUnderContentState()
        {
            if (this.Items == null)
            {
                this.IsUnderContentEnabled = true;
                return;
            }
            var itemsCount = Math.Min(this.Items.Count, this.AvailableItemCount);
            // Example: with 5 items of which 3 are available, an ActiveIndex of 3 or more enables
            // the under-content, meaning the page after the last usable one.
            this.IsUnderContentEnabled = itemsCount <= this.ActiveIndex;
        }

        private static void OnAvailableItemCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FlipWizardView)?.OnAvailableItemCountChanged();
        }

        private void OnAvailableItemCountChanged()
        {
            if (this.Items == null) return;

            var itemsCount = this.Items.Count;
            for (var i = 0; i < itemsCount; ++i)
            {
                var item = this.ContainerFromIndex(i) as FlipWizardViewItem;
                if (item == null) continue;
                item.IsEnabled = (i == this.ActiveIndex) && (i < this.AvailableItemCount);
                // Collapsing hides the later items, but FlipWizardPanel still reserves their slots
                // by item index.
                item.Visibility = (i < this.AvailableItemCount ? Visibility.Visible : Visibility.Collapsed);
            }

            this.UpdateUnderContentState();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An item that is already a FlipWizardViewItem serves as its own container; any other
            // item is wrapped in a new one.
            return item is FlipWizardViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FlipWizardViewItem();
        }
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            var container = element as FlipWizardViewItem;
            if (container != null)
            {
                var containerIndex = this.IndexFromContainer(element);
                // Applies the same enabled and visibility rules as the change handlers, for
                // containers that are created after those handlers ran.
                container.IsEnabled = (containerIndex == this.ActiveIndex) && (containerIndex < this.AvailableItemCount);
                container.Visibility = (containerIndex < this.AvailableItemCount ? Visibility.Visible : Visibility.Collapsed);
            }
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must have an element named Root with a PositioningStates group holding
            // PositionUpdating and PositionDecided. Each state's storyboard needs the X animation
            // first and the DisplayX animation second. A missing group or state name throws
            // KeyNotFoundException.
            var rootElement = this.GetTemplateChild("Root") as FrameworkElement;
            var visualStateGroups = VisualStateManager.GetVisualStateGroups(rootElement)
                .ToDictionary(entry => entry.Name);
            var commonStateGroup = visualStateGroups["PositioningStates"];
            var visualStates = commonStateGroup.States.ToDictionary(entry => entry.Name);
            var updatingState = visualStates["PositionUpdating"];
            this._positionUpdatingAnimationX = (DoubleAnimationUsingKeyFrames)updatingState.Storyboard.Children[0];
            this._positionUpdatingAnimationDisplayX = (DoubleAnimationUsingKeyFrames)updatingState.Storyboard.Children[1];
            var decidedState = visualStates["PositionDecided"];
            this._positionDecidedAnimationX = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[0];
            this._positionDecidedAnimationDisplayX = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[1];
            // Each scroll rewrites the Duration, From and To of this first transition of the
            // group.
            var transition = commonStateGroup.Transitions[0];
            this._positionDecidedTransitionAnimationX = (DoubleAnimation)transition.Storyboard.Children[0];
            this._positionDecidedTransitionAnimationDisplayX = (DoubleAnimation)transition.Storyboard.Children[1];
            // The template cannot name the control, so its DisplayX animations target it here and
            // move DisplayOffset, which sets UnderContentDisplayRaito.
            Storyboard.SetTarget(this._positionUpdatingAnimationDisplayX, this);
            Storyboard.SetTarget(this._positionDecidedAnimationDisplayX, this);
            Storyboard.SetTarget(this._positionDecidedTransitionAnimationDisplayX, this);

            // Scrolling stays off until this flag is set. The first arrange that has a real size
            // then places the strip.
            this._isTemplateAvailable = true;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var result = base.ArrangeOverride(finalSize);
            if (Math.Abs(this.ClipRect.Width - result.Width) > 0.0000000001 ||
                Math.Abs(this.ClipRect.Height - result.Height) > 0.0000000001)
            {
                // The first arrange with a real size, and any later resize, jumps without
                // animation to the active page. This keeps the offset matched to the new page
                // width.
                this.ClipRect = new Rect(0, 0, result.Width, result.Height);
                this.UpdateDisplayItems(false);
            }
            return result;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // An unbounded or NaN constraint gives no page width. Scrolling is then disabled until
            // a finite size arrives, and the previous AvailableSize is kept.
            if (Math2D.IsNaNOrInfinity(availableSize.Width) || Math2D.IsNaNOrInfinity(availableSize.Height))
            {
                this._isSizeAvailable = false;
            }
            else
            {
                if (this._isSizeAvailable && this.AvailableSize != availableSize)
                {
                    // The items panel reads AvailableSize only while it measures. It must be
                    // remeasured when the page size changes, because its own constraint may stay
                    // the same.
                    this.ItemsPanelRoot?.InvalidateMeasure();
                }
                this.AvailableSize = availableSize;
                this._isSizeAvailable = true;
            }
            return base.MeasureOverride(availableSize);
        }

        //===============================================================
        protected override void OnManipulationStarted(ManipulationStartedRoutedEventArgs e)
        {
            base.OnManipulationStarted(e);
            // A read-only view never enters manipulation, so later deltas and EndFlipping do
            // nothing.
            if (this.IsReadOnly) return;
            this._inManipulation = true;
        }

        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            base.OnManipulationDelta(e);
            if (e.Handled) return;
            if (this.IsReadOnly) return;
            if (!this._inManipulation) return;
            if (this.Items == null) return;
            if (!this._isManipulationHandled)
            {
                this._isManipulationHandled = true;
                // Accumulation begins at the first delta, from the current target offset, rather
                // than at manipulation start.
                this._flipAccumulator.BeginAccumulation(this._currentOffset);
            }
            this._flipAccumulator.Accumulate(e.Delta.Translation.X);
            // Report receives the strip width, the page width and 0.1, and returns the X to show.
            // The strip follows that value at once, with no animation.
            var x = this._flipAccumulator.Report(this.ScrollableWidth, this.AvailableSize.Width, 0.1);
            this.ScrollToOffset(x);
            if (e.IsInertial)
            {
                // A release faster than 1 moves one page from ActiveIndex: moving right goes to
                // the previous page, moving left to the next. The result is clamped to
                // 0..AvailableItemCount-1. A slower release picks the page nearest the current
                // offset.
                if (e.Velocities.Linear.X > 1)
                {
                    this._nextIndex = Math.Max(0, Math.Min(this.AvailableItemCount - 1, this.ActiveIndex - 1));
                }
                else if (e.Velocities.Linear.X < -1)
                {
                    this._nextIndex = Math.Max(0, Math.Min(this.AvailableItemCount - 1, this.ActiveIndex + 1));
                }
                else
                {
                    // Example: with width 300, x = -420 gives 1.4, which rounds to page 1; x =
                    // -480 gives 1.6, which rounds to page 2.
                    this._nextIndex = (int)Math.Round(Math.Max(0, Math.Min(this.AvailableItemCount - 1, -x / this.AvailableSize.Width)));
                }
                // A mostly horizontal inertial motion is completed at once, which leads to
                // OnManipulationCompleted and EndFlipping. Any other motion ends the flip here
                // directly.
                if (Math.Abs(e.Velocities.Linear.X) > Math.Abs(e.Velocities.Linear.Y))
                {
                    e.Complete();
                }
                else
                {
                    this.EndFlipping();
                }
            }
            else
            {
                this._nextIndex = (int)Math.Round(Math.Max(0, Math.Min(this.AvailableItemCount - 1, -x / this.AvailableSize.Width)));
            }
        }

        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            base.OnManipulationCompleted(e);
            if (e.Handled) return;
            this.EndFlipping();
        }

        private void EndFlipping()
        {
            // Both flags are cleared in order, so a second call, such as the one from
            // ManipulationCompleted after an inertial EndFlipping, does nothing.
            if (!this._inManipulation) return;
            this._inManipulation = false;

            if (!this._isManipulationHandled) return;
            this._isManipulationHandled = false;

            if (this.Items == null) return;

            this._flipAccumulator.EndAccumulation(this.ScrollableWidth, this.AvailableSize.Width);
            // Landing on the same page animates back to it. A different page is committed through
            // ActiveIndex, whose property callback scrolls to it.
            if (this.ActiveIndex == this._nextIndex)
            {
                this.UpdateDisplayItems(true);
            }
            else
            {
                this.ActiveIndex = this._nextIndex;
            }
        }

        /// <summary>
        /// Finds the page nearest the current target offset, clamped to the usable range. It fails
        /// before the template, the size or the items are known.
        /// </summary>
        private bool TryGetDisplayIndex(out int index)
        {
            if (!this._isTemplateAvailable || !this._isSizeAvailable)
            {
                index = -1;
                return false;
            }
            if (this.Items == null)
            {
                index = -1;
                return false;
            }
            index = (int)Math.Round(Math.Max(0, Math.Min(this.AvailableItemCount - 1, -this._currentOffset / this.AvailableSize.Width)));
            return true;
        }


        //===============================================================
        private void ScrollToItem(int position, TimeSpan duration)
        {
            int displayIndex;
            if (!this.TryGetDisplayIndex(out displayIndex)) return;

            // Only neighbouring pages slide; a move of more than one page jumps without animation.
            // From page 0, going to 1 animates, while going to 3 jumps.
            if (Math.Abs(position - displayIndex) > 1)
            {
                this.ScrollToItem(position);
                return;
            }

            var to = -this.AvailableSize.Width * position;
            this._positionUpdatingAnimationX.KeyFrames[0].Value = this._currentOffset;
            this._positionUpdatingAnimationDisplayX.KeyFrames[0].Value = this._currentOffset;
            // PositionUpdating is entered without a transition, which pins the strip at the
            // current offset. Entering PositionDecided with transitions then animates From that
            // offset To the target, and the decided state holds the target afterwards.
            VisualStateManager.GoToState(this, "PositionUpdating", false);
            var time = new Duration(duration);
            this._positionDecidedTransitionAnimationX.Duration = time;
            this._positionDecidedTransitionAnimationDisplayX.Duration = time;
            this._positionDecidedTransitionAnimationX.From = this._currentOffset;
            this._positionDecidedTransitionAnimationDisplayX.From = this._currentOffset;
            this._positionDecidedTransitionAnimationX.To = to;
            this._positionDecidedTransitionAnimationDisplayX.To = to;
            this._positionDecidedAnimationX.KeyFrames[0].Value = to;
            this._positionDecidedAnimationDisplayX.KeyFrames[0].Value = to;
            // _currentOffset takes the target before the animation runs, so later scrolls and
            // drags start from where this one ends.
            this._currentOffset = to;
            VisualStateManager.GoToState(this, "PositionDecided", true);
        }
        /// <summary>
        /// Performs the same two-state switch with a zero-length transition and no transition use,
        /// placing the strip on the page at once.
        /// </summary>
        private void ScrollToItem(int position)
        {
            if (!this._isTemplateAvailable) return;
            if (!this._isSizeAvailable) return;
            var to = -this.AvailableSize.Width * position;
            this._positionUpdatingAnimationX.KeyFrames[0].Value = this._currentOffset;
            this._positionUpdatingAnimationDisplayX.KeyFrames[0].Value = this._currentOffset;
            VisualStateManager.GoToState(this, "PositionUpdating", false);
            this._positionDecidedTransitionAnimationX.Duration = new Duration(TimeSpan.Zero);
            this._positionDecidedTransitionAnimationDisplayX.Duration = new Duration(TimeSpan.Zero);
            this._positionDecidedTransitionAnimationX.From = this._currentOffset;
            this._positionDecidedTransitionAnimationDisplayX.From = this._currentOffset;
            this._positionDecidedTransitionAnimationX.To = to;
            this._positionDecidedTransitionAnimationDisplayX.To = to;
            this._positionDecidedAnimationX.KeyFrames[0].Value = to;
            this._positionDecidedAnimationDisplayX.KeyFrames[0].Value = to;
            this._currentOffset = to;
            VisualStateManager.GoToState(this, "PositionDecided", false);
        }

        /// <summary>
        /// Drags use this to follow the finger. Unlike ScrollToItem, it accepts any offset and does
        /// not require a known size.
        /// </summary>
        private void ScrollToOffset(double to)
        {
            if (!this._isTemplateAvailable) return;
            this._positionUpdatingAnimationX.KeyFrames[0].Value = this._currentOffset;
            this._positionUpdatingAnimationDisplayX.KeyFrames[0].Value = this._currentOffset;
            VisualStateManager.GoToState(this, "PositionUpdating", false);
            this._positionDecidedTransitionAnimationX.Duration = new Duration(TimeSpan.Zero);
            this._positionDecidedTransitionAnimationDisplayX.Duration = new Duration(TimeSpan.Zero);
            this._positionDecidedTransitionAnimationX.From = this._currentOffset;
            this._positionDecidedTransitionAnimationDisplayX.From = this._currentOffset;
            this._positionDecidedTransitionAnimationX.To = to;
            this._positionDecidedTransitionAnimationDisplayX.To = to;
            this._positionDecidedAnimationX.KeyFrames[0].Value = to;
            this._positionDecidedAnimationDisplayX.KeyFrames[0].Value = to;
            this._currentOffset = to;
            VisualStateManager.GoToState(this, "PositionDecided", false);
        }

        /// <summary>
        /// Re-applies ActiveIndex to the strip position. Negative indexes are ignored.
        /// </summary>
        private void UpdateDisplayItems(bool useTransition)
        {
            if (!this._isSizeAvailable || !this._isTemplateAvailable) return;
            var newIndex = this.ActiveIndex;
            if (newIndex < 0) return;
            if (useTransition)
            {
                // A 400 ms slide, used when the target page is a neighbour of the page in view.
                this.ScrollToItem(newIndex, TimeSpan.FromMilliseconds(400));
            }
            else
            {
                this.ScrollToItem(newIndex);
            }
        }
    }
}
