using QuataTix.Helpers;
using QuataTix.Models.Remote;
using QuataTix.Services.Cache;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.Services.Storage;
using QuataTix.Services.Storage.Archive;
using QuataTix.Services.Storage.Sync;
using QuataTix.Services.Storage.Temporary;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
        : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Fetches the teacher's own current or archived courses and mirrors them into the local
        /// cache; returns whether the cache changed.
        /// </summary>
        public async Task<bool> SynchronizeCourseCacheForTeacherAsync(bool archive, CancellationToken cancellationToken)
        {
            // 自分の授業群を取得する
            var userCourses = await _remoteClientService
                .ListCoursesForTeacherAsync(_signedInUser, archive, cancellationToken);

            return await CacheOwnCoursesAsync(archive, userCourses, cancellationToken);
        }

        /// <summary>
        /// 指定したユーザーの授業リストをキャッシュします。
        /// </summary>
        public async Task<bool> CacheOwnCoursesAsync(bool archive, IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses, CancellationToken cancellationToken)
        {
            // A null list means nothing was fetched, so the cache is left untouched rather than
            // treated as empty and wiped.
            if (userCourses == null)
            {
                return false;
            }

            bool updated = false;

            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                // Own courses are kept apart from other course queries, and archived ones apart
                // from current ones, so one sync never marks the other set.
                var type = CourseQueryTypes.IsOwn;
                
                if (archive)
                {
                    type |= CourseQueryTypes.IsArchive;
                }

                // Every cached course of this type is first flagged missing; the sync below clears
                // the flag on each course the server still returns.
                await connection.Connection.SetMissingToCoursesAsync(_signedInUser, type);

                if (await SynchronizeCourseCacheAsync(connection.Connection, userCourses, type))
                {
                    updated = true;
                }

                // Whatever is still flagged missing after the sync has vanished from the server
                // and is removed here; any removal counts as a change.
                if (await connection.Connection.ClearCoursesAsync(_signedInUser, type) > 0)
                {
                    updated = true;
                }

                if (await connection.Connection.DeleteUnknownCoursesAsync(_signedInUser))
                {
                    updated = true;
                }

                // Flags are reset only after the removals, so a later sync of another type starts
                // from unflagged rows.
                await connection.Connection.ClearCourseMissingAsync(_signedInUser);

                // Everything since the flagging commits together; if any step throws, the
                // transaction is disposed uncommitted and the cache stays as it was.
                await transaction.CommitAsync();
            }

            return updated;
        }

        /// <summary>
        /// Student counterpart of the teacher sync; the server call may return null, in which case
        /// nothing is changed and false is returned.
        /// </summary>
        public async Task<bool> SynchronizeCourseCacheForStudentAsync(bool archive, CancellationToken cancellationToken)
        {
            // 自分の授業群を取得する
            var userCourses = await _remoteClientService
                .TryListCoursesForStudentAsync(_signedInUser, archive, cancellationToken);

            return await CacheOwnCoursesAsync(archive, userCourses, cancellationToken);
        }

        /// <summary>
        /// 指定したユーザーの授業リストをキャッシュします。
        /// </summary>
        public async Task<bool> CacheOwnCoursesAsync(bool archive, IEnumerable<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> userCourses, CancellationToken cancellationToken)
        {
            // Same steps as the teacher overload; only the generic order of the course category
            // differs.
            if (userCourses == null)
            {
                return false;
            }

            bool updated = false;

            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                var type = CourseQueryTypes.IsOwn;

                if (archive)
                {
                    type |= CourseQueryTypes.IsArchive;
                }

                await connection.Connection.SetMissingToCoursesAsync(_signedInUser, type);

                if (await SynchronizeCourseCacheAsync(connection.Connection, userCourses, type))
                {
                    updated = true;
                }

                if (await connection.Connection.ClearCoursesAsync(_signedInUser, type) > 0)
                {
                    updated = true;
                }

                if (await connection.Connection.DeleteUnknownCoursesAsync(_signedInUser))
                {
                    updated = true;
                }

                await connection.Connection.ClearCourseMissingAsync(_signedInUser);

                await transaction.CommitAsync();
            }

            return updated;
        }
    }
}
