/*
 * Shows or hides its Content by switching among three visual states: ContentVisible,
 * ContentTransparent (space kept) and ContentCollapsed. Changes to IsVisibleContent,
 * IsPlaceReserved or design-time visibility all go through UpdateContentVisibilityState. That
 * method waits until both OnApplyTemplate and ArrangeOverride have run, updates VisibleWidth and
 * VisibleHeight from the last arranged size, and posts UpdateVisibleStateAsync to a task queue.
 * The fade duration and delay properties are combined into read-only Duration and KeyTime values.
 * The fade-out end time also sets how long a hide waits before InVisible turns false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media.Animation;

namespace QuataTix.UI.Transitions
{
    [ContentProperty(Name = "Content")]
    [TemplateVisualState(GroupName = "ContentVisibilityStates", Name = "ContentCollapsed")]
    [TemplateVisualState(GroupName = "ContentVisibilityStates", Name = "ContentVisible")]
    [TemplateVisualState(GroupName = "ContentVisibilityStates", Name = "ContentTransparent")]
    public sealed class FadeInOutPanel : Control
    {
        /// <summary>
        /// Read only in design mode, where true forces ContentVisible whatever IsVisibleContent
        /// says.
        /// </summary>
        public static readonly DependencyProperty IsDesignTimeVisibleProperty =
            DependencyProperty.Register("IsDesignTimeVisible", typeof(bool), typeof(FadeInOutPanel),
                new PropertyMetadata(false, OnIsDesignTimeVisiblePropertyChanged));

        private static void OnIsDesignTimeVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Outside the designer this callback does nothing, so setting the property at run time
            // has no effect.
            if (!DesignMode.DesignModeEnabled) { return; }
            if (e.NewValue == null) { return; }
            // Casting the old value to bool? makes a null old value compare unequal, so only a
            // real change reaches the state update, which then runs without transitions.
            if ((bool)e.NewValue == (bool?)e.OldValue) { return; }
            (d as FadeInOutPanel)?.UpdateContentVisibilityState(false);
        }

        public bool IsDesignTimeVisible
        {
            get { return (bool)GetValue(IsDesignTimeVisibleProperty); }
            set { SetValue(IsDesignTimeVisibleProperty, value); }
        }

        /// <summary>
        /// Because this is the ContentProperty, child elements written inside the panel in XAML are
        /// assigned here.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(FadeInOutPanel),
                new PropertyMetadata(null));

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public static readonly DependencyProperty IsVisibleContentProperty =
            DependencyProperty.Register("IsVisibleContent", typeof(bool), typeof(FadeInOutPanel),
                new PropertyMetadata(false, OnIsVisibleContentPropertyChanged));

        private static void OnIsVisibleContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) { return; }
            // Reassigning the same value stops here; a real change is animated only when
            // UseTransitions is true at that moment.
            if ((bool)e.NewValue == (bool?)e.OldValue) { return; }
            FadeInOutPanel panel;
            panel = d as FadeInOutPanel;
            panel?.UpdateContentVisibilityState(panel.UseTransitions);
        }

        public bool IsVisibleContent
        {
            get { return (bool)GetValue(IsVisibleContentProperty); }
            set { SetValue(IsVisibleContentProperty, value); }
        }

        /// <summary>
        /// It can be read from outside but is set only inside the class. It starts at 0 and is
        /// copied from TargetOpacity each time a hide state is entered; otherwise it keeps its last
        /// value.
        /// </summary>
        public static readonly DependencyProperty CurrentOpacityProperty =
            DependencyProperty.Register("CurrentOpacity", typeof(double), typeof(FadeInOutPanel),
                new PropertyMetadata(0.0));

        public double CurrentOpacity
        {
            get { return (double)GetValue(CurrentOpacityProperty); }
            private set { SetValue(CurrentOpacityProperty, value); }
        }

        public static readonly DependencyProperty TargetOpacityProperty =
            DependencyProperty.Register("TargetOpacity", typeof(double), typeof(FadeInOutPanel),
                new PropertyMetadata(0.0));

        public double TargetOpacity
        {
            get { return (double)GetValue(TargetOpacityProperty); }
            set { SetValue(TargetOpacityProperty, value); }
        }

        /// <summary>
        /// Defaults to true and only IsVisibleContent changes read it. IsPlaceReserved and
        /// design-time changes never animate, and the first update uses InitialAnimation instead.
        /// </summary>
        public static readonly DependencyProperty UseTransitionsProperty =
            DependencyProperty.Register("UseTransitions", typeof(bool), typeof(FadeInOutPanel),
                new PropertyMetadata(true));

        public bool UseTransitions
        {
            get { return (bool)GetValue(UseTransitionsProperty); }
            set { SetValue(UseTransitionsProperty, value); }
        }

        // Fade In / Out

        // FadeIn

        public static readonly DependencyProperty FadeInDurationProperty =
            DependencyProperty.Register("FadeInDuration", typeof(TimeSpan), typeof(FadeInOutPanel),
                new PropertyMetadata(TimeSpan.FromMilliseconds(240), OnFadeInDurationPropertyChanged));

        /// <summary>
        /// Duration and delay changes both recompute the same derived values, so either may be set
        /// first.
        /// </summary>
        private static void OnFadeInDurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FadeInOutPanel)?.OnFadeInDurationChanged();
        }

        public TimeSpan FadeInDuration
        {
            get { return (TimeSpan)GetValue(FadeInDurationProperty); }
            set { SetValue(FadeInDurationProperty, value); }
        }

        /// <summary>
        /// Derived as FadeInDuration plus FadeInDelay, for example 240 ms + 100 ms = 340 ms; only
        /// OnFadeInDurationChanged sets it.
        /// </summary>
        public static readonly DependencyProperty FadeInDurationWithDelayProperty =
            DependencyProperty.Register("FadeInDurationWithDelay", typeof(Duration), typeof(FadeInOutPanel),
                new PropertyMetadata(default(Duration)));

        public Duration FadeInDurationWithDelay
        {
            get { return (Duration)GetValue(FadeInDurationWithDelayProperty); }
            private set { SetValue(FadeInDurationWithDelayProperty, value); }
        }

        /// <summary>
        /// Equal to FadeInDelay, the point where fade-in starts.
        /// </summary>
        public static readonly DependencyProperty FadeInBeginTimeProperty =
            DependencyProperty.Register("FadeInBeginTime", typeof(KeyTime), typeof(FadeInOutPanel),
                new PropertyMetadata(default(KeyTime)));

        public KeyTime FadeInBeginTime
        {
            get { return (KeyTime)GetValue(FadeInBeginTimeProperty); }
            private set { SetValue(FadeInBeginTimeProperty, value); }
        }

        /// <summary>
        /// Delay plus duration, the point where fade-in ends.
        /// </summary>
        public static readonly DependencyProperty FadeInEndTimeProperty =
            DependencyProperty.Register("FadeInEndTime", typeof(KeyTime), typeof(FadeInOutPanel),
                new PropertyMetadata(default(KeyTime)));

        public KeyTime FadeInEndTime
        {
            get { return (KeyTime)GetValue(FadeInEndTimeProperty); }
            private set { SetValue(FadeInEndTimeProperty, value); }
        }

        public static readonly DependencyProperty FadeInDelayProperty =
            DependencyProperty.Register("FadeInDelay", typeof(TimeSpan), typeof(FadeInOutPanel),
                new PropertyMetadata(TimeSpan.Zero, OnFadeInDelayPropertyChanged));

        private static void OnFadeInDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FadeInOutPanel)?.OnFadeInDurationChanged();
        }

        public TimeSpan FadeInDelay
        {
            get { return (TimeSpan)GetValue(FadeInDelayProperty); }
            set { SetValue(FadeInDelayProperty, value); }
        }

        // FadeOut

        public static readonly DependencyProperty FadeOutDurationProperty =
            DependencyProperty.Register("FadeOutDuration", typeof(TimeSpan), typeof(FadeInOutPanel),
                new PropertyMetadata(TimeSpan.FromMilliseconds(240), OnFadeOutDurationPropertyChanged));

        private static void OnFadeOutDurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FadeInOutPanel)?.OnFadeOutDurationChanged();
        }

        public TimeSpan FadeOutDuration
        {
            get { return (TimeSpan)GetValue(FadeOutDurationProperty); }
            set { SetValue(FadeOutDurationProperty, value); }
        }

        /// <summary>
        /// Derived as FadeOutDuration plus FadeOutDelay and recomputed whenever either of them
        /// changes.
        /// </summary>
        public static readonly DependencyProperty FadeOutDurationWithDelayProperty =
            DependencyProperty.Register("FadeOutDurationWithDelay", typeof(Duration), typeof(FadeInOutPanel),
                new PropertyMetadata(default(Duration)));

        public Duration FadeOutDurationWithDelay
        {
            get { return (Duration)GetValue(FadeOutDurationWithDelayProperty); }
            private set { SetValue(FadeOutDurationWithDelayProperty, value); }
        }

        public static readonly DependencyProperty FadeOutBeginTimeProperty =
            DependencyProperty.Register("FadeOutBeginTime", typeof(KeyTime), typeof(FadeInOutPanel),
                new PropertyMetadata(default(KeyTime)));

        public KeyTime FadeOutBeginTime
        {
            get { return (KeyTime)GetValue(FadeOutBeginTimeProperty); }
            private set { SetValue(FadeOutBeginTimeProperty, value); }
        }

        public static readonly DependencyProperty FadeOutEndTimeProperty =
            DependencyProperty.Register("FadeOutEndTime", typeof(KeyTime), typeof(FadeInOutPanel),
                new PropertyMetadata(default(KeyTime)));

        /// <summary>
        /// Its TimeSpan is also how long UpdateVisibleStateAsync waits during an animated hide
        /// before it clears InVisible.
        /// </summary>
        public KeyTime FadeOutEndTime
        {
            get { return (KeyTime)GetValue(FadeOutEndTimeProperty); }
            private set { SetValue(FadeOutEndTimeProperty, value); }
        }

        public static readonly DependencyProperty FadeOutDelayProperty =
            DependencyProperty.Register("FadeOutDelay", typeof(TimeSpan), typeof(FadeInOutPanel),
                new PropertyMetadata(TimeSpan.Zero, OnFadeOutDelayPropertyChanged));

        private static void OnFadeOutDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FadeInOutPanel)?.OnFadeOutDurationChanged();
        }

        public TimeSpan FadeOutDelay
        {
            get { return (TimeSpan)GetValue(FadeOutDelayProperty); }
            set { SetValue(FadeOutDelayProperty, value); }
        }

        #region IsPlaceReserved

        /// <summary>
        /// When true, hiding uses ContentTransparent rather than ContentCollapsed, and VisibleWidth
        /// and VisibleHeight keep the arranged size rather than dropping to 0.
        /// </summary>
        public static readonly DependencyProperty IsPlaceReservedProperty =
            DependencyProperty.Register("IsPlaceReserved", typeof(bool), typeof(FadeInOutPanel),
                new PropertyMetadata(false, OnPlaceReservedPropertyChanged));


        private static void OnPlaceReservedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null) { return; }
            // A real change re-runs the update without transitions, so the size change is applied
            // immediately.
            if ((bool)e.NewValue == (bool?)e.OldValue) { return; }
            (d as FadeInOutPanel)?.UpdateContentVisibilityState(false);
        }


        public bool IsPlaceReserved
        {
            get { return (bool)GetValue(IsPlaceReservedProperty); }
            set { SetValue(IsPlaceReservedProperty, value); }
        }

        #endregion // IsPlaceReserved

        /// <summary>
        /// Each execution flips IsVisibleContent, and the flip then goes through the normal change
        /// callback.
        /// </summary>
        public ICommand ToggleVisibleContentCommand { get; private set; }

        #region InitialAnimation

        /// <summary>
        /// Passed as the transition flag when template application or arrange triggers the update,
        /// so it decides whether the first state change is animated.
        /// </summary>
        public static readonly DependencyProperty InitialAnimationProperty =
            DependencyProperty.Register(
                nameof(InitialAnimation), typeof(bool), typeof(FadeInOutPanel),
                new PropertyMetadata(false));

        public bool InitialAnimation
        {
            get { return (bool)GetValue(InitialAnimationProperty); }
            set { SetValue(InitialAnimationProperty, value); }
        }

        #endregion

        #region VisibleWidth

        /// <summary>
        /// Equals the arranged width while the content is visible or its place is reserved, and 0
        /// otherwise; UpdateVisibleSize keeps it current.
        /// </summary>
        public static readonly DependencyProperty VisibleWidthProperty =
            DependencyProperty.Register(
                nameof(VisibleWidth), typeof(double), typeof(FadeInOutPanel),
                new PropertyMetadata(default(double)));

        public double VisibleWidth
        {
            get { return (double)GetValue(VisibleWidthProperty); }
            set { SetValue(VisibleWidthProperty, value); }
        }

        #endregion

        #region VisibleHeight

        public static readonly DependencyProperty VisibleHeightProperty =
            DependencyProperty.Register(
                nameof(VisibleHeight), typeof(double), typeof(FadeInOutPanel),
                new PropertyMetadata(default(double)));

        public double VisibleHeight
        {
            get { return (double)GetValue(VisibleHeightProperty); }
            set { SetValue(VisibleHeightProperty, value); }
        }

        #endregion

        #region InVisible

        /// <summary>
        /// True once the visible state has been entered. After an animated hide it turns false only
        /// after FadeOutEndTime has passed, and at once when transitions are off.
        /// </summary>
        public static readonly DependencyProperty InVisibleProperty =
            DependencyProperty.Register(
                nameof(InVisible), typeof(bool), typeof(FadeInOutPanel),
                new PropertyMetadata(false));

        public bool InVisible
        {
            get { return (bool)GetValue(InVisibleProperty); }
            private set { SetValue(InVisibleProperty, value); }
        }

        #endregion

        /// <summary>
        /// The last size returned by the base arrange, stored even before the template is ready so
        /// it can be applied later.
        /// </summary>
        private Size _ensureSize;
        private bool _isInitialized;
        /// <summary>
        /// The IsVisibleContent value that was last posted; together with _isInitialized it stops
        /// repeat posts for an unchanged value.
        /// </summary>
        private bool _isVisibleContent;
        /// <summary>
        /// This flag and _isSizeAvailable must both be true before anything is posted;
        /// OnApplyTemplate sets this one and ArrangeOverride sets the other.
        /// </summary>
        private bool _isTemplateAvailable;
        private bool _isSizeAvailable;
        private readonly TaskQueue _visibleUpdater;

        public FadeInOutPanel()
        {
            // Change callbacks do not fire for default values, so computing the derived fade
            // values here gives them the 240 ms defaults.
            DefaultStyleKey = typeof(FadeInOutPanel);
            OnFadeInDurationChanged();
            OnFadeOutDurationChanged();
            ToggleVisibleContentCommand =
                UnsafeCommandFactory.FromSyncHandler(new ProcessState(), ToggleVisibleContent);
            _visibleUpdater = new TaskQueue();
        }

        /// <summary>
        /// Design mode short-circuits to ContentVisible. Otherwise the method syncs the size and
        /// posts a state update only when the visible flag differs from the last posted one.
        /// </summary>
        private void UpdateContentVisibilityState(bool useTransitions)
        {
            if (DesignMode.DesignModeEnabled && IsDesignTimeVisible)
            {
                VisualStateManager.GoToState(this, "ContentVisible", useTransitions);
                return;
            }

            // Changes made before both template and arrange are ready are dropped. The later
            // OnApplyTemplate or ArrangeOverride call re-runs this method and picks up the current
            // IsVisibleContent.
            if (!_isSizeAvailable || !_isTemplateAvailable) { return; }

            // The size is refreshed on every call, even when the visible flag is unchanged, so an
            // IsPlaceReserved change still updates VisibleWidth and VisibleHeight.
            UpdateVisibleSize();

            // The first call after both flags are set always posts, even for false, so the initial
            // state is applied. ArrangeOverride runs on every layout pass, and those later passes
            // return here.
            if (_isInitialized && _isVisibleContent == IsVisibleContent) { return; }
            _isVisibleContent = IsVisibleContent;
            _isInitialized = true;
            // The completion callback logs any exception as a warning rather than passing it back
            // to the caller.
            _visibleUpdater.Post(
                async cancellationToken =>
                {
                    await UpdateVisibleStateAsync(useTransitions, cancellationToken).ConfigureAwait(false);
                },
                args =>
                {
                    if (args.Exception != null)
                    {
                        Log.Warn(args.Exception);
                    }
                });
        }

        private void OnFadeInDurationChanged()
        {
            var fadeInDuration = FadeInDuration;
            // With the defaults of 240 ms and a zero delay, this gives a Duration of 240 ms, a
            // begin time of 0 and an end time of 240 ms.
            FadeInDurationWithDelay = fadeInDuration + FadeInDelay;
            FadeInBeginTime = KeyTime.FromTimeSpan(FadeInDelay);
            FadeInEndTime = KeyTime.FromTimeSpan(fadeInDuration + FadeInDelay);
        }

        private void OnFadeOutDurationChanged()
        {
            var fadeOutDuration = FadeOutDuration;
            FadeOutDurationWithDelay = fadeOutDuration + FadeOutDelay;
            FadeOutBeginTime = KeyTime.FromTimeSpan(FadeOutDelay);
            FadeOutEndTime = KeyTime.FromTimeSpan(fadeOutDuration + FadeOutDelay);
        }

        /// <summary>
        /// Picks the state from IsPlaceReserved and IsVisibleContent as they are when this runs,
        /// not when it was posted. There are four cases: visible, reserved-hidden goes transparent,
        /// and unreserved-hidden goes collapsed.
        /// </summary>
        private async Task UpdateVisibleStateAsync(bool useTransition, CancellationToken cancellationToken)
        {
            if (IsPlaceReserved)
            {
                if (IsVisibleContent)
                {
                    VisualStateManager.GoToState(this, "ContentVisible", useTransition);
                }
                else
                {
                    // CurrentOpacity is set before the transition to the hidden state starts.
                    CurrentOpacity = TargetOpacity;
                    VisualStateManager.GoToState(this, "ContentTransparent", useTransition);
                }
            }
            else
            {
                if (IsVisibleContent)
                {
                    VisualStateManager.GoToState(this, "ContentVisible", useTransition);
                }
                else
                {
                    CurrentOpacity = TargetOpacity;
                    VisualStateManager.GoToState(this, "ContentCollapsed", useTransition);
                }
            }

            bool isVisible;
            isVisible = IsVisibleContent;
            // Only an animated hide waits. If the token is cancelled, Task.Delay throws, so
            // InVisible is not written for that run.
            if (useTransition && !isVisible)
            {
                await Task.Delay(FadeOutEndTime.TimeSpan, cancellationToken);
            }

            // Written after the wait, so a panel being hidden reports InVisible true until its
            // fade-out has finished.
            InVisible = isVisible;
        }

        /// <summary>
        /// Always stores the size, but pushes it to the visible-size properties only once both
        /// template and size are available.
        /// </summary>
        private void SetVisibleSize(Size size)
        {
            _ensureSize = size;
            if (!_isSizeAvailable || !_isTemplateAvailable) { return; }
            UpdateVisibleSize();
        }

        private void UpdateVisibleSize()
        {
            // Visible or reserved content takes the arranged size, while hidden unreserved content
            // shrinks to zero. The near-equality checks skip writes that would not change the
            // value meaningfully.
            if (IsPlaceReserved || IsVisibleContent)
            {
                if (Math2D.AlmostEquals(VisibleWidth, _ensureSize.Width) == false)
                {
                    VisibleWidth = _ensureSize.Width;
                }
                if (Math2D.AlmostEquals(VisibleHeight, _ensureSize.Height) == false)
                {
                    VisibleHeight = _ensureSize.Height;
                }
            }
            else
            {
                // A value within 1E-10 of zero counts as already zero, so nothing is written.
                if (Math2D.IsAlmostZero(VisibleWidth, 1E-10) == false)
                {
                    VisibleWidth = 0;
                }
                if (Math2D.IsAlmostZero(VisibleHeight, 1E-10) == false)
                {
                    VisibleHeight = 0;
                }
            }
        }

        private void ToggleVisibleContent()
        {
            IsVisibleContent = !IsVisibleContent;
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Setting this flag before the update lets the update proceed if arrange has already
            // happened.
            _isTemplateAvailable = true;
            UpdateContentVisibilityState(InitialAnimation);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The flag is set after SetVisibleSize, so on the first pass SetVisibleSize only
            // stores the size. The UpdateContentVisibilityState call that follows then applies it.
            var arrangeSize = base.ArrangeOverride(finalSize);
            SetVisibleSize(arrangeSize);
            _isSizeAvailable = true;
            UpdateContentVisibilityState(InitialAnimation);
            return arrangeSize;
        }
    }
}
