/*
 * Immutable holder pairing a numeric id with a remote user and that user's status, all set only
 * through the constructor.
 */
using QuataTix.Models;
using QuataTix.Models.Remote;
using Windows.UI.Xaml;

namespace QuataTix.Models
{
    public sealed class UserStatusInfo
    {
        public UserStatusInfo(long id, RemoteUser user, RemoteUserStatus status)
        {
            Id = id;
            User = user;
            Status = status;
        }

        public long Id { get; }

        public RemoteUser User { get; }

        public RemoteUserStatus Status { get; }
    }
}
