/*
 * Shifts a double by a numeric string parameter for bindings: Convert adds it and ConvertBack
 * subtracts it, so the two round-trip. Example: value 10 with parameter "-3" converts to 7, and 7
 * converts back to 10. NaN or infinite input yields UnsetValue, and a null or unparseable
 * parameter returns the value unchanged.
 */
#region

using System;
using System.Globalization;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

#endregion

namespace DravoNia.UI.Converters
{
    public sealed class DoubleTranslator : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var doubleValue = (double) value;
            if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
            {
                return DependencyProperty.UnsetValue;
            }

            if (parameter != null)
            {
                // The parameter must be a string. It is read with the invariant culture and
                // NumberStyles.Float, which accepts a sign, a decimal point and an exponent such
                // as "1e2" but no thousands separators.
                var parameterString = (string) parameter;
                double parameterDouble;
                if (double.TryParse(parameterString,
                                    NumberStyles.Float,
                                    CultureInfo.InvariantCulture,
                                    out parameterDouble)
                    && !double.IsNaN(doubleValue)
                    && !double.IsInfinity(doubleValue))
                {
                    doubleValue += parameterDouble;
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
                    doubleValue -= parameterDouble;
                }
            }

            return doubleValue;
        }
    }
}
