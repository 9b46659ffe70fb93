/*
 * Turns a bound DateTimeOffset into header text: it formats the date with DateTimeFormatHelper, as
 * a date alone when IsDateOnly is true and as date and time otherwise, then inserts it into a
 * format string loaded from app resources. Any other value, including null, gives an empty string,
 * and ConvertBack throws, so only one-way bindings work.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Interop;
using DravoNia.Foundation;

namespace QuataTix.Converters
{
    public class ClosedDateHeaderFormatter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty IsDateOnlyProperty =
            DependencyProperty.Register("IsDateOnly", typeof(bool), typeof(DateTimeFormatConverter), new PropertyMetadata(default(bool)));

        public bool IsDateOnly
        {
            get { return (bool)GetValue(IsDateOnlyProperty); }
            set { SetValue(IsDateOnlyProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The format is looked up on every call, even when the value is not a DateTimeOffset
            // and the result is discarded.
            var format = App.ResourceLoader.GetString("Code_SubmissionDueDateHeaderFormat");

            if (value is DateTimeOffset)
            {
                var dt = (DateTimeOffset)value;
                var dateString = IsDateOnly
                    ? DateTimeFormatHelper.ToDateString(dt)
                    : DateTimeFormatHelper.ToDateTimeString(dt);

                // The date text fills placeholder {0} of the loaded format string.
                return string.Format(format, dateString);
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
