/*
 * Content control that plays a slide-in when ContentLocation returns to Center from Left or Right.
 * On such a change it enters the SlideInPulling visual state, sets PullingX and
 * SlideOutContentOffsetX from the last arranged width, and moves to SlideInReleased. It does this
 * only after both ArrangeOverride and OnApplyTemplate have run. It also executes
 * OnSlideInCompletedCommand when InTransition goes from true to false.
 */
namespace DravoNia.UI.Lite
{
    using System;
    using System.Windows.Input;
    using Windows.Foundation;
    using Windows.Storage.Streams;
    using Windows.UI;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Media.Imaging;
    using Windows.UI.Xaml.Media.Animation;
    using Windows.UI.Core;

    public sealed class SlideInPanel : ContentControl
    {
        #region Constructor...
        //--------------------------------
        // Constructor...
        //
        public SlideInPanel()
            : base()
        {
            DefaultStyleKey = typeof(SlideInPanel);
        }

        #endregion



        #region DependencyProperty
        //--------------------------------
        // DependencyProperty...
        //
        public static readonly DependencyProperty OnSlideInCompletedCommandProperty =
            DependencyProperty.Register(
                "OnSlideInCompletedCommand",
                typeof(ICommand),
                typeof(SlideInPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// Only the true-to-false change has an effect; a false-to-true change does nothing.
        /// </summary>
        public static readonly DependencyProperty InTransitionProperty =
            DependencyProperty.Register(
                "InTransition",
                typeof(Boolean),
                typeof(SlideInPanel),
                new PropertyMetadata(
                    false,
                    (d, e) => (d as SlideInPanel)?.OnInTransitionChanged(e)));

        /// <summary>
        /// Written only by OnContentLocationChanged through the private setter, so it holds the
        /// signed width used by the last slide-in.
        /// </summary>
        public static readonly DependencyProperty PullingXProperty =
            DependencyProperty.Register(
                "PullingX",
                typeof(Double),
                typeof(SlideInPanel),
                new PropertyMetadata(
                    0.0d));

        public static readonly DependencyProperty SlideOutContentProperty =
            DependencyProperty.Register(
                "SlideOutContent",
                typeof(Object),
                typeof(SlideInPanel),
                new PropertyMetadata(null));

        /// <summary>
        /// Written only by OnContentLocationChanged, always with the opposite sign to PullingX.
        /// </summary>
        public static readonly DependencyProperty SlideOutContentOffsetXProperty =
            DependencyProperty.Register(
                "SlideOutContentOffsetX",
                typeof(Double),
                typeof(SlideInPanel),
                new PropertyMetadata(
                    0.0d));

        /// <summary>
        /// Starts at Center, so nothing slides until the location has been moved to a side and
        /// back.
        /// </summary>
        public static readonly DependencyProperty ContentLocationProperty =
            DependencyProperty.Register(
                "ContentLocation",
                typeof(SlideInPanelContentLocation),
                typeof(SlideInPanel),
                new PropertyMetadata(
                    SlideInPanelContentLocation.Center,
                    (d, e) => (d as SlideInPanel)?.OnContentLocationChanged(e)));
        #endregion



        #region Public member...
        //--------------------------------
        // Public member...
        //
        public ICommand OnSlideInCompletedCommand
        {
            get { return (ICommand)GetValue(OnSlideInCompletedCommandProperty); }
            set { SetValue(OnSlideInCompletedCommandProperty, value); }
        }

        public Boolean InTransition
        {
            get { return (Boolean)GetValue(InTransitionProperty); }
            set { SetValue(InTransitionProperty, value); }
        }

        public Double PullingX
        {
            get { return (Double)GetValue(PullingXProperty); }
            private set { SetValue(PullingXProperty, value); }
        }

        public Object SlideOutContent
        {
            get { return GetValue(SlideOutContentProperty); }
            set { SetValue(SlideOutContentProperty, value); }
        }

        public Double SlideOutContentOffsetX
        {
            get { return (Double)GetValue(SlideOutContentOffsetXProperty); }
            private set { SetValue(SlideOutContentOffsetXProperty, value); }
        }

        public SlideInPanelContentLocation ContentLocation
        {
            get { return (SlideInPanelContentLocation)GetValue(ContentLocationProperty); }
            set { SetValue(ContentLocationProperty, value); }
        }
        #endregion



        #region Private member...
        //--------------------------------
        // Private member...
        //       
        private Boolean _isTemplateAvailable = false;
        /// <summary>
        /// These flags gate slide-ins until the first arrange and the first template application,
        /// so no state change is attempted before the visual states or a width exist.
        /// </summary>
        private Boolean _isSizeAvailable = false;
        private Size _availableSize;

        private void OnInTransitionChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == null || e.NewValue == null)
                return;

            if ((Boolean)e.OldValue == true && (Boolean)e.NewValue == false)
                OnSlideInCompletedCommand?.Execute(null);
        }

        /// <summary>
        /// Only a change to Center starts a slide-in; a change to Left or Right just updates the
        /// property. With a 400-wide arrange, going from Left to Center sets PullingX to -400 and
        /// SlideOutContentOffsetX to 400, and going from Right to Center gives 400 and -400.
        /// </summary>
        private void OnContentLocationChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == null || e.NewValue == null)
                return;

            if (_isSizeAvailable == false || _isTemplateAvailable == false)
                return;

            if ((SlideInPanelContentLocation)e.NewValue != SlideInPanelContentLocation.Center)
                return;

            var transition = (SlideInPanelContentLocation)e.OldValue;
            switch (transition)
            {
                case SlideInPanelContentLocation.Left:
                    // Both offsets are set between the two state changes, so they are in place
                    // before SlideInReleased is entered.
                    VisualStateManager.GoToState(this, "SlideInPulling", true);
                    this.PullingX = -this._availableSize.Width;
                    this.SlideOutContentOffsetX = this._availableSize.Width;
                    VisualStateManager.GoToState(this, "SlideInReleased", true);
                    break;

                case SlideInPanelContentLocation.Right:
                    VisualStateManager.GoToState(this, "SlideInPulling", true);
                    this.PullingX = this._availableSize.Width;
                    this.SlideOutContentOffsetX = -this._availableSize.Width;
                    VisualStateManager.GoToState(this, "SlideInReleased", true);
                    break;
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Keeps the size returned by the base arrange so the next slide-in uses the latest
            // width.
            this._availableSize = base.ArrangeOverride(finalSize);
            this._isSizeAvailable = true;
            return this._availableSize;
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Enters SlideInReleased without transitions, so the initial state is set without
            // animation.
            VisualStateManager.GoToState(this, "SlideInReleased", false);
            this._isTemplateAvailable = true;
        }
        #endregion
    }
}
