using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class StringIsNullOrEmptyToVisibleConverter : IValueConverter
    {
        /// <summary>
        /// Shows the element while the bound text is missing, e.g. a placeholder; a non-string
        /// value counts as missing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
            => string.IsNullOrEmpty(value as string) ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
