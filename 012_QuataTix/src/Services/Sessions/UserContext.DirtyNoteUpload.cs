/*
 * Uploads every locally modified note of the signed-in user in turn and works out how long to wait
 * before the next upload. For each note, UploadAllDirtyNotesAsync prepares an entry, uploads its
 * grouped assets, then its body, then deletes assets the note no longer references, while one
 * composite progress object reports per-note and byte-level detail.
 * GetNoteUploadWaitMillisecondsAsync holds the local database lock while it reads the earliest
 * modification time.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Assets;
using QuataTix.Models.Local;
using QuataTix.Models.Publishes;
using QuataTix.Services.Local;
using Microsoft.Graphics.Canvas;
using Unity;
using Microsoft.Xaml.Interactivity;
using Windows.ApplicationModel.Resources;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.UI.Core;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// 現在選択されているユーザーの、サービスビルダー、ディレクトリ
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns false only when no note is modified. Otherwise it returns true, even if every
        /// note was skipped.
        /// </summary>
        public async Task<bool> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> progress)
        {
            var modifiedNotes = await ListModifiedNotesAsync(cancellationToken);
            // The empty case returns before the online check, so having nothing to upload never
            // needs the network.
            if (modifiedNotes.Count <= 0) return false;

            _networkStatusMonitor.EnsureOnline();

            // The composite progress is sized to the note count, and Next runs before a note can
            // be skipped, so skipped notes still advance it.
            var compositeProgress = new CompositeUploadProgress(progress, modifiedNotes.Count);
            foreach (var modifiedNote in modifiedNotes)
            {
                compositeProgress.Next(modifiedNote.Name);
                var uploadingTarget = await TryPrepareUploadingNoteEntryAsync(modifiedNote, cancellationToken);
                // A null entry skips the note entirely: no asset or body upload and no deletion.
                if (uploadingTarget == null) continue;

                Log.DebugFormat(Log.Current(), "[Begin]Uploading Note {0}({1} / {2})", uploadingTarget.Header.Name, uploadingTarget.Header.LocalId, uploadingTarget.Header.RemoteId);

                var uploadingAssetGroup = await GroupUploadingAssetsAsync(uploadingTarget.Body, cancellationToken);
                await UploadAssetsAsync(uploadingAssetGroup, cancellationToken, new Progress<UploadProgressInfo>(_ =>
                {
                    var formattedMessage = string.Format(CultureInfo.CurrentCulture, _resourceLoader.GetString("Format_Progress_UploadingNoteAssets"), uploadingTarget.Header.Name);
                    // Bytes are appended only when the total is non-zero. For example, 12345 is
                    // shown as "12,345bytes".
                    compositeProgress.Detail(formattedMessage + "  " + ((_.Total.TotalBytes == 0) ? "" : _.Total.TotalBytes.ToString("#,##0bytes")));
                }));
                await UploadNoteBodyAsync(uploadingTarget.Header, uploadingTarget.Body, cancellationToken, new Progress<AmountOfDataTransferred>(_ =>
                {
                    // NO-OP
                }));

                Log.DebugFormat(Log.Current(), "[End]Uploaded Note {0}({1} / {2})", uploadingTarget.Header.Name, uploadingTarget.Header.LocalId, uploadingTarget.Header.RemoteId);
                // Unreferenced assets are deleted only after that note's body upload has
                // completed.
                await DeleteUnreferencedAssetsAsync(uploadingTarget.Header, cancellationToken);
            }

            compositeProgress.Finish(_resourceLoader.GetString("Code_Done"));
            return true;
        }

        /// <summary>
        /// 次のノートアップロードまでの待ち時間（ミリ秒）。未アップロードのノートがなければ -1
        /// </summary>
        private async Task<int> GetNoteUploadWaitMillisecondsAsync(CancellationToken cancellationToken)
        {
            using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var minModifiedAt = await connectionHandle.Connection.GetFirstModifiedDateOfNoteAsync(_signedInUser);
                if (!minModifiedAt.HasValue) return -1;

                // With a 30-second delay, an earliest change at 10:00:00 and now at 10:00:10,
                // uploadAt is 10:00:30 and the result is 20000.
                var uploadAt = minModifiedAt.Value + TimeSpan.FromSeconds(NoteUploadDelaySeconds);
                var now = DateTime.UtcNow;
                // An overdue note yields 0, meaning it can be uploaded immediately.
                if (uploadAt < now) return 0;

                return Math.Max(0, (int)(uploadAt - now).TotalMilliseconds);
            }
        }
    }
}
