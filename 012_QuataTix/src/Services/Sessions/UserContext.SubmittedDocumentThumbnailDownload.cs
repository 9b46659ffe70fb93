/*
 * Returns a local file for one thumbnail frame of a submitted document, reusing the local cache
 * when it is current and downloading otherwise. Callers asking for the same document, size and
 * frame share a sync token whose semaphore makes them wait in turn. A cached row counts as current
 * only when the server's generation is unknown or equals the row's. A row whose file is gone is
 * deleted. A download tries the document's direct link first, for frame 0 only, then the server.
 * It moves the temporary file into the cache and records a row for it under a generation in one
 * transaction.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.Logging;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Submissions;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using DravoNiaPdf;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<StorageFile> GetDocumentThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The key uses the local id, so a second caller for the same frame and size waits here
            // and usually finds the first caller's row on cache.
            using (var syncToken = _documentThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.Document.LocalId, size, frameIndex), downloadProgress))
            using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
            {
                // Null when the remote generation could not be read; the checks below then accept
                // whatever is cached or linked.
                var remoteDocumentChangeCount = await TryGetDocumentThumbnailGenerationAsync(document.Document.RemoteId, size, frameIndex, cancellationToken);
                LocalDocumentThumbnail localDocumentThumbnailOnCache;
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    localDocumentThumbnailOnCache = await connection.Connection.FindAsync<LocalDocumentThumbnail>(entry => entry.LocalDocumentId == document.Document.LocalId && entry.FrameIndex == (int)frameIndex && entry.ThumbnailSize == size);
                    // Example: a row with generation 3 is reused when the remote value is 3 or
                    // null; a remote value of 4 skips the cache and falls through to a download
                    // without touching the row.
                    if (localDocumentThumbnailOnCache != null && (!remoteDocumentChangeCount.HasValue || remoteDocumentChangeCount.Value == localDocumentThumbnailOnCache.Generation))
                    {
                        var fileOnCache = await _localDataRepository.TryGetDocumentThumbnailFileAsync(document.Document, localDocumentThumbnailOnCache.Extension, size, frameIndex, cancellationToken);
                        if (fileOnCache != null)
                        {
                            using (var pact = await connection.BeginTransactionAsync())
                            {
                                // Even on a cache hit the document entry is ensured, in its own
                                // committed transaction, before the file is returned.
                                await EnsureLocalDocumentAsync(connection.Connection, document.Document);
                                await pact.CommitAsync();
                            }
                            return fileOnCache;
                        }
                        // The row exists but its file is gone, so the row is removed and a fresh
                        // download follows.
                        using (var pact = await connection.BeginTransactionAsync())
                        {
                            await connection.Connection.DeleteAsync<LocalDocumentThumbnail>(localDocumentThumbnailOnCache.LocalId);
                            await pact.CommitAsync();
                        }
                    }
                }
                // Direct links are tried only for frame 0, and only when their generation matches
                // the server's or the server's is unknown.
                if (frameIndex == 0 && document.DirectThumbnailUrls != null && (!remoteDocumentChangeCount.HasValue || remoteDocumentChangeCount.Value == document.DirectThumbnailUrls.Generation))
                {
                    string directUrl;
                    // A null link for this size skips straight to the server download below.
                    if ((directUrl = document.DirectThumbnailUrls.GetUrl(size)) != null)
                    {
                        try
                        {
                            return await Awaitables.Using(() =>
                            {
                                return _localDataRepository.CreateUserTemporaryFileAsync(String.Empty, cancellationToken);
                            }).ProcessAsync(async tempFile =>
                            {
                                return await DownloadDocumentThumbnailAsync(document.Document, size, frameIndex, directUrl, document.DirectThumbnailUrls.Generation, tempFile, syncToken, cancellationToken);
                            });
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation is rethrown so the caller stops, while any other
                            // failure of the direct link is only logged and the server download is
                            // tried instead.
                            throw;
                        }
                        catch (Exception reason)
                        {
                            Log.Warn(reason);
                        }
                    }
                }
                // The connection lock was released when its block ended, so the download does not
                // hold the database while it runs; DownloadDocumentThumbnailAsync locks it again
                // to record the result.
                return await Awaitables.Using(() =>
                {
                    return _localDataRepository.CreateUserTemporaryFileAsync(String.Empty, cancellationToken);
                }).ProcessAsync(async tempFile =>
                {
                    // With no known remote generation, the row is stored as generation 0 unless
                    // the response names one.
                    return await DownloadDocumentThumbnailAsync(document.Document, size, frameIndex, null, remoteDocumentChangeCount ?? 0, tempFile, syncToken, cancellationToken);
                });
            }
        }

        /// <summary>
        /// Downloads one thumbnail frame into tempFile, from the direct link when one is given,
        /// else from the server, and caches it under the generation that the response names, or
        /// else the one passed in.
        /// </summary>
        private async Task<StorageFile> DownloadDocumentThumbnailAsync(Document document, ThumbnailSize size, uint frameIndex, string directUrl, long generation, TemporaryFile tempFile, IProgressSemaphoreToken<AmountOfDataTransferred> syncToken, CancellationToken cancellationToken)
        {
            // Either branch writes into tempFile and reports through the sync token's progress.
            using (var response = directUrl != null
                ? await _remoteClientService.DirectDownloadAsync(directUrl, tempFile.Ref, cancellationToken, syncToken.Progress)
                : await _remoteClientService.DownloadDocumentThumbnailAsync(_signedInUser, document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                long responseGeneration;
                // A generation read from the Content-Disposition header overrides the one passed
                // in; passed 0 with a header naming 5 stores 5.
                if (TryGetDocumentGenerationFromContentDisposition(response.Headers, out responseGeneration))
                {
                    generation = responseGeneration;
                }
                // The cache names the file by its type and returns that type, which the row records.
                var extension = await _localDataRepository.MoveToDocumentThumbnailFolderAsync(document, tempFile.Ref, null, size, frameIndex, cancellationToken);
                // The document entry and the thumbnail row, with its extension and generation, are
                // written in one transaction, so a failure before the commit records neither.
                await EnsureLocalDocumentAsync(connection.Connection, document);
                await EnsureLocalDocumentThumbnailAsync(connection.Connection, document, size, frameIndex, extension, generation);
                await transaction.CommitAsync();
                // Detached after the commit, so disposal leaves the cached file in place.
                return tempFile.Detach();
            }
        }
    }
}
