/*
 * A course notification whose Action is always ScreenLock. It carries one flag, set at
 * construction, saying whether the screen is now locked or unlocked.
 */
namespace QuataTix.Models.Remote
{
    /// <summary>
    /// ロック / アンロックの通知。
    /// </summary>
    public sealed class ScreenLockNotification : IRemoteCourseNotification
    {
        private readonly bool _isLocked;

        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.ScreenLock;
        public bool IsLocked => _isLocked;

        public ScreenLockNotification(bool isLocked)
        {
            _isLocked = isLocked;
        }
    }
}
