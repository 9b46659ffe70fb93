/*
 * One-way binding converter producing a boxed bool; strings are excluded before the numeric
 * conversion, so text such as "5" gives false instead of being parsed, and null gives false.
 */
using System;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// true when the value is a number above zero.
    /// </summary>
    public sealed class IsMoreThanZero : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // A bool passes the IConvertible test, so true converts to 1 and gives true.
            return value is IConvertible && !(value is string) && System.Convert.ToDouble(value) > 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
