using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using DravoNiaPdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Security.Credentials;
using Windows.Security.Cryptography.Certificates;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// Implements default <see cref="IUserContext"/> in <see cref="QuataTix"/>.
    /// </summary>
    public sealed partial class UserContext : IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher, IAsyncDisposable
    {
        /// <summary>
        /// Deletes the next note that is waiting for deletion.
        /// </summary>
        public async Task<bool> TryDeleteNoteAsync(CancellationToken cancellationToken)
        {
            LocalNote note = await PeekNoteDeletingTargetAsync(cancellationToken);

            // Null means nothing is waiting for deletion, and the caller gets false so it can stop
            // looping.
            if (note == null)
            {
                return false;
            }

            // Mark: Begin deleting the note.
            Log.DebugFormat(Log.Current(), "[Begin]Deleting Note {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);

            // Mark: If local note was linked with an upstream note that deleting remote note first.
            // 
            // If notes is not upstream or is missing upstream,
            // acting deletion for the local note and passing remote note deletion.
            // 
            if (note.RemoteId != 0 && !note.IsMissing)
            {
                Log.DebugFormat(Log.Current(), "Deleting Remote Note {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);

                // Notes with no remote id or marked missing skip this call, since there is nothing
                // on the server to delete.
                await _remoteClientService.DeleteNoteAsync(_signedInUser, note.RemoteId, cancellationToken);

                Log.DebugFormat(Log.Current(), "Deleted Remote Note {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
            }

            // The remote delete runs before the local row is removed, so if it throws, the note
            // stays in the database and the next call picks the same note up again.
            using (SQLiteConnectionHandle connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (SQLiteTransaction transaction = await connectionHandle.BeginTransactionAsync())
            {
                // Mark: Do actual deletion in database.
                Log.DebugFormat(Log.Current(), "Deleting Note Index {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);

                // 
                // If TryDeleteNote is called before uploading finished, the note can't be normally deleted.
                // Problems depends on SQLite, using this approach.
                // 
                await connectionHandle.Connection.DeleteNoteAsync(note.LocalId);

                // Only after this commit is the note gone from the index; a failure before it
                // rolls the delete back and leaves the note as the next deletion target.
                await transaction.CommitAsync();

                Log.DebugFormat(Log.Current(), "Deleted Note Index {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
            }

            // Passing null finds the folder without creating one; a note that never wrote files
            // returns null here and its file step is skipped.
            IStorageFolder folder = await _localDataRepository.TryGetNoteFolderAsync(note.LocalId, null, cancellationToken);

            if (folder != null)
            {
                Log.DebugFormat(Log.Current(), "Deleting Local Note File {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);

                // PermanentDelete removes the folder outright instead of sending it to the recycle
                // bin.
                await folder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);

                Log.DebugFormat(Log.Current(), "Deleted Local Note File {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
            }

            Log.DebugFormat(Log.Current(), "Deleting Unreferenced Assets {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);

            using (SQLiteConnectionHandle connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (SQLiteTransaction transaction = await connectionHandle.BeginTransactionAsync())
            {
                // This runs in its own transaction after the note row is gone, so the asset
                // references are updated even though the note index no longer exists.
                await connectionHandle.Connection.SetUploadingToTemporaryAssetReferencesAsync(note.LocalId);

                await transaction.CommitAsync();
            }

            // Runs last, after the note row and its files are gone, so assets still used only by
            // this note are no longer counted as referenced.
            await DeleteUnreferencedAssetsAsync(note, cancellationToken);

            Log.DebugFormat(Log.Current(), "Deleted Unreferenced Assets {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);

            // Mark: Successfuly deleted a note.
            Log.DebugFormat(Log.Current(), "[End]Deleted Note {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);

            // True means one note was processed; callers repeat until false to empty the queue.
            return true;
        }

        /// <summary>
        /// Lists the local notes of the signed-in user that conflict with the server.
        /// </summary>
        public async Task<List<LocalNote>> ListConflictNotesAsync(bool shouldModified, CancellationToken cancellationToken)
        {
            using (SQLiteConnectionHandle connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                return await connectionHandle.Connection.ListConflictNotesAsync(shouldModified, _signedInUser);
            }
        }

        /// <summary>
        /// Lists the conflicting notes that were modified locally.
        /// </summary>
        public async Task<List<LocalNote>> ListMissingRoleNotesAsync(CancellationToken cancellationToken)
        {
            // Mark: Return list that is only missing role.
            return await ListConflictNotesAsync(true, cancellationToken);
        }
    }
}
