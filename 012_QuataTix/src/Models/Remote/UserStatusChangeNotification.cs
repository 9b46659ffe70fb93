/*
 * Immutable pair of a user id and the RemoteUserStatus carried with it.
 */
namespace QuataTix.Models.Remote
{
    public sealed class UserStatusChangeNotification
    {
        public UserStatusChangeNotification(long userId, RemoteUserStatus status)
        {
            UserId = userId;
            Status = status;
        }

        public long UserId { get; }

        public RemoteUserStatus Status { get; }
    }
}
