/*
 * Formats a single RemoteUser, or a sequence of them joined with ", ", into display text via
 * UserNameFormatter.Format.
 */
using QuataTix.Formatting;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class UserNameFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is RemoteUser)
            {
                return UserNameFormatter.Format((RemoteUser)value);
            }
            if (value is IEnumerable<RemoteUser>)
            {
                // An empty sequence yields an empty string, and any other value type also yields
                // an empty string.
                return string.Join(", ", ((IEnumerable<RemoteUser>)value).Select(UserNameFormatter.Format));
            }
            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
