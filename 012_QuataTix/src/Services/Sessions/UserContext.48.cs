using System;
using System.Threading;

using System.Linq.Expressions;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Security.Authentication.Web.Core;
using Windows.Storage;

using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;

using DravoNia.Foundation;
using System.Runtime.InteropServices.WindowsRuntime;

using DravoNia.UI;
using DravoNiaDX;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        //------------------------------
        //
        // PUBLIC METHODS
        //
        //------------------------------

        public async Task PopulateDocumentPageThumbnailAsync(long documentId, int page, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Nothing is rendered or downloaded when the server does not support document
            // attachments.
            ServerCapabilities capabilities = _signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported) return;

            // A single progress adapter is shared by the page fetch and the ink layer fetch, so
            // both transfers report through the caller's progress.
            TransferProgress transferProgress = new TransferProgress(progress);

            var card = await GetDocumentPageAsync(documentId, page, cancellationToken, transferProgress);

            IInkObjectDataSet dataSet = await TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(card.AnnotationGadget, documentId, page, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
            // With no annotation ink there is nothing to draw over the page, so no thumbnail is
            // produced.
            if (dataSet == null) return;

            InkLayerFactory inkLayerFactory = new DXInkLayerFactory(dataSet);

            // The render goes to a temporary png file that is disposed once the callback finishes,
            // so the callback must finish with the file before it returns.
            await Awaitables.Using(() => CreateTemporaryFileAsync("png"))
                .ProcessAsync(async tempFile =>
                    {
                        var document = await GetDocumentAsync(documentId, cancellationToken).ConfigureAwait(false);
                        await DocumentAnnotationLayerAppearanceManager.RenderDocumentThumbnailAsync(_documentResolveService, card, document.ToImageSource(), inkLayerFactory, UseAccurateInking(), ThumbnailSize.Small, tempFile.Path, cancellationToken).ConfigureAwait(false);
                        // The extension is set from the rendered temporary file for this page of
                        // the document.
                        ImageFileSerializer.SetThumbnailExtension(tempFile, (document as RemoteDocument), page);
                    });
        }

        /// <summary>
        /// Returns the cached snapshot thumbnail when one is recorded and its file exists,
        /// otherwise renders it again. Returns null when attachments are unsupported or the
        /// snapshot is recorded as having no thumbnail.
        /// </summary>
        async Task<StorageFile> GetDocumentAttachmentSnapshotThumbnail(QuataTix.Models.Documents.Document document, long snapshotId, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported) return null;

            var key = new ThumbnailSnapshotKey(document.LocalId, snapshotId, size, frameIndex);
            // The token is keyed by document, snapshot, size and frame, so concurrent requests for
            // the same thumbnail wait here and only one of them renders or downloads it.
            using (var syncToken = _documentSnapshotAnnotationThumbnailDownloadSyncContext.GetToken(key, downloadProgress, null))
            using (await syncToken.Semaphore.WaitAsync(cancellationToken))
            {
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    // Frame index and size are compared as int because the stored columns are
                    // integers.
                    var ss = await connection.Connection.FindAsync<LocalDocumentSnapshotAnnotationThumbnail>(entry => entry.LocalDocumentId == document.LocalId && entry.SnapshotId == snapshotId && entry.FrameIndex == (int)frameIndex && (int)entry.ThumbnailSize == (int)size);
                    if (ss != null)
                    {
                        // A record marked NotExist is a cached negative result, and it returns
                        // null without any render attempt.
                        if (ss.NotExist)
                        {
                            return null;
                        }
                        else
                        {
                            StorageFile file = await _localDataRepository.TryGetServerTemporaryAnnotationThumbnailFileAsync(document, snapshotId, ss.Extension, size, frameIndex, cancellationToken);
                            if (file != null)
                            {
                                using (SQLiteTransaction transaction = await connection.BeginTransactionAsync())
                                {
                                    // Ensures the local document record exists for a cached file
                                    // that is being reused.
                                    await EnsureLocalDocumentAsync(connection.Connection, document);
                                    await transaction.CommitAsync();
                                }
                                return file;
                            }
                            else
                            {
                                // The record points to a file that is gone, so the stale row is
                                // deleted and the code falls through to regenerate the thumbnail.
                                using (SQLiteTransaction transaction = await connection.BeginTransactionAsync())
                                {
                                    await connection.Connection.DeleteAsync<LocalDocumentSnapshotAnnotationThumbnail>(ss.LocalId);
                                    await transaction.CommitAsync();
                                }
                            }
                        }
                    }
                }

                // This stays empty when there is no ink or no attachment support, and the lookup
                // below then uses an empty extension.
                string thumbnailExtension = string.Empty;

                return await Awaitables.Using(() => CreateTemporaryFileAsync("png")).ProcessAsync(
                    async tempFile =>
                        {
                            // Capabilities are read again because they may have changed while
                            // waiting for the semaphore and the database.
                            ServerCapabilities capabilities = _signedInUser.GetCapabilities();

                            if (capabilities.IsDocumentAttachmentSupported)
                            {
                                var card = await GetDocumentSnapshotPageAsync(document.LocalId, snapshotId, (int)frameIndex, cancellationToken);

                                IInkObjectDataSet dataSet = await TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(card.AnnotationGadget, document.LocalId, (int)frameIndex, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, downloadProgress);
                                if (dataSet != null)
                                {
                                    InkLayerFactory inkLayerFactory = new DXInkLayerFactory(dataSet);

                                    await DocumentAnnotationLayerAppearanceManager.RenderDocumentThumbnailAsync(_documentResolveService, card, document.ToImageSource(), inkLayerFactory, UseAccurateInking(), size, tempFile.Path, cancellationToken).ConfigureAwait(false);
                                    thumbnailExtension = ImageFileSerializer.GetThumbnailExtension(tempFile, document as RemoteDocument, (int)frameIndex);
                                }
                            }

                            // The rendered result is fetched back through the repository by
                            // extension, and nothing is returned when it cannot be found there.
                            var file = await _localDataRepository.TryGetServerTemporaryAnnotationThumbnailFileAsync(document, snapshotId, thumbnailExtension, size, frameIndex, cancellationToken).ConfigureAwait(false);
                            if (file != null)
                            {
                                // The database lock is taken again here because the earlier lock
                                // was released before rendering began.
                                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                                using (SQLiteTransaction transaction = await connection.BeginTransactionAsync())
                                {
                                    await EnsureLocalDocumentAsync(connection.Connection, document).ConfigureAwait(false);
                                    await transaction.CommitAsync();
                                }
                                return file;
                            }
                            return null;
                        });
            }
        }
    }
}
