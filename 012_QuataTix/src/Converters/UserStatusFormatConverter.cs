/*
 * Maps a RemoteUserStatus to a localized description read from app resources, with one fixed key
 * for each listed status. A value that is not a RemoteUserStatus, including null, gives an empty
 * string. The resources are read on every call and nothing is cached.
 */
using System;
using Windows.UI.Xaml.Data;
using QuataTix.Models.Remote;

namespace QuataTix.Converters
{
    public sealed class UserStatusFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is RemoteUserStatus)
            {
                // NoCourse and any other unlisted status fall through to an empty string.
                switch ((RemoteUserStatus)value)
                {
                    case RemoteUserStatus.LoggedOut: return App.ResourceLoader.GetString("Code_UserStatusNotSignIn");
                    case RemoteUserStatus.Good: return App.ResourceLoader.GetString("Code_UserStatusInSameCourse");
                    case RemoteUserStatus.InvalidCourse: return App.ResourceLoader.GetString("Code_UserStatusInOtherCourse");
                    case RemoteUserStatus.IsClientBackground: return App.ResourceLoader.GetString("Code_UserStatusOtheApplicationActive");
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
