/*
 * Turns a DateTimeOffset into a header line. It formats the value as a date, or as date and time,
 * and places that text into a localized format string.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    using DravoNia.Foundation;

    public class ClosedDateHeaderFormatter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty IsDateOnlyProperty
            = DependencyProperty.Register(nameof(IsDateOnly), typeof(bool), typeof(ClosedDateHeaderFormatter), new PropertyMetadata(false));

        public bool IsDateOnly
        {
            get { return (bool)GetValue(IsDateOnlyProperty); }
            set { SetValue(IsDateOnlyProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The format is fetched from the app's resource loader on every call, before the type
            // check. The date text is passed as argument 0 of string.Format, so the resource's {0}
            // placeholder receives it.
            var format = App.ResourceLoader.GetString("Code_SubmissionDueDateHeaderFormat");
            if (value is DateTimeOffset)
            {
                var dt = (DateTimeOffset)value;
                // IsDateOnly, false by default, selects the shorter date-only form from
                // DateTimeFormatHelper.
                var text = IsDateOnly ? DateTimeFormatHelper.ToDateString(dt) : DateTimeFormatHelper.ToDateTimeString(dt);
                return string.Format(format, text);
            }

            // Null and values of any other type give an empty header.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
