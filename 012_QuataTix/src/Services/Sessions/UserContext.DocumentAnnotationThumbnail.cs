/*
 * Returns the locally cached annotation thumbnail for one frame of a document at a given size,
 * downloading it when the cache is missing or stale. Calls for the same document, size and frame
 * share a sync token whose semaphore makes them wait for each other and whose progress reports the
 * download. A local database row records the thumbnail's generation, its extension and whether the
 * server has none. That row is used when no current generation is known or when the generations
 * match. Otherwise, a generation of zero or below stores a "not exist" row, and a positive one
 * downloads into a temporary file that is placed in the cache within a transaction.
 */
namespace QuataTix.Services.Sessions
{
    using QuataTix.Models.Documents;
    using QuataTix.Models.Local.Entities;
    using QuataTix.Services.Local;
    using QuataTix.Services.Remote;
    using System;
    using DravoNia.UI;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable
        , IUserContext
        , IUserTemporaryFileFactory
        , ISignedInToken
        , IResourceResolver
        , IAssetResolver
        , IDocumentResolver
        , IDocumentPublisher
    {
        // get local document file.

        public async Task<Windows.Storage.StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<DravoNia.Foundation.AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // Accounts whose capabilities lack attachment support get null, and neither the cache
            // nor the network is touched.
            if (!this._signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
            {
                return null;
            }

            // The key is the local id, size and frame, so a second caller for the same thumbnail
            // waits for the first one and then finds the row it wrote.
            using (var syncToken = this._documentAnnotationThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), downloadProgress, null))
            using (await DravoNia.Foundation.ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
            {
                // get current generation.
                var generation = await this.TryGetDocumentAnnotationThumbnailGenerationAsync(document.RemoteId, size, frameIndex, cancellationToken);
                var con = await this._localDatabaseService.LockConnectionAsync(cancellationToken);
                using (con)
                {
                    // frameIndex is cast to int because the stored row keeps the frame as an int.
                    var entry = await con.Connection.FindAsync<LocalDocumentAnnotationThumbnail>(
                        item => item.LocalDocumentId == document.LocalId
                            && item.FrameIndex == (int)frameIndex
                            && item.ThumbnailSize == size);
                    // A null generation means the remote value was not obtained, so any existing
                    // row is accepted as it is; otherwise the row's generation must match exactly.
                    if (entry != null
                        && (!generation.HasValue || generation.Value == entry.Generation))
                    {
                        if (entry.NotExist)
                        {
                            return null;
                        }
                        else
                        {
                            // The row may point at a file that is no longer there; when the file
                            // is found, the document row is ensured and the file is returned.
                            var fileInCache = await this._localDataRepository.TryGetAnnotationThumbnailFileAsync(document, entry.Extension, size, frameIndex, cancellationToken);
                            if (fileInCache != null)
                            {
                                using (var tran = await con.BeginTransactionAsync())
                                {
                                    await this.EnsureLocalDocumentAsync(con.Connection, document);
                                    await tran.CommitAsync();
                                    return fileInCache;
                                }
                            }

                            // The row's file is missing, so the row is deleted and control falls
                            // through to the generation checks below.
                            using (var tran = await con.BeginTransactionAsync())
                            {
                                await con.Connection.DeleteAsync<LocalDocumentAnnotationThumbnail>(entry.LocalId);
                                await tran.CommitAsync();
                            }
                        }
                    }
                }

                // At this point there is no usable cache; with no known generation there is
                // nothing to download, so the absence is reported by an exception.
                if (!generation.HasValue)
                {
                    throw new System.IO.FileNotFoundException();
                }

                // A generation of zero or less is saved as a row with NotExist set, an empty
                // extension and generation 0, so later calls return null from the cache without
                // downloading.
                if (generation.Value <= 0)
                {
                    using (var l = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                    using (var tran = await l.BeginTransactionAsync())
                    {
                        await this.EnsureLocalDocumentAsync(l.Connection, document);
                        await this.EnsureLocalDocumentAnnotationThumbnailAsync(l.Connection, document, size, frameIndex, string.Empty, 0, true);
                        await tran.CommitAsync();
                    }

                    return null;
                }
                else
                {
                    // This variable is captured by the closure: it is empty when the temporary
                    // file is created and is replaced by the Content-Disposition extension, if one
                    // is found, before the row and the cached file are written.
                    string thumbnailExtension = string.Empty;
                    return await DravoNia.Foundation.Awaitables.Using(() => this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken)).ProcessAsync(async tempFile =>
                    {
                        using (var response = await this._remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(this._signedInUser, document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
                        {
                            string extension;
                            if (response != null && HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
                            {
                                thumbnailExtension = extension;
                            }
                        }
                        // Ensuring both rows and placing the file share one transaction, so the
                        // commit is reached only after all three steps succeed.
                        using (var l = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var tran = await l.BeginTransactionAsync())
                        {
                            await this.EnsureLocalDocumentAsync(l.Connection, document);
                            await this.EnsureLocalDocumentAnnotationThumbnailAsync(l.Connection, document, size, frameIndex, thumbnailExtension, generation.Value, false);
                            await this._localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync(document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                            await tran.CommitAsync();
                        }

                        // Detached after the commit, so disposal leaves the cached file in place.
                        return tempFile.Detach();
                    });
                }
            }
        }
    }
}
