/*
 * Maps true to Collapsed, and false, null or non-bool values to Visible. In ConvertBack only
 * Collapsed becomes true, and any other value, including Visible and null, becomes false.
 */
#region

using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

#endregion

namespace DravoNia.UI.Converters
{
    public sealed class BooleanNegationToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is bool && (bool) value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return value is Visibility && (Visibility) value == Visibility.Collapsed;
        }
    }
}
