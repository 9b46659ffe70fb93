/*
 * Fetches a document's attachment layer snapshot for one page, and runs a background loop that
 * regenerates document thumbnails from queued tickets. The snapshot fetch first ensures the
 * document, then coordinates callers through a sync token keyed by document, snapshot, page and
 * layer type. It then checks the local repository before the remote service. Downloads land in a
 * temporary file that is deserialized and then moved into the repository. The thumbnail loop
 * dequeues tickets, picks the update by layer type and requeues failed tickets, counting attempts
 * in their Tag.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Contacts;
using Windows.Graphics.Imaging;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote;
using Microsoft.Graphics.Canvas;
using Windows.Storage;
using Windows.UI;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns null when the signed-in user lacks attachment support, when the remote service
        /// reports no such snapshot, or when the download fails. Progress from ensuring the
        /// document and from the download both report through one TransferProgress.
        /// </summary>
        public async Task<DravoNiaDX.IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(
            long documentId,
            long snapshotId,
            int page,
            DocumentAttachmentLayerType layerType,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
            {
                return null;
            }

            var compositeProgress = new TransferProgress(progress);
            await EnsureDocumentAsync(documentId, cancellationToken, compositeProgress);
            return await RunDownloadAsync(async () =>
            {
                // Re-checked inside the delegate because it runs only after EnsureDocumentAsync
                // has been awaited, so the earlier check may be stale.
                if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                {
                    return null;
                }

                // Callers asking for the same document, snapshot, page and layer type share a
                // token. Waiting on its semaphore before the local lookup limits how many of them
                // run the check-and-download at once.
                using (var syncToken = _snapshotDocumentAttachmentDownloadSyncContext.GetToken(
                    new DocumentAttachmentLayerSnapshotKey(documentId, snapshotId, page, layerType),
                    compositeProgress,
                    null))
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                {
                    var file = await _localDataRepository.TryGetDocumentLayerSnapshotFileAsync(
                        documentId,
                        snapshotId,
                        page,
                        layerType,
                        cancellationToken);

                    if (file != null)
                    {
                        return await TryDeserializeInkObjectDataSetAsync(file, cancellationToken);
                    }
                    if (!await _remoteClientService.ExistDocumentAttachmentLayerSnapshotAsync(
                        _signedInUser,
                        documentId,
                        snapshotId,
                        page,
                        layerType,
                        cancellationToken))
                    {
                        // When the remote has no snapshot, a local snapshot file is still created
                        // for the key before returning null. This call takes layerType before
                        // page, unlike the lookup and move calls.
                        await _localDataRepository.CreateDocumentAttachmentLayerSnapshotFileAsync(
                             documentId,
                             snapshotId,
                             layerType,
                             page,
                             cancellationToken);
                        return null;
                    }
                    // The temporary file with the .lnlayer extension is owned by the Using wrapper
                    // for the duration of the delegate.
                    return await Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(".lnlayer", cancellationToken))
                        .ProcessAsync(async tempFile =>
                    {
                        if (!await _remoteClientService.TryGetDocumentAttachmentLayerSnapshotAsync(
                            _signedInUser,
                            documentId,
                            snapshotId,
                            page,
                            layerType,
                            tempFile.Ref,
                            cancellationToken,
                            syncToken.Progress))
                        {
                            await _localDataRepository.CreateDocumentAttachmentLayerSnapshotFileAsync(
                                documentId,
                                snapshotId,
                                layerType,
                                page,
                                cancellationToken);
                            return null;
                        }

                        // Deserialization reads the temporary file before the move, so the data
                        // set comes from the downloaded bytes at their temporary path.
                        var inkObjectDataSet = await TryDeserializeInkObjectDataSetAsync(tempFile.Ref, cancellationToken);
                        await _localDataRepository.MoveDocumentAttachmentLayerSnapshotFileToTemporaryAsync(
                            documentId,
                            snapshotId,
                            page,
                            layerType,
                            tempFile.Ref,
                            cancellationToken);
                        // Detach runs after the move so the Using wrapper no longer treats the
                        // moved file as its own temporary file.
                        tempFile.Detach();
                        return inkObjectDataSet;
                    });
                }
            }, cancellationToken);
        }

        private async Task RunDocumentThumbnailUpdaterAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // A null ticket skips the inner loop, and the outer loop checks cancellation
                // again.
                var ticket = await _documentThumbnailUpdateKeyedQueue.TryDequeueAsync(cancellationToken);
                while (ticket != null)
                {
                    try
                    {
                        // Only extension and annotation layers trigger work; any other layer type
                        // falls through and is treated as done.
                        switch (ticket.Key.LayerType)
                        {
                            case DocumentAttachmentLayerType.ExtensionLayer:
                                await UpdateDocumentThumbnailAsync(
                                cancellationToken,
                                ticket.Key.Document,
                                ticket.Key.Page,
                                new Progress<AmountOfDataTransferred>());
                                break;

                            case DocumentAttachmentLayerType.AnnotationLayer:
                                await UpdateDocumentAnnotationThumbnailAsync(
                                ticket.Key.Document,
                                ticket.Key.Page,
                                cancellationToken,
                                new Progress<AmountOfDataTransferred>());
                                break;
                        }
                        // Success leaves the inner loop without requeueing the ticket.
                        break;
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is rethrown, ending the updater instead of counting as a
                        // failed attempt.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Example: a ticket whose Tag starts at 0 gets three attempts. Failures at
                        // Tag 0 and 1 are logged and requeued, and the failure at Tag 2 goes to
                        // the exception handler and the ticket is dropped.
                        if (ticket.Tag > 1)
                        {
                            _exceptionHandlingService.HandleException(ex);
                            break;
                        }
                        else
                        {
                            Log.Error(ex);
                        }
                    }

                    ticket.Tag++;
                    await _documentThumbnailUpdateKeyedQueue.EnqueueAsync(ticket, cancellationToken);
                    // Clearing the ticket ends the inner loop, and a later dequeue picks the
                    // requeued ticket up again.
                    ticket = null;
                }
            }
        }
    }
}
