/*
 * Shows an enum value as its member name and parses the name back into targetType. A value with no
 * defined name, such as a combination of flags, converts to null, and null input or a non-string
 * ConvertBack input yields UnsetValue.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.Converters
{
    public sealed class EnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            return Enum.GetName(value.GetType(), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            var name = value as string;
            if (name == null)
            {
                return DependencyProperty.UnsetValue;
            }

            return Enum.Parse(targetType, name);
        }
    }
}
