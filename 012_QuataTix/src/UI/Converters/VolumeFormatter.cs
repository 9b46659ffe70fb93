/*
 * Shows a double volume as a whole number scaled by 100, so 0.5 becomes "50"; non-double values
 * give an empty string.
 */
using System;
using System.Globalization;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class VolumeFormatter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is double)
            {
                var volume = (double)value;
                // Math.Round rounds half to even by default, so 0.125 becomes 12.5 and then 12,
                // and the int cast drops the trailing fraction.
                return string.Format(CultureInfo.CurrentUICulture, "{0}", (int)Math.Round(volume * 100.0));
            }
            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
