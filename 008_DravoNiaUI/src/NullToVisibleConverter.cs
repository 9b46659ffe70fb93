/*
 * Maps null to Visible and anything else to Collapsed; converting back yields false only for a
 * boxed Visible and true for any other input, including null.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class NullToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
            => value == null ? Visibility.Visible : Visibility.Collapsed;


        public object ConvertBack(object value, Type targetType, object parameter, string language)
            => !(value is Visibility) || (Visibility)value != Visibility.Visible;
    }
}
