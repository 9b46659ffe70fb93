/*
 * Returns a locally cached annotation thumbnail file for one frame of a submitted document, and
 * downloads it when the cache is missing or stale. Calls for the same document, size and frame are
 * serialized through a per-key semaphore. The remote generation decides whether the cached
 * database row is still valid. A row records either a stored file's extension or a marker that no
 * thumbnail exists. For frame 0, a download first tries the document's direct URL and then falls
 * back to the default path.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.Logging;
using QuataTix.Models;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Submissions;
using QuataTix.Services.Local;

namespace QuataTix.Services.Sessions
{
    partial class UserContext
    {
        /// <summary>
        /// Resolves to null when attachments are unsupported or no thumbnail exists, and throws
        /// FileNotFoundException when neither a remote generation nor a usable cache entry is
        /// available.
        /// </summary>
        public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return Task.Run(async () => {
                if (!this._signedInUser.GetCapabilities().IsDocumentAttachmentSupported) {
                    return null;
                }

                // The token is keyed by local document id, size and frame, so concurrent calls for
                // the same thumbnail run one at a time.
                using (var syncToken = this._documentAnnotationThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.Document.LocalId, size, frameIndex), downloadProgress, null))
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken)) {
                    // A null generation means the remote value is unknown, so the cached row is
                    // accepted without being checked.
                    var generation = await this.TryGetDocumentAnnotationThumbnailGenerationAsync(document.Document.RemoteId, size, frameIndex, cancellationToken);

                    using (var store = await this._localDatabaseService.LockConnectionAsync(cancellationToken)) {
                        var localDocumentAnnotationThumbnailInfo = await store.Connection.FindAsync<LocalDocumentAnnotationThumbnail>(entry
                            => entry.LocalDocumentId == document.Document.LocalId
                            && entry.FrameIndex == (int) frameIndex
                            && entry.ThumbnailSize == size);

                        // With remote generation 5, a row of generation 5 is used. A row of
                        // generation 3 is skipped here, and the thumbnail is downloaded again
                        // below.
                        if (localDocumentAnnotationThumbnailInfo != null && (!generation.HasValue || generation.Value == localDocumentAnnotationThumbnailInfo.Generation)) {
                            // A NotExist row caches the answer that the server has no thumbnail.
                            if (localDocumentAnnotationThumbnailInfo.NotExist) {
                                return null;
                            }

                            var file = await this._localDataRepository.TryGetAnnotationThumbnailFileAsync(document.Document, localDocumentAnnotationThumbnailInfo.Extension, size, frameIndex, cancellationToken);
                            if (file != null) {
                                using (var transaction = await store.BeginTransactionAsync()) {
                                    await this.EnsureLocalDocumentAsync(store.Connection, document.Document);
                                    await transaction.CommitAsync();
                                }
                                return file;
                            }

                            // The row points to a file that is gone, so the row is removed and the
                            // thumbnail is downloaded again below.
                            using (var transaction = await store.BeginTransactionAsync()) {
                                await store.Connection.DeleteAsync<LocalDocumentAnnotationThumbnail>(localDocumentAnnotationThumbnailInfo.LocalId);
                                await transaction.CommitAsync();
                            }
                        }
                    }

                    // With no cache hit and no remote generation, there is nothing to return or
                    // compare against.
                    if (!generation.HasValue) {
                        throw new FileNotFoundException();
                    }
                    // A generation of zero or less is stored as a NotExist row with generation 0
                    // and an empty extension. Later calls whose remote generation is unknown then
                    // return null from the cache.
                    if (generation.Value <= 0) {
                        using (var store = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await store.BeginTransactionAsync()) {
                            await this.EnsureLocalDocumentAsync(store.Connection, document.Document);
                            await this.EnsureLocalDocumentAnnotationThumbnailAsync(store.Connection, document.Document, size, frameIndex, String.Empty, 0, true);
                            await transaction.CommitAsync();
                        }
                        return null;
                    }

                    // Direct URLs are used only for frame 0, and only when their generation equals
                    // the remote one, so an outdated URL set is never downloaded.
                    if (frameIndex == 0 && document.DirectAnnoThumbnailUrls != null && generation.Value == document.DirectAnnoThumbnailUrls.Generation) {
                        var directUrl = document.DirectAnnoThumbnailUrls.GetUrl(size);
                        if (directUrl != null) {
                            try {
                                var thumbnailExtension = String.Empty;
                                return await Awaitables
                                    .Using(async () => await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
                                    .ProcessAsync(async tempFile => await this.DownloadDocumentAnnotationThumbnailAsync(document, size, frameIndex, directUrl, tempFile, thumbnailExtension, syncToken, cancellationToken));
                            }
                            catch (OperationCanceledException) {
                                // Cancellation is rethrown so the general handler below does not
                                // turn it into the fallback download.
                                throw;
                            }
                            catch (Exception exception) {
                                // ユーザ向け、リモートファイルダウンロードに失敗した
                                Log.Warn(exception);
                            }
                        }
                    }

                    {
                        // Reached when no direct URL applies or the direct download failed. The
                        // URL argument is null here.
                        var thumbnailExtension = String.Empty;
                        return await Awaitables
                            .Using(async () => await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
                            .ProcessAsync(async tempFile => await this.DownloadDocumentAnnotationThumbnailAsync(document, size, frameIndex, null, tempFile, thumbnailExtension, syncToken, cancellationToken));
                    }
                }
            });
        }
    }
}
