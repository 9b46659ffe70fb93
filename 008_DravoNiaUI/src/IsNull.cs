/*
 * One-way binding converter producing a boxed bool that is false for any non-null value, empty
 * strings and zero included.
 */
using System;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// true when the value is null.
    /// </summary>
    public sealed class IsNull : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value == null;
        }

        /// <summary>
        /// Only usable one way; converting back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
