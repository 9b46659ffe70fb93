using QuataTix.Models.Remote;
using System;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    /// <summary>
    /// The app's XAML type info creates it. Puts the name of a Role into the format string given as parameter ({0} without one); other values give an empty string.
    /// </summary>
    public sealed class RoleFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (!(value is Role)) return string.Empty;
            return string.Format(parameter as string ?? "{0}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
