/*
 * Refreshes the signed-in user's local cache of school courses from the remote service. The public
 * entry points fetch the category list remotely and differ only in which remote list call they
 * use. A private routine then locks the local database and opens one transaction. Inside it,
 * existing courses are flagged, each subject, user group and course is ensured, and flagged
 * leftovers are removed. The result tells whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Local;
using DravoNia.Foundation;
using SQLite;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
    {
        /// <summary>
        /// Passes the fetched list straight on; if it is null, nothing is written and false is
        /// returned.
        /// </summary>
        internal async Task<bool> SynchronizeCourseCacheAsync(bool archive = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            var allCourses = await _remoteClientService.ListCoursesInSchoolAsync(_signedInUser, archive, cancellationToken);
            return await CacheShoolCoursesAsync(archive, cancellationToken, allCourses);
        }

        /// <summary>
        /// Returns true if any ensure call reported a change; the loops keep going after the first
        /// change, and an empty list gives false.
        /// </summary>
        private async Task<bool> SynchronizeCourseCacheAsync(SQLiteConnection connection, IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> remoteCourseCategories, CourseQueryTypes queryTypes)
        {
            var changes = false;
            foreach (var remoteCourseCategory in remoteCourseCategories)
            {
                // The subject key is reused for every course in this category, and Value tells
                // whether this call changed anything.
                var subjectResult = await EnsureLocalSubjectAsync(connection, remoteCourseCategory.Header);
                if (subjectResult.Value) changes = true;
                foreach (var remoteCourse in remoteCourseCategory)
                {
                    var userGroupResult = await EnsureLocalUserGroupAsync(connection, remoteCourse.Header);
                    if (userGroupResult.Value) changes = true;

                    // Links the course to the subject and user group keys found above.
                    if (await EnsureLocalCourseAsync(connection, remoteCourse, subjectResult.Key, userGroupResult.Key, queryTypes)) changes = true;
                }
            }
            return changes;
        }

        internal async Task<bool> CacheShoolCoursesAsync(bool archive = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            var allCourses = await _remoteClientService.TryListCoursesInSchoolAsync(_signedInUser, archive, cancellationToken);
            return await CacheShoolCoursesAsync(archive, cancellationToken, allCourses);
        }

        private async Task<bool> CacheShoolCoursesAsync(bool archive, CancellationToken cancellationToken, List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> allCourses)
        {
            // A null list skips the lock and transaction entirely.
            if (allCourses != null)
            {
                var changes = false;
                using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var transaction = await connectionHandle.BeginTransactionAsync())
                {
                    //種別とフラグ値の確定.
                    var queryTypes = CourseQueryTypes.InSchool;
                    // With archive set, queryTypes is InSchool | IsArchive, and this value goes to
                    // the flagging, syncing and clearing calls.
                    if (archive)
                        queryTypes |= CourseQueryTypes.IsArchive;

                    //開講情報一覧が null（無効）を設定する.
                    await connectionHandle.Connection.SetMissingToCoursesAsync(_signedInUser, queryTypes);

                    //開講情報ごとにあわせて情報を最新化する.
                    if (await SynchronizeCourseCacheAsync(connectionHandle.Connection, allCourses, queryTypes)) changes = true;

                    //開講情報一覧で null（無効）値を設定したものを消す
                    if ((await connectionHandle.Connection.ClearCoursesAsync(_signedInUser, queryTypes)) > 0) changes = true;

                    //自分以外に存在しない教科は削除する (消しまくるので、先に「一覧で null（無効）値を設定したものを消す」ことは必要).
                    if (await connectionHandle.Connection.DeleteUnknownCoursesAsync(_signedInUser)) changes = true;

                    //ついでに是正する.
                    await connectionHandle.Connection.ClearCourseMissingAsync(_signedInUser);

                    // An exception in an earlier step skips this commit.
                    await transaction.CommitAsync();
                }
                // True if syncing changed data, clearing removed at least one row, or the
                // unknown-course delete reported removals.
                return changes;
            }
            return false;
        }
    }
}
