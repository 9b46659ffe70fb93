using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Categories;
using QuataTix.Models.CloudStorages;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.NotificationSettings;
using QuataTix.Models.Users;
using QuataTix.Services.Configurations;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Windows.Storage;
using Windows.UI.Notifications;
using Microsoft.Practices.Unity;
using QuataTix.Models.Remote;
using Prism;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Downloads one preview image (size and page) of a document, records it with its version
        /// in the local database, and moves it into the thumbnail folder. Returns the detached
        /// temporary file.
        /// </summary>
        public async Task<StorageFile> DownloadDocumentThumbnailAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            var file = await RunDownloadAsync(async () =>
            {
                // Holds a download slot for the whole transfer and database update. Progress is
                // reported through the slot's token, not the caller's reporter directly.
                using (var syncToken = await _downloadSemaphore.WaitAsync(downloadProgress, cancellationToken))
                {
                    // Stays empty when the response names no file extension, and that empty
                    // extension is recorded and used for the move.
                    var thumbnailExtension = string.Empty;
                    return await UseTemporaryFileAsync(async tempFile =>
                    {
                        using (var response = await _remoteClientService.DownloadDocumentThumbnailAsync(_signedInUser, document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
                        {
                            var remoteThumbnailExtension = string.Empty;
                            if (response.Headers.TryGetExtensionFromContentDisposition(out remoteThumbnailExtension))
                            {
                                thumbnailExtension = remoteThumbnailExtension;
                            }

                            long documentGeneration;
                            if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out documentGeneration))
                            {
                                // A response without a readable version is recorded as version 0.
                                documentGeneration = 0L;
                            }

                            using (var cp = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            using (var transaction = await cp.BeginTransactionAsync())
                            {
                                // The document row must exist before its thumbnail row can be
                                // recorded.
                                await EnsureLocalDocumentAsync(cp.Connection, document);
                                await EnsureLocalDocumentThumbnailAsync(cp.Connection, document, size, frameIndex, thumbnailExtension, documentGeneration);
                                // The move happens inside the transaction, so if it throws, the
                                // commit is skipped and the new rows are not kept.
                                await _localDataRepository.MoveToDocumentThumbnailFolderAsync(document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                                await transaction.CommitAsync();
                            }

                            // Detaching keeps the temporary-file scope from cleaning up the file
                            // it hands back.
                            return tempFile.Detach();
                        }
                    });
                }
            }, cancellationToken);

            return file;
        }

        /// <summary>
        /// Returns null on any failure except cancellation, which is rethrown so callers can still
        /// stop.
        /// </summary>
        public async Task<long?> TryGetDocumentThumbnailGenerationAsync(long documentId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            try
            {
                var generation = await _remoteClientService.GetDocumentThumbnailGenerationAsync(_signedInUser, documentId, size, frameIndex, cancellationToken);
                return generation;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }

            return null;
        }
    }
}
