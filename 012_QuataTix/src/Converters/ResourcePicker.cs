using System;
using Windows.ApplicationModel.Resources;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    /// <summary>
    /// The app's XAML type info creates it. The app's resource string named by the parameter (a prefix, or a format with {0}) and the value; the name itself when no such string is found.
    /// </summary>
    public sealed class ResourcePicker : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var prefix = parameter as string ?? string.Empty;
            var key = prefix.Contains("{0}") ? string.Format(prefix, value) : prefix + value;
            var text = ResourceLoader.GetForCurrentView().GetString(key);
            return string.IsNullOrEmpty(text) ? key : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
