/*
 * Binding converter that shifts a double by an optional parameter parsed with the invariant
 * culture. Convert adds the parameter and ConvertBack subtracts it, so a round trip returns the
 * original. Example: 10 with parameter "2.5" becomes 12.5 and converts back to 10.
 */
using System;
using System.Globalization;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class DoubleTranslator : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var number = (double)value;
            // NaN or infinite input returns UnsetValue before the parameter is looked at.
            if (Double.IsNaN(number) || Double.IsInfinity(number))
            {
                return DependencyProperty.UnsetValue;
            }

            if (parameter != null)
            {
                var s = (string)parameter;
                double w;
                // A parameter that is not a string makes the cast above throw; a string that does
                // not parse leaves the value unshifted.
                if (Double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out w))
                {
                    if (!Double.IsNaN(number) && !Double.IsInfinity(number))
                    {
                        number += w;
                    }
                }
            }

            return number;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            var number = (double)value;
            if (Double.IsNaN(number) || Double.IsInfinity(number))
            {
                return DependencyProperty.UnsetValue;
            }

            if (parameter != null)
            {
                var s = (string)parameter;
                double w;
                if (Double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out w))
                {
                    if (!Double.IsNaN(number) && !Double.IsInfinity(number))
                    {
                        number -= w;
                    }
                }
            }

            return number;
        }
    }
}
