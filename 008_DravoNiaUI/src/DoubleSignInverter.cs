/*
 * Binding converter that negates a double in both directions, so each direction undoes the other.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class DoubleSignInverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Requires a boxed double; NaN or infinite input returns UnsetValue instead of a
            // negated number.
            var number = (double) value;
            if (Double.IsNaN(number) || Double.IsInfinity(number))
            {
                return DependencyProperty.UnsetValue;
            }

            return -1.0*number;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            var number = (double)value;
            if (Double.IsNaN(number) || Double.IsInfinity(number))
            {
                return DependencyProperty.UnsetValue;
            }

            return -1.0 * number;
        }
    }
}
