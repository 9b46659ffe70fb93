/*
 * Carries out one queued note deletion per call and lists the signed-in user's notes awaiting
 * upload or in conflict. TryDeleteNoteAsync takes the next deletion target and removes it from the
 * server when it has a remote id and is not flagged missing. It then removes the note's database
 * index, its local data folder and finally its unreferenced assets. Each database step takes the
 * shared connection lock separately and commits its own transaction, so the lock is never held
 * during the server call or file deletion.
 */
#pragma warning disable 1998

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNia.Logging;
using Microsoft.Practices.Prism.StoreApps;
using QuataTix.Logic.Messages;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Authentications;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Notes;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Properties;
using QuataTix.Logic.Services.Environments;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Notifications;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Utilities;


namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext :
        IAsyncDisposable,
        IUserContext,
        IUserTemporaryFileFactory,
        ISignedInToken,
        IResourceResolver,
        IAssetResolver,
        IDocumentResolver,
        IDocumentPublisher
    {

        /// <summary>
        /// Returns false when no deletion target is found, and true after one note has gone through
        /// every step below.
        /// </summary>
        private async Task<bool> TryDeleteNoteAsync(CancellationToken cancellationToken)
        {
            // peek
            var note = await PeekNoteDeletingTargetAsync(cancellationToken);
            if (note == null)
            {
                return false;
            }

            Log.DebugFormat("[Begin]Deleting Note {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);


            // A RemoteId of zero or a note flagged missing skips the server call, but the local
            // cleanup that follows runs either way.
            if (note.RemoteId != default(long) && !note.IsMissing)
            {
                // remote delete
                Log.DebugFormat("Deleting Remote Note {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
                // If this call throws, the method exits here, leaving the local index, folder and
                // assets untouched.
                await _remoteClientService.DeleteNoteAsync(_signedInUser, note.RemoteId, cancellationToken);
                Log.DebugFormat("Deleted Remote Note {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
            }

            // database (note index and reference)
            using (var lockedConnection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await lockedConnection.BeginTransactionAsync())
            {
                Log.DebugFormat("Deleting Note Index {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
                // Deleting the index commits before the folder is touched, so a failure while
                // deleting files leaves the note removed from the database but its files still on
                // disk.
                await lockedConnection.Connection.DeleteNoteAsync(note.LocalId);
                await transaction.CommitAsync();
                Log.DebugFormat("Deleted Note Index {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
            }

            // data folder
            var noteFolder = await _localDataRepository.TryGetNoteFolderAsync(note.LocalId, cancellationToken: cancellationToken);
            // Null means there is no folder for this local id, which is skipped rather than
            // treated as an error.
            if (noteFolder != null)
            {
                Log.DebugFormat("Deleting Local Note File {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
                await noteFolder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                Log.DebugFormat("Deleted Local Note File {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
            }

            // assets
            {
                Log.DebugFormat("Deleting Unreferenced Assets {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);

                using (var lockedConnection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var transaction = await lockedConnection.BeginTransactionAsync())
                {
                    // This change is committed in its own transaction before
                    // DeleteUnreferencedAssetsAsync runs, so that step sees the updated asset
                    // references.
                    await lockedConnection.Connection.SetUploadingToTemporaryAssetReferencesAsync(note.LocalId);

                    await transaction.CommitAsync();
                }

                await DeleteUnreferencedAssetsAsync(note, cancellationToken);

                Log.DebugFormat("Deleted Unreferenced Assets {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);
            }

            Log.DebugFormat("[End]Deleted Note {0}({1} / {2})", note.Name, note.LocalId, note.RemoteId);

            return true;
        }

        private async Task<List<LocalNote>> ListUploadTargetNotesAsync(CancellationToken cancellationToken)
        {
            // The query is awaited inside the using block, so the connection lock is released only
            // after the list has been read.
            using (var lockedConnection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                return await lockedConnection.Connection.ListUploadTargetNotesAsync(_signedInUser);
            }
        }

        private async Task<List<LocalNote>> ListConflictNotesAsync(CancellationToken cancellationToken)
        {
            // Shorthand that passes true for shouldModified to the overload below.
            return await ListConflictNotesAsync(true, cancellationToken);
        }

        private async Task<List<LocalNote>> ListConflictNotesAsync(bool shouldModified, CancellationToken cancellationToken)
        {
            using (var lockedConnection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // The flag and the signed-in user are passed straight to the database query, which
                // decides what counts as a conflict.
                return await lockedConnection.Connection.ListConflictNotesAsync(shouldModified, _signedInUser);
            }
        }

    }
}
