/*
 * Formats a bound DateTimeOffset through DateTimeFormatHelper, as a date alone when IsDateOnly is
 * true and as date and time otherwise. IsDateOnly is a dependency property, so XAML can set or
 * bind it. Values of any other type, including null or a plain DateTime, give an empty string, and
 * ConvertBack throws.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;

namespace QuataTix.Converters
{
    public sealed class DateTimeFormatConverter : DependencyObject, IValueConverter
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
            if (value is DateTimeOffset)
            {
                var dt = (DateTimeOffset)value;
                
                if (IsDateOnly)
                {
                    return DateTimeFormatHelper.ToDateString(dt);
                }
                else
                {
                    return DateTimeFormatHelper.ToDateTimeString(dt);
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
