using System;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI
{
    /// <summary>
    /// Reads path markup text (such as "M0,0 L10,10") into a Geometry; null or empty text gives null.
    /// </summary>
    public sealed class StringToGeometryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var text = value as string;
            return string.IsNullOrEmpty(text) ? null : (Geometry)XamlBindingHelper.ConvertValue(typeof(Geometry), text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
