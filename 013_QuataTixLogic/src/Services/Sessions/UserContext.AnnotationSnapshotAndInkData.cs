/*
 * Part of UserContext that fetches annotation data for documents. The thumbnail download streams
 * into a temporary file, then records the result in the local database inside a transaction. The
 * file is moved into the document's snapshot folder in that same transaction before it is handed
 * back. Attachment ink layers are fetched only when the signed-in user's capabilities allow it,
 * choosing the call by generation number.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Services;
using Windows.ApplicationModel.Resources;
using Windows.Graphics.Imaging;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions {
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher {
        public async Task<StorageFile> TryDownloadDocumentAnnotationThumbnailSnapshotAsync(
            Document document,
            long snapshotId,
            ThumbnailSize size,
            uint frameIndex,
            IProgress<AmountOfDataTransferred> downloadProgress,
            CancellationToken cancellationToken
        ) {
            // The whole download body runs through RunDownloadAsync with the same cancellation
            // token, so every exit path here returns through that wrapper.
            return await UserContext.RunDownloadAsync(async () => {
                // Starts empty and stays empty unless the response's Content-Disposition header
                // yields an extension, so the temporary file is always created without one.
                var thumbnailExtension = string.Empty;
                using (var tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken)) {
                    using (var response = await this._remoteClientService.TryDownloadDocumentAnnotationThumbnailSnapshotAsync(this._signedInUser, document.RemoteId, snapshotId, size, frameIndex, tempFile.Ref, cancellationToken, downloadProgress)) {
                        // With no response, the document and a thumbnail entry flagged true are
                        // still written and committed before returning null, so a missing
                        // thumbnail is recorded locally too.
                        if (response == null) {
                            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken)) {
                                using (var transaction = await connection.BeginTransactionAsync()) {
                                    await this.EnsureLocalDocumentAsync(connection.Connection, document);
                                    await this.EnsureLocalDocumentSnapshotAnnotationThumbnailAsync(connection.Connection, document, size, frameIndex, thumbnailExtension, snapshotId, true);
                                    await transaction.CommitAsync();
                                }
                            }
                            return null;
                        }
                        string extension;
                        // When the header yields an extension, for example ".png", that value goes
                        // into the database record and into the folder move that follows.
                        if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension)) {
                            thumbnailExtension = extension;
                        }
                        // The record is written and the file moved before the commit, so a failing
                        // move throws before CommitAsync and the transaction is never committed.
                        using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken)) {
                            using (var transaction = await connection.BeginTransactionAsync()) {
                                await this.EnsureLocalDocumentAsync(connection.Connection, document);
                                await this.EnsureLocalDocumentSnapshotAnnotationThumbnailAsync(connection.Connection, document, size, frameIndex, thumbnailExtension, snapshotId, false);
                                await this._localDataRepository.MoveToDocumentAnnotationThumbnailSnapshotFolderAsync(document, snapshotId, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                                await transaction.CommitAsync();
                                // The file is detached only after the commit succeeds, so the
                                // caller gets it only once its record is stored.
                                return tempFile.Detach();
                            }
                        }
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Reads the whole file as text before deserializing; the token reaches only the
        /// deserializer, not the file read.
        /// </summary>
        private static async Task<IInkObjectDataSet> TryReadInkObjectDataSetAsync(IStorageFile file, CancellationToken cancellationToken) {
            var json = await FileIO.ReadTextAsync(file);
            return await InkObjectDeserializer.TryJsonToInkObjectDataSetAsync(json, cancellationToken);
        }

        public async Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(
            long generation,
            long documentId,
            int page,
            DocumentAttachmentLayerType layerType,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> downloadProgress
        ) {
            // Capabilities are checked before any remote work; without attachment support the
            // method returns null at once.
            var capabilities = this._signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported) {
                return null;
            }
            // A generation of zero or below, for example 0, goes to the other overload with false
            // passed through; a positive value such as 5 goes straight to the remote fast-get call
            // with that generation.
            if (generation <= 0) {
                return await this.TryGetFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, false, cancellationToken, downloadProgress);
            }
            return await this._remoteClientService.TryFastGetDocumentAttachmentLayerAsync(this._signedInUser, documentId, page, layerType, generation, cancellationToken, downloadProgress);
        }
    }
}
