/*
 * Maps a RemoteUserStatus to localized status text via App.ResourceLoader; non-status values and
 * unlisted statuses give an empty string.
 */
using QuataTix.Models.Remote;
using System;
using Windows.UI.Xaml.Data;

namespace QuataTix.UI.Converters
{
    public sealed class UserStatusFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (!(value is RemoteUserStatus))
            {
                return string.Empty;
            }
            switch ((RemoteUserStatus)value)
            {
                // LoggedOut and IsClientBackground share the same resource string.
                case RemoteUserStatus.LoggedOut:
                case RemoteUserStatus.IsClientBackground:
                    return App.ResourceLoader.GetString("Code_UserStatusAbsent");
                case RemoteUserStatus.InvalidCourse:
                    return App.ResourceLoader.GetString("Code_UserStatusAttendingOtherSubject");
                case RemoteUserStatus.NoCourse:
                    return App.ResourceLoader.GetString("Code_UserStatusChoosingSubject");
                case RemoteUserStatus.Good:
                    return App.ResourceLoader.GetString("Code_UserStatusInSameCourse");
            }
            return string.Empty;
        }
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
