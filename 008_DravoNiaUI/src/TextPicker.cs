using System;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// Picks one of the texts given as parameter, separated by '|': by the value as an index, or, for a bool, the first for true and the second for false.
    /// </summary>
    public sealed class TextPicker : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var texts = (parameter as string ?? string.Empty).Split('|');
            var index = value is bool ? ((bool)value ? 0 : 1) : value is IConvertible && !(value is string) ? System.Convert.ToInt32(value) : -1;
            return index >= 0 && index < texts.Length ? texts[index] : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
