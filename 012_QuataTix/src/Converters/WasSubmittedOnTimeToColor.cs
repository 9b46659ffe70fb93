/*
 * Turns a bound integer submission state into a SolidColorBrush: one opaque colour for 2, another
 * for 1, and a fully transparent brush with alpha 0 for 0 and every other integer. Each call
 * creates a new brush.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace QuataTix.Converters
{

    public class WasSubmittedOnTimeToColor : IValueConverter
    {
        /// <summary>
        /// 0: could not determined.
        /// 1: submitted in time.
        /// 2: submitted after the due date.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The value is unboxed straight to int, so null throws NullReferenceException and a
            // boxed long or double throws InvalidCastException.
            int intValue = (int) value;

            if (intValue == 2)
            {
                return new SolidColorBrush(Color.FromArgb(255, 62, 58, 57));
            }
            else if (intValue == 1)
            {
                return new SolidColorBrush(Color.FromArgb(255, 44, 150, 115));
            }
            return
                new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
