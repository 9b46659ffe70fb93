/*
 * Uploads a signed-in user's locally modified notes and works out when the next automatic upload
 * should run. UploadAllDirtyNotesAsync lists the modified notes and checks the network. For each
 * note it prepares an upload entry, then uploads the note's grouped assets and then its body, and
 * finally deletes assets the note no longer references. All of these steps report into one
 * composite progress. CalculateAutoUploadNoteDelayAsync reads the earliest modification time of
 * the user's notes under a database lock and returns the wait until that time plus
 * NoteUploadDelaySeconds.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Services.Local;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns false only when no note is modified, and true once every note has been
        /// processed.
        /// </summary>
        private async Task<bool> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> progress)
        {
            var allDirtyNotes = await this.ListModifiedNotesAsync(cancellationToken);
            if (!allDirtyNotes.Any()) return false;

            // The network check is reached only when there is at least one note to upload.
            this._networkStatusMonitor.EnsureOnline();
            var compositeProgress = new CompositeUploadProgress(progress, allDirtyNotes.Count);
            foreach (var note in allDirtyNotes)
            {
                // Next is called before preparation, so a note that is skipped below still uses up
                // one slot of the composite count.
                compositeProgress.Next(note.Name);

                var uploadingTarget = await this.TryPrepareUploadingNoteEntryAsync(note, cancellationToken);
                if (uploadingTarget == null) continue;

                Log.DebugFormat(Log.Current(), "[Begin]Uploading Note {0}({1} / {2})", uploadingTarget.Header.Name, uploadingTarget.Header.LocalId, uploadingTarget.Header.RemoteId);
                var uploadingAssetGroup = await this.GroupUploadingAssetsAsync(uploadingTarget.Body, cancellationToken);
                await this.UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(info =>
                {
                    // The extra item leaves a final step for the note body. With 3 assets, each
                    // asset reports an index from 0 to 2 out of 4, and the body reports index 3
                    // out of 4.
                    compositeProgress.Report(new NamedUploadProgressInfo(
                        uploadingTarget.Header.Name,
                        info.TotalItemCount + 1,
                        info.CurrentItemIndex,
                        info.ItemProgressPercentage));
                }));
                await this.UploadNoteBodyAsync(uploadingTarget.Header, uploadingTarget.Body, cancellationToken, new Progress<AmountOfDataTransferred>(transferred =>
                {
                    compositeProgress.Report(new NamedUploadProgressInfo(
                        uploadingTarget.Header.Name,
                        uploadingAssetGroup.Count + 1,
                        uploadingAssetGroup.Count,
                        transferred.Percentage));
                }));
                Log.DebugFormat(Log.Current(), "[End]Uploaded Note {0}({1} / {2})", uploadingTarget.Header.Name, uploadingTarget.Header.LocalId, uploadingTarget.Header.RemoteId);
                // Unreferenced assets are removed only after the body upload has completed.
                await this.DeleteUnreferencedAssetsAsync(uploadingTarget.Header, cancellationToken);
            }
            compositeProgress.Finish(this._resourceLoader.GetString("Code_Done"));
            return true;
        }

        private async Task<int> CalculateAutoUploadNoteDelayAsync(CancellationToken cancellationToken)
        {
            using (var databaseHandle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var localNoteModifiedAt = await databaseHandle.Connection.MinNoteModifiedAtAsync(this._signedInUser);
                // -1 means the user has no modified notes.
                if (!localNoteModifiedAt.HasValue) return -1;

                var uploadAt = localNoteModifiedAt.Value + TimeSpan.FromSeconds(NoteUploadDelaySeconds);
                var utcNow = DateTime.UtcNow;
                if (uploadAt < utcNow) return 0;

                // If a note was modified at 10:00:00 with a 30-second delay and it is now
                // 10:00:10, this returns 20000.
                return Math.Max(0, (int)(uploadAt - utcNow).TotalMilliseconds);
            }
        }
    }
}
