/*
 * Maps null to Collapsed and anything else to Visible; converting back yields true only for a
 * boxed Visible and false for any other input, including null.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class NotNullToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
            => value != null ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => value is Visibility && (Visibility)value == Visibility.Visible;
    }
}
