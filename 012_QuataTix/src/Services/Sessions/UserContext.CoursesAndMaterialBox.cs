/*
 * Caches the signed-in user's courses in the local SQLite database, lists them back grouped by
 * class, and forwards live-class and material-box requests to the remote client service for the
 * same user. Cached courses are refreshed in a single transaction. First every own course in scope
 * is marked missing. Then the fetched courses are written, still-missing ones lose their own flag,
 * rows nothing refers to are deleted and the marks are reset. Listings take the database
 * connection lock and read groups, then each group's courses. Teachers can reach both own and
 * school course lists, while other roles get own lists and are refused the school lists. An asset
 * file is downloaded only when the local repository lacks it, under a per-asset semaphore, and its
 * row is recorded after every request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using SQLite;
using Windows.Foundation;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
        : IAsyncDisposable,
            IUserContext,
            IUserTemporaryFileFactory,
            ISignedInToken,
            IResourceResolver,
            IAssetResolver,
            IDocumentResolver,
            IDocumentPublisher
    {
        /// <summary>
        /// Stores the signed-in user's own courses, as listed for a teacher (categories headed by
        /// a subject), and returns whether the local database changed. A null list, from a failed
        /// fetch, leaves the cache as it is.
        /// </summary>
        private async Task<bool> CacheOwnCoursesAsync(
            bool archive,
            IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses,
            CancellationToken cancellationToken
        )
        {
            // The && skips the core method entirely for a null list, so no connection is locked
            // and no transaction opened. The lambda captures the list so the shared core can run
            // the teacher-shaped write inside its transaction.
            return userCourses != null
                && await CacheOwnCoursesAsync(archive, (connection, queryTypes) => EnsureLocalCourseCategoriesAsync(connection, userCourses, queryTypes), cancellationToken);
        }

        /// <summary>
        /// In one transaction: marks the user's own courses of this scope missing, writes the
        /// fetched ones (which clears their mark), drops the own flag from those still missing,
        /// deletes the rows that nothing refers to any more and resets the marks.
        /// </summary>
        private async Task<bool> CacheOwnCoursesAsync(bool archive, Func<SQLiteConnection, CourseQueryTypes, Task<bool>> ensureLocalCourseCategoriesAsync, CancellationToken cancellationToken)
        {
            // The same flag set is passed to the mark, write and clear steps so all three address
            // one scope. For example, archive=true gives IsOwn | IsArchive, and archive=false
            // gives IsOwn alone.
            var queryTypes = archive ? CourseQueryTypes.IsOwn | CourseQueryTypes.IsArchive : CourseQueryTypes.IsOwn;

            // The connection lock is held for the whole mark-write-clear-delete sequence.
            // CommitAsync is reached only when every step before it has completed without
            // throwing.
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                // Marking must come before the write, because writing a fetched course is what
                // clears its mark. With the order reversed, every cached course would stay marked
                // and lose its own flag.
                await LocalDatabaseQueryExtension.SetCourseMissingAsync(connection.Connection, _signedInUser, queryTypes);

                // isUpdated starts from the write's own result, and the later steps can only turn
                // it true, never back to false.
                var isUpdated = await ensureLocalCourseCategoriesAsync(connection.Connection, queryTypes);

                // Any affected row counts as a change. Example: 3 own courses are cached and 2 are
                // fetched, so 1 stays marked and the count is 1. isUpdated becomes true even if
                // the write reported nothing new.
                if (await LocalDatabaseQueryExtension.ClearCourseMissingAsync(connection.Connection, _signedInUser, queryTypes) > 0)
                    isUpdated = true;

                // This runs after the own flags are cleared, so a course that just stopped being
                // the user's own can be deleted in the same pass if nothing else refers to it.
                if (await connection.Connection.DeleteUnknownCoursesAsync(_signedInUser))
                    isUpdated = true;

                // The reset is called without the scope flags and runs before the commit, so the
                // next refresh starts with no leftover marks.
                await LocalDatabaseQueryExtension.SetCoursesNoMissingAsync(connection.Connection, _signedInUser);
                await transaction.CommitAsync();
                return isUpdated;
            }
        }

        /// <summary>
        /// Fetches the student's active or archived courses from the server and stores them
        /// locally. It returns false when no one is signed in or the fetch fails.
        /// </summary>
        private async Task<bool> TryUpdateCoursesForStudentAsync(bool archive, CancellationToken cancellationToken)
        {
            // Without a personal user the method returns false at once and makes no server call.
            if (_signedInUser.PersonalUser == null)
                return false;

            return await SynchronizeCourseCacheForStudentAsync(archive, cancellationToken);
        }

        /// <summary>
        /// Overload for categories headed by a class, as listed for a student.
        /// </summary>
        private async Task<bool> CacheOwnCoursesAsync(
            bool archive,
            IEnumerable<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> userCourses,
            CancellationToken cancellationToken
        )
        {
            // A null list again returns false without touching the database.
            return userCourses != null
                && await CacheOwnCoursesAsync(archive, (connection, queryTypes) => EnsureLocalCourseCategoriesAsync(connection, userCourses, queryTypes), cancellationToken);
        }

        /// <summary>
        /// Reads the teacher's own courses (isOwn) or the other courses of the school from the
        /// local database: one group view per class, in class-name order.
        /// </summary>
        private Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForTeacherAsync(bool isOwn, CancellationToken cancellationToken)
        {
            // The same isOwn value filters both the class query and each per-class course query,
            // so a class appears only with courses of the matching kind.
            return ListCourseGroupsAsync(
                connection => connection.ListUserGroupsAsync(_signedInUser, isOwn),
                (connection, userGroupId) => connection.ListCoursesByUserGroupAsync(userGroupId, isOwn),
                cancellationToken);
        }

        /// <summary>
        /// Shared by the active and archive listings, this holds the locked connection across the
        /// group query and every per-group course query. The result keeps the order in which
        /// listUserGroupsAsync returns the groups.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCourseGroupsAsync(
            Func<SQLiteConnection, Task<List<LocalUserGroup>>> listUserGroupsAsync,
            Func<SQLiteConnection, Guid, Task<List<LocalCourseView>>> listCoursesAsync,
            CancellationToken cancellationToken)
        {
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var result = new List<LocalCourseGroupView>();
                foreach (var userGroup in await listUserGroupsAsync(connection.Connection))
                {
                    // Cancellation is checked once per group. A cancelled token throws
                    // OperationCanceledException, and the partly built list is discarded.
                    cancellationToken.ThrowIfCancellationRequested();
                    var courses = await listCoursesAsync(connection.Connection, userGroup.LocalId);
                    // Every view built here is grouped by class. A class whose course query
                    // returns an empty list still yields a view with an empty course list.
                    result.Add(new LocalCourseGroupView(LocalCourseGroupBy.UserGroup, userGroup.Name, courses));
                }

                return result;
            }
        }

        /// <summary>
        /// A student's courses are stored as own courses, so the own listing serves them.
        /// </summary>
        private Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForStudentAsync(CancellationToken cancellationToken)
        {
            return ListCoursesForTeacherAsync(true, cancellationToken);
        }

        /// <summary>
        /// PersonalUser must be set before this is called, since its Role is read without a null
        /// check. Any role other than Teacher takes the student path.
        /// </summary>
        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListOwnCoursesAsync(CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return ListCoursesForTeacherAsync(true, cancellationToken);

            return ListCoursesForStudentAsync(cancellationToken);
        } 

        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesAsync(CancellationToken cancellationToken)
        {
            // Every role other than Teacher is routed to the student update.
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return UpdateAndListOwnCoursesForTeacherAsync(cancellationToken);

            // クラスを教師から選ぶモードは使えないので、メインのタブでは受講者と同じ項目を返す
            return UpdateAndListCoursesForStudentAsync(cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListOtherCoursesAsync(CancellationToken cancellationToken)
        {
            // Only teachers may list the school's other courses, and every other role gets
            // UnauthorizedAccessException.
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return ListCoursesForTeacherAsync(false, cancellationToken);

            throw new UnauthorizedAccessException();
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesAsync(CancellationToken cancellationToken)
        {
            // The school-wide refresh is reserved for teachers, in the same way as the plain
            // listing.
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return UpdateAndListCoursesInSchoolAsync(cancellationToken);

            throw new UnauthorizedAccessException();
        }

        /// <summary>
        /// Archive list for one year, from the local database, grouped by class like the active
        /// lists.
        /// </summary>
        private Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesForTeacherAsync(string year, bool isOwn, CancellationToken cancellationToken)
        {
            // Same shape as the active listing, with the year passed to both the class query and
            // the course query so groups and courses agree on the year.
            return ListCourseGroupsAsync(
                connection => connection.ListArchiveUserGroupsAsync(_signedInUser, year, isOwn),
                (connection, userGroupId) => connection.ListArchiveCoursesByUserGroupAsync(userGroupId, year, isOwn),
                cancellationToken);
        }

        private Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesForStudentAsync(string year, CancellationToken cancellationToken)
        {
            // Like the active listing, the student archive reuses the own-course path with isOwn
            // set to true.
            return ListArchiveCoursesForTeacherAsync(year, true, cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return ListArchiveCoursesForTeacherAsync(year, true, cancellationToken);

            return ListArchiveCoursesForStudentAsync(year, cancellationToken);
        } 

        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken)
        {
            // Teachers and other roles take different archive refresh paths, and both are given
            // the same year string.
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return TryListUpdateArchiveCoursesForTeacherAsync(year, cancellationToken);

            return TryListArchiveCourseForStudentAsync(year, cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken)
        {
            // The archive listing of other courses has the same teacher-only rule as the active
            // one.
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return ListArchiveCoursesForTeacherAsync(year, false, cancellationToken);

            throw new UnauthorizedAccessException();
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken)
        {
            // The archive refresh of the school's courses is likewise limited to teachers.
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return TryListArchiveCoursesInSchoolAsync(year, cancellationToken);

            throw new UnauthorizedAccessException();
        }

        /// <summary>
        /// The years of the archived own and school courses stored locally, newest first, in the
        /// form that the archive listings take.
        /// </summary>
        public async Task<IReadOnlyCollection<string>> ListArchiveYearsAsync(CancellationToken cancellationToken)
        {
            // The lock is held only for the single year query and is released when the result is
            // returned.
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                return await connection.Connection.SelectYearsAsync(_signedInUser);
        }

        /// <summary>
        /// Refreshes the archived courses, then lists the years; null when nothing changed.
        /// </summary>
        public Task<IReadOnlyCollection<string>> TryUpdateAndListArchiveYearsAsync(CancellationToken cancellationToken)
        {
            return ListCoursesOrArchiveYearsAsync(cancellationToken);
        }

        /// <summary>
        /// This and the live-class calls after it add the signed-in user and forward to the remote
        /// client service. They read and write no local database state.
        /// </summary>
        public Task AttendCourseAsync(long remoteCourseId, int timeoutMinutes, CancellationToken cancellationToken)
        {
            return _remoteClientService.AttendCourseAsync(_signedInUser, remoteCourseId, timeoutMinutes, cancellationToken);
        }

        public Task AttendSelfStudyCourseAsync(int timeoutMinutes, CancellationToken cancellationToken)
        {
            return _remoteClientService.AttendSelfStudyCourseAsync(_signedInUser, timeoutMinutes, cancellationToken);
        }

        public Task EnterBackgroundAsync(CancellationToken cancellationToken)
        {
            return _remoteClientService.EnterBackgroundAsync(_signedInUser, cancellationToken);
        }

        public Task PingAsync(CancellationToken cancellationToken)
        {
            return _remoteClientService.PingAsync(_signedInUser, cancellationToken);
        }

        public Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(long courseId, CancellationToken cancellationToken)
        {
            return _remoteClientService.ListStudentStatusAsync(_signedInUser, courseId, cancellationToken);
        }

        /// <summary>
        /// Unlike ListStudentStatusAsync, which always forwards, this returns an empty list without
        /// a server call when there is no personal user.
        /// </summary>
        public async Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(long courseId, CancellationToken cancellationToken)
        {
            var user = _signedInUser.PersonalUser;
            if (user != null)
            {
                return await _remoteClientService.ListTeacherStatusAsync(_signedInUser, courseId, cancellationToken);
            }
            return new List<RemoteUserStatusInfo>();
        }

        public Task LockScreenAsync(long courseId, CancellationToken cancellationToken)
        {
            return _remoteClientService.LockScreenAsync(_signedInUser, courseId, cancellationToken);
        }

        public Task UnlockScreenAsync(long courseId, CancellationToken cancellationToken)
        {
            return _remoteClientService.UnlockScreenAsync(_signedInUser, courseId, cancellationToken);
        }

        public Task SetEnableTunnelAsync(long courseId, bool isEnabled, CancellationToken cancellationToken)
        {
            return _remoteClientService.SetEnableTunnelAsync(_signedInUser, courseId, isEnabled, cancellationToken);
        }

        /// <summary>
        /// Contents come from the shared preparation routine, with the folder and token passed
        /// through unchanged.
        /// </summary>
        public Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken) => PrepareMaterialBoxContentsAsync(folder, cancellationToken);

        public Task<MaterialBoxFolder> AddMaterialBoxSubfolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken) => AddMaterialBoxFolderAsync(toFolder, name, cancellationToken);

        /// <summary>
        /// The material-box changes below go straight to the server and leave the local database
        /// untouched. Folders and files are named by numeric id, while a move or copy target is
        /// given as a folder token string.
        /// </summary>
        public Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, CancellationToken cancellationToken)
        {
            return _remoteClientService.RenameMaterialBoxFolderAsync(_signedInUser, documentGroupId, name, cancellationToken);
        }

        public Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _remoteClientService.MoveMaterialBoxFoldersAsync(_signedInUser, documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        public Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _remoteClientService.CopyMaterialBoxFoldersAsync(_signedInUser, documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        public Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, CancellationToken cancellationToken)
        {
            return _remoteClientService.DeleteMaterialBoxFoldersAsync(_signedInUser, documentGroupIds, cancellationToken);
        }

        public Task RenameMaterialBoxFileAsync(long documentId, string name, CancellationToken cancellationToken)
        {
            return _remoteClientService.RenameMaterialBoxFileAsync(_signedInUser, documentId, name, cancellationToken);
        }

        public Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _remoteClientService.MoveMaterialBoxFilesAsync(_signedInUser, documentIds, toDocumentGroupToken, cancellationToken);
        }

        public Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _remoteClientService.CopyMaterialBoxFilesAsync(_signedInUser, documentIds, toDocumentGroupToken, cancellationToken);
        }

        public Task DeleteMaterialBoxFileAsync(long documentId, CancellationToken cancellationToken)
        {
            return _remoteClientService.DeleteMaterialBoxFileAsync(_signedInUser, documentId, cancellationToken);
        }

        public Task DeleteMaterialBoxFilesAsync(IEnumerable<long> documentIds, CancellationToken cancellationToken)
        {
            return _remoteClientService.DeleteMaterialBoxFilesAsync(_signedInUser, documentIds, cancellationToken);
        }

        /// <summary>
        /// The argument order differs from the callee's, with the connection moved to second place.
        /// GetAssetFileAsync always passes false for forceExtensionOverride.
        /// </summary>
        private Task EnsureLocalAssetAsync(SQLiteConnection connection, Asset asset, bool forceExtensionOverride) => RecordLocalAssetAsync(asset, connection, forceExtensionOverride);

        /// <summary>
        /// Returns the asset's local file, downloading it first when it is not stored yet. One
        /// download per asset runs at a time; a caller that waited finds the file the first one
        /// stored.
        /// </summary>
        public async Task<StorageFile> GetAssetFileAsync(Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The sync token is keyed by the asset's LocalId, so concurrent requests for one asset
            // share a semaphore. The usings release the semaphore before disposing the token.
            using (var syncToken = _assetDownloadSyncContext.GetToken(asset.LocalId, downloadProgress))
            using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
            {
                // The file is looked up only after the semaphore is held. This way a caller that
                // waited behind a download finds the stored file and skips a second download.
                var assetFile = await _localDataRepository.TryGetServerFileAsync(asset, cancellationToken);
                if (assetFile == null)
                {
                    // When RemoteId equals Guid.Empty the method throws FileNotFoundException
                    // instead of calling the server.
                    if (asset.RemoteId == Guid.Empty)
                        throw new FileNotFoundException();

                    // The temporary file gets the asset's extension and is disposed by
                    // Awaitables.Using once the processing delegate ends. The download target is
                    // tempFile.Ref.
                    await RunDownloadAsync(() => Awaitables.Using(() => CreateUserTemporaryFileAsync(asset.Extension, cancellationToken)).ProcessAsync(async tempFile =>
                    {
                        // The empty block disposes the object that DownloadAssetAsync returns as
                        // soon as the download finishes, before the file is moved.
                        using (await _remoteClientService.DownloadAssetAsync(_signedInUser, asset.RemoteId, tempFile.Ref, cancellationToken, syncToken.Progress))
                        {
                        }

                        // Detached first, so that disposing the temporary file leaves the moved file.
                        await _localDataRepository.MoveServerAssetToLocalAsync(asset, tempFile.Detach(), cancellationToken);
                    }), cancellationToken);

                    // The file is looked up again so the returned file is the one stored by the
                    // repository, not the temporary file.
                    assetFile = await _localDataRepository.TryGetServerFileAsync(asset, cancellationToken);
                }

                // The asset row is recorded in its own transaction on every call, whether the file
                // was already stored or just downloaded. This runs while the per-asset semaphore
                // is still held.
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var transaction = await connection.BeginTransactionAsync())
                {
                    await EnsureLocalAssetAsync(connection.Connection, asset, false);
                    await transaction.CommitAsync();
                }

                return assetFile;
            }
        }

        /// <summary>
        /// The frame index and size are passed to the core method in the reverse order from this
        /// method's parameters.
        /// </summary>
        private Task EnsureLocalAssetThumbnailAsync(SQLiteConnection connection, Asset asset, ThumbnailSize size, uint frameIndex, string newExtension) => EnsureThumbnailCoreAsync(connection, asset, frameIndex, size, newExtension);
    }
}
