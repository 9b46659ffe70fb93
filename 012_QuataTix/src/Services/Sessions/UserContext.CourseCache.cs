/*
 * Refreshes the signed-in user's local cache of school courses from the remote service. The public
 * entry points fetch course categories remotely and pass them to a private routine. That routine
 * marks, synchronizes, clears and prunes course rows under one locked connection and one
 * transaction. SynchronizeCourseCacheAsync walks each category and course, and a true result means
 * some local row changed.
 */
using DravoNia.Foundation;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// The fetched list goes unchanged to the shared private overload, with the same archive
        /// flag and cancellation token.
        /// </summary>
        public async Task<bool> CacheShoolCoursesAsync(bool archive, CancellationToken cancellationToken)
        {
            var remoteCourseCategories =
                await _remoteClientService.ListCoursesInSchoolAsync(_signedInUser, archive, cancellationToken);

            return await CacheShoolCoursesAsync(archive, cancellationToken, remoteCourseCategories);
        }
        /// <summary>
        /// Same flow as CacheShoolCoursesAsync, but the list comes from the service's Try variant.
        /// </summary>
        public async Task<bool> TryCacheShoolCoursesAsync(bool archive, CancellationToken cancellationToken)
        {
            var remoteCourseCategories =
                await _remoteClientService.TryListCoursesInSchoolAsync(_signedInUser, archive, cancellationToken);

            return await CacheShoolCoursesAsync(archive, cancellationToken, remoteCourseCategories);
        }
        private async Task<bool> CacheShoolCoursesAsync(bool archive, CancellationToken cancellationToken, List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> allCourses)
        {
            // A null list returns false before any connection is locked or transaction started, so
            // nothing local is touched.
            if (allCourses == null)
                return false;

            var isUpdated = false;

            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                // The flags scope the missing-marker calls and course synchronization, e.g.
                // archive true gives InSchool | IsArchive, archive false gives InSchool alone.
                var queryTypes = CourseQueryTypes.InSchool;

                if (archive)
                    queryTypes |= CourseQueryTypes.IsArchive;

                await LocalDatabaseQueryExtension.SetCourseMissingAsync(connection.Connection, _signedInUser, queryTypes);

                if (await SynchronizeCourseCacheAsync(connection.Connection, allCourses, queryTypes))
                    isUpdated = true;

                // Only a positive row count from clearing missing markers counts as a change; zero
                // leaves isUpdated as it was.
                if (await LocalDatabaseQueryExtension.ClearCourseMissingAsync(connection.Connection, _signedInUser, queryTypes) > 0)
                    isUpdated = true;

                if (await connection.Connection.DeleteUnknownCoursesAsync(_signedInUser))
                    isUpdated = true;

                await LocalDatabaseQueryExtension.SetCoursesNoMissingAsync(connection.Connection, _signedInUser);

                // Each step after the lock runs on the same connection before this single commit.
                await transaction.CommitAsync();
            }

            return isUpdated;
        }

        /// <summary>
        /// Each helper call is awaited even after a change is found, so every category and course
        /// is processed. Flags are OR-ed into isUpdated.
        /// </summary>
        private async Task<bool> SynchronizeCourseCacheAsync(SQLiteConnection connection, IEnumerable<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> remoteCourseCategories, CourseQueryTypes queryTypes)
        {
            var isUpdated = false;

            foreach (var remoteCourseCategory in remoteCourseCategories)
            {
                // The result's Key is passed as the group argument to EnsureLocalCourseAsync, and
                // its Value set to true counts as a change.
                var localUserGroup = await EnsureLocalUserGroupAsync(connection, remoteCourseCategory.Header);

                if (localUserGroup.Value)
                    isUpdated = true;

                foreach (var remoteCourse in remoteCourseCategory)
                {
                    var localSubject = await EnsureLocalSubjectAsync(connection, remoteCourse.Header);

                    if (localSubject.Value)
                        isUpdated = true;

                    // Links the course to the Key values of the subject and group ensured just
                    // before it.
                    var updateCourse = await EnsureLocalCourseAsync(connection, remoteCourse, localSubject.Key, localUserGroup.Key, queryTypes);

                    if (updateCourse)
                        isUpdated = true;
                }
            }

            return isUpdated;
        }

        /// <summary>
        /// Fetches the teacher's own courses with the Try variant and passes them, the archive flag
        /// and the token to CacheOwnCoursesAsync.
        /// </summary>
        public async Task<bool> TryCacheOwnCoursesAsync(bool archive, CancellationToken cancellationToken)
        {
            var remoteCourseCategories =
                await _remoteClientService.TryListCoursesForTeacherAsync(_signedInUser, archive, cancellationToken);

            return await CacheOwnCoursesAsync(archive, remoteCourseCategories, cancellationToken);
        }
    }
}
