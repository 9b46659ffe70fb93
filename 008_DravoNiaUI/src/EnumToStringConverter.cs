/*
 * Binding converter between an enum value and the name of its member.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    public sealed class EnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }
            // Enum.GetName returns null when the value matches no named member, such as a
            // combination of flags.
            return Enum.GetName(value.GetType(), value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            var booleanString = value as string;
            if (booleanString == null)
            {
                return DependencyProperty.UnsetValue;
            }
            // Enum.Parse throws when the text names no member of targetType.
            return Enum.Parse(targetType, booleanString);
        }
    }
}
