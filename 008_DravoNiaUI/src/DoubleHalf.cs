/*
 * Binding converter that halves a double and subtracts half of an optional numeric parameter.
 * Convert yields (value − parameter) / 2, and ConvertBack reverses this as value × 2 + parameter.
 */
using System;
using System.Globalization;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class DoubleHalf : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The value must be a boxed double; any other type, null included, makes this cast
            // throw.
            var number = (double)value;

            if (Double.IsNaN(number) || Double.IsInfinity(number))
            {
                // UnsetValue tells the binding that NaN or infinite input produced no value.
                return DependencyProperty.UnsetValue;
            }

            number = number / 2.0;

            if (parameter != null)
            {
                var s = (string)parameter;
                double w;
                // Parsed with the invariant culture so "12.5" reads the same in any locale; an
                // unparseable parameter is ignored and only the halving applies.
                if (Double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out w))
                {
                    if (!Double.IsNaN(number) && !Double.IsInfinity(number))
                    {
                        // Example: value 300 with parameter "100" gives 150 − 50 = 100.
                        number -= (w / 2.0);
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
                        // Example: 100 with parameter "100" gives (100 + 50) × 2 = 300, undoing
                        // Convert.
                        number += (w / 2.0);
                    }
                }
            }

            number = number * 2.0;
            return number;
        }
    }
}
