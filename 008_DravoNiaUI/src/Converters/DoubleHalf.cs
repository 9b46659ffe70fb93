/*
 * Halves a double for a binding, optionally shifted by half of a numeric parameter, and
 * ConvertBack undoes the same steps in reverse order. Convert computes value/2 minus parameter/2,
 * and ConvertBack adds parameter/2 and then doubles, so the two round-trip. Example: value 100
 * with parameter "20" gives 50 minus 10, which is 40; ConvertBack of 40 gives 40 plus 10, times 2,
 * which is 100.
 */
#region

using System;
using System.Globalization;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

#endregion

namespace DravoNia.UI.Converters
{
    public sealed class DoubleHalf : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The value must be a boxed double, since any other type fails this cast. NaN or
            // infinite input yields UnsetValue, so the binding treats it as no value.
            var doubleValue = (double) value;
            if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
            {
                return DependencyProperty.UnsetValue;
            }

            //単に 2 で除算
            doubleValue /= 2d;

            if (parameter != null)
            {
                // The parameter must be a string parsed with the invariant culture, so "0.5" works
                // but "0,5" does not; an unparseable string leaves the halved value unshifted.
                var parameterString = (string) parameter;
                double parameterDouble;
                if (double.TryParse(parameterString,
                                    NumberStyles.Float,
                                    CultureInfo.InvariantCulture,
                                    out parameterDouble)
                    && !double.IsNaN(doubleValue)
                    && !double.IsInfinity(doubleValue))
                {
                    doubleValue -= parameterDouble / 2d;
                }
            }

            return doubleValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            var doubleValue = (double) value;
            if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
            {
                return DependencyProperty.UnsetValue;
            }

            if (parameter != null)
            {
                var parameterString = (string) parameter;
                double parameterDouble;
                if (double.TryParse(parameterString,
                                    NumberStyles.Float,
                                    CultureInfo.InvariantCulture,
                                    out parameterDouble)
                    && !double.IsNaN(doubleValue)
                    && !double.IsInfinity(doubleValue))
                {
                    doubleValue += parameterDouble / 2d;
                }
            }

            //単に 2 を乗算
            doubleValue *= 2d;

            return doubleValue;
        }
    }
}
