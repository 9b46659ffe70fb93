/*
 * Exposes the course view and queries about the course's user group: whether an id is a member,
 * the group details, the user count and user statuses. TryUpdateCourseDataAsync reports its
 * outcome as a bool, and ListUserStatusAsync takes a withoutMe flag.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Local.Views;

namespace QuataTix.Logic.Services.Sessions
{
    public interface ICourseUserGroupWatcher : ISignedInToken
    {
        LocalCourseView Course { get; }

        Task<bool> TryUpdateCourseDataAsync(CancellationToken cancellationToken);

        Task<bool> IsCourseMemberAsync(long id, CancellationToken cancellationToken);
        Task<RemoteUserGroupEx> GetUserGroupDetailsAsync(CancellationToken cancellationToken);
        Task<int> CountUsersInGroupAsync(CancellationToken cancellationToken);

        Task<List<UserStatusInfo>> ListUserStatusAsync(bool withoutMe, CancellationToken cancellationToken);

        /// <summary>
        /// 生徒のユーザーのみ取得する
        /// </summary>
        Task<List<RemoteUser>> GetStudentsAsync(CancellationToken cancellationToken);
    }
}
