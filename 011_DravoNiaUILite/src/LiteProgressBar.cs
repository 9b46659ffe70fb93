/*
 * A range-based progress bar that turns Value into a fraction of the Minimum-to-Maximum range.
 * When the fraction changes, it passes the previous and new fractions to the template through
 * TemplateSettings. Before each transition it leaves the "Determinate" visual state via "Updating"
 * and then re-enters it, animating only when progress increases. Nothing happens until
 * OnApplyTemplate. Every change to Value, Minimum or Maximum recomputes the indicator before the
 * base handler runs.
 */
using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.Lite
{
    public sealed class LiteProgressBar : RangeBase
    {
        public static readonly DependencyProperty TemplateSettingsProperty =
            DependencyProperty.Register(
                "TemplateSettings",
                typeof(LiteProgressBarTemplateSettings),
                typeof(LiteProgressBar),
                new PropertyMetadata(null));

        public LiteProgressBarTemplateSettings TemplateSettings
        {
            get { return (LiteProgressBarTemplateSettings)GetValue(TemplateSettingsProperty); }
            private set { SetValue(TemplateSettingsProperty, value); }
        }

        public LiteProgressBar()
        {
            DefaultStyleKey = typeof(LiteProgressBar);
            TemplateSettings = new LiteProgressBarTemplateSettings();
        }

        private bool _isTemplateAvailable = false;
        /// <summary>
        /// The last fraction sent to the template. It starts at 0, so the first update after the
        /// template loads animates up from an empty bar.
        /// </summary>
        private double _prevPercentage = 0.0;

        private void UpdateIndicator()
        {
            if (!_isTemplateAvailable)
            {
                return;
            }
            // The range is clamped at zero, and a zero range yields 0 instead of dividing by zero.
            // With Minimum 0, Maximum 200 and Value 50, the fraction is 0.25.
            var rangeDiff = Math.Max(0.0, Maximum - Minimum);
            var percentage = Math.Abs(rangeDiff) < double.Epsilon ? 0.0 : (Value - Minimum) / rangeDiff;

            // An unchanged fraction only reasserts the Determinate state, without touching the
            // template settings.
            if (Math.Abs(percentage - _prevPercentage) < double.Epsilon)
            {
                VisualStateManager.GoToState(this, "Determinate", false);
                return;
            }

            // DeltaFrom is written before the switch to "Updating" and DeltaTo after it, so the
            // template can pick up the start value when that state is entered.
            TemplateSettings.IndicatorLengthDeltaFrom = _prevPercentage;
            VisualStateManager.GoToState(this, "Updating", false);
            TemplateSettings.IndicatorLengthDeltaTo = percentage;
            var from = _prevPercentage;
            var to = percentage;
            _prevPercentage = percentage;
            // Transitions are used only when the fraction grows, so going from 0.25 to 0.5
            // animates while dropping back to 0.1 jumps immediately. The detour through "Updating"
            // means this call re-enters Determinate from a different state.
            var useTransitionAnimation = from < to;
            VisualStateManager.GoToState(this, "Determinate", useTransitionAnimation);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _isTemplateAvailable = true;
            UpdateIndicator();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            UpdateIndicator();
            base.OnMaximumChanged(oldMaximum, newMaximum);
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            UpdateIndicator();
            base.OnMinimumChanged(oldMinimum, newMinimum);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            UpdateIndicator();
            base.OnValueChanged(oldValue, newValue);
        }
    }
}
