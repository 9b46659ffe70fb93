/*
 * An immutable grouping of an identifier with a remote user and that user's status, all set once
 * in the constructor.
 */
namespace QuataTix.Logic.Models
{
    public sealed class UserStatusInfo
    {
        public UserStatusInfo(long id, Remote.RemoteUser user, Remote.RemoteUserStatus status)
        {
            Id = id;
            User = user;
            Status = status;
        }

        public long Id { get; private set; }

        public Remote.RemoteUser User { get; private set; }

        public Remote.RemoteUserStatus Status { get; private set; }
    }
}
