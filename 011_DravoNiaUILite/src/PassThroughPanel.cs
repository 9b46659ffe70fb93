/*
 * Plays a one-time entrance of its content from a chosen edge through visual states, and computes
 * the timing and offsets those states use. Setting IsVisibleContent to true clears the handled
 * flag and requests an arrange. ArrangeOverride then measures the union of the children's bounds,
 * publishes the four edge offsets, and only after that calls Show, so the entrance state never
 * starts before the offsets exist. OnApplyTemplate repeats the same check for a template that
 * arrives later, and setting IsVisibleContent to false jumps straight to the standby state.
 * Changing AppealTimeSpan recomputes the key times and total duration.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using DravoNia.Foundation;

namespace DravoNia.UI.Lite
{
    public sealed class PassThroughPanel : ContentControl
    {
        /// <summary>
        /// Static callbacks forward to the instance; the null-conditional ignores any sender that
        /// is not a PassThroughPanel.
        /// </summary>
        private static void OnIsVisibleContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PassThroughPanel)?.IsVisibleContentChanged();
        }

        public static readonly DependencyProperty IsVisibleContentProperty =
            DependencyProperty.Register(nameof(IsVisibleContent), typeof (bool), typeof (PassThroughPanel),
                new PropertyMetadata(false, OnIsVisibleContentPropertyChanged));

        public bool IsVisibleContent
        {
            get { return (bool) GetValue(IsVisibleContentProperty); }
            set { SetValue(IsVisibleContentProperty, value); }
        }

        /// <summary>
        /// Each change starts a fresh cycle. The flag is cleared so that exactly one state is
        /// entered for the new value: by the next successful arrange when true, or right here when
        /// false.
        /// </summary>
        private void IsVisibleContentChanged()
        {
            _isStateHandled = false;

            if (IsVisibleContent)
            {
                // Show is not called here. Arranging first lets ArrangeOverride compute the
                // content offsets before the entrance state reads them.
                InvalidateArrange();
            }
            else
            {
                // Passing false for the transition makes hiding immediate instead of animated.
                VisualStateManager.GoToState(this, "PassThroughStandby", false);
                _isStateHandled = true;
            }
        }

        private static void OnAppealTimeSpanPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PassThroughPanel)?.OnAppealTimeSpanChanged();
        }

        /// <summary>
        /// Lays out the timeline as a 500 ms lead-in, the appeal span, and a 500 ms lead-out. With
        /// the constructor's 2.4 s, AppealStart is 0.5 s, AppealEnd is 2.9 s, and VisibleEnd and
        /// Duration are both 3.4 s.
        /// </summary>
        private void OnAppealTimeSpanChanged()
        {
            var fade = TimeSpan.FromMilliseconds(500);
            AppealStartKeyTime = KeyTime.FromTimeSpan(fade);
            AppealEndKeyTime = KeyTime.FromTimeSpan(fade + AppealTimeSpan);
            VisibleEndKeyTime = KeyTime.FromTimeSpan(fade + AppealTimeSpan + fade);
            Duration = new Duration(fade + AppealTimeSpan + fade);
        }

        public static readonly DependencyProperty AppealTimeSpanProperty =
            DependencyProperty.Register(nameof(AppealTimeSpan), typeof (TimeSpan), typeof (PassThroughPanel),
                new PropertyMetadata(default(TimeSpan), OnAppealTimeSpanPropertyChanged));

        public TimeSpan AppealTimeSpan
        {
            get { return (TimeSpan) GetValue(AppealTimeSpanProperty); }
            set { SetValue(AppealTimeSpanProperty, value); }
        }

        /// <summary>
        /// The key times and Duration have private setters, and only OnAppealTimeSpanChanged writes
        /// them.
        /// </summary>
        public static readonly DependencyProperty AppealStartKeyTimeProperty =
            DependencyProperty.Register(nameof(AppealStartKeyTime), typeof (KeyTime), typeof (PassThroughPanel),
                new PropertyMetadata(default(KeyTime)));

        public KeyTime AppealStartKeyTime
        {
            get { return (KeyTime) GetValue(AppealStartKeyTimeProperty); }
            private set { SetValue(AppealStartKeyTimeProperty, value); }
        }

        public static readonly DependencyProperty AppealEndKeyTimeProperty =
            DependencyProperty.Register(nameof(AppealEndKeyTime), typeof (KeyTime), typeof (PassThroughPanel),
                new PropertyMetadata(default(KeyTime)));

        public KeyTime AppealEndKeyTime
        {
            get { return (KeyTime) GetValue(AppealEndKeyTimeProperty); }
            private set { SetValue(AppealEndKeyTimeProperty, value); }
        }

        public static readonly DependencyProperty VisibleEndKeyTimeProperty =
            DependencyProperty.Register(nameof(VisibleEndKeyTime), typeof (KeyTime), typeof (PassThroughPanel),
                new PropertyMetadata(default(KeyTime)));

        public KeyTime VisibleEndKeyTime
        {
            get { return (KeyTime) GetValue(VisibleEndKeyTimeProperty); }
            private set { SetValue(VisibleEndKeyTimeProperty, value); }
        }

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register(nameof(Duration), typeof (Duration), typeof (PassThroughPanel),
                new PropertyMetadata(default(Duration)));

        public Duration Duration
        {
            get { return (Duration) GetValue(DurationProperty); }
            private set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// The four Content* values are offsets from the content's arranged position, and only
        /// ArrangeOverride writes them.
        /// </summary>
        public static readonly DependencyProperty ContentBottomToTopProperty =
            DependencyProperty.Register(nameof(ContentBottomToTop), typeof (double), typeof (PassThroughPanel),
                new PropertyMetadata(0.0));

        public double ContentBottomToTop
        {
            get { return (double) GetValue(ContentBottomToTopProperty); }
            private set { SetValue(ContentBottomToTopProperty, value); }
        }

        public static readonly DependencyProperty ContentTopToBottomProperty =
            DependencyProperty.Register(nameof(ContentTopToBottom), typeof (double), typeof (PassThroughPanel),
                new PropertyMetadata(0.0));

        public double ContentTopToBottom
        {
            get { return (double) GetValue(ContentTopToBottomProperty); }
            private set { SetValue(ContentTopToBottomProperty, value); }
        }

        public static readonly DependencyProperty ContentRightToLeftProperty =
            DependencyProperty.Register(nameof(ContentRightToLeft), typeof (double), typeof (PassThroughPanel),
                new PropertyMetadata(0.0));

        public double ContentRightToLeft
        {
            get { return (double) GetValue(ContentRightToLeftProperty); }
            private set { SetValue(ContentRightToLeftProperty, value); }
        }

        public static readonly DependencyProperty ContentLeftToRightProperty =
            DependencyProperty.Register(nameof(ContentLeftToRight), typeof (double), typeof (PassThroughPanel),
                new PropertyMetadata(0.0));

        public double ContentLeftToRight
        {
            get { return (double) GetValue(ContentLeftToRightProperty); }
            private set { SetValue(ContentLeftToRightProperty, value); }
        }

        /// <summary>
        /// Selects which entrance state Show enters. A value outside the four named members makes
        /// Show throw.
        /// </summary>
        public static readonly DependencyProperty EntrancePlacementProperty =
            DependencyProperty.Register(nameof(EntrancePlacement), typeof (PassThroughEntrancePlacement),
                typeof (PassThroughPanel),
                new PropertyMetadata(PassThroughEntrancePlacement.Bottom));

        public PassThroughEntrancePlacement EntrancePlacement
        {
            get { return (PassThroughEntrancePlacement) GetValue(EntrancePlacementProperty); }
            set { SetValue(EntrancePlacementProperty, value); }
        }


        public PassThroughPanel()
        {
            DefaultStyleKey = typeof (PassThroughPanel);

            // The value is assigned here rather than as the property default so that the change
            // callback runs and fills in the key times. A zero default alone would never raise it.
            AppealTimeSpan = TimeSpan.FromSeconds(2.4);
        }


        /// <summary>
        /// True when the last arrange found non-empty content bounds; OnApplyTemplate only calls
        /// Show while this holds.
        /// </summary>
        private bool _isSizeAvailable;
        /// <summary>
        /// True once the state for the current IsVisibleContent value has been entered. It keeps
        /// Show from replaying on every later arrange.
        /// </summary>
        private bool _isStateHandled;


        /// <summary>
        /// Covers a template applied after the content was already arranged and made visible. The
        /// standby branch puts a freshly templated hidden panel into its initial state.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (IsVisibleContent)
            {
                if (_isSizeAvailable && !_isStateHandled)
                {
                    Show();
                }
            }
            else
            {
                VisualStateManager.GoToState(this, "PassThroughStandby", false);
                _isStateHandled = true;
            }
        }

        /// <summary>
        /// Returns the union of the children's bounds in this panel's coordinates, or Rect.Empty
        /// when no child contributes. The infinite seeds guarantee the empty case, because left
        /// then stays greater than right.
        /// </summary>
        private Rect GetContentRect()
        {
            var left = double.PositiveInfinity;
            var top = double.PositiveInfinity;
            var right = double.NegativeInfinity;
            var bottom = double.NegativeInfinity;

            // Children come from VisualTreeHelperExtension.GetChildren; collapsed or hidden ones
            // do not widen the union.
            foreach (var child in VisualTreeHelperExtension.GetChildren(this))
            {
                if (child.Visibility != Visibility.Visible) continue;

                var renderSize = child.RenderSize;
                // Sizes flagged by IsNaNOrInfinity are skipped so they cannot spread the union to
                // infinity.
                if (renderSize.Width.IsNaNOrInfinity()
                    || renderSize.Height.IsNaNOrInfinity()) continue;

                var rect = new Rect(0, 0, renderSize.Width, renderSize.Height);
                // Maps the child's local box into panel coordinates, so transforms between the
                // child and the panel are included.
                var r = child
                    .TransformToVisual(this)
                    .TransformBounds(rect);
                left = Math.Min(left, r.Left);
                top = Math.Min(top, r.Top);
                right = Math.Max(right, r.Right);
                bottom = Math.Max(bottom, r.Bottom);
            }
            if (left > right || top > bottom)
            {
                return Rect.Empty;
            }
            return new Rect(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Offsets are recomputed on every arrange so they follow size changes. Example: a 400×300
        /// panel with content at (50,100) of size 200×80 gives BottomToTop −180, TopToBottom 200,
        /// LeftToRight 350 and RightToLeft −250. Each of these moves the content just past one edge
        /// of the panel.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = base.ArrangeOverride(finalSize);

            var rect = GetContentRect();
            if (!rect.IsEmpty)
            {
                ContentBottomToTop = -rect.Bottom;
                ContentTopToBottom = size.Height - rect.Top;
                ContentLeftToRight = size.Width - rect.Left;
                ContentRightToLeft = -rect.Right;

                _isSizeAvailable = true;
                // Show runs only here or in OnApplyTemplate, so the offsets above are already set
                // when the entrance state starts.
                if (IsVisibleContent && !_isStateHandled)
                {
                    Show();
                }
            }
            else
            {
                // With no measurable content, OnApplyTemplate will not start the entrance; the
                // next non-empty arrange will.
                _isSizeAvailable = false;
            }
            return size;
        }

        private void Show()
        {
            switch (EntrancePlacement)
            {
                case PassThroughEntrancePlacement.Left:
                    VisualStateManager.GoToState(this, "PassThroughEnterLeft", true);
                    break;
                case PassThroughEntrancePlacement.Top:
                    VisualStateManager.GoToState(this, "PassThroughEnterTop", true);
                    break;
                case PassThroughEntrancePlacement.Right:
                    VisualStateManager.GoToState(this, "PassThroughEnterRight", true);
                    break;
                case PassThroughEntrancePlacement.Bottom:
                    VisualStateManager.GoToState(this, "PassThroughEnterBottom", true);
                    break;
                // Reached only for an undefined enum value cast into EntrancePlacement.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            _isStateHandled = true;
        }
    }
}
