/*
 * A templated control that slides its content in from, or out to, one edge by animating a
 * TranslateTransform from its template. Changing IsVisibleContent, directly or through
 * ToggleVisibleContentCommand, calls UpdateVisiility. That method either snaps the visibility at
 * once or queues an edge animation on the dispatcher. The storyboard's Completed handler then
 * finishes the transition. VisibleState moves through Hidden, Showing, Shown and Hiding, and each
 * change is passed to NotifyVisibleStateCommand. VisibleLength reports the width or height the
 * content takes along the placement axis. The template must be applied before anything animates,
 * and a size must be known before VisibleLength changes.
 */
using System;
using System.Windows.Input;
using DravoNia.Foundation;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace DravoNia.UI.Lite
{
	[ContentProperty(Name = "Content")]
	public sealed class EdgeInOutPanel : Control
	{
		private Storyboard _verticalEdgeStoryboard;
		private DoubleAnimation _verticalEdgeAnimation;
		private TranslateTransform _edgeTranslate;
		/// <summary>
		/// The last visibility the panel acted on. The edge methods compare it with
		/// IsVisibleContent, so a request that matches the current state starts no animation.
		/// </summary>
		private bool _prevIsVisibleContent;
		/// <summary>
		/// A generation counter for queued dispatcher work. Each queued callback captures it, runs
		/// only if it still matches, and then increments it. If two requests queue with the
		/// captured value 5, the first runs and sets 6, and the second sees 5 ≠ 6 and returns.
		/// </summary>
		private long _syncCount;
		/// <summary>
		/// Set only at the end of OnApplyTemplate. Until then UpdateVisiility and
		/// UpdateVisibleLength do nothing.
		/// </summary>
		private bool _isTemplateAvailable;
		/// <summary>
		/// Set by the first SizeChanged event, so VisibleLength is never computed from a size the
		/// layout has not produced yet.
		/// </summary>
		private bool _isSizeAvailable;
		private Storyboard _horizontalEdgeStoryboard;
		private DoubleAnimation _horizontalEdgeAnimation;
		/// <summary>
		/// The template must supply a FrameworkElement named RootPanel. SyncVisibility, the edge
		/// methods and OnStoryboardCompleted use it directly.
		/// </summary>
		private FrameworkElement _rootPanel;

		public static readonly DependencyProperty IsDesignTimeVisibleProperty =
			DependencyProperty.Register("IsDesignTimeVisible",
				typeof(bool), typeof(EdgeInOutPanel), new PropertyMetadata(
					false, OnIsDesignTimeVisiblePropertyChanged));

		private static void OnIsDesignTimeVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Outside the designer this property has no effect.
			if (!DesignMode.DesignModeEnabled)
			{
				return;
			}
			if (e.NewValue == null)
			{
				return;
			}
			var isVisible = (bool)e.NewValue;
			var was = (bool?)e.OldValue;
			// The old value is compared as a nullable bool, so an unchanged value causes no
			// refresh.
			if (isVisible == was)
			{
				return;
			}
			(d as EdgeInOutPanel)?.UpdateVisiility();
		}

		public bool IsDesignTimeVisible
		{
			get { return (bool)GetValue(IsDesignTimeVisibleProperty); }
			set { SetValue(IsDesignTimeVisibleProperty, value); }
		}

		public static readonly DependencyProperty ContentProperty =
			DependencyProperty.Register("Content",
				typeof(object), typeof(EdgeInOutPanel), new PropertyMetadata(
					null));

		public object Content
		{
			get { return GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		public static readonly DependencyProperty IsVisibleContentProperty =
			DependencyProperty.Register("IsVisibleContent",
				typeof(bool), typeof(EdgeInOutPanel), new PropertyMetadata(
					false, OnIsVisibleContentPropertyChanged));

		private static void OnIsVisibleContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				return;
			}
			var isVisible = (bool)e.NewValue;
			// Because the old value is read as a nullable bool, a missing old value never counts
			// as equal, and a real change always reaches OnIsVisibleContentChanged.
			var was = (bool?)e.OldValue;
			if (isVisible == was)
			{
				return;
			}
			(d as EdgeInOutPanel)?.OnIsVisibleContentChanged();
		}

		public bool IsVisibleContent
		{
			get { return (bool)GetValue(IsVisibleContentProperty); }
			set { SetValue(IsVisibleContentProperty, value); }
		}

		public static readonly DependencyProperty IsAnimationSuspendedProperty =
			DependencyProperty.Register("IsAnimationSuspended",
				typeof(bool), typeof(EdgeInOutPanel), new PropertyMetadata(
					false));

		public bool IsAnimationSuspended
		{
			get { return (bool)GetValue(IsAnimationSuspendedProperty); }
			set { SetValue(IsAnimationSuspendedProperty, value); }
		}

		public static readonly DependencyProperty PlacementProperty =
			DependencyProperty.Register("Placement",
				typeof(EdgeInOutPlacement), typeof(EdgeInOutPanel), new PropertyMetadata(
					EdgeInOutPlacement.Top));

		public EdgeInOutPlacement Placement
		{
			get { return (EdgeInOutPlacement)GetValue(PlacementProperty); }
			set { SetValue(PlacementProperty, value); }
		}

		public static readonly DependencyProperty ReverseOutProperty =
			DependencyProperty.Register("ReverseOut",
				typeof(bool), typeof(EdgeInOutPanel), new PropertyMetadata(
					false));

		public bool ReverseOut
		{
			get { return (bool)GetValue(ReverseOutProperty); }
			set { SetValue(ReverseOutProperty, value); }
		}

		public static readonly DependencyProperty VisibleLengthProperty =
			DependencyProperty.Register("VisibleLength",
				typeof(double), typeof(EdgeInOutPanel), new PropertyMetadata(
					0d));

		public double VisibleLength
		{
			get { return (double)GetValue(VisibleLengthProperty); }
			// The setter is private because VisibleLength is computed only by UpdateVisibleLength.
			private set { SetValue(VisibleLengthProperty, value); }
		}

		public static readonly DependencyProperty VisibleStateProperty =
			DependencyProperty.Register("VisibleState",
				typeof(VisibleState), typeof(EdgeInOutPanel), new PropertyMetadata(
					VisibleState.Hidden, OnVisibleStatePropertyChanged));

		private static void OnVisibleStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as EdgeInOutPanel)?.OnVisibleStateChanged();
		}

		private void OnVisibleStateChanged()
		{
			// The command receives the new state as its parameter and is called without checking
			// CanExecute.
			NotifyVisibleStateCommand?.Execute(VisibleState);
		}

		public VisibleState VisibleState
		{
			get { return (VisibleState)GetValue(VisibleStateProperty); }
			private set { SetValue(VisibleStateProperty, value); }
		}

		public static readonly DependencyProperty NotifyVisibleStateCommandProperty =
			DependencyProperty.Register("NotifyVisibleStateCommand",
				typeof(ICommand), typeof(EdgeInOutPanel), new PropertyMetadata(
					null));

		public ICommand NotifyVisibleStateCommand
		{
			get { return (ICommand)GetValue(NotifyVisibleStateCommandProperty); }
			set { SetValue(NotifyVisibleStateCommandProperty, value); }
		}

		public static readonly DependencyProperty EdgeInOutDurationProperty =
			DependencyProperty.Register("EdgeInOutDuration",
				typeof(Duration), typeof(EdgeInOutPanel), new PropertyMetadata(
					new Duration(TimeSpan.FromMilliseconds(240d))));

		public Duration EdgeInOutDuration
		{
			get { return (Duration)GetValue(EdgeInOutDurationProperty); }
			set { SetValue(EdgeInOutDurationProperty, value); }
		}

		public ICommand ToggleVisibleContentCommand { get; private set; }

		public EdgeInOutPanel()
		{
			DefaultStyleKey = typeof(EdgeInOutPanel);
			// The command flips IsVisibleContent, which then goes through the same change callback
			// as a direct set.
			ToggleVisibleContentCommand = UnsafeCommandFactory.FromSyncHandler(new ProcessState(), ToggleVisibleContent);
			SizeChanged += EdgeInOutPanel_SizeChanged;
		}

		private void EdgeInOutPanel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The flag is set before the update so that this first size can fill in VisibleLength.
			_isSizeAvailable = true;
			UpdateVisibleLength(e.NewSize);
		}

		private void ToggleVisibleContent()
		{
			IsVisibleContent = !IsVisibleContent;
		}

		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_rootPanel = (FrameworkElement)GetTemplateChild("RootPanel");
			_verticalEdgeStoryboard = GetTemplateChild("VerticalEdgeStoryboard") as Storyboard;
			// The first child of each storyboard is the animation whose From and To the edge
			// methods rewrite. It is null if the storyboard part is missing.
			_verticalEdgeAnimation = _verticalEdgeStoryboard?.Children[0] as DoubleAnimation;
			_horizontalEdgeStoryboard = GetTemplateChild("HorizontalEdgeStoryboard") as Storyboard;
			_horizontalEdgeAnimation = _horizontalEdgeStoryboard?.Children[0] as DoubleAnimation;
			_edgeTranslate = GetTemplateChild("EdgeTranslate") as TranslateTransform;
			if (_verticalEdgeStoryboard != null)
			{
				_verticalEdgeStoryboard.Completed += OnStoryboardCompleted;
			}
			if (_horizontalEdgeStoryboard != null)
			{
				_horizontalEdgeStoryboard.Completed += OnStoryboardCompleted;
			}
			// Snaps to the current IsVisibleContent without animating and sets
			// _prevIsVisibleContent. Because the flag below is still false, a template change
			// never animates.
			SyncVisibility();
			_isTemplateAvailable = true;
			// The template flag is set first, because UpdateVisibleLength returns early without
			// it.
			UpdateVisibleLength(RenderSize);
		}

		private void OnIsVisibleContentChanged()
		{
			UpdateVisiility();
		}

		private async void UpdateVisiility()
		{
			if (!_isTemplateAvailable)
			{
				return;
			}
			// In design mode, while animation is suspended, or when there is no edge, the state is
			// applied at once and no storyboard runs.
			if (DesignMode.DesignModeEnabled || IsAnimationSuspended ||
				Placement == EdgeInOutPlacement.None)
			{
				SyncVisibility();
				UpdateVisibleLength(RenderSize);
				return;
			}
			var syncCount = _syncCount;
			// The work is queued on the UI dispatcher. The callback reads IsVisibleContent when it
			// runs, so a burst of toggles ends in the latest value.
			await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
			{
				if (syncCount != _syncCount)
				{
					return;
				}
				// Showing always uses the placement edge. Hiding uses the opposite edge only when
				// ReverseOut is set. For example, with Top and ReverseOut, hiding calls
				// UpdateBottomEdge, and the content leaves downward.
				if (IsVisibleContent || (!ReverseOut))
				{
					switch (Placement)
					{
						case EdgeInOutPlacement.Left:
							UpdateLeftEdge();
							break;
						case EdgeInOutPlacement.Top:
							UpdateTopEdge();
							break;
						case EdgeInOutPlacement.Right:
							UpdateRightEdge();
							break;
						case EdgeInOutPlacement.Bottom:
							UpdateBottomEdge();
							break;
						default:
							// Placement None returns earlier, so only values outside the enum
							// reach this case.
							throw new ArgumentOutOfRangeException();
					}
				}
				else
				{
					switch (Placement)
					{
						case EdgeInOutPlacement.Left:
							UpdateRightEdge();
							break;
						case EdgeInOutPlacement.Top:
							UpdateBottomEdge();
							break;
						case EdgeInOutPlacement.Right:
							UpdateLeftEdge();
							break;
						case EdgeInOutPlacement.Bottom:
							UpdateTopEdge();
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
				// Incrementing here makes any callback queued under the same count skip.
				_syncCount++;
			});
		}

		/// <summary>
		/// Slides along Y from below. With ActualHeight 200, showing starts at Y = 200 and animates
		/// to 0, and hiding goes from 0 to 200.
		/// </summary>
		private void UpdateBottomEdge()
		{
			var isAnimating = false;
			if (_prevIsVisibleContent != IsVisibleContent)
			{
				if (IsVisibleContent)
				{
					VisibleState = VisibleState.Showing;
					_rootPanel.Visibility = Visibility.Visible;
					// A collapsed panel has no measured size. Forcing layout after making it
					// visible gives ActualHeight the offset it needs.
					UpdateLayout();
					// The transform is placed at the start offset before Begin, so no frame shows
					// the content already in place.
					_edgeTranslate.Y = ActualHeight;
					_verticalEdgeAnimation.From = ActualHeight;
					_verticalEdgeAnimation.To = 0.0;
				}
				else
				{
					VisibleState = VisibleState.Hiding;
					_edgeTranslate.Y = 0.0;
					_verticalEdgeAnimation.From = 0.0;
					_verticalEdgeAnimation.To = ActualHeight;
				}
				_prevIsVisibleContent = IsVisibleContent;
				isAnimating = true;
			}
			if (isAnimating)
			{
				// VisibleLength changes when the animation starts: it becomes the full height when
				// showing and 0 when hiding.
				UpdateVisibleLength(RenderSize);
				_verticalEdgeStoryboard.Begin();
			}
		}

		/// <summary>
		/// Mirrors UpdateBottomEdge on X. Content enters from +ActualWidth and leaves toward it.
		/// </summary>
		private void UpdateRightEdge()
		{
			var isAnimating = false;
			if (_prevIsVisibleContent != IsVisibleContent)
			{
				if (IsVisibleContent)
				{
					VisibleState = VisibleState.Showing;
					_rootPanel.Visibility = Visibility.Visible;
					UpdateLayout();
					_edgeTranslate.X = ActualWidth;
					_horizontalEdgeAnimation.From = ActualWidth;
					_horizontalEdgeAnimation.To = 0.0;
				}
				else
				{
					VisibleState = VisibleState.Hiding;
					_edgeTranslate.X = 0.0;
					_horizontalEdgeAnimation.From = 0.0;
					_horizontalEdgeAnimation.To = ActualWidth;
				}
				_prevIsVisibleContent = IsVisibleContent;
				isAnimating = true;
			}
			if (isAnimating)
			{
				UpdateVisibleLength(RenderSize);
				_horizontalEdgeStoryboard.Begin();
			}
		}

		/// <summary>
		/// Uses negative X offsets. With ActualWidth 300, showing animates from -300 to 0.
		/// </summary>
		private void UpdateLeftEdge()
		{
			var isAnimating = false;
			if (_prevIsVisibleContent != IsVisibleContent)
			{
				if (IsVisibleContent)
				{
					VisibleState = VisibleState.Showing;
					_rootPanel.Visibility = Visibility.Visible;
					UpdateLayout();
					_edgeTranslate.X = -ActualWidth;
					_horizontalEdgeAnimation.From = -ActualWidth;
					_horizontalEdgeAnimation.To = 0.0;
				}
				else
				{
					VisibleState = VisibleState.Hiding;
					_edgeTranslate.X = 0.0;
					_horizontalEdgeAnimation.From = 0.0;
					_horizontalEdgeAnimation.To = -ActualWidth;
				}
				_prevIsVisibleContent = IsVisibleContent;
				isAnimating = true;
			}
			if (isAnimating)
			{
				UpdateVisibleLength(RenderSize);
				_horizontalEdgeStoryboard.Begin();
			}
		}

		/// <summary>
		/// Uses negative Y offsets, so the content moves in from above and leaves upward.
		/// </summary>
		private void UpdateTopEdge()
		{
			var isAnimating = false;
			if (_prevIsVisibleContent != IsVisibleContent)
			{
				if (IsVisibleContent)
				{
					VisibleState = VisibleState.Showing;
					_rootPanel.Visibility = Visibility.Visible;
					UpdateLayout();
					_edgeTranslate.Y = -ActualHeight;
					_verticalEdgeAnimation.From = -ActualHeight;
					_verticalEdgeAnimation.To = 0.0;
				}
				else
				{
					VisibleState = VisibleState.Hiding;
					_edgeTranslate.Y = 0.0;
					_verticalEdgeAnimation.From = 0.0;
					_verticalEdgeAnimation.To = -ActualHeight;
				}
				_prevIsVisibleContent = IsVisibleContent;
				isAnimating = true;
			}
			if (isAnimating)
			{
				UpdateVisibleLength(RenderSize);
				_verticalEdgeStoryboard.Begin();
			}
		}

		private void SyncVisibility()
		{
			// In the designer, IsDesignTimeVisible can show the content even when IsVisibleContent
			// is false.
			if (IsVisibleContent || (DesignMode.DesignModeEnabled && IsDesignTimeVisible))
			{
				_rootPanel.Visibility = Visibility.Visible;
				_prevIsVisibleContent = true;
				VisibleState = VisibleState.Shown;
			}
			else
			{
				_rootPanel.Visibility = Visibility.Collapsed;
				_prevIsVisibleContent = false;
				VisibleState = VisibleState.Hidden;
			}
		}

		/// <summary>
		/// Shared by both storyboards. It acts on the current IsVisibleContent, not on which
		/// animation finished. The state guards only move a transitional state to its resting
		/// state.
		/// </summary>
		private void OnStoryboardCompleted(object sender, object e)
		{
			if (IsVisibleContent)
			{
				if (VisibleState == VisibleState.Showing)
				{
					VisibleState = VisibleState.Shown;
				}
			}
			else
			{
				// The panel collapses only after the hide animation ends, so the content stays
				// visible while it slides out.
				_rootPanel.Visibility = Visibility.Collapsed;
				if (VisibleState == VisibleState.Hiding)
				{
					VisibleState = VisibleState.Hidden;
				}
			}
		}

		private void UpdateVisibleLength(Size size)
		{
			// Both the template and a measured size are required. Before then VisibleLength stays
			// at its current value.
			if ((!_isTemplateAvailable) || (!_isSizeAvailable))
			{
				return;
			}
			if (IsVisibleContent)
			{
				switch (Placement)
				{
					case EdgeInOutPlacement.None:
						return;
					case EdgeInOutPlacement.Left:
					case EdgeInOutPlacement.Right:
						// AlmostEquals avoids setting the property again for tiny differences. For
						// example, with Left and a size of 320×480, VisibleLength becomes 320.
						if (!Math2D.AlmostEquals(VisibleLength, size.Width))
						{
							VisibleLength = size.Width;
						}
						break;
					case EdgeInOutPlacement.Top:
					case EdgeInOutPlacement.Bottom:
						if (!Math2D.AlmostEquals(VisibleLength, size.Height))
						{
							VisibleLength = size.Height;
						}
						break;
					// Placement None and unknown values leave VisibleLength unchanged while the
					// content is visible.
					default:
						return;
				}
			}
			else
			{
				// A hidden panel reports 0 whatever its placement. The value is written only if it
				// is not already near zero.
				if (!Math2D.IsAlmostZero(VisibleLength, Math2D.Epsilon))
				{
					VisibleLength = 0.0;
				}
			}
		}
	}
}
