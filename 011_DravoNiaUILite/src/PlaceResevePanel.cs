/*
 * Moves four reserved lengths (top, bottom, left, right) between old and new values through visual
 * states, and holds a brush for each side. A change to any reserved length, template application
 * or Loaded calls UpdateBarVisiility, which does nothing until the template is applied. The new
 * lengths are applied at once without a transition in three cases: until the template and Loaded
 * have both been seen, while design mode is on, or while IsAnimationSuspended is set. Otherwise
 * they are queued on the dispatcher and applied with a transition. ApplyLayoutState snapshots
 * Current into Pending and Previous, copies the reserved values into Current, then moves from
 * LayoutChanging to LayoutFixed.
 */
using System;
using Windows.ApplicationModel;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using DravoNia.Foundation;

namespace DravoNia.UI.Lite
{
    public sealed class PlaceResevePanel : ContentControl
    {
        /// <summary>
        /// Counts transitioned layout applications. A queued callback compares it with the value
        /// captured when it was queued and skips itself if another callback has run since.
        /// </summary>
        private long _syncCount;
        /// <summary>
        /// Set by OnApplyTemplate. Before that, UpdateBarVisiility returns at once, so
        /// reserved-length changes made earlier are picked up when the template arrives.
        /// </summary>
        private bool _isTemplateReadied;
        private bool _isLoaded;
        /// <summary>
        /// False until the first ApplyLayoutState. That first call runs even when the lengths
        /// already match, so the states are entered at least once.
        /// </summary>
        private bool _isLayout;
        /// <summary>
        /// Becomes true on the first update after both Loaded and the template. Until then, updates
        /// skip the transition so the initial layout does not animate.
        /// </summary>
        private bool _isDisplayed;

        #region Background Properties.

        /// <summary>
        /// No code in this class reads the four side brushes; they are only stored as properties.
        /// </summary>
        public static readonly DependencyProperty BottomBackgroundProperty =
            DependencyProperty.Register(nameof(BottomBackground), typeof (Brush), typeof (PlaceResevePanel),
                new PropertyMetadata(null));

        public Brush BottomBackground
        {
            get { return (Brush) GetValue(BottomBackgroundProperty); }
            set { SetValue(BottomBackgroundProperty, value); }
        }

        public static readonly DependencyProperty TopBackgroundProperty =
            DependencyProperty.Register(nameof(TopBackground), typeof (Brush), typeof (PlaceResevePanel),
                new PropertyMetadata(null));

        public Brush TopBackground
        {
            get { return (Brush) GetValue(TopBackgroundProperty); }
            set { SetValue(TopBackgroundProperty, value); }
        }

        public static readonly DependencyProperty LeftBackgroundProperty =
            DependencyProperty.Register(nameof(LeftBackground), typeof (Brush), typeof (PlaceResevePanel),
                new PropertyMetadata(null));

        public Brush LeftBackground
        {
            get { return (Brush) GetValue(LeftBackgroundProperty); }
            set { SetValue(LeftBackgroundProperty, value); }
        }

        public static readonly DependencyProperty RightBackgroundProperty =
            DependencyProperty.Register(nameof(RightBackground), typeof (Brush), typeof (PlaceResevePanel),
                new PropertyMetadata(null));

        public Brush RightBackground
        {
            get { return (Brush) GetValue(RightBackgroundProperty); }
            set { SetValue(RightBackgroundProperty, value); }
        }
        #endregion

        #region ReservedLength
        /// <summary>
        /// All four reserved lengths share OnReservedPropertyChanged, so any single change triggers
        /// an update.
        /// </summary>
        public static readonly DependencyProperty BottomReservedHeightProperty =
            DependencyProperty.Register(nameof(BottomReservedHeight), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0, OnReservedPropertyChanged));

        public double BottomReservedHeight
        {
            get { return (double) GetValue(BottomReservedHeightProperty); }
            set { SetValue(BottomReservedHeightProperty, value); }
        }

        public static readonly DependencyProperty TopReservedHeightProperty =
            DependencyProperty.Register(nameof(TopReservedHeight), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0, OnReservedPropertyChanged));

        public double TopReservedHeight
        {
            get { return (double) GetValue(TopReservedHeightProperty); }
            set { SetValue(TopReservedHeightProperty, value); }
        }

        public static readonly DependencyProperty LeftReservedWidthProperty =
            DependencyProperty.Register(nameof(LeftReservedWidth), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0, OnReservedPropertyChanged));

        public double LeftReservedWidth
        {
            get { return (double) GetValue(LeftReservedWidthProperty); }
            set { SetValue(LeftReservedWidthProperty, value); }
        }

        public static readonly DependencyProperty RightReservedWidthProperty =
            DependencyProperty.Register(nameof(RightReservedWidth), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0, OnReservedPropertyChanged));

        public double RightReservedWidth
        {
            get { return (double) GetValue(RightReservedWidthProperty); }
            set { SetValue(RightReservedWidthProperty, value); }
        }

        private static void OnReservedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pp = d as PlaceResevePanel;
            pp?.OnReservedChanged();
        }
        #endregion

        #region Layout
        /// <summary>
        /// Pending, Previous and Current hold three snapshots per side, have private setters, and
        /// are written only by ApplyLayoutState.
        /// </summary>
        public static readonly DependencyProperty PendingLeftLengthProperty =
            DependencyProperty.Register(nameof(PendingLeftLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double PendingLeftLength
        {
            get { return (double) GetValue(PendingLeftLengthProperty); }
            private set { SetValue(PendingLeftLengthProperty, value); }
        }

        public static readonly DependencyProperty PendingTopLengthProperty =
            DependencyProperty.Register(nameof(PendingTopLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double PendingTopLength
        {
            get { return (double) GetValue(PendingTopLengthProperty); }
            private set { SetValue(PendingTopLengthProperty, value); }
        }

        public static readonly DependencyProperty PendingRightLengthProperty =
            DependencyProperty.Register(nameof(PendingRightLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double PendingRightLength
        {
            get { return (double) GetValue(PendingRightLengthProperty); }
            private set { SetValue(PendingRightLengthProperty, value); }
        }

        public static readonly DependencyProperty PendingBottomLengthProperty =
            DependencyProperty.Register(nameof(PendingBottomLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double PendingBottomLength
        {
            get { return (double) GetValue(PendingBottomLengthProperty); }
            private set { SetValue(PendingBottomLengthProperty, value); }
        }

        public static readonly DependencyProperty PreviousLeftLengthProperty =
            DependencyProperty.Register(nameof(PreviousLeftLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double PreviousLeftLength
        {
            get { return (double) GetValue(PreviousLeftLengthProperty); }
            private set { SetValue(PreviousLeftLengthProperty, value); }
        }

        public static readonly DependencyProperty PreviousTopLengthProperty =
            DependencyProperty.Register(nameof(PreviousTopLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double PreviousTopLength
        {
            get { return (double) GetValue(PreviousTopLengthProperty); }
            private set { SetValue(PreviousTopLengthProperty, value); }
        }

        public static readonly DependencyProperty PreviousRightLengthProperty =
            DependencyProperty.Register(nameof(PreviousRightLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double PreviousRightLength
        {
            get { return (double) GetValue(PreviousRightLengthProperty); }
            private set { SetValue(PreviousRightLengthProperty, value); }
        }

        public static readonly DependencyProperty PreviousBottomLengthProperty =
            DependencyProperty.Register(nameof(PreviousBottomLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double PreviousBottomLength
        {
            get { return (double) GetValue(PreviousBottomLengthProperty); }
            private set { SetValue(PreviousBottomLengthProperty, value); }
        }

        public static readonly DependencyProperty CurrentLeftLengthProperty =
            DependencyProperty.Register(nameof(CurrentLeftLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double CurrentLeftLength
        {
            get { return (double) GetValue(CurrentLeftLengthProperty); }
            private set { SetValue(CurrentLeftLengthProperty, value); }
        }

        public static readonly DependencyProperty CurrentTopLengthProperty =
            DependencyProperty.Register(nameof(CurrentTopLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double CurrentTopLength
        {
            get { return (double) GetValue(CurrentTopLengthProperty); }
            private set { SetValue(CurrentTopLengthProperty, value); }
        }

        public static readonly DependencyProperty CurrentRightLengthProperty =
            DependencyProperty.Register(nameof(CurrentRightLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double CurrentRightLength
        {
            get { return (double) GetValue(CurrentRightLengthProperty); }
            private set { SetValue(CurrentRightLengthProperty, value); }
        }

        public static readonly DependencyProperty CurrentBottomLengthProperty =
            DependencyProperty.Register(nameof(CurrentBottomLength), typeof (double), typeof (PlaceResevePanel),
                new PropertyMetadata(0.0));

        public double CurrentBottomLength
        {
            get { return (double) GetValue(CurrentBottomLengthProperty); }
            private set { SetValue(CurrentBottomLengthProperty, value); }
        }
        #endregion

        /// <summary>
        /// Compares the applied Current values with the requested reserved values. The 1e-7
        /// tolerance keeps tiny floating-point differences from restarting the transition.
        /// </summary>
        private bool IsLayoutChanged
        {
            get
            {
                if (Math.Abs(CurrentTopLength - TopReservedHeight) > 1e-7)
                {
                    return true;
                }
                if (Math.Abs(CurrentBottomLength - BottomReservedHeight) > 1e-7)
                {
                    return true;
                }
                if (Math.Abs(CurrentLeftLength - LeftReservedWidth) > 1e-7)
                {
                    return true;
                }
                if (Math.Abs(CurrentRightLength - RightReservedWidth) > 1e-7)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Example: with Current top 0 and TopReservedHeight 48, Pending top and Previous top both
        /// become 0, then Current top becomes 48 before LayoutFixed is entered.
        /// </summary>
        private void ApplyLayoutState(bool useTransition)
        {
            // Once a layout exists, unchanged values return early; the first call always proceeds.
            if (_isLayout && !IsLayoutChanged) return;
            _isLayout = true;

            // Pending is filled before LayoutChanging is entered, so that state sees the old
            // lengths. Previous receives the same old values afterwards.
            PendingLeftLength = CurrentLeftLength;
            PendingTopLength = CurrentTopLength;
            PendingRightLength = CurrentRightLength;
            PendingBottomLength = CurrentBottomLength;

            // Entered without a transition, so the following LayoutFixed call is a change of state
            // even when LayoutFixed was already current.
            VisualStateManager.GoToState(this, "LayoutChanging", false);

            PreviousLeftLength = CurrentLeftLength;
            PreviousTopLength = CurrentTopLength;
            PreviousRightLength = CurrentRightLength;
            PreviousBottomLength = CurrentBottomLength;

            // Current takes the requested values only after both snapshots hold the old ones.
            // Moving these lines earlier would make Previous equal Current.
            CurrentLeftLength = LeftReservedWidth;
            CurrentTopLength = TopReservedHeight;
            CurrentRightLength = RightReservedWidth;
            CurrentBottomLength = BottomReservedHeight;

            // useTransition is false on the immediate path of UpdateBarVisiility and true on the
            // dispatched one.
            VisualStateManager.GoToState(this, "LayoutFixed", useTransition);
        }

        private void OnReservedChanged()
        {
            UpdateBarVisiility();
        }

        /// <summary>
        /// No change callback is registered, so toggling this takes effect on the next update, not
        /// at once.
        /// </summary>
        public bool IsAnimationSuspended
        {
            get { return (bool) GetValue(IsAnimationSuspendedProperty); }
            set { SetValue(IsAnimationSuspendedProperty, value); }
        }

        public static readonly DependencyProperty IsAnimationSuspendedProperty =
            DependencyProperty.Register(nameof(IsAnimationSuspended), typeof (bool), typeof (PlaceResevePanel),
                new PropertyMetadata(false));

        public PlaceResevePanel()
        {
            DefaultStyleKey = typeof(PlaceResevePanel);
            // Loaded is one of the two conditions UpdateBarVisiility waits for before it uses
            // transitions.
            Loaded += PlaceResevePanel_Loaded;
        }

        private void PlaceResevePanel_Loaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = true;
            UpdateBarVisiility();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _isTemplateReadied = true;
            UpdateBarVisiility();
        }

        /// <summary>
        /// Because this is async void, callers do not wait for the dispatched update. The queued
        /// callback reads the reserved values when it runs, not when it was queued.
        /// </summary>
        private async void UpdateBarVisiility()
        {
            if (!_isTemplateReadied) return;

            // Immediate path, with no transition. Seeing Loaded here flips _isDisplayed, so later
            // calls animate unless design mode or suspension is on.
            if (DesignMode.DesignModeEnabled || !_isLoaded || !_isDisplayed || IsAnimationSuspended)
            {
                if (_isLoaded)
                {
                    _isDisplayed = true;
                }
                ApplyLayoutState(false);
            }
            else
            {
                // Several changes in one turn, such as setting all four reserved lengths, each
                // queue a callback carrying the same count. The first to run applies the latest
                // values and increments the count; the others see a mismatch and return. Example:
                // four callbacks capture 5, the first applies and sets 6, and the other three
                // skip.
                var syncCount = _syncCount;
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    if (syncCount != _syncCount) return;
                    ApplyLayoutState(true);
                    // Incremented after applying, so only callbacks queued before this run are
                    // discarded.
                    _syncCount++;
                });
            }
        }
    }
}
