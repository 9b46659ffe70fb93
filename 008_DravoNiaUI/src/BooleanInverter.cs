/*
 * Negates a bound boolean in both directions; any non-boolean value, null included, yields true
 * from both Convert and ConvertBack.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class BooleanInverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return !(value is bool) ? true : !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return !(value is bool) ? true : !(bool) value;
        }
    }
}
