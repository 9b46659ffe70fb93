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

    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        private async Task UploadUnusableMaterialItemAsync(PostUnusableMaterialTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            using (var request = await this.PostAssetUploadTicketAsync(ticket.AssetId, ticket.CourseId, ticket.MaterialAssetId, cancellationToken).ConfigureAwait(false))
            {
            }
        }

        /// <summary>
        /// Looks in a folder named after the asset id, next to the given file, and creates that
        /// folder if it is missing. Keeps only files whose names parse as a thumbnail resize code.
        /// </summary>
        private async Task<IEnumerable<StorageFile>> GetAssetThumbnailsAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
        {
            var storageFolder = await file.GetParentAsync();
            var assetFolder = await storageFolder.GetFolderAsync(asset.AssetId.ToString(), CreationCollisionOption.OpenIfExists);

            return
                from tempFile in await assetFolder.GetFilesAsync()
                where AssetThumbnailResizeCode.TryParse(tempFile.Name) != null
                select tempFile;
        }

        /// <summary>
        /// Same as the single-asset lookup, but a file also needs a display name that matches one
        /// of the grouped asset file names.
        /// </summary>
        private async Task<IEnumerable<StorageFile>> GetAssetThumbnailsAsync(IGrouping<Guid, AssetFile> groupingAssets, IStorageFile file, CancellationToken cancellationToken)
        {
            var storageFolder = await file.GetParentAsync();
            var assetFolder = await storageFolder.GetFolderAsync(groupingAssets.Key.ToString(), CreationCollisionOption.OpenIfExists);

            return
                from tempFile in await assetFolder.GetFilesAsync()
                where AssetThumbnailResizeCode.TryParse(tempFile.Name) != null &&
                      groupingAssets.Any(e => e.FileName == tempFile.DisplayName)
                select tempFile;
        }

        /// <summary>
        /// Collects, per material card, the asset files still waiting to be uploaded. Non-material
        /// cards are skipped. Assets with no pending files produce no group.
        /// </summary>
        private async Task<List<IGrouping<Guid, AssetFile>>> GroupUploadingAssetsAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken)
        {
            var uploadingAssetGroup = new List<IGrouping<Guid, AssetFile>>();
            foreach (var card in cards.ToList())
            {
                if (card.CardType != CardTypes.Material)
                {
                    continue;
                }

                // The nullable AssetId is cast directly, so a material card without an AssetId
                // throws here.
                var assetId = (Guid)card.AssetId;

                var uploadingAssets = await this.ListUploadingAssetsAsync(assetId, cancellationToken);
                if (uploadingAssets.Any())
                {
                    uploadingAssetGroup.Add(new Grouping<Guid, AssetFile>(assetId, uploadingAssets));
                }
            }

            return uploadingAssetGroup;
        }

        /// <summary>
        /// Returns the first modified note that can be locked for this screen, or null when none
        /// can. After each failed lock it pauses 100 ms before trying the next note.
        /// </summary>
        private async Task<LocalNote> TryPeekModifiedNoteAsync(CancellationToken cancellationToken)
        {
            var localNotes = await this.UserContextNoteManager.ListModifiedAsync();

            foreach (var note in localNotes.ToArray())
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (!await this.UserContextNoteManager.TryLockAsync(note.Id, this.UserSource.ScreenIdentifier))
                {
                    await Task.Delay(100).ConfigureAwait(false);
                    continue;
                }

                return note;
            }

            return null;
        }

        /// <summary>
        /// Get uplodable target
        /// Acquire a note and write.
        /// </summary>
        private async Task<UploadingNoteEntry> TryGetUplodingTargetAsync(CancellationToken cancellationToken)
        {
            // Runs the lock-and-prepare work through Task.Run instead of on the caller's context.
            return await Task.Run(async () =>
            {
                var noteEntity = await this.TryPeekModifiedNoteAsync(cancellationToken).ConfigureAwait(false);
                if (noteEntity == null)
                {
                    return null;
                }

                return await this.TryPrepareUploadingNoteEntryAsync(noteEntity, cancellationToken);
            });
        }

        /// <summary>
        /// Deletes the temporary files found for unreferenced assets. Each file is looked up again,
        /// and files that are already gone are skipped.
        /// </summary>
        private async Task DeleteUnreferencedAssetsAsync(LocalNote localNote, CancellationToken cancellationToken)
        {
            var references = await this.ListUnreferencedAssetsAsync(localNote, cancellationToken);
            if (references.Count < 1)
            {
                return;
            }

            var assetFolder = await this.NoteClipContentManager.GetTemporaryStorageFolderAsync(nameof(Asset));

            foreach (var reference in references)
            {
                var file = await assetFolder.GetFolderAsync(reference.AssetId.ToString())
                    .Then(folder => folder.GetFileAsync(reference.FileName));
                if (file == null)
                {
                    continue;
                }

                await file.DeleteAsync();
            }
        }

        /// <summary>
        /// Same locking rule as for modified notes, but applied to notes marked deleted.
        /// </summary>
        private async Task<LocalNote> PeekNoteDeletingTargetAsync(CancellationToken cancellationToken)
        {
            var notes = await this.UserContextNoteManager.ListDeletedAsync();

            foreach (var note in notes.ToArray())
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (!await this.UserContextNoteManager.TryLockAsync(note.Id, this.UserSource.ScreenIdentifier))
                {
                    await Task.Delay(100).ConfigureAwait(false);
                    continue;
                }

                return note;
            }

            return null;
        }

        /// <summary>
        /// Bumps Version by one on each returned note object, then orders the notes by the bumped
        /// version, lowest first.
        /// </summary>
        private async Task<List<LocalNote>> ListModifiedNotesAsync(CancellationToken cancellationToken)
        {
            var modifiedNotes = (await this.UserContextNoteManager.ListModifiedAsync())
                .Select(note =>
                {
                    note.Version += 1;
                    return note;
                })
                .OrderBy(note => note.Version)
                .ToList();

            return modifiedNotes.ToList();
        }

        public async Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken)
        {
            return await this.ListConflictNotesAsync(true, cancellationToken);
        }

        /// <summary>
        /// Returns how long to wait before the next upload pass: the time left until the stored
        /// retry-after moment plus a 3000 ms skew. For example, a retry-after 2000 ms from now
        /// gives 5000. A missing or already passed retry-after gives just 3000.
        /// </summary>
        private async Task<Int32> EstimateWatingMillisecondsUntilNextNoteUploadAsync(CancellationToken cancellationToken)
        {
            const int SkewMilliesecond = 3000;

            var nextRetryAfter = await this.RestoreNextRetryAfterAsync(cancellationToken);
            if (nextRetryAfter == null)
            {
                return SkewMilliesecond;
            }

            var remainingMiliseconds = (nextRetryAfter.Value - DateTimeOffset.Now).TotalMilliseconds;

            return remainingMiliseconds < 0
                ? SkewMilliesecond
                : ((int)remainingMiliseconds + SkewMilliesecond);
        }

        /// <summary>
        /// Seconds to wait before sync attempt n: 0 gives 3, 1 gives 4, and from 5 onward the value
        /// is capped at 8.
        /// </summary>
        private static int GetSynchronizeExponentialBackoffCount(int retryCount)
        {
            return Math.Min(8, 3 + retryCount);
        }

        /// <summary>
        /// Clears any existing sharing for the selected course before posting the new one.
        /// </summary>
        public async Task EnsureNewScreenSharingAsync(Int64 courseId, String data, CancellationToken cancellationToken)
        {
            await this.ResetScreenSharingAsync(cancellationToken);
            await this.PostNewScreenSharingAsync(this.SignedInUser, courseId, data, cancellationToken);
        }

        public async Task UpdateSharedScreenAsync(Int64 courseId, String screenSharingId, String data, CancellationToken cancellationToken)
        {
            await this.PutScreenSharingAsync(this.SignedInUser, courseId, screenSharingId, data, cancellationToken);
        }

        public async Task ShareScreenAsync(Int64 courseId, String data, CancellationToken cancellationToken)
        {
            await this.UpdateSharedScreenAsync(
                this.SignedInUser,
                courseId,
                this.SharedScreen.Id,
                data,
                cancellationToken);
            await this.UpdateSharedScreenAsync(
                this.StudentScreenSharingCandidate.SignedInUser,
                courseId,
                this.StudentScreenSharingCandidate.SharedScreen.Id,
                data,
                cancellationToken);
        }

        /// <summary>
        /// Order matters here. Assets are uploaded first, then the current note is published as a
        /// temporary document. Assets the server still reports as missing are re-sent last. Returns
        /// the temporary document id.
        /// </summary>
        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(long courseId, IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            var noteId = this._currentNoteIdHolder.Value;

            var uploadingAssetGroup = await this.GroupUploadingAssetsAsync(
                cards.Where(_ => _.CardType == CardTypes.Material),
                cancellationToken);

            // Limit upload file size
            var totalAssetSize = uploadingAssetGroup.Sum(group => group.Sum(asset => asset.FileSize));
            // The total size of all pending asset files must stay below the maximum. Reaching the
            // limit exactly is already rejected.
            if (totalAssetSize >= Constants.UploadedDocumentMaxBytes)
            {
                throw new Exception("UploadedDocumentSizeMax");
            }

            await this.UploadAssetsAsync(uploadingAssetGroup, progress, cancellationToken);

            var localNote = await this.UserContextNoteManager.FindAsync(noteId);
            var temporarilyDocumentResult = await this.PublishAsTemporarilyDocumentAsync(localNote, cancellationToken);

            // Each missing id arrives as JSON and is converted back to a Guid.
            var missingAssets = temporarilyDocumentResult.MissingAssetsIds
                .Select(m => m.Identity.FromJson<Guid>())
                .ToList();

            await this.UploadMissingAssetsAsync(missingAssets, cancellationToken);

            return temporarilyDocumentResult.TemporarilyDocumentId;
        }

        public async Task NotifyScreenSharingReadiedAsync(long courseId, string screenId, CancellationToken cancellationToken)
        {
            await this.PostScreenSharingStatusReadiedAsync(this.SignedInUser, courseId, screenId, cancellationToken);
        }

        public void SaveLastCheckSubmittedFilesAt(long courseId, DateTimeOffset timestamp)
        {
            this._activityRepository.SaveLastCheckSubmittedFilesAt(this._signedInUser, courseId, timestamp);
        }

        public DateTimeOffset RestoreLastCheckSubmittedFilesAt(long courseId)
        {
            return this._activityRepository.RestoreLastCheckSubmittedFilesAt(this._signedInUser, courseId);
        }

        public void SetCurrentNoteId(Guid noteId)
        {
            this._currentNoteIdHolder.SetValue(noteId);
        }

        public void ClearCurrentNoteId()
        {
            this._currentNoteIdHolder.ClearValue();
        }

        /// <summary>
        /// Groups enrolled courses into one entry per term code and term name, ordered newest end
        /// date first.
        /// </summary>
        public async Task<List<RemoteUserGroup>> ListUserGroupAsync(CancellationToken cancellationToken)
        {
            var enrolledCourses = await this.GetAllEnrolledCoursesAsync(this.SignedInUser, cancellationToken).ConfigureAwait(false);
            var userGroups = enrolledCourses.Content.Courses
                .GroupBy(course => new { course.TermCode, course.TermName, })
                .Select(group => new RemoteUserGroup(
                    group.Key.TermCode,
                    group.Key.TermName,
                    group))
                .OrderByDescending(_ => _.EndOn)
                .ToList();

            return userGroups;
        }

        /// <summary>
        /// Makes one course request per public subject. The signed-in user owns a subject when the
        /// course's meta account equals the user's identity.
        /// </summary>
        public async Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken) 
        {
            var publicSubjects = await this.ListPublicSubjectsAsync(this.SignedInUser, userGroup.TermCode, cancellationToken).ConfigureAwait(false);

            var localSubjects = new List<LocalSubject>();

            foreach (var item in publicSubjects)
            {
                var course = await this.GetCourseAsync(this.SignedInUser, item.CourseId, cancellationToken).ConfigureAwait(false);
                // The full local note list is loaded again for every subject, so each subject sees
                // the current local notes.
                var noteEntities = await this.UserContextNoteManager.ListAllAsync().ConfigureAwait(false);

                var localSubject = new LocalSubject(item.CourseId);
                await localSubject.WriteOwnershipAsync(course.Content.Meta.Account == this.SignedInUser.Identity, noteEntities, cancellationToken).ConfigureAwait(false);
                await localSubject.WriteAsync(item, cancellationToken).ConfigureAwait(false);

                localSubjects.Add(localSubject);
            }

            return localSubjects;
        }
    }
}
