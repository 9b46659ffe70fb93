/*
 * Keeps the signed-in user's locally cached courses in step with course categories fetched
 * remotely, and reads them back grouped by user group. UpdateUserCoursesAsync runs its sequence of
 * cache steps on one locked connection inside one transaction and reports whether any step changed
 * data. The public list methods first run an update call and return null when it reports false;
 * otherwise they lock the connection again and build one group view per user group.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Ui;
using QuataTix.Logic.Services.Local;
using SQLiteProxy;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
    {
        /// <summary>
        /// Returns false without touching the database when userCourses is null; otherwise returns
        /// true if synchronizing, clearing or deleting unknown courses reported a change.
        /// </summary>
        async Task<bool> UpdateUserCoursesAsync(IEnumerable<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> userCourses, bool archive, System.Threading.CancellationToken cancellationToken)
        {
            if (userCourses == null) return false;

            var changed = false;

            // The lock is held for the whole update and released after the transaction is
            // disposed, because the using blocks are nested.
            using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var trx = await handle.BeginTransactionAsync())
            {
                var courseQueryTypes = CourseQueryTypes.IsOwn;
                // The flags choose which cached courses each step targets: archive true gives
                // IsOwn | IsArchive, false gives IsOwn alone.
                if (archive) courseQueryTypes |= CourseQueryTypes.IsArchive;

                // Every step from here to ClearCourseMissingAsync uses the same user and flags, in
                // this fixed order.
                await handle.Connection.SetMissingToCoursesAsync(this._signedInUser, courseQueryTypes);

                if (await this.SynchronizeCourseCacheAsync(handle.Connection, userCourses, courseQueryTypes))
                {
                    changed = true;
                }

                // ClearCoursesAsync returns a count, and any count above zero counts as a change.
                if ((await handle.Connection.ClearCoursesAsync(this._signedInUser, courseQueryTypes)) > 0)
                {
                    changed = true;
                }

                if (await handle.Connection.DeleteUnknownCoursesAsync(this._signedInUser))
                {
                    changed = true;
                }
                await handle.Connection.ClearCourseMissingAsync(this._signedInUser);
                // The commit is reached only after every step completes; an exception earlier
                // skips it.
                await trx.CommitAsync();
            }

            return changed;
        }

        /// <summary>
        /// Makes one course query per user group, passing isOwn to both queries; the token goes
        /// only to the lock and is checked before each group's query.
        /// </summary>
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForTeacherAsync(bool isOwn, System.Threading.CancellationToken cancellationToken)
        {
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var userGroups = await handle.Connection.ListUserGroupsAsync(this._signedInUser, isOwn);

                var result = new List<LocalCourseGroupView>();
                foreach (var userGroup in userGroups)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var courses = await handle.Connection.ListCoursesByUserGroupAsync(userGroup.LocalId, isOwn);
                    result.Add(new LocalCourseGroupView(LocalCourseGroupBy.UserGroup, userGroup.Name, courses));
                }

                return result;
            }
        }

        public async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesInSchoolAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Null signals a failed update, which callers can tell apart from an empty list.
            var checkResult = await this.TryUpdateCoursesInSchoolAsync(false, cancellationToken);
            if (!checkResult) return null;

            return await this.ListCoursesForTeacherAsync(false, cancellationToken);
        }

        public async Task<IReadOnlyCollection<LocalCourseGroupView>> ListMyCoursesAsync(System.Threading.CancellationToken cancellationToken)
        {
            // The update is called with false here, while the listing below asks for own courses
            // with true.
            var checkResult = await this.TryUpdateCoursesForTeacherAsync(false, cancellationToken);
            if (!checkResult) return null;

            return await this.ListCoursesForTeacherAsync(true, cancellationToken);
        }
    }
}

#pragma warning restore 1591
