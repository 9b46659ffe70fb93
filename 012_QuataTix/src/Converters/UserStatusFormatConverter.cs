using System;
using Windows.UI.Xaml.Data;
using QuataTix.Models.Remote;

namespace QuataTix.Converters
{
    /// <summary>
    /// Maps a user's sign-in status to localized text.
    /// </summary>
    public sealed class UserStatusFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is RemoteUserStatus)
            {
                // CourseInActive and any other unlisted status fall through to an empty string.
                switch ((RemoteUserStatus)value)
                {
                    case RemoteUserStatus.NotSignIn: return App.ResourceLoader.GetString("Code_UserStatusNotSignIn");
                    case RemoteUserStatus.SameCourse: return App.ResourceLoader.GetString("Code_UserStatusInSameCourse");
                    case RemoteUserStatus.OtherCourse: return App.ResourceLoader.GetString("Code_UserStatusInOtherCourse");
                    case RemoteUserStatus.OtherApplicationIn: return App.ResourceLoader.GetString("Code_UserStatusOtheApplicationActive");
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
