using System;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI
{
    /// <summary>
    /// The font family named by the text; null or empty text gives null.
    /// </summary>
    public sealed class StringToFontFamilyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var name = value as string;
            return string.IsNullOrEmpty(name) ? null : new FontFamily(name);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
