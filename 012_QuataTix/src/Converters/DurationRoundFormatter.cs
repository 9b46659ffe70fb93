using System;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    /// <summary>
    /// The app's XAML type info creates it. Shows a duration (a TimeSpan, or seconds as a double) as m:ss, or h:mm:ss from an hour, rounded to the nearest second.
    /// </summary>
    public sealed class DurationRoundFormatter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return DurationFormatter.Format(value, Math.Round);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
