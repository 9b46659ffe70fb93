/*
 * Resolves a note's local file, refreshes it from the remote service when the server holds a newer
 * version, and builds a full card clip from that file. GetNoteFileAsync holds the local database
 * connection lock for the whole check, download and save, and commits the new version and saved
 * file in one transaction. A failed download or version check falls back to any existing local
 * copy. DownloadNoteFileAsync and GetFullNoteClipAsync both go through it, and the latter then
 * deserializes the file and synchronizes the clip's assets.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<StorageFile> GetNoteFileAsync(Guid noteId, CancellationToken cancellationToken = default(CancellationToken), IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            return await RunDownloadAsync(async () =>
            {
                using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    // The access time is recorded before any branch, so notes that never reach the
                    // server still get their timestamp updated.
                    await handle.Connection.RecordNoteAccessTimeAsync(noteId);

                    var localNote = await handle.Connection.GetAsync<LocalNote>(noteId);
                    // A RemoteId still at its default or a note flagged missing has no server
                    // version to compare against, so the repository's non-Try lookup is used
                    // directly and none of the fallback handling below applies.
                    if (localNote.RemoteId == default(long) || localNote.IsMissing)
                    {
                        return await _localDataRepository.GetNoteFileAsync(noteId, cancellationToken);
                    }

                    // This is null when no local copy exists yet; a null file forces a download
                    // and disables the fallback in the outer catch.
                    var file = await _localDataRepository.TryGetNoteFileAsync(noteId, cancellationToken);
                    try
                    {
                        // ダウンロード元のバージョン
                        var remoteVersion = await _remoteClientService.GetNoteVersionAsync(_signedInUser, localNote.RemoteId, cancellationToken);
                        // Example: with local Version 5 and a file present, remote 5 or 4 returns
                        // the cached file. Remote 6, or no local file at all, goes on to download.
                        if (file != null && remoteVersion <= localNote.Version) return file;

                        // 最新のノートをダウンロードする。
                        var zipFile = await _localDataRepository.CreateUserTemporaryFileAsync(".zip", cancellationToken);
                        // The exception is held rather than left to propagate, so the temporary
                        // zip is disposed on both success and failure before rethrowing.
                        Exception exception = null;
                        StorageFile downloadedFile = null;
                        bool isSucceeded = false;
                        try
                        {
                            using (var response = await _remoteClientService.DownloadNoteAsync(_signedInUser, localNote.RemoteId, zipFile.Ref, cancellationToken, downloadProgress))
                            {
                                var result = await DeserializeDownloadedNoteAsync(zipFile.Ref, remoteVersion, true, cancellationToken);

                                var version = result.Item1;
                                var clip = result.Item2;
                                using (var transaction = await handle.BeginTransactionAsync())
                                {
                                    // The version reset and the saved file are committed together,
                                    // and the commit runs only after both steps complete.
                                    await handle.Connection.ResetNoteVersionAsync(noteId, version);
                                    var savedFile = await SaveNoteFileAsync(handle.Connection, noteId, clip, cancellationToken);
                                    await transaction.CommitAsync();
                                    downloadedFile = savedFile;
                                }
                            }
                            isSucceeded = true;
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                        await zipFile.DisposeAsync();
                        if (exception != null)
                        {
                            // This rethrows with the original stack trace, and the outer catch
                            // then decides whether a local copy can be returned instead.
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }
                        if (isSucceeded)
                        {
                            return downloadedFile;
                        }
                        return file;
                    }
                    catch (Exception)
                    {
                        // Any failure here, including the remote version query or cancellation,
                        // reaches the caller only when no local file exists. Otherwise the
                        // possibly older copy is returned.
                        if (file == null) throw;
                        return file;
                    }
                }
            }, cancellationToken);
        }
        public async Task DownloadNoteFileAsync(Guid noteId, CancellationToken cancellationToken = default(CancellationToken), IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            // The returned file is discarded; only the effect of making the local copy current is
            // kept.
            await GetNoteFileAsync(noteId, cancellationToken, downloadProgress);
        }
        public async Task<CardClip> GetFullNoteClipAsync(Guid noteId, CancellationToken cancellationToken = default(CancellationToken), IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            var file = await GetNoteFileAsync(noteId, cancellationToken, downloadProgress);
            // The whole file is read as one stream, and its size is passed to the deserializer as
            // a uint.
            using (var stream = await file.OpenReadAsync())
            {
                var card = await CardClipDeserializer.DeserializeNoteAsync(stream, (uint)stream.Size, false, true, cancellationToken);
                // Assets referenced by the clip are synchronized with the same cancellation token
                // before the clip is returned.
                await SynchronizeAssetInClipAsync(card, cancellationToken);
                return card;
            }
        }
    }
}
