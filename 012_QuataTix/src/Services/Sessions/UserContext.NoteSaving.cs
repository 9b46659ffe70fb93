/*
 * Persists edited notes and adjusts their upload reservation in the local database, with each
 * operation holding the lock from _localDatabaseService throughout. Writes happen in one
 * transaction that is committed only as the final step, so an exception before that leaves the
 * commit unreached. Saving and forced reservation set _awakeEvent after committing, while delaying
 * a reservation leaves the event untouched. The conflict query reads one LocalNote and maps its
 * two flags to a NoteConflictState.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Reserves the note for upload, flags each referenced asset that is not yet uploaded, and
        /// writes the note file through the same connection, all before the single commit.
        /// </summary>
        private async Task SaveUpdatedNoteAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
        {
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                // Note ファイルの更新を予約する。
                await connection.Connection.UpdateNoteModifiedAsync(noteId, immediateUpload);

                // Asset ごとに SaveExperienced フラグをセットする。
                var referencedAssetIds = cardClip
                    .SelectMany(entry => entry.Assets)
                    .Where(entry => entry.Asset.RemoteId == Guid.Empty)
                    .Select(entry => entry.Asset.LocalId)
                    .Distinct()
                    .ToList();

                // Only assets whose RemoteId is Guid.Empty are included, and they are deduplicated
                // by LocalId; two cards sharing one unuploaded asset give one call, and a clip
                // with no such assets gives none.
                foreach (var assetId in referencedAssetIds)
                {
                    await connection.Connection.SetSaveExperiencedToTemporaryAssetReferencesAsync(assetId);
                }

                // Note ファイルを更新する。
                await SaveNoteFileAsync(connection.Connection, noteId, cardClip, cancellationToken);

                // Reached only if every step above succeeded; an exception from the file save
                // leaves the transaction uncommitted.
                await transaction.CommitAsync();
            }
        }

        private async Task UpdateSavedNoteAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken)
        {
            await SaveUpdatedNoteAsync(noteId, cardClip, immediateUpload, cancellationToken);
            // Set only after the save returned without throwing, so a failed save does not wake
            // the uploader.
            _awakeEvent.Set();
        }

        private async Task EnsureNoteUploadingIfReservedAsync(Guid localNoteId, CancellationToken cancellationToken)
        {
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                // Commits and wakes the uploader only when a modified note was newly forced;
                // otherwise the transaction is disposed without a commit.
                var reserved = await connection.Connection.CommitNoteDeleteUploadingAsync(localNoteId);

                if (reserved)
                {
                    await transaction.CommitAsync();

                    // 通常のアップロード処理をキックする。
                    _awakeEvent.Set();
                }
            }
        }

        /// <summary>
        /// Cancels the pending upload in its own committed transaction; unlike the other writes, it
        /// does not set _awakeEvent.
        /// </summary>
        private async Task DelayReservationNoteUploadingAsync(Guid localNoteId, CancellationToken cancellationToken)
        {
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                await connection.Connection.CancelNoteUploadingAsync(localNoteId);
                await transaction.CommitAsync();
            }
        }

        public async Task<NoteConflictState> GetNoteConflictStateAsync(Guid noteId, CancellationToken cancellationToken)
        {
            // Read-only, so no transaction is opened.
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var localNote = await connection.Connection.GetAsync<LocalNote>(noteId);

                // IsModified matters only for a conflicted note: conflicted and modified gives
                // VersionConflict, conflicted and unmodified gives NewVersionAvailable, and any
                // unconflicted note is Normal even when modified.
                if (localNote.IsConflicted)
                {
                    if (localNote.IsModified)
                    {
                        return NoteConflictState.VersionConflict;
                    }
                    else
                    {
                        return NoteConflictState.NewVersionAvailable;
                    }
                }
                else
                {
                    return NoteConflictState.Normal;
                }
            }
        }
    }
}
