using System;
using System.Collections;
using System.Linq;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// The first of a property's error messages, or null when it has none.
    /// </summary>
    public sealed class FirstErrorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return (value as IEnumerable)?.Cast<object>().FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
