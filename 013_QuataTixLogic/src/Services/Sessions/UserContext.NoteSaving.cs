/*
 * Saves edited note content to storage and manages its upload state in the local SQLite database.
 * A note save first synchronizes the clip's assets, then writes the note through a temporary file.
 * The card-save path wraps this in a locked connection and a transaction that first reserves the
 * note for upload and marks assets not yet on the server. Other methods force or delay upload
 * under the same connection lock, and signal _awakeEvent when an upload should proceed. The
 * conflict check compares the cached note with remote information.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.CardWrappers;
using QuataTix.Logic.Models.Conflicts;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Logs;
using QuataTix.Logic.Models.Notes;
using QuataTix.Logic.Services.Assets;
using QuataTix.Logic.Services.Documents;
using QuataTix.Logic.Services.Editor;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using SQLite;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<StorageFile> SaveNoteFileAsync(SQLiteConnection connection, Guid noteId, CardClip cardClip, CancellationToken cancellationToken)
        {
            Log.DebugFormat(Log.Current(), "Saving note file. Id={0}", noteId);
            // Assets are synchronized on the caller's connection before the file is written, so
            // this work runs under whatever lock or transaction the caller holds.
            await SynchronizeAssetInClipAsync(connection, cardClip, cancellationToken);

            // A temporary file is created and handed to the generator, and the StorageFile it
            // returns becomes this method's result.
            return await Awaitables.Using(() => TemporaryFile.CreateAsync()).ProcessAsync(async tempFile =>
            {
                return await NoteFileGenerator.SaveNoteFileAsync(tempFile.File, noteId, cardClip, cancellationToken);
            });
        }

        public async Task SaveCardFileAsync(Guid noteId, CardClip cardClip, bool immediateUpload,
            CancellationToken cancellationToken)
        {
            using (var conn = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await conn.BeginTransactionAsync())
            {
                // The upload reservation, asset marking and file save share one transaction, which
                // is committed only after all three succeed.
                await conn.Connection.ReserveNoteUploadingAsync(noteId, immediateUpload);

                // Save experienced values of images references.
                var assetLocalIds = cardClip.SelectMany(entry => ((IAssetHolder)entry).Assets).Where(entry => entry.Asset.RemoteId == Guid.Empty)
                    .Select(entry => entry.Asset.LocalId).Distinct().ToList();
                foreach (var localId in assetLocalIds)
                {
                    await conn.Connection.SetSaveExperiencedToTemporaryAssetReferencesAsync(localId);
                }

                await SaveNoteFileAsync(conn.Connection, noteId, cardClip, cancellationToken);
                await transaction.CommitAsync();
            }
        }

        public async Task UpdateCardFileAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
        {
            // _awakeEvent is set only after the update finishes, so anything waiting on it sees
            // the saved content.
            await UpdateNoteFileAsync(noteId, cardClip, immediateUpload, cancellationToken);
            _awakeEvent.Set();
        }

        public async Task LockSelfAndAssetsAsync(Guid localNoteId, CancellationToken cancellationToken)
        {
            using (var conn = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var trans = await conn.BeginTransactionAsync())
            {
                var uploadSetter = await conn.Connection.EnsureNoteForceUploadIfReservedAsync(localNoteId);
                // The transaction is committed and _awakeEvent signaled only when the call reports
                // that force upload was set. Otherwise nothing is committed.
                if (uploadSetter)
                {
                    await trans.CommitAsync();
                    _awakeEvent.Set();
                }
            }
        }

        public async Task UnlockAllAsync(Guid localNoteId, CancellationToken cancellationToken)
        {
            using (var conn = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var trans = await conn.BeginTransactionAsync())
            {
                await conn.Connection.DelayNoteUploadingAsync(localNoteId);
                await trans.CommitAsync();
            }
        }

        public async Task<NoteConflictState> CheckConflictStateAsync(Guid noteId, CancellationToken cancellationToken)
        {
            using (var conn = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var cacheNote = await conn.Connection.FindNoteAsync(noteId);
                // Only the State part of the remote comparison is returned to the caller.
                var remoteState = await cacheNote.CompareRemoteInformationAsync(_resource, cancellationToken);
                return remoteState.State;
            }
        }
    }
}
