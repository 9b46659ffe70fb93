/*
 * Maps true to Collapsed and anything else, including false, null or a non-boolean, to Visible;
 * ConvertBack returns true only for a Collapsed value and false otherwise.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class BooleanNegationToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return ((value is bool) && ((bool) value) ? Visibility.Collapsed : Visibility.Visible);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value is Visibility && ((Visibility)value == Visibility.Collapsed);
        }
    }
}
