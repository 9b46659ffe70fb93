/*
 * Carries the previous and new progress fractions that LiteProgressBar computes, as dependency
 * properties the bar's template can bind to. Both default to 0.0.
 */
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed class LiteProgressBarTemplateSettings : DependencyObject
    {
        /// <summary>
        /// Receives the fraction shown before the latest change, for example 0.25 when moving from
        /// 50 to 100 of 200.
        /// </summary>
        public static readonly DependencyProperty IndicatorLengthDeltaFromProperty =
            DependencyProperty.Register(
                "IndicatorLengthDeltaFrom",
                typeof(double),
                typeof(LiteProgressBarTemplateSettings),
                new PropertyMetadata(0.0));

        public double IndicatorLengthDeltaFrom
        {
            get { return (double)GetValue(IndicatorLengthDeltaFromProperty); }
            set { SetValue(IndicatorLengthDeltaFromProperty, value); }
        }

        /// <summary>
        /// Receives the newly computed fraction, 0.5 in the same example. It is written only after
        /// the bar has entered its "Updating" state.
        /// </summary>
        public static readonly DependencyProperty IndicatorLengthDeltaToProperty =
            DependencyProperty.Register(
                "IndicatorLengthDeltaTo",
                typeof(double),
                typeof(LiteProgressBarTemplateSettings),
                new PropertyMetadata(0.0));

        public double IndicatorLengthDeltaTo
        {
            get { return (double)GetValue(IndicatorLengthDeltaToProperty); }
            set { SetValue(IndicatorLengthDeltaToProperty, value); }
        }
    }
}
