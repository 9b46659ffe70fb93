using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Only a true bool shows the element; null or any non-bool collapses it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
            => value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => value is Visibility && (Visibility)value == Visibility.Visible;
    }
}
