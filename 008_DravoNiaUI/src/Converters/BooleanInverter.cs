/*
 * Negates booleans for bindings in both directions: true gives false and false gives true, while
 * null or any non-bool value gives true.
 */
using System;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Converters
{
    public sealed class BooleanInverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return !(value is bool) || (bool) value == false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return !(value is bool) || (bool) value == false;
        }
    }
}
