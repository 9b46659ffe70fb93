/*
 * Scrolls a single piece of content vertically by feeding offsets into its template's visual-state
 * animations rather than moving the content directly. MeasureOverride records the available height
 * as ViewportHeight. ArrangeOverride derives ClipRect and ScrollableHeight, and re-clamps the
 * offset when either changes. Mouse wheel and touch manipulation both start the private
 * Accumulator from _currentOffset, add their deltas and take back a clamped offset, which
 * ScrollToOffset turns into storyboard values. Offsets are zero at the top and grow more negative
 * as content moves up, down to the negative of content height minus viewport height. Nothing
 * animates until OnApplyTemplate has found the PositioningStates animations.
 */
using System;
using System.Linq;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.UI.Lite
{
    public sealed class VerticalScrollViewer : ContentControl
    {
        public static readonly DependencyProperty ClipRectProperty = DependencyProperty.Register(
            "ClipRect", typeof(Rect), typeof(VerticalScrollViewer), new PropertyMetadata(default(Rect)));

        public Rect ClipRect
        {
            get { return (Rect)GetValue(ClipRectProperty); }
            set { SetValue(ClipRectProperty, value); }
        }

        public static readonly DependencyProperty ScrollableHeightProperty = DependencyProperty.Register(
            "ScrollableHeight", typeof(double), typeof(VerticalScrollViewer), new PropertyMetadata(0.0));

        /// <summary>
        /// Distance the content can move: content height minus ViewportHeight, floored at 0 and
        /// recomputed on every arrange; it also bounds the scroll-bar values in ScrollToOffset.
        /// </summary>
        public double ScrollableHeight
        {
            get { return (double)GetValue(ScrollableHeightProperty); }
            private set { SetValue(ScrollableHeightProperty, value); }
        }

        public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty = DependencyProperty.Register(
            "ComputedVerticalScrollBarVisibility", typeof(Visibility), typeof(VerticalScrollViewer), new PropertyMetadata(default(Visibility)));

        public Visibility ComputedVerticalScrollBarVisibility
        {
            get { return (Visibility)GetValue(ComputedVerticalScrollBarVisibilityProperty); }
            private set { SetValue(ComputedVerticalScrollBarVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register(
            "ViewportHeight", typeof(double), typeof(VerticalScrollViewer), new PropertyMetadata(0.0));

        /// <summary>
        /// Set from the height passed to MeasureOverride, not from the arranged size, and left
        /// unchanged when that height is NaN or infinite.
        /// </summary>
        public double ViewportHeight
        {
            get { return (double)GetValue(ViewportHeightProperty); }
            private set { SetValue(ViewportHeightProperty, value); }
        }

        /// <summary>
        /// Shared by wheel, touch and layout handling; each path starts it from _currentOffset with
        /// BeginAccumulation before adding deltas.
        /// </summary>
        private readonly Accumulator _accumulator;
        private bool _inManipulation;
        /// <summary>
        /// True once the current gesture has delivered a delta, so BeginAccumulation runs only on
        /// the first delta and EndFlipping only snaps back after something moved.
        /// </summary>
        private bool _isManipulationHandled;
        private bool _isSizeAvailable;
        private bool _isTemplateAvailable;
        private DoubleAnimationUsingKeyFrames _positionDecidedAnimationV, _positionUpdatingAnimationV;
        private DoubleAnimationUsingKeyFrames _positionDecidedAnimationSb;
        private DoubleAnimation _positionDecidedTransitionAnimationV, _positionDecidedTransitionAnimationSb;
        private DoubleAnimationUsingKeyFrames _positionUpdatingAnimationSb;
        private ContentPresenter _contentPresenter;
        /// <summary>
        /// Last offset handed to ScrollToOffset, and the starting point of every new accumulation.
        /// </summary>
        private double _currentOffset;

        public VerticalScrollViewer()
        {
            DefaultStyleKey = typeof(VerticalScrollViewer);
            _accumulator = new Accumulator();
        }

        /// <summary>
        /// Requires a template whose Root element holds a PositioningStates group with states
        /// PositionUpdating and PositionDecided and at least one transition, each storyboard having
        /// two animations in the order read below; a missing name throws from the dictionary
        /// lookup, and a wrong type or count throws from the casts or indexing.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var root = GetTemplateChild("Root") as FrameworkElement;
            var groups = VisualStateManager.GetVisualStateGroups(root).ToDictionary(entry => entry.Name);
            var stateGroup = groups["PositioningStates"];
            var states = stateGroup.States.ToDictionary(entry => entry.Name);

            var positionUpdating = states["PositionUpdating"];
            _positionUpdatingAnimationV = (DoubleAnimationUsingKeyFrames)positionUpdating.Storyboard.Children[0];
            _positionUpdatingAnimationSb = (DoubleAnimationUsingKeyFrames)positionUpdating.Storyboard.Children[1];

            var positionDecided = states["PositionDecided"];
            _positionDecidedAnimationV = (DoubleAnimationUsingKeyFrames)positionDecided.Storyboard.Children[0];
            _positionDecidedAnimationSb = (DoubleAnimationUsingKeyFrames)positionDecided.Storyboard.Children[1];

            var positionDecidedTransition = stateGroup.Transitions[0];
            _positionDecidedTransitionAnimationV = (DoubleAnimation)positionDecidedTransition.Storyboard.Children[0];
            _positionDecidedTransitionAnimationSb = (DoubleAnimation)positionDecidedTransition.Storyboard.Children[1];

            _contentPresenter = GetTemplateChild("ContentPresenter") as ContentPresenter;
            _isTemplateAvailable = true;
        }

        protected override Windows.Foundation.Size ArrangeOverride(Windows.Foundation.Size finalSize)
        {
            // Standard Arrange the layout
            Windows.Foundation.Size result = base.ArrangeOverride(finalSize);

            // Updating the clipping area or content rectangle
            var isSizeChanged = false;
            // Sizes are compared with a 1E-10 tolerance so tiny floating-point differences do not
            // count as a change and retrigger the re-clamp below.
            if (Math.Abs(this.ClipRect.Width - result.Width) > 1E-10 ||
                Math.Abs(this.ClipRect.Height - result.Height) > 1E-10)
            {
                isSizeChanged = true;
                this.ClipRect = new Windows.Foundation.Rect(0, 0, result.Width, result.Height);
            }

            // Updating receiving scrolled area length
            if (_contentPresenter != null)
            {
                // Example: content 1000 high in a 400 viewport gives 600, while content 300 high
                // gives 0, not -100.
                var scrollableHeight = Math.Max(0, _contentPresenter.ActualHeight - this.ViewportHeight);
                if (Math.Abs(scrollableHeight - this.ScrollableHeight) > 1E-10)
                {
                    isSizeChanged = true;
                    this.ScrollableHeight = scrollableHeight;
                }

                if (isSizeChanged)
                {
                    // A zero-delta accumulation only clamps the current offset to the new range,
                    // e.g. -600 becomes -300 after the scrollable height shrinks to 300, and the
                    // jump is applied without a transition.
                    _accumulator.BeginAccumulation(_currentOffset);
                    var adjusted = _accumulator.EndAccumulation(_contentPresenter.ActualHeight, this.ViewportHeight);
                    this.ScrollToOffset(adjusted);
                }
            }

            return result;
        }

        protected override Windows.Foundation.Size MeasureOverride(Windows.Foundation.Size availableSize)
        {
            // Standard Measurement on the layout
            if (Math2D.IsNaNOrInfinity(availableSize.Width) || Math2D.IsNaNOrInfinity(availableSize.Height))
            {
                _isSizeAvailable = false;
            }
            else
            {
                // When a previously valid viewport height changes, the content's template root is
                // asked to measure again against the new height.
                if (_isSizeAvailable && Math.Abs(this.ViewportHeight - availableSize.Height) > 1E-10 && this.ContentTemplateRoot != null)
                {
                    this.ContentTemplateRoot.InvalidateMeasure();
                }
                this.ViewportHeight = availableSize.Height;
                _isSizeAvailable = true;
            }

            return base.MeasureOverride(availableSize);
        }

        protected override void OnPointerWheelChanged(PointerRoutedEventArgs e)
        {
            base.OnPointerWheelChanged(e);

            if (e.Handled)
            {
                return;
            }

            if (_contentPresenter == null)
            {
                return;
            }

            var point = e.GetCurrentPoint(this);

            _accumulator.BeginAccumulation(_currentOffset);
            // MouseWheelDelta is added as-is, so a positive delta moves toward the top: from -300
            // a delta of 120 gives -180, clamped to the valid range and animated over 733 ms.
            _accumulator.Accumulate(point.Properties.MouseWheelDelta);
            var to = _accumulator.EndAccumulation(_contentPresenter.ActualHeight, this.ViewportHeight);
            this.ScrollToOffset(to, TimeSpan.FromMilliseconds(733.0));
        }

        protected override void OnManipulationStarted(ManipulationStartedRoutedEventArgs e)
        {
            base.OnManipulationStarted(e);

            _inManipulation = true;
        }

        protected override void OnManipulationDelta(ManipulationDeltaRoutedEventArgs e)
        {
            base.OnManipulationDelta(e);

            if (e.Handled)
            {
                return;
            }

            if (!_inManipulation || _contentPresenter == null)
            {
                return;
            }

            if (!_isManipulationHandled)
            {
                _isManipulationHandled = true;
                _accumulator.BeginAccumulation(_currentOffset);
            }

            _accumulator.Accumulate(e.Delta.Translation.Y);
            // While dragging, movement past either end is scaled to 10%: with a bound of -600, an
            // accumulated -700 reports -610 and +50 reports 5.
            var to = _accumulator.Report(_contentPresenter.ActualHeight, this.ViewportHeight, 0.1);
            this.ScrollToOffset(to);

            // Once inertia carries the content past a limit, a mostly vertical motion is ended
            // with Complete and reaches EndFlipping through OnManipulationCompleted; otherwise
            // EndFlipping snaps back at once.
            if (e.IsInertial && _accumulator.IsLimitOver(_contentPresenter.ActualHeight, this.ViewportHeight))
            {
                if (Math.Abs(e.Velocities.Linear.X) < Math.Abs(e.Velocities.Linear.Y))
                {
                    e.Complete();
                }
                else
                {
                    this.EndFlipping();
                }
            }
        }

        protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
        {
            base.OnManipulationCompleted(e);

            if (e.Handled)
            {
                return;
            }

            this.EndFlipping();
        }

        /// <summary>
        /// Reached from both OnManipulationDelta and OnManipulationCompleted; clearing
        /// _inManipulation first makes the second call return early, and the final offset is
        /// clamped with no overshoot and animated over 733 ms.
        /// </summary>
        private void EndFlipping()
        {
            if (!_inManipulation)
            {
                return;
            }
            _inManipulation = false;

            if (!_isManipulationHandled)
            {
                return;
            }
            _isManipulationHandled = false;

            if (_contentPresenter == null)
            {
                return;
            }

            var to = _accumulator.EndAccumulation(_contentPresenter.ActualHeight, this.ViewportHeight);
            this.ScrollToOffset(to, TimeSpan.FromMilliseconds(733.0));
        }

        /// <summary>
        /// Does nothing before OnApplyTemplate. PositionUpdating is entered first with its key
        /// frames pinned to the current offset, so the following GoToState to PositionDecided is
        /// always a real state change and its storyboards restart with the new From and To values.
        /// </summary>
        private void ScrollToOffset(double to, bool useTransition, TimeSpan duration)
        {
            if (!_isTemplateAvailable)
            {
                return;
            }

            _positionUpdatingAnimationV.KeyFrames[0].Value = _currentOffset;
            // The scroll-bar values are the negated offsets clamped to 0..ScrollableHeight, e.g.
            // offset -250 with ScrollableHeight 600 gives 250, and a +5 overshoot gives 0.
            var fromSbValue = Math.Max(0, Math.Min(this.ScrollableHeight, -_currentOffset));
            var toSbValue = Math.Max(0, Math.Min(this.ScrollableHeight, -to));
            _positionUpdatingAnimationSb.KeyFrames[0].Value = fromSbValue;
            VisualStateManager.GoToState(this, "PositionUpdating", false);

            _positionDecidedTransitionAnimationV.Duration = duration;
            _positionDecidedTransitionAnimationV.From = _currentOffset;
            _positionDecidedTransitionAnimationV.To = to;

            _positionDecidedAnimationV.KeyFrames[0].Value = to;

            _positionDecidedTransitionAnimationSb.Duration = duration;
            _positionDecidedTransitionAnimationSb.From = fromSbValue;
            _positionDecidedTransitionAnimationSb.To = toSbValue;

            _positionDecidedAnimationSb.KeyFrames[0].Value = toSbValue;

            // Updated before the state change so any later call starts from the target, even while
            // the transition is still running.
            _currentOffset = to;
            VisualStateManager.GoToState(this, "PositionDecided", useTransition);
        }

        private void ScrollToOffset(double to, TimeSpan duration)
        {
            this.ScrollToOffset(to, true, duration);
        }

        private void ScrollToOffset(double to)
        {
            this.ScrollToOffset(to, false, TimeSpan.Zero);
        }

        /// <summary>
        /// Holds one running offset: BeginAccumulation sets it, Accumulate adds to it, and Report
        /// or EndAccumulation read it back clamped without changing it.
        /// </summary>
        private sealed class Accumulator
        {
            private double _value;

            public bool IsLimitOver(double areaSize, double itemSize)
            {
                var minValue = -(areaSize - itemSize);
                return _value < minValue || _value > 0;
            }

            public void BeginAccumulation(double value)
            {
                _value = value;
            }

            public void Accumulate(double value)
            {
                _value += value;
            }

            public double Report(double areaSize, double itemSize, double overScale = 0)
            {
                // The lower bound is -(areaSize - itemSize) but never above 0, so content shorter
                // than the viewport stays pinned at 0.
                var min = Math.Max(Math.Min(0, -(areaSize - itemSize)), Math.Min(0, _value));
                var rel = _value - min;
                return min + rel * overScale;
            }

            public double EndAccumulation(double areaSize, double itemSize)
            {
                // Same clamp as Report without overshoot: with a bound of -600, -700 becomes -600,
                // 50 becomes 0, and -200 is left as is.
                var min = Math.Max(Math.Min(0, -(areaSize - itemSize)), Math.Min(0, _value));
                return min;
            }
        }
    }
}
