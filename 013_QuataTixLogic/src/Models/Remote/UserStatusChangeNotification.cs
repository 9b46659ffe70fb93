/*
 * Immutable notice that one user, given by numeric id, moved to a new RemoteUserStatus.
 */
using QuataTix.Logic.Services.Remotes;

namespace QuataTix.Logic.Models.Remote;

public sealed class UserStatusChangeNotification
{
    public UserStatusChangeNotification(long userId, RemoteUserStatus status)
    {
        this.UserId = userId;

        this.Status = status;
    }

    public long UserId { get; }

    public RemoteUserStatus Status { get; }
}
