using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// The app's XAML type info creates it. A templated peak meter: IndicatorTransform scales the bar to PeakMeter (0 to 1); the caution and warning marks show from 0.7 and 0.9.
    /// </summary>
    public sealed class VolumePeakMeter : Control
    {
        public static readonly DependencyProperty PeakMeterProperty = DependencyProperty.Register("PeakMeter", typeof(double), typeof(VolumePeakMeter), new PropertyMetadata(0d, OnPeakMeterChanged));

        public double PeakMeter
        {
            get { return (double)GetValue(PeakMeterProperty); }
            set { SetValue(PeakMeterProperty, value); }
        }

        public ScaleTransform IndicatorTransform { get; } = new ScaleTransform { ScaleX = 0d };

        public ScaleTransform CautionIndicatorTransform { get; } = new ScaleTransform { ScaleX = 0d };

        public ScaleTransform WarningIndicatorTransform { get; } = new ScaleTransform { ScaleX = 0d };

        static void OnPeakMeterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var meter = (VolumePeakMeter)d;
            var peak = Math.Max(0d, Math.Min(1d, (double)e.NewValue));
            meter.IndicatorTransform.ScaleX = peak;
            meter.CautionIndicatorTransform.ScaleX = peak >= 0.7 ? 1d : 0d;
            meter.WarningIndicatorTransform.ScaleX = peak >= 0.9 ? 1d : 0d;
        }
    }
}
