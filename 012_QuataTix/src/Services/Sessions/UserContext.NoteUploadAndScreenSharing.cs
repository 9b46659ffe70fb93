/*
 * Gathers note-upload, asset-thumbnail, material-upload and screen-sharing helpers of the
 * signed-in user's context, most of them forwarding to other UserContext methods. Local database
 * reads take the connection lock from _localDatabaseService and release it when the query
 * finishes. Per-course activity timestamps are read and written for _signedInUser, and the current
 * note id lives in _currentNoteIdHolder.
 */
namespace QuataTix.Services.Sessions
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using QuataTix.Models;
    using QuataTix.Models.Assets;
    using QuataTix.Models.Cards;
    using QuataTix.Models.Local.Entities;
    using QuataTix.Models.Publishes;
    using QuataTix.Models.Remote;
    using QuataTix.Repositories;
    using QuataTix.Services.Local;

    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Sends the ticket's file to its destination in the signed-in user's material box, turning
        /// each transferred amount into an UploadProgressInfo for the caller's progress.
        /// </summary>
        private async Task UploadUnusableMaterialItemAsync(PostUnusableMaterialTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            // The file is the ticket's only upload item, so its transfer is reported as item 0 of 1.
            await _remoteClientService.UploadUnusableFileToMaterialBoxAsync(_signedInUser, ticket.Destination, ticket.File, cancellationToken, new Progress<AmountOfDataTransferred>(transferred => progress.Report(new UploadProgressInfo(1, 0, transferred.Percentage))));
        }

        /// <summary>
        /// Returns the asset's stored thumbnail files, one per recorded size and frame; thumbnails
        /// whose file is gone are left out.
        /// </summary>
        private async Task<IEnumerable<StorageFile>> GetAssetThumbnailsAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
        {
            // Filled inside the locked block so the file lookups below run after the connection
            // lock is released.
            List<LocalAssetThumbnail> entries;
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                entries = await handle.Connection.QueryAsync<LocalAssetThumbnail>("select * from AssetThumbnails where LocalAssetId = ?", asset.LocalId);
        
            var thumbnails = new List<StorageFile>();
            foreach (var entry in entries)
            {
                // FrameIndex is stored as a signed number and cast for the repository; a null
                // result means that thumbnail's file is missing, so it is skipped.
                var thumbnail = await _localDataRepository.TryGetAssetThumbnailFileAsync(asset, entry.Extension, entry.ThumbnailSize, (uint)entry.FrameIndex, cancellationToken);
                if (thumbnail != null)
                    thumbnails.Add(thumbnail);
            }
            return thumbnails;
        }

        /// <summary>
        /// The files of a group share one local asset, so the group's thumbnails are that asset's.
        /// </summary>
        private Task<IEnumerable<StorageFile>> GetAssetThumbnailsAsync(IGrouping<Guid, AssetFile> groupingAssets, IStorageFile file, CancellationToken cancellationToken) => GetAssetThumbnailsAsync(groupingAssets.First().Asset, file, cancellationToken);

        /// <summary>
        /// Collects the asset files of the cards that are not on the server yet (no remote id),
        /// grouped by local asset id. Assets already uploaded produce no group.
        /// </summary>
        private Task<List<IGrouping<Guid, AssetFile>>> GroupUploadingAssetsAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken)
        {
            // Runs synchronously and returns a completed task; for example, two cards holding
            // files of the same asset with RemoteId Guid.Empty give one group of two files, while
            // an asset with a remote id gives none.
            return Task.FromResult(cards.OfType<IAssetHolder>().SelectMany(holder => holder.Assets).Where(file => file.Asset.RemoteId == Guid.Empty).GroupBy(file => file.Asset.LocalId).ToList());
        }

        /// <summary>
        /// Forwards to PeekUploadTargetNoteAsync, which supplies the note to upload next.
        /// </summary>
        private Task<LocalNote> TryPeekModifiedNoteAsync(CancellationToken cancellationToken) => PeekUploadTargetNoteAsync(cancellationToken);

        /// <summary>
        /// Get uplodable target
        /// Acquire a note and write.
        /// </summary>
        private async Task<UploadingNoteEntry> TryGetUplodingTargetAsync(CancellationToken cancellationToken)
        {
            // The peek and preparation run on the thread pool; the peek uses ConfigureAwait(false)
            // so its continuation does not return to the caller's context.
            return await Task.Run(async () =>
            {
                var noteEntity = await this.TryPeekModifiedNoteAsync(cancellationToken).ConfigureAwait(false);
                if (noteEntity == null)
                {
                    // Null tells the caller no note is waiting for upload.
                    return null;
                }

                return await this.TryPrepareUploadingNoteEntryAsync(noteEntity, cancellationToken);
            });
        }

        /// <summary>
        /// Forwards to RemoveUnreferencedTemporaryAssetsAsync for the given note.
        /// </summary>
        private Task DeleteUnreferencedAssetsAsync(LocalNote localNote, CancellationToken cancellationToken) => RemoveUnreferencedTemporaryAssetsAsync(localNote, cancellationToken);

        /// <summary>
        /// Forwards to PeekDeleteTargetAsync, which supplies the next note to delete.
        /// </summary>
        private Task<LocalNote> PeekNoteDeletingTargetAsync(CancellationToken cancellationToken) => PeekDeleteTargetAsync(cancellationToken);

        private async Task<List<LocalNote>> ListModifiedNotesAsync(CancellationToken cancellationToken)
        {
            // The lock stays held until the query's result is returned, then the handle is
            // disposed.
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                return await handle.Connection.GetUploadRequestedNotesAsync(_signedInUser);
        }

        public async Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken)
        {
            // Forwards to ListConflictNotesAsync with its flag argument set to true.
            return await this.ListConflictNotesAsync(true, cancellationToken);
        }

        /// <summary>
        /// Forwards to GetNoteUploadWaitMillisecondsAsync.
        /// </summary>
        private Task<Int32> EstimateWatingMillisecondsUntilNextNoteUploadAsync(CancellationToken cancellationToken) => GetNoteUploadWaitMillisecondsAsync(cancellationToken);

        private static int GetSynchronizeExponentialBackoffCount(int retryCount)
        {
            // Grows by one per retry from 3 and is capped at 8: retryCount 0 gives 3, 2 gives 5,
            // and 5 or more gives 8.
            return Math.Min(8, 3 + retryCount);
        }

        /// <summary>
        /// Forwards to StartScreenSharingAsync with the same course and data.
        /// </summary>
        public Task EnsureNewScreenSharingAsync(Int64 courseId, String data, CancellationToken cancellationToken) => StartScreenSharingAsync(courseId, data, cancellationToken);

        /// <summary>
        /// Forwards to the UpdateScreenSharingAsync overload that takes an existing screen-sharing
        /// id.
        /// </summary>
        public Task UpdateSharedScreenAsync(Int64 courseId, String screenSharingId, String data, CancellationToken cancellationToken) => UpdateScreenSharingAsync(courseId, screenSharingId, data, cancellationToken);

        /// <summary>
        /// Uses the UpdateScreenSharingAsync overload without a screen-sharing id.
        /// </summary>
        public Task ShareScreenAsync(Int64 courseId, String data, CancellationToken cancellationToken) => UpdateScreenSharingAsync(courseId, data, cancellationToken);

        /// <summary>
        /// Forwards to the ShareScreenAsync overload that takes progress first and the cards last;
        /// its result is passed back as the long value.
        /// </summary>
        public Task<long> UploadScreenSharingTemporaryDocumentAsync(long courseId, IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) => ShareScreenAsync(progress, cancellationToken, courseId, cards);

        /// <summary>
        /// Forwards to NotifyScreenSharingAvailableAsync with the same course and screen id.
        /// </summary>
        public Task NotifyScreenSharingReadiedAsync(long courseId, string screenId, CancellationToken cancellationToken) => NotifyScreenSharingAvailableAsync(courseId, screenId, cancellationToken);

        public void SaveLastCheckSubmittedFilesAt(long courseId, DateTimeOffset timestamp)
        {
            // Stored per signed-in user and course, so each course keeps its own timestamp.
            this._activityRepository.SaveLastCheckSubmittedFilesAt(this._signedInUser, courseId, timestamp);
        }

        public DateTimeOffset RestoreLastCheckSubmittedFilesAt(long courseId)
        {
            // Reads the timestamp saved by SaveLastCheckSubmittedFilesAt for the same user and
            // course.
            return this._activityRepository.RestoreLastCheckSubmittedFilesAt(this._signedInUser, courseId);
        }

        public void SetCurrentNoteId(Guid noteId)
        {
            // Recorded in the shared holder, where it stays until ClearCurrentNoteId or another
            // call replaces it.
            this._currentNoteIdHolder.SetValue(noteId);
        }

        public void ClearCurrentNoteId()
        {
            this._currentNoteIdHolder.ClearValue();
        }

        /// <summary>
        /// Forwards to ListRemoteUserGroupsAsync.
        /// </summary>
        public Task<List<RemoteUserGroup>> ListUserGroupAsync(CancellationToken cancellationToken) => ListRemoteUserGroupsAsync(cancellationToken);

        /// <summary>
        /// Forwards to ListNotOwnSubjectsAsync for the given group.
        /// </summary>
        public Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken) => ListNotOwnSubjectsAsync(userGroup, cancellationToken);
    }
}
