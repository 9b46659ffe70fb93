/*
 * Maps a RemoteUserStatus to an opaque Color: one ARGB colour for LoggedOut, white for Good, and a
 * second colour shared by InvalidCourse, IsClientBackground and NoCourse. Unlisted statuses and
 * values that are not a RemoteUserStatus return an empty string, not a Color.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml.Data;
using QuataTix.Models.Remote;

namespace QuataTix.Converters
{
    public sealed class UserStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is RemoteUserStatus)
            {
                switch ((RemoteUserStatus)value)
                {
                    case RemoteUserStatus.LoggedOut: return Color.FromArgb(0xFF, 0xFF, 0x80, 0x80);
                    case RemoteUserStatus.Good: return Colors.White;
                    case RemoteUserStatus.InvalidCourse: return Color.FromArgb(0xFF, 0xFF, 0xFF, 0x80);
                    case RemoteUserStatus.IsClientBackground: return Color.FromArgb(0xFF, 0xFF, 0xFF, 0x80);
                    case RemoteUserStatus.NoCourse: return Color.FromArgb(0xFF, 0xFF, 0xFF, 0x80);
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
