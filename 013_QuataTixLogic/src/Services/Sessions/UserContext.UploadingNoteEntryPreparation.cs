/*
 * Finds the next locally modified note that can be uploaded and pairs it with its deserialized
 * card content. TryPeekUploadingNoteEntryAsync peeks a modified note and hands it to
 * TryPrepareUploadingNoteEntryAsync. That method marks the note's temporary asset references as
 * uploading. For a note with a remote id, it also compares versions with the server. It returns
 * null after recording a conflict or a missing file in the local database. On null the loop peeks
 * again, so it ends when an entry is built, no modified note is left, or cancellation is
 * requested. Each database write holds the connection lock and commits its transaction before
 * releasing it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Services.Local;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml.Media.Imaging;

#pragma warning disable CS1591

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable
    {
        #region UploadingNoteEntry

        public async Task<UploadingNoteEntry> TryPeekUploadingNoteEntryAsync(CancellationToken cancellationToken)
        {
            UploadingNoteEntry entry;
            do
            {
                // Checked at the top of every pass, so a run of notes that fail preparation can
                // still be stopped between notes.
                cancellationToken.ThrowIfCancellationRequested();

                var localNote = await this.TryPeekModifiedNoteAsync(cancellationToken);
                // Null here means nothing is left to upload, which differs from a null preparation
                // result that only skips one note.
                if (localNote == null)
                    return null;

                entry = await this.TryPrepareUploadingNoteEntryAsync(localNote, cancellationToken);
            } while (entry == null);
            return entry;
        }

        private async Task<UploadingNoteEntry> TryPrepareUploadingNoteEntryAsync(LocalNote noteEntity, CancellationToken cancellationToken)
        {
            using (var localDbConnHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                using (var transaction = await localDbConnHandle.BeginTransactionAsync())
                {
                    // This runs before the version and file checks, so the references are marked
                    // even when this note ends up returning null.
                    await localDbConnHandle.Connection.SetUploadingToTemporaryAssetReferencesAsync(noteEntity.LocalId);
                    await transaction.CommitAsync();
                }
            }

            StorageFile noteFile;
            // A RemoteId of zero skips the server round trip and goes straight to loading the
            // local file.
            if (noteEntity.RemoteId != 0L)
            {
                long version = default(long);
                version = await _remoteClientService.GetNoteVersionAsync(_signedInUser, noteEntity.RemoteId, cancellationToken);
                // Only a strictly newer remote version conflicts: remote 5 against local 4 stops
                // here, while remote 4 against local 4 continues to upload.
                if (version > noteEntity.Version)
                {
                    Log.InfoFormat("Note version conflicted.　{0}({1} / {2}) Remote={3}, Local={4}", noteEntity.Name, noteEntity.LocalId, noteEntity.RemoteId, version, noteEntity.Version);
                    using (var localDbConnHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        using (var transaction = await localDbConnHandle.BeginTransactionAsync())
                        {
                            await localDbConnHandle.Connection.SetNoteConflictAsync(noteEntity.LocalId);
                            await transaction.CommitAsync();
                        }
                    }
                    // Published only after the conflict flag is committed and the lock released,
                    // carrying this single note's local id.
                    _backgroundTaskEvent.Publish(new NoteVersionConflictTaskEventData(new List<Guid> { noteEntity.LocalId }));
                    return null;
                }

                noteFile = await _localDataRepository.TryGetNoteFileAsync(noteEntity.LocalId, cancellationToken);
                if (noteFile == null)
                {
                    using (var localDbConnHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        using (var transaction = await localDbConnHandle.BeginTransactionAsync())
                        {
                            // The note's ModifiedAt is passed with its id when cancelling the
                            // upload because its file could not be found.
                            await localDbConnHandle.Connection.CancelNoteUploadingAsync(noteEntity.LocalId, noteEntity.ModifiedAt);
                            await transaction.CommitAsync();
                        }
                    }
                    return null;
                }
            }
            else
            {
                noteFile = await _localDataRepository.TryGetNoteFileAsync(noteEntity.LocalId, cancellationToken);
                if (noteFile == null)
                {
                    using (var localDbConnHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        using (var transaction = await localDbConnHandle.BeginTransactionAsync())
                        {
                            await localDbConnHandle.Connection.CancelNoteUploadingAsync(noteEntity.LocalId, noteEntity.ModifiedAt);
                            await transaction.CommitAsync();
                        }
                    }
                    return null;
                }
            }

            using (var stream = await noteFile.OpenReadAsync())
            {
                // The stream's full length, cast to uint, is given as the byte count to read.
                var cardClip = await CardClipDeserializer.DeserializeNoteAsync(stream, (uint)stream.Size, cancellationToken: cancellationToken);
                // The stream is disposed after the entry is built, since the entry holds the
                // parsed card clip rather than the file.
                return new UploadingNoteEntry(noteEntity, cardClip);
            }
        }

        #endregion
    }
}
