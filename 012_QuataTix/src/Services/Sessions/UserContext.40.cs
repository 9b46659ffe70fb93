using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns a thumbnail file for one frame of the document at the given size. Immutable
        /// documents go through a separate path; all others are downloaded, recorded in the local
        /// database and moved into the thumbnail cache.
        /// </summary>
        public async Task<StorageFile> RequestDocumentThumbnailFileAsync(Document document, ThumbnailSize size, UInt32 frameIndex, bool isImmutable, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            if (isImmutable)
            {
                return await GetImmutableDocumentThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
            }

            return await RunDownloadAsync(async () =>
            {
                // The download and the database work run while the remote client's synchronize
                // token is held, and download progress is reported through that token.
                using (var syncToken = _remoteClientService.Synchronize())
                {
                    String thumbnailExtension;
                    Int64 thumbnailGeneration;
                    using (var temporaryFile = CreateTemporaryFile())
                    using (var response = await _remoteClientService.DownloadDocumentThumbnailAsync(_signedInUser, document.RemoteId, size, frameIndex, temporaryFile.Ref, cancellationToken, syncToken.Progress))
                    {
                        // KEEP: This is a temporary hack to support to use '.image' instead of '.pdf'.
                        if (response.Headers.TryGetExtensionFromContentDisposition(out thumbnailExtension))
                        {
                            // The extension is kept in a field, so when the reply carries no
                            // extension the value from an earlier download is reused.
                            _thumbnailExtension = thumbnailExtension;
                        }

                        if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out thumbnailGeneration))
                        {
                            // A reply without a generation in its headers is recorded as
                            // generation 0.
                            thumbnailGeneration = 0;
                        }

                        // The database rows and the moved file are handled under one locked
                        // connection and transaction, so the transaction only commits after the
                        // file has been moved.
                        using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await handle.BeginTransactionAsync())
                        {
                            // Ensure the document exists.
                            await EnsureLocalDocumentAsync(handle.Connection, document);

                            // Update the thumbnail.
                            await EnsureLocalDocumentThumbnailAsync(handle.Connection, document, size, frameIndex, _thumbnailExtension, thumbnailGeneration);

                            // Make the downloaded PDF as a thumbnail.
                            await _localDataRepository.MoveToDocumentThumbnailFolderAsync(document, temporaryFile.Ref, _thumbnailExtension, size, frameIndex, cancellationToken);

                            // Commit the changes.
                            await transaction.CommitAsync();

                            // The downloaded files should be the temporary files.
                            return temporaryFile.Detach();
                        }
                    }
                }
            }, cancellationToken);
        }

    }
}
