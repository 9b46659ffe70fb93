/*
 * Reports whether bound text is null, empty or whitespace only, returning Visible or Collapsed for
 * a Visibility target and the bare boolean for any other target. A non-string value counts as no
 * text, so it also yields Visible.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    public class HasNoCharacter : IValueConverter
    {
        private static bool IsValid(string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var text = value as string;
            var isValid = IsValid(text);

            if (targetType == typeof(Visibility))
            {
                if (isValid)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            return isValid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
