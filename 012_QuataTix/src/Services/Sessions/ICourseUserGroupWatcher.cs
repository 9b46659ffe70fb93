/*
 * Exposes the current course view and queries about its user group: membership by user id, group
 * details, member count, per-user status and the student list, each asynchronous and cancellable.
 */
namespace QuataTix.Services.Sessions
{
	using QuataTix.Models.Local.Views;
	using QuataTix.Models.Remote;
	using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using QuataTix.Models;

    /// <summary>
    /// Also inherits ISignedInToken, so SignedInUser is available beside Course.
    /// </summary>
    public interface ICourseUserGroupWatcher : ISignedInToken
    {
        LocalCourseView Course { get; }

        Task<bool> TryUpdateCourseDataAsync(CancellationToken cancellationToken);

        Task<bool> IsCourseMemberAsync(long id, CancellationToken cancellationToken);

        Task<RemoteUserGroupEx> GetUserGroupDetailsAsync(CancellationToken cancellationToken);

        Task<int> CountUsersInGroupAsync(CancellationToken cancellationToken);

        Task<List<UserStatusInfo>> ListUserStatusAsync(bool withoutMe, CancellationToken cancellationToken);

		Task<List<RemoteUser>> GetStudentsAsync(CancellationToken cancellationToken);
	}
}
