using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// A templated indeterminate progress indicator whose visual state depends on both IsActive and
    /// the control's size. The Active or Inactive state is applied only once the template is
    /// applied and a SizeChanged event has occurred; whichever comes second triggers the first
    /// state change. Each size change also rewrites the animation geometry in the TemplateSettings
    /// object, so the template's animations scale with the control's width.
    /// </summary>
    public sealed class LiteIntermediateProgressBar : Control
    {
        /// <summary>
        /// Changes switch between the "Active" and "Inactive" visual states without transitions,
        /// but only once both the template and the size are available.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(
                "IsActive",
                typeof(bool),
                typeof(LiteIntermediateProgressBar),
                new PropertyMetadata(false, OnIsActivePropertyChanged));

        private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = d as LiteIntermediateProgressBar;
            if (_this == null)
            {
                return;
            }
            _this.UpdateActiveState();
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public static readonly DependencyProperty TemplateSettingsProperty =
            DependencyProperty.Register(
                "TemplateSettings",
                typeof(LiteIntermediateProgressBarTemplateSettings),
                typeof(LiteIntermediateProgressBar),
                new PropertyMetadata(null));

        public LiteIntermediateProgressBarTemplateSettings TemplateSettings
        {
            get { return (LiteIntermediateProgressBarTemplateSettings)GetValue(TemplateSettingsProperty); }
            // The private setter means the control owns a single settings instance, created in the
            // constructor, which the template can only read.
            private set { SetValue(TemplateSettingsProperty, value); }
        }

        /// <summary>
        /// These two flags gate UpdateActiveState: neither the template nor the size alone is
        /// enough to choose a visual state.
        /// </summary>
        bool _isTemplateAvailable = false;
        bool _isSizeAvailable = false;

        public LiteIntermediateProgressBar()
        {
            DefaultStyleKey = typeof(LiteIntermediateProgressBar);
            TemplateSettings = new LiteIntermediateProgressBarTemplateSettings();
            SizeChanged += LiteIntermediateProgressBar_SizeChanged;
        }

        private void LiteIntermediateProgressBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The old flag value is compared afterwards so that only the first size change forces
            // a state update; later resizes only refresh the geometry.
            var old = _isSizeAvailable;
            // Set before UpdateTemplateSettings because that method returns early while the flag
            // is false.
            _isSizeAvailable = true;
            UpdateTemplateSettings(e.NewSize);
            if (old != _isSizeAvailable)
            {
                UpdateActiveState();
            }
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _isTemplateAvailable = true;
            UpdateActiveState();
        }

        private void UpdateTemplateSettings(Windows.Foundation.Size size)
        {
            if (!_isSizeAvailable)
            {
                return;
            }

            TemplateSettings.EllipseDiameter = 6.0;
            TemplateSettings.EllipseOffset = 9.0;
            // For a width of 300, the well position becomes 100, the ellipse end 200 and the
            // container end 300 - 200 = 100. The diameter, offset and container start are fixed at
            // 6, 9 and -63 regardless of width.
            TemplateSettings.EllipseAnimationWellPosition = size.Width / 3.0;
            TemplateSettings.EllipseAnimationEndPosition = TemplateSettings.EllipseAnimationWellPosition * 2.0;
            TemplateSettings.ContainerAnimationStartPosition = -63.0;
            TemplateSettings.ContainerAnimationEndPosition = size.Width - TemplateSettings.EllipseAnimationEndPosition;
        }

        private void UpdateActiveState()
        {
            if (!_isSizeAvailable || !_isTemplateAvailable)
            {
                return;
            }

            VisualStateManager.GoToState(this, IsActive ? "Active" : "Inactive", false);
        }
    }
}
