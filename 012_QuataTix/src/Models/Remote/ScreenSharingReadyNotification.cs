/*
 * A course notification with the ScreenSharingReady action, carrying an unparsed string payload.
 * It differs from ScreenSharingNotification only in the action it reports.
 */
namespace QuataTix.Models.Remote
{
    /// <summary>
    /// スクリーンシェアリング様開始可能通知。
    /// </summary>
    public sealed class ScreenSharingReadyNotification : IRemoteCourseNotification
    {
        private readonly string _data;

        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.ScreenSharingReady;
        public string Data => _data;

        public ScreenSharingReadyNotification(string data)
        {
            _data = data;
        }
    }
}
