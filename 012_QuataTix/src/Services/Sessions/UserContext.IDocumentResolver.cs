/*
 * Loads one ink attachment layer for a document page inside RunDownloadAsync, using the locally
 * stored layer file when there is one and contacting the remote service only when there is not.
 * Requests share a sync token keyed by document, page and layer type, and its semaphore is held
 * across the local lookup, the generation query and the download into a temporary file.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Documents;
using Windows.Storage;
using System.Diagnostics;
using DravoNiaDX;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns null when the signed-in user's capabilities do not support attachments, when the
        /// server has no layer, or when the download fails.
        /// </summary>
        async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync<IInkObjectDataSet>(async () =>
            {
                if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                {
                    return null;
                }

                // The caller's progress is registered with the token for this key, and the
                // download itself reports through syncToken.Progress.
                var syncToken = _documentAttachmentDownloadSyncContext.GetToken(new DocumentAttachmentLayerKey(documentId, page, layerType), downloadProgress);

                Debug.Assert(syncToken != null);
                using (syncToken)
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                {
                    var attacheFile = await _localDataRepository.TryGetDocumentAttachmentLayerFileAsync(documentId, page, layerType, cancellationToken);
                    if (attacheFile != null)
                    {
                        return await TryDeserializeInkObjectDataSetAsync(attacheFile, cancellationToken);
                    }
                    var generation = await _remoteClientService.GetDocumentAttachmentLayerGenerationAsync(_signedInUser, documentId, page, layerType, cancellationToken);
                    // For example, a generation of 0 means no download is attempted: the local
                    // layer file is created and null is returned.
                    if (generation <= 0)
                    {
                        // サーバ上にもデータがないときは、添付データを作って返す
                        await _localDataRepository.CreateDocumentAttachmentLayerFileAsync(documentId, page, layerType, cancellationToken);
                        return null;
                    }
                    return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(".lnlayer", cancellationToken)).ProcessAsync(async tempFile =>
                    {
                        var succeeded = await _remoteClientService.TryGetDocumentAttachmentLayerAsync(_signedInUser, documentId, page, layerType, tempFile.Ref, cancellationToken, syncToken.Progress);
                        // A failed download is handled like a layer missing from the server: a
                        // local layer file is created and null is returned.
                        if (!succeeded)
                        {
                            await _localDataRepository.CreateDocumentAttachmentLayerFileAsync(documentId, page, layerType, cancellationToken);
                            return null;
                        }
                        // The temporary file is read here, before it is moved to the repository
                        // and detached from the Using scope.
                        var dataSet = await TryDeserializeInkObjectDataSetAsync(tempFile.Ref, cancellationToken);
                        await _localDataRepository.MoveDocumentAttachmentLayerFileToTemporaryAsync(documentId, page, layerType, tempFile.Ref, cancellationToken);
                        tempFile.Detach();
                        return dataSet;
                    });
                }
            }, cancellationToken);
        }
    }
}
