/*
 * Fetches annotation data for a document: it downloads one annotation thumbnail frame of a
 * snapshot into a temporary file and records the result in the local database, reads ink object
 * data sets from JSON files, and chooses between a full-set and a generation-based fetch of an
 * attachment layer. Thumbnail downloads get their sync token by document, snapshot, size and
 * frame, and wait on that token's semaphore before downloading. Local database writes run on a
 * locked connection inside a transaction.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using System.Threading;
using QuataTix.Serializing;
using Windows.Storage;
using Windows.ApplicationModel.Appointments;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region FUserTemporaryFileFactory

        // Annotation thumbnails are rendered and uploaded as PNG.
        const string DefaultThumbnailExtension = ".png";

        /// <summary>
        /// Downloads one annotation thumbnail frame of a document snapshot into a user temporary
        /// file and records it locally. Returns the file, or null when the server returns no
        /// response, in which case the local record is marked as not existing.
        /// </summary>
        async Task<StorageFile> GetDocumentAnnotationThumbnailSnapshotAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync(async () =>
            {
                // The token key combines the document's local id, snapshot id, size and frame
                // index. The token's semaphore and progress are reused for the download that
                // follows.
                using (var syncToken = _documentSnapshotAnnotationThumbnailDownloadSyncContext.GetToken(new ThumbnailSnapshotKey(document.LocalId, snapshotId, size, frameIndex), downloadProgress))
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                {
                    // This is a local copy so the response's Content-Disposition can replace the
                    // default extension. When no response arrives, the default stays in place.
                    var thumbnailExtension = DefaultThumbnailExtension;
                    // Only the success path calls Detach on the temporary file and returns it. The
                    // null path returns without detaching it.
                    return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken)).ProcessAsync(async tempFile =>
                    {
                        using (var response = await _remoteClientService.TryDownloadDocumentAnnotationThumbnailSnapshotAsync(_signedInUser, document.RemoteId, snapshotId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
                        {
                            if (response != null)
                            {
                                string extension;
                                // When the header yields an extension, that extension is used for
                                // both the database record and the snapshot file copy. Otherwise
                                // ".png" is kept.
                                if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
                                {
                                    thumbnailExtension = extension;
                                }
                                using (var localConnection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                                {
                                    using (var transaction = await localConnection.BeginTransactionAsync())
                                    {
                                        // The document row is ensured first, then the thumbnail
                                        // record, then the temporary file is copied into snapshot
                                        // storage. The transaction commits only after all three
                                        // succeed. If any step throws, the commit is never
                                        // reached.
                                        await EnsureLocalDocumentAsync(localConnection.Connection, document);
                                        await EnsureLocalDocumentSnapshotAnnotationThumbnailAsync(localConnection.Connection, document, size, frameIndex, thumbnailExtension, snapshotId, notExist: false);
                                        await _localDataRepository.OverwriteAnnotationThumbnailFileToSnapshotTemporaryFileAsync(document, snapshotId, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                                        await transaction.CommitAsync();
                                        // Detaching hands the temporary file to the caller, so it
                                        // outlives this using scope.
                                        return tempFile.Detach();
                                    }
                                }
                            }
                            else
                            {
                                // With no response, a record is still written with notExist
                                // set, using the default extension.
                                using (var localConnection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                                {
                                    using (var transaction = await localConnection.BeginTransactionAsync())
                                    {
                                        await EnsureLocalDocumentAsync(localConnection.Connection, document);
                                        await EnsureLocalDocumentSnapshotAnnotationThumbnailAsync(localConnection.Connection, document, size, frameIndex, thumbnailExtension, snapshotId, notExist: true);
                                        await transaction.CommitAsync();
                                    }
                                }
                                return null;
                            }
                        }
                    });
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Reads the whole file as text and passes it to the Try deserializer. Whatever that
        /// returns for unreadable JSON is passed straight through.
        /// </summary>
        static async Task<IInkObjectDataSet> ReadInkObjectDataSetAsync(IStorageFile file, CancellationToken cancellationToken)
        {
            var json = await FileIO.ReadTextAsync(file);
            return await InkObjectDeserializer.TryJsonToInkObjectDataSetAsync(json, cancellationToken);
        }

        /// <summary>
        /// Returns null without any download when the signed-in user's capabilities report that
        /// document attachments are unsupported.
        /// </summary>
        async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerWithRemoteAsync(long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var capabilities = _signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported)
            {
                return null;
            }
            // A generation of zero or less means there is no known generation, so the full set is
            // fetched as mutable. For example, generation 0 takes the full-set path, while
            // generation 5 is passed to the fast fetch.
            if (generation <= 0)
            {
                return await TryGetFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, isImmutable: false, cancellationToken: cancellationToken, downloadProgress: downloadProgress);
            }
            return await _remoteClientService.TryFastGetDocumentAttachmentLayerAsync(_signedInUser, documentId, page, layerType, generation, cancellationToken, downloadProgress);
        }
        #endregion
    }
}
