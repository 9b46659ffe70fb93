/*
 * Maps a narration gain multiplier to a slider position between 0 and 1 and back again, on a
 * two-segment logarithmic scale.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using QuataTix.UI;

namespace QuataTix.UI.Converters
{
    public sealed class NarrationVolumeSliderPositionConverter : IValueConverter
    {
        private const double DravoniaGainCutoff = 0.0625;
        
        /// <summary>
        /// In the lower half, positions 0 to 0.5 span gain 2^-4 to 1 (power 8p-4). In the upper
        /// half, 0.5 to 1 spans 1 to 2^6 (power 12p-6), so 0.75 gives 2^3 = 8. Only a position
        /// within double.Epsilon of zero gives 0.
        /// </summary>
        public static double ToAmpMultiplier(double position)
        {
            if (Math.Abs( position ) < double.Epsilon)
            {
                return 0.0;
            }
            else
            {
                var power = (position < 0.5) ? 8.0 * position - 4.0 : 12.0 * position - 6.0;
                return Math.Pow(2.0, power);
            }
        }
        
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is double)
            { 
                var point = (double)value;
                // Gains at or below 0.0625, the bottom of the lower segment, snap the slider to 0.
                // Otherwise each segment's formula is inverted: gain 4 has log2 of 2 and gives
                // (2+6)/12 ≈ 0.667.
                if (point <= DravoniaGainCutoff)
                {
                    return 0.0;
                }
                var pow = Math.Log(point, 2.0);
                return (pow < 0.0) ? ((pow + 4.0) / 8.0) : ((pow + 6.0) / 12.0);
            }
            return 0.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            if (value is double)
            {
                return ToAmpMultiplier((double)value);
            }
            return 0.0;
        }
    }
}
