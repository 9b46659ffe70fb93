using System;
using System.Globalization;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// The name, in the user's language, of the country of an ISO 3166 code; an unknown code is shown as it is.
    /// </summary>
    public sealed class CountryCodeToDisplayName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var code = value as string;
            if (string.IsNullOrEmpty(code)) return string.Empty;
            try
            {
                return new RegionInfo(code).DisplayName;
            }
            catch (ArgumentException)
            {
                return code;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
