/*
 * Maps a RemoteUserStatus to a Color rather than a brush. Good and any non-status value give
 * opaque white, LoggedOut, InvalidCourse and IsClientBackground give a light red, and NoCourse
 * gives a light yellow.
 */
using QuataTix.Models.Remote;
using System;
using Windows.UI;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class UserStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (!(value is RemoteUserStatus))
            {
                return Colors.White;
            }
            switch ((RemoteUserStatus)value)
            {
                case RemoteUserStatus.LoggedOut:
                case RemoteUserStatus.InvalidCourse:
                case RemoteUserStatus.IsClientBackground:
                    return Color.FromArgb(0xFF, 0xFF, 0x80, 0x80);
                case RemoteUserStatus.NoCourse:
                    return Color.FromArgb(0xFF, 0xFF, 0xFF, 0x80);
                case RemoteUserStatus.Good:
                    return Colors.White;
            }
            // Statuses not listed above get the same yellow as NoCourse.
            return Color.FromArgb(0xFF, 0xFF, 0xFF, 0x80);
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
