/*
 * Formats a bound RemoteUser, or a sequence of them, into display text with
 * UserNameFormatter.Format; a sequence becomes its names joined by a comma and a space. A single
 * user is tested first, and anything else, including null, gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Data;
using QuataTix.Formatting;
using QuataTix.Models.Remote;

namespace QuataTix.Converters
{
    public sealed class UserNameFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var user = value as RemoteUser;

            if (user != null)
            {
                return UserNameFormatter.Format(user);
            }

            var users = value as IEnumerable<RemoteUser>;

            if (users != null)
            {
                // An empty sequence gives an empty string, because string.Join has nothing to
                // join.
                return string.Join(", ", users.Select(UserNameFormatter.Format));
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
