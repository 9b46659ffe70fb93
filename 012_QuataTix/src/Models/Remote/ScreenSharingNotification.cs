/*
 * A course notification with the ScreenSharing action. Its payload is an opaque string kept as
 * passed and not parsed here.
 */
namespace QuataTix.Models.Remote
{
    /// <summary>
    /// スクリーンシェアリング様通知。
    /// </summary>
    public sealed class ScreenSharingNotification : IRemoteCourseNotification
    {
        private readonly string _data;

        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.ScreenSharing;
        public string Data => _data;

        public ScreenSharingNotification(string data)
        {
            _data = data;
        }
    }
}
