/*
 * Picks notes waiting to be synced and turns each into an UploadingNoteEntry that holds the note
 * entity and its deserialized card clip. The parameterless overload asks for the next modified
 * note and passes it to the per-note overload. That overload first flags the note's temporary
 * asset references as uploading. For a note with a remote ID, it then checks the server's version
 * for a conflict. It returns null when the note is marked conflicted, or when a note without a
 * remote ID has no file, and the outer loop then peeks again; every database change runs in its
 * own committed transaction on the locked connection.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Cards;
using QuataTix.Models.Local.Entities;
using QuataTix.Serializing;
using QuataTix.Services.Local;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    #region UserContext

    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region NoteUploading

        /// <summary>同期待ち (Modified/Uploading) のノートのエントリを取得します。<br/>
        /// エントリのスナップショットが取得されると、そのエントリはUploading状態となります。</summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<UploadingNoteEntry> TryPrepareUploadingNoteEntryAsync(CancellationToken cancellationToken)
        {
            // The loop ends only when no modified note remains, when cancellation throws, or when
            // a note yields an entry.
            while (true) {
                cancellationToken.ThrowIfCancellationRequested();

                var localNote = await TryPeekModifiedNoteAsync(cancellationToken);
                if (localNote == null) return null;

                var entry = await TryPrepareUploadingNoteEntryAsync(localNote, cancellationToken);
                // Null here means this note was skipped, so the search goes on instead of ending.
                if (entry == null) continue;

                return entry;
            }
        }


        /// <summary>指定されたローカルIDを持つノートのエントリを、同期待ち (Modified/Uploading) 状態なら取得します。<br/>
        /// エントリのスナップショットが取得されると、そのエントリはUploading状態となります。</summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<UploadingNoteEntry> TryPrepareUploadingNoteEntryAsync(LocalNote noteEntity, CancellationToken cancellationToken) //C-2, B-1, C-4, B-2
        {
            // Filled by whichever branch below applies.
            StorageFile noteFile = null;

            using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken)) //B-3
            using (var transaction = await handle.BeginTransactionAsync())
            {
                // This runs before the version check, so the asset references are already flagged
                // even when the note then proves conflicted or has no file.
                await handle.Connection.SetUploadingToTemporaryAssetReferencesAsync(noteEntity.LocalId);
                await transaction.CommitAsync();
            }

            if (noteEntity.RemoteId != 0) //B-4
            {
                var version = await this._remoteClientService.GetNoteVersionAsync(this._signedInUser, noteEntity.RemoteId, cancellationToken);

                // Only a strictly newer remote version is a conflict: remote 5 against local 4
                // conflicts, while 4 against 4 goes on to upload.
                if (version > noteEntity.Version) //B-4.1
                {
                    // リモートのバージョンが、このノートよりも新しいことが確定した
                    Log.InfoFormat(Log.Current(), "Note version conflicted.　{0}({1} / {2}) Remote={3}, Local={4}",
                        noteEntity.Name, noteEntity.LocalId, noteEntity.RemoteId, version, noteEntity.Version);

                    using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken)) //B-3
                    using (var transaction = await handle.BeginTransactionAsync())
                    {
                        await handle.Connection.SetNoteConflictAsync(noteEntity.LocalId);

                        await transaction.CommitAsync();
                    }

                    // Published only after the conflict flag is committed; if the commit throws,
                    // no event goes out.
                    this._backgroundTaskEvent.Publish(new NoteVersionConflictTaskEventData(new List<Guid> { noteEntity.LocalId }));
                    return null;
                }

                noteFile = await this._localDataRepository.TryGetNoteFileAsync(noteEntity.LocalId, cancellationToken);

                if (noteFile == null)
                {
                    // With no local file, noteFile takes whatever UpdateEntityAndFile returns for
                    // a new temporary .zip and the remote version just fetched.
                    await Awaitables.Using(() => this._localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken))
                        .ProcessAsync(async tempFile => noteFile = await this.UpdateEntityAndFile(tempFile, noteEntity, version, cancellationToken));
                }
            }
            else //B-5
            {
                // A remote ID of zero takes this branch: no version is fetched and no temporary
                // file is built, so the existing local file is the only source.
                noteFile = await this._localDataRepository.TryGetNoteFileAsync(noteEntity.LocalId, cancellationToken);

                if (noteFile == null)
                {
                    using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken)) //B-3
                    using (var transaction = await handle.BeginTransactionAsync())
                    {
                        // The note stays modified; an edit made since it was picked restarts its
                        // upload delay.
                        await handle.Connection.CancelNoteUploadingAsync(noteEntity.LocalId);
                        await transaction.CommitAsync();
                    }

                    return null;
                }
            }

            // The file is read as a local one and without the format version check; read errors
            // are not ignored.
            using (var stream = await noteFile.OpenReadAsync())
            {
                // The stream length is passed as a uint, and isDownloaded false marks the content
                // as coming from the local copy.
                CardClip clip = await CardClipDeserializer.DeserializeNoteAsync(stream, (uint)stream.Size,
                    isDownloaded: false, checkCompatibility: false, cancellationToken: cancellationToken);

                // The entry pairs the entity as it was passed in with the clip read from its file.
                return new UploadingNoteEntry(noteEntity, clip);
            }
        }

        #endregion
    }

    #endregion
}
