using System;
using Windows.UI.Xaml.Data;

namespace QuataTix.Converters
{
    /// <summary>
    /// The app's XAML type info creates it. Shows a duration (a TimeSpan, or seconds as a double) as m:ss, or h:mm:ss from an hour, its part-second dropped.
    /// </summary>
    public sealed class DurationFormatter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return Format(value, Math.Truncate);
        }

        /// <summary>
        /// The duration as m:ss or h:mm:ss, its seconds made whole by <paramref name="toWholeSeconds" />.
        /// </summary>
        internal static string Format(object value, Func<double, double> toWholeSeconds)
        {
            var duration = value is TimeSpan ? (TimeSpan)value : TimeSpan.FromSeconds(value is double ? (double)value : 0d);
            var seconds = (long)toWholeSeconds(duration.TotalSeconds);
            var sign = seconds < 0 ? "-" : "";
            seconds = Math.Abs(seconds);
            return seconds >= 3600
                ? string.Format("{0}{1}:{2:00}:{3:00}", sign, seconds / 3600, seconds / 60 % 60, seconds % 60)
                : string.Format("{0}{1}:{2:00}", sign, seconds / 60, seconds % 60);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
