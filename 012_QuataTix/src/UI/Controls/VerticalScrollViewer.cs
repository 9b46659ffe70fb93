/*
 * Scrolls its content vertically by driving visual-state storyboards. Wheel and touch input add to
 * an Accumulator seeded with the current offset. During a drag, Report gives a damped overscroll
 * position; EndAccumulation clamps the result into range. ScrollToOffset writes from/to values
 * into animations taken from the template's PositioningStates group, then switches states to move
 * the content and scroll bar. Offsets are zero or negative, and the scroll bar uses their negation
 * clamped to [0, ScrollableHeight]. Measure and arrange keep ViewportHeight, ScrollableHeight and
 * ClipRect current and re-clamp the offset after layout changes.
 */
using System;
using System.Linq;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Animation;


namespace QuataTix.UI.Controls
{
	public sealed class VerticalScrollViewer : ContentControl
	{
		public static readonly DependencyProperty ClipRectProperty = DependencyProperty.Register("ClipRect",
			typeof(Rect), typeof(VerticalScrollViewer),
			new PropertyMetadata(default(Rect)));

		public static readonly DependencyProperty ScrollableHeightProperty = DependencyProperty.Register(
			"ScrollableHeight", typeof(double), typeof(VerticalScrollViewer),
			new PropertyMetadata(0d));

		public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty =
			DependencyProperty.Register("ComputedVerticalScrollBarVisibility", typeof(Visibility),
				typeof(VerticalScrollViewer), new PropertyMetadata(Visibility.Visible));

		public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register(
			"ViewportHeight", typeof(double), typeof(VerticalScrollViewer),
			new PropertyMetadata(0d));

		/// <summary>
		/// One accumulator serves wheel, touch and layout re-clamping; each use begins from
		/// _currentOffset.
		/// </summary>
		private readonly Accumulator _accumulator;
		private bool _inManipulation;
		/// <summary>
		/// Set by the first delta of a gesture so BeginAccumulation runs once per gesture;
		/// EndFlipping clears it.
		/// </summary>
		private bool _isManipulationHandled;
		private bool _isSizeAvailable;
		private bool _isTemplateAvailable;
		private DoubleAnimationUsingKeyFrames _positionDecidedAnimationV;
		private DoubleAnimation _positionDecidedTransitionAnimationV;
		private DoubleAnimationUsingKeyFrames _positionUpdatingAnimationV;

		private DoubleAnimationUsingKeyFrames _positionDecidedAnimationSb;
		private DoubleAnimation _positionDecidedTransitionAnimationSb;
		private DoubleAnimationUsingKeyFrames _positionUpdatingAnimationSb;


		private ContentPresenter _contentPresenter;
		/// <summary>
		/// Last target passed to ScrollToOffset. It is normally in [-ScrollableHeight, 0] but can
		/// briefly go outside during a drag overscroll.
		/// </summary>
		private double _currentOffset;

		public Rect ClipRect
		{
			get { return (Rect) GetValue(ClipRectProperty); }
			set { SetValue(ClipRectProperty, value); }
		}

		public double ScrollableHeight
		{
			get { return (double) GetValue(ScrollableHeightProperty); }
			private set { SetValue(ScrollableHeightProperty, value); }
		}

		public Visibility ComputedVerticalScrollBarVisibility
		{
			get { return (Visibility) GetValue(ComputedVerticalScrollBarVisibilityProperty); }
			private set { SetValue(ComputedVerticalScrollBarVisibilityProperty, value); }
		}

		public double ViewportHeight
		{
			get { return (double) GetValue(ViewportHeightProperty); }
			private set { SetValue(ViewportHeightProperty, value); }
		}

		public VerticalScrollViewer()
		{
			DefaultStyleKey = typeof(VerticalScrollViewer);
			_accumulator = new Accumulator();
		}

		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// The template needs "Root" with a PositioningStates group containing PositionUpdating
			// and PositionDecided states and a first transition. Each storyboard needs the content
			// animation at child 0 and the scroll-bar animation at child 1. A missing name throws
			// from the dictionary lookup, and a wrong animation type throws on the cast.
			var states =
				VisualStateManager.GetVisualStateGroups(GetTemplateChild("Root") as FrameworkElement)
					.ToDictionary(entry => entry.Name);
			var positionStates = states["PositioningStates"].States.ToDictionary(entry => entry.Name);
			var state = positionStates["PositionUpdating"];
			_positionUpdatingAnimationV = (DoubleAnimationUsingKeyFrames) state.Storyboard.Children[0];
			_positionUpdatingAnimationSb = (DoubleAnimationUsingKeyFrames)state.Storyboard.Children[1];

			var decidedState = positionStates["PositionDecided"];
			_positionDecidedAnimationV = (DoubleAnimationUsingKeyFrames) decidedState.Storyboard.Children[0];
			_positionDecidedAnimationSb = (DoubleAnimationUsingKeyFrames)decidedState.Storyboard.Children[1];

			var transition = states["PositioningStates"].Transitions[0];
			_positionDecidedTransitionAnimationV = (DoubleAnimation) transition.Storyboard.Children[0];
			_positionDecidedTransitionAnimationSb = (DoubleAnimation)transition.Storyboard.Children[1];
			_contentPresenter = GetTemplateChild("ContentPresenter") as ContentPresenter;
			_isTemplateAvailable = true;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			var result = base.ArrangeOverride(finalSize);
			bool layoutUpdated = false;

			// The 1e-10 tolerance keeps floating-point noise from counting as a layout change.
			if (Math.Abs(ClipRect.Width - result.Width) > 1e-10 ||
			    Math.Abs(ClipRect.Height - result.Height) > 1e-10)
			{
				layoutUpdated = true;
				ClipRect = new Rect(0, 0, result.Width, result.Height);
			}

			if (_contentPresenter != null)
			{
				// For example, content 1500 high in a 600 viewport gives 900; content shorter than
				// the viewport gives 0.
				var scrollableHeight = Math.Max(0, _contentPresenter.ActualHeight - ViewportHeight);
				if (Math.Abs(scrollableHeight - ScrollableHeight) > 1e-10)
				{
					layoutUpdated = true;
					ScrollableHeight = scrollableHeight;
				}

				if (layoutUpdated)
				{
					// Begin followed directly by End re-clamps without input. Example: offset
					// -900, content shrinks to 1000 in a 600 viewport, the lower bound becomes
					// -400, and the view jumps to -400 without animation.
					_accumulator.BeginAccumulation(_currentOffset);
					var toOffset = _accumulator.EndAccumulation(_contentPresenter.ActualHeight, ViewportHeight);
					ScrollToOffset(toOffset);
				}
			}

			return result;
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			if (Math2D.IsNaNOrInfinity(availableSize.Width) || Math2D.IsNaNOrInfinity(availableSize.Height))
			{
				// An unconstrained axis marks the size unavailable and keeps the previous
				// ViewportHeight.
				_isSizeAvailable = false;
			}
			else
			{
				// Only a change after the first valid measure remeasures the content root.
				if (_isSizeAvailable && Math.Abs(ViewportHeight - availableSize.Height) > 1e-10)
				{
					if (ContentTemplateRoot != null)
						ContentTemplateRoot.InvalidateMeasure();
				}
				ViewportHeight = availableSize.Height;
				_isSizeAvailable = true;
			}

			return base.MeasureOverride(availableSize);
		}

		protected override void OnPointerWheelChanged(PointerRoutedEventArgs e)
		{
			base.OnPointerWheelChanged(e);
			if (e.Handled)
				return;

			if (_contentPresenter == null)
				return;

			var currentPoint = e.GetCurrentPoint(this);
			_accumulator.BeginAccumulation(_currentOffset);
			// The delta is added as is. For example, offset -300 plus a wheel delta of 120 gives
			// -180, which moves toward the top and is animated over 733 ms.
			_accumulator.Accumulate(currentPoint.Properties.MouseWheelDelta);
			var toOffset = _accumulator.EndAccumulation(_contentPresenter.ActualHeight, ViewportHeight);
			ScrollToOffset(toOffset, TimeSpan.FromMilliseconds(733));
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
				return;
			if (!_inManipulation || _contentPresenter == null)
				return;

			if (!_isManipulationHandled)
			{
				_isManipulationHandled = true;
				_accumulator.BeginAccumulation(_currentOffset);
			}
			_accumulator.Accumulate(e.Delta.Translation.Y);
			// The 0.1 factor shows only a tenth of any overflow. With content 1000 and viewport
			// 600 (range -400..0), a value of 50 gives 5 and a value of -450 gives -405.
			var to = _accumulator.Report(_contentPresenter.ActualHeight, ViewportHeight, 0.1);
			ScrollToOffset(to);

			if (e.IsInertial)
			{
				// During inertia past a bound, mostly vertical velocity completes the
				// manipulation; otherwise the view settles at once through EndFlipping.
				if (_accumulator.IsLimitOver(_contentPresenter.ActualHeight, ViewportHeight))
				{
					if (Math.Abs(e.Velocities.Linear.X) < Math.Abs(e.Velocities.Linear.Y))
						e.Complete();
					else
						EndFlipping();
				}
			}
		}

		protected override void OnManipulationCompleted(ManipulationCompletedRoutedEventArgs e)
		{
			base.OnManipulationCompleted(e);
			if (e.Handled)
				return;

			EndFlipping();
		}

		/// <summary>
		/// The flags make repeated calls within one gesture no-ops; only a gesture that accumulated
		/// settles, animating to the clamped offset.
		/// </summary>
		private void EndFlipping()
		{
			if (!_inManipulation)
				return;
			_inManipulation = false;

			if (!_isManipulationHandled)
				return;
			_isManipulationHandled = false;

			if (_contentPresenter == null)
				return;

			var toOffset = _accumulator.EndAccumulation(_contentPresenter.ActualHeight, ViewportHeight);
			ScrollToOffset(toOffset, TimeSpan.FromMilliseconds(733));
		}

		private void ScrollToOffset(double to, bool useTransition, TimeSpan duration)
		{
			// Before the template is applied the call is ignored and _currentOffset keeps its old
			// value.
			if (!_isTemplateAvailable)
				return;

			// PositionUpdating first snaps both animations to the current position without a
			// transition, and PositionDecided then moves from there. The scroll-bar value is
			// -offset clamped, so an offset of -405 with a scrollable height of 400 gives 400.
			_positionUpdatingAnimationV.KeyFrames[0].Value = _currentOffset;
			var from = Math.Max(0, Math.Min(ScrollableHeight, -_currentOffset));
			var toScrollBar = Math.Max(0, Math.Min(ScrollableHeight, -to));
			_positionUpdatingAnimationSb.KeyFrames[0].Value = from;
			VisualStateManager.GoToState(this, "PositionUpdating", false);

			_positionDecidedTransitionAnimationV.Duration = new Duration(duration);
			_positionDecidedTransitionAnimationV.From = _currentOffset;
			_positionDecidedTransitionAnimationV.To = to;
			_positionDecidedAnimationV.KeyFrames[0].Value = to;

			_positionDecidedTransitionAnimationSb.Duration = new Duration(duration);
			_positionDecidedTransitionAnimationSb.From = from;
			_positionDecidedTransitionAnimationSb.To = toScrollBar;
			_positionDecidedAnimationSb.KeyFrames[0].Value = toScrollBar;

			_currentOffset = to;
			VisualStateManager.GoToState(this, "PositionDecided", useTransition);
		}

		private void ScrollToOffset(double to, TimeSpan duration)
		{
			ScrollToOffset(to, true, duration);
		}

		private void ScrollToOffset(double to)
		{
			// Jumps straight to the target with no transition.
			ScrollToOffset(to, false, TimeSpan.Zero);
		}

		private sealed class Accumulator
		{
			private double _value;

			public bool IsLimitOver(double areaSize, double itemSize)
			{
				// When content is shorter than the viewport the minimum is positive, so every
				// value counts as over the limit.
				var minimum = -(areaSize - itemSize);
				if (_value < minimum)
					return true;
				if (_value > 0)
					return true;
				return false;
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
				// limited is the value clamped to [min(0, -(area - item)), 0]; floating is the
				// overflow beyond that range, scaled by overScale.
				var limited = Math.Max(Math.Min(0, -(areaSize - itemSize)), Math.Min(0, _value));
				var floating = _value - limited;
				return limited + (floating*overScale);
			}

			public double EndAccumulation(double areaSize, double itemSize)
			{
				// For example, with content 1000 and viewport 600, -450 gives -400 and 30 gives 0.
				// Content shorter than the viewport always gives 0.
				return Math.Max(Math.Min(0, -(areaSize - itemSize)), Math.Min(0, _value));
			}
		}
	}
}
