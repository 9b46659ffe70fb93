/*
 * Resolves a document's thumbnail, for one size and frame, to a local StorageFile. Each call takes
 * a token keyed by local document id, size and frame from `_documentThumbnailDownloadSyncContext`,
 * and waits on that token's semaphore for the whole lookup. The first source is the SQLite cache,
 * and only a row whose generation matches the server's is used. For frame 0 the document's direct
 * thumbnail URL comes next. The last source is a download through `_userContextDownloader`, whose
 * rows are recorded in a transaction before the stream is written into the local repository.
 */
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Foundation;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Popups;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IUserContext
    {
        /// <summary>
        /// Any OperationCanceledException reaches the caller, and so does any failure of the last
        /// download step.
        /// </summary>
        public async Task<StorageFile> GetDocumentThumbnailFileAsync(SubmittedDocumentInfo document, int size, uint frameIndex = 0, IProgress<AmountOfDataTransferred> downloadProgress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Calls for the same document, size and frame map to the same key, and the caller's
            // progress reporter is passed along with it.
            using (var token = _documentThumbnailDownloadSyncContext.GetToken(
                new ThumbnailKey(document.Document.LocalId, size, frameIndex),
                downloadProgress,
                null))
            {
                // The handle from the wait is disposed only when the method leaves this block, so
                // the cache check, downloads and database writes all happen while it is held.
                using (await ConcurrentRestrictor.WaitAsync(((ISemaphoreToken)token).Semaphore, cancellationToken))
                {
                    // A null generation means no server generation is known, so any cached row and
                    // any direct URL set is accepted, and a new row gets generation 0.
                    var generation = await TryGetDocumentThumbnailGenerationAsync(document.Document.RemoteId, size, frameIndex, cancellationToken);

                    {
                        SQLiteConnectionHandle dbHandle = null;
                        // The connection lock covers only the cache check and is released before
                        // any network download starts.
                        using (dbHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        {
                            var thumbnail = await dbHandle.Connection.FindAsync<LocalDocumentThumbnail>(
                                (entry) =>
                                    entry.LocalDocumentId == document.Document.LocalId &&
                                    entry.FrameIndex == (int)frameIndex &&
                                    (int)entry.ThumbnailSize == (int)size
                            );
                            // For example, a server generation of 3 and a cached row of generation
                            // 2 fail this test, so the code goes on to download a fresh thumbnail.
                            if (thumbnail != null && (!generation.HasValue || generation.Value == thumbnail.Generation))
                            {
                                var file = await _localDataRepository.TryGetDocumentThumbnailFileAsync(
                                    document.Document,
                                    thumbnail.Extension,
                                    size,
                                    frameIndex,
                                    cancellationToken);
                                // A null file means the row exists but its stored file is gone, so
                                // control falls through to delete the row.
                                if (file != null)
                                {
                                    // Even on a cache hit the document row is ensured, in its own
                                    // transaction.
                                    using (var tx = await dbHandle.BeginTransactionAsync())
                                    {
                                        await EnsureLocalDocumentAsync(dbHandle.Connection, document.Document);

                                        await tx.CommitAsync();
                                    }
                                    return file;
                                }

                                using (var tx = await dbHandle.BeginTransactionAsync())
                                {
                                    // The row is deleted so later lookups no longer match a
                                    // missing file, and the method then goes on to the direct and
                                    // dynamic paths.
                                    await dbHandle.Connection.DeleteAsync<LocalDocumentThumbnail>(thumbnail.LocalId);
                                    await tx.CommitAsync();
                                }
                            }
                        }
                    }

                    // Try direct
                    if (frameIndex == 0 && document.DirectThumbnailUrls != null)
                    {
                        // Direct URLs are used only when their generation matches the server's, or
                        // when no server generation is known.
                        if (!generation.HasValue || generation.Value == document.DirectThumbnailUrls.Generation)
                        {
                            var directUrl = document.DirectThumbnailUrls.GetUrl(size);
                            var thumbnailExtension = String.Empty;
                            // With no URL for this size, the method goes straight to the dynamic
                            // path.
                            if (directUrl != null)
                            {
                                try
                                {
                                    // The file is created with an empty extension, and the result
                                    // of Detach is returned as the thumbnail.
                                    return await Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
                                        .ProcessAsync(async (tempFile) =>
                                        {
                                            await UserContext.DownloadDocumentThumbnailAsync(directUrl, tempFile.File, cancellationToken).ConfigureAwait(false);
                                            return tempFile.Detach();
                                        });
                                }
                                catch (OperationCanceledException) { throw; }
                                catch (Exception exc) { Log.Warn(exc); }
                            }
                        }
                    }

                    // Try dynamic
                    {
                        // The dynamic path has no catch, so its errors reach the caller.
                        var thumbnailExtension = String.Empty;
                        return await Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
                            .ProcessAsync(async (tempFile) =>
                            {
                                var responseInfo = await _userContextDownloader.TryDownloadDocumentThumbnailAsync(tempFile.File, document.Document, size, frameIndex, cancellationToken).ConfigureAwait(false);

                                (var filePath, var ext) = SeparatePathAndExtension(tempFile.File.Name);
                                SQLiteConnectionHandle dbHandle = null;
                                using (dbHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                                {
                                    using (var tx = await dbHandle.BeginTransactionAsync().ConfigureAwait(false))
                                    {
                                        // Records the document row and the thumbnail's row, so the
                                        // cache lookup finds it, before it is written to local storage.
                                        await EnsureLocalDocumentAsync(dbHandle.Connection, document.Document).ConfigureAwait(false);
                                        // The size is cast to the UI thumbnail size enum, and a
                                        // missing generation is stored as 0.
                                        await EnsureLocalDocumentThumbnailAsync(dbHandle.Connection, document.Document, (DravoNia.UI.ThumbnailSize)size, frameIndex, ext, generation ?? 0).ConfigureAwait(false);

                                        await tx.CommitAsync().ConfigureAwait(false);
                                    }
                                }

                                // The caller gets the repository file written from the response
                                // stream, not the temporary file.
                                var destFile = await _localDataRepository.SerializeDocumentThumbnailToFileAsync(
                                    responseInfo.ResponseStream,
                                    document.Document,
                                    ext,
                                    size,
                                    frameIndex,
                                    cancellationToken).ConfigureAwait(false);
                                return destFile;
                            });
                    }
                }
            }
        }
    }
}
