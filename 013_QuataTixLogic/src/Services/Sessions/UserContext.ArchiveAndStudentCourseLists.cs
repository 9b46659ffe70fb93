/*
 * Lists courses grouped by user group: archived courses for a given year, either the signed-in
 * teacher's own or school-wide, and the student's current courses. Each public entry first runs a
 * TryUpdate refresh and returns null when it reports false. Otherwise it reads from the local
 * database under one locked connection, producing one LocalCourseGroupView per user group.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services.Local;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// ユーザーコンテキストを定義します。
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesForTeacherAsync(string year, CancellationToken cancellationToken)
        {
            // The refresh must succeed before reading, so callers can tell a failed update (null)
            // from an empty archive (empty collection).
            var ret = await TryUpdateCoursesForTeacherAsync(true, cancellationToken);
            if (ret)
            {
                // Passing isOwn true restricts both the group and course queries to the signed-in
                // user's own archive.
                return await ListArchiveCoursesForTeacherAsync(year, true, cancellationToken);
            }
            else
            {
                return null;
            }
        }
        async Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesForTeacherAsync(string year, bool isOwn, CancellationToken cancellationToken)
        {
            // The lock is held until every per-group query finishes, so all groups and their
            // courses are read through the same connection handle.
            using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var userGroups = await connectionHandle.Connection.ListArchiveUserGroupsAsync(_signedInUser, year, isOwn);
                var resultItems = new List<LocalCourseGroupView>();
                foreach (var userGroup in userGroups)
                {
                    // Cancellation is checked before each group's course query, so a cancelled
                    // call throws rather than returning a partial list.
                    cancellationToken.ThrowIfCancellationRequested();
                    var list = await connectionHandle.Connection.ListArchiveCoursesByUserGroupAsync(userGroup.LocalId, year, isOwn);
                    resultItems.Add(new LocalCourseGroupView(LocalCourseGroupBy.UserGroup, userGroup.Name, list));
                }
                return resultItems;
            }
        }
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesInSchoolAsync(string year, CancellationToken cancellationToken)
        {
            // The school-wide refresh is used here, not the teacher one, before reading.
            var ret = await TryUpdateCoursesInSchoolAsync(true, cancellationToken);
            if (ret)
            {
                // The same reader is reused with isOwn false, which widens the archive queries
                // beyond the signed-in user's own groups.
                return await ListArchiveCoursesForTeacherAsync(year, false, cancellationToken);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The student reader follows the same lock-and-loop pattern without a year filter, passing
        /// true to both the group and course queries.
        /// </summary>
        async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForStudentAsync(CancellationToken cancellationToken)
        {
            using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var userGroups = await connectionHandle.Connection.ListUserGroupsAsync(_signedInUser, true);
                var resultItems = new List<LocalCourseGroupView>();
                foreach (var userGroup in userGroups)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var list = await connectionHandle.Connection.ListCoursesByUserGroupAsync(userGroup.LocalId, true);
                    resultItems.Add(new LocalCourseGroupView(LocalCourseGroupBy.UserGroup, userGroup.Name, list));
                }
                return resultItems;
            }
        }
        /// <summary>
        /// This explicit interface implementation is reachable only through IUserContext; it wraps
        /// the private reader above with a refresh and returns null on failure.
        /// </summary>
        async Task<IReadOnlyCollection<LocalCourseGroupView>> IUserContext.ListCoursesForStudentAsync(CancellationToken cancellationToken)
        {
            var ret = await TryUpdateCoursesForStudentAsync(false, cancellationToken);
            if (ret)
            {
                return await ListCoursesForStudentAsync(cancellationToken);
            }
            else
            {
                return null;
            }
        }
    }
}
