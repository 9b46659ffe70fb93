/*
 * Does the reverse of HasAnyCharacter: it gives true, or Visible, when the bound value is null,
 * not a string, empty, or only whitespace.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public class HasNoCharacter : IValueConverter
    {
        private static bool IsValid(string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // An int such as 5 becomes null through the as cast, so it counts as having no
            // character and yields true or Visible.
            var result = IsValid(value as string);

            if (targetType == typeof(Visibility))
            {
                return result ? Visibility.Visible : Visibility.Collapsed;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
