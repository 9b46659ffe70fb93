/*
 * Negates a double in both directions, so ConvertBack is the same operation and a round trip
 * returns the input: 5 becomes -5, and -5 becomes 5 again. The value must be a boxed double, and
 * NaN or infinity yields UnsetValue.
 */
#region

using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

#endregion

namespace DravoNia.UI.Converters
{
    public sealed class DoubleSignInverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var doubleValue = (double) value;
            if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
            {
                return DependencyProperty.UnsetValue;
            }

            return -1d*doubleValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            var doubleValue = (double) value;
            if (double.IsNaN(doubleValue) || double.IsInfinity(doubleValue))
            {
                return DependencyProperty.UnsetValue;
            }

            return -1d*doubleValue;
        }
    }
}
