/*
 * Formats a bound DateTimeOffset as text through DateTimeFormatHelper, either with date and time
 * or, when IsDateOnly is set, as the date alone.
 */
using DravoNia.Foundation;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class DateTimeFormatConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// IsDateOnly is a dependency property defaulting to false, so the full date-and-time form
        /// is used unless markup sets it.
        /// </summary>
        public static readonly DependencyProperty IsDateOnlyProperty
            = DependencyProperty.Register(nameof(IsDateOnly), typeof(bool), typeof(DateTimeFormatConverter), new PropertyMetadata(false));

        public bool IsDateOnly
        {
            get { return (bool)GetValue(IsDateOnlyProperty); }
            set { SetValue(IsDateOnlyProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is DateTimeOffset)
            {
                var dt = (DateTimeOffset)value;
                return IsDateOnly ? DateTimeFormatHelper.ToDateString(dt) : DateTimeFormatHelper.ToDateTimeString(dt);
            }

            // Null or any other type yields an empty string rather than null, so a text target
            // shows nothing.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
