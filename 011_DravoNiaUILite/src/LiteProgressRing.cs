/*
 * Drives a progress ring's visual states from its IsActive flag and its rendered size, and writes
 * ellipse sizes derived from that size into a shared TemplateSettings object. Visual state changes
 * wait until both the template has been applied and a first size has arrived. Whichever of
 * OnApplyTemplate or the first SizeChanged comes second sets both the Active/Inactive and
 * Large/Small states. After that, size changes update the Large/Small state only when the side
 * length crosses 60.
 */
using System;
using System.Linq;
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
    public sealed class LiteProgressRing : Control
    {
        /// <summary>
        /// Defaults to false, and every change goes through OnIsActivePropertyChanged to pick the
        /// Active or Inactive state.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty
            = DependencyProperty.Register("IsActive", typeof(bool), typeof(LiteProgressRing), new PropertyMetadata(false, OnIsActivePropertyChanged));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback ignores any object that is not a LiteProgressRing.
            var @this = d as LiteProgressRing;
            if (@this == null)
                return;

            @this.UpdateActiveState();
        }

        public static readonly DependencyProperty TemplateSettingsProperty
            = DependencyProperty.Register("TemplateSettings", typeof(LiteProgressRingTemplateSettings), typeof(LiteProgressRing), new PropertyMetadata(null));

        public LiteProgressRingTemplateSettings TemplateSettings
        {
            get { return (LiteProgressRingTemplateSettings)GetValue(TemplateSettingsProperty); }
            // The setter is private, so the instance created in the constructor stays the one the
            // size handler rewrites.
            private set { SetValue(TemplateSettingsProperty, value); }
        }

        /// <summary>
        /// This is the smaller of width and height. At 60 or above it selects Large, and below 60
        /// (for example 59) it selects Small.
        /// </summary>
        private double _maxSideLength = 0;
        /// <summary>
        /// Both flags must be true before either state method calls GoToState.
        /// </summary>
        private bool _isTemplateAvailable = false;
        private bool _isSizeAvailable = false;

        public LiteProgressRing()
        {
            DefaultStyleKey = typeof(LiteProgressRing);
            TemplateSettings = new LiteProgressRingTemplateSettings();
            SizeChanged += LiteProgressRing_SizeChanged;
        }

        private void LiteProgressRing_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This is read before the flag is set, so the first size event can be told apart from
            // later ones.
            var wereNotAvailable = !_isSizeAvailable;
            _isSizeAvailable = true;

            // This uses the old length before it is overwritten. The field starts at 0, so the
            // first event counts as small.
            var wasLargeSideLength = _maxSideLength >= 60.0;

            // For example, a 100x80 size gives 80, a large diameter of 16, a top offset of 32 and
            // a small diameter of about 9.6.
            _maxSideLength = Math.Min(e.NewSize.Width, e.NewSize.Height);

            TemplateSettings.LargeEllipseDiameter = _maxSideLength / 5.0;
            TemplateSettings.LargeEllipseOffset = new Thickness(0, TemplateSettings.LargeEllipseDiameter * 2.0, 0, 0);
            TemplateSettings.SmallEllipseDiameter = _maxSideLength / 8.3333333333333339;
            TemplateSettings.SmallEllipseOffset = new Thickness(0, TemplateSettings.LargeEllipseDiameter * 2.0, 0, 0);

            if (wereNotAvailable)
            {
                // If the template is not applied yet, both calls return at once and
                // OnApplyTemplate repeats them later.
                UpdateActiveState();
                UpdateSizeState();
            }
            else
            {
                var isLargeSideLength = _maxSideLength >= 60.0;
                if (wasLargeSideLength != isLargeSideLength)
                {
                    // smallからlargeまたはlargeからsmallに切り替わるのは一度だけしかない
                    // なので、IsActiveを変更する必要はないしlargeからsmallに変更するのは
                    // ウィンドウをリサイズするときにしか起きない、その時にIsActiveを変更するのは
                    // 負担が大きいと思うので、Stateだけ変更する
                    UpdateSizeState();
                }
            }
        }

        private void UpdateActiveState()
        {
            if (!_isTemplateAvailable || !_isSizeAvailable)
                return;

            if (IsActive)
            {
                VisualStateManager.GoToState(this, "Active", false);
            }
            else
            {
                VisualStateManager.GoToState(this, "Inactive", false);
            }
        }

        private void UpdateSizeState()
        {
            if (!_isTemplateAvailable || !_isSizeAvailable)
                return;

            if (_maxSideLength >= 60.0)
            {
                VisualStateManager.GoToState(this, "Large", false);
            }
            else
            {
                VisualStateManager.GoToState(this, "Small", false);
            }
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _isTemplateAvailable = true;

            // If the template arrives before any size, the first SizeChanged sets the states
            // instead.
            if (_isSizeAvailable)
            {
                UpdateActiveState();
                UpdateSizeState();
            }
        }
    }
}
