/*
 * Turns an int code into a brush: 2 gives an opaque dark gray, 1 gives an opaque green, and any
 * other value gives a fully transparent brush.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace QuataTix.UI.Converters
{
    public class WasSubmittedOnTimeToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The value is cast straight to int with no type check, so the binding must supply a
            // boxed int.
            int i = (int)value;
            if (i == 2)
            {
                return new SolidColorBrush(Color.FromArgb(255, 0x3E, 0x3A, 0x39));
            }
            else if (i == 1)
            {
                return new SolidColorBrush(Color.FromArgb(255, 0x2c, 0x96, 0x73));
            }
            else
            {
                // An alpha of 0 makes the white fully transparent.
                return new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
