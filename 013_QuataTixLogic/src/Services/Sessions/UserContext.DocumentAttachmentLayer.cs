/*
 * Moves per-page document attachment layers between the signed-in user's remote service and local
 * storage. Pushing uploads a layer, and the fullset read compares the server's layer generation
 * with a local cache, downloading only when they differ, one caller at a time per layer key. The
 * transient read fetches a server layer and, when a drawn gadget has a file, merges it over that
 * file's base ink data. Push and fullset read first check the user's capabilities and return
 * nothing or null when attachments aren't supported.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Serializing;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            var user = this._signedInUser;

            var capabilities = user.GetCapabilities();
            // An account without attachment support makes the push a silent no-op rather than an
            // error.
            if (!capabilities.IsDocumentAttachmentSupported) return;

            await this._remoteClientService.PushDocumentAttachmentLayerAsync(user, documentId, page, targetLayer, dataSet, cancellationToken, uploadProgress);
        }

        public async Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var capabilities = this._signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported) return null;

            var compositeProgress = new TransferProgress(downloadProgress);
            // The document must be available before its layers are read, and this step reports
            // into the same progress object as the layer download.
            await this.EnsureDocumentAsync(documentId, cancellationToken, compositeProgress);

            // Immutable layers take a separate path that skips the generation check and the
            // per-layer lock below.
            if (isImmutable)
            {
                return await this.TryGetImmutableFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, cancellationToken, compositeProgress);
            }

            return await RunDownloadAsync<IInkObjectDataSet>(async () =>
            {
                if (!this._signedInUser.GetCapabilities().IsDocumentAttachmentSupported) return null;

                // The token is keyed by document, page and layer, so holding its semaphore
                // serializes concurrent downloads of the same layer while other layers proceed;
                // both usings release in reverse order.
                using (var syncToken = this._documentAttachmentDownloadSyncContext.GetToken(new DocumentAttachmentLayerKey(documentId, page, layerType), compositeProgress, null))
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                {
                    var serverGeneration = await this.TryGetDocumentAttachmentLayerGenerationAsync(documentId, page, layerType, cancellationToken);
                    // Generation rules: null means the server gave no answer, so the cache is used
                    // even if it is null; zero or less means no layer exists; otherwise a cache
                    // with generation 5 against server 5 is returned, while cache 4 against server
                    // 5 falls through to a download.
                    if (serverGeneration != null && serverGeneration <= 0L) return null;

                    var cache = await this.TryGetDocumentAttachmentLayerCacheDataAsync(documentId, page, layerType, cancellationToken);
                    if (serverGeneration == null)
                    {
                        return cache;
                    }
                    else if (cache != null && serverGeneration == cache.Generation)
                    {
                        return cache;
                    }

                    // The layer is downloaded into a temporary file, deserialized from it, then
                    // moved into the layer folder as the new cache; if the download fails the
                    // temporary file is disposed.
                    return await Awaitables.Using<TemporaryFile>(async () => await this._localDataRepository.CreateUserTemporaryFileAsync(".lnlayer", cancellationToken)).ProcessAsync<IInkObjectDataSet>(async tempFile =>
                    {
                        var isSuccess = await this._remoteClientService.TryGetDocumentAttachmentLayerAsync(this._signedInUser, documentId, page, layerType, tempFile.Ref, cancellationToken, syncToken.Progress);
                        if (!isSuccess) return null;

                        var data = await this.TryDeserializeInkObjectDataSetAsync(tempFile.Ref, cancellationToken);
                        await this._localDataRepository.MoveToDocumentAttachmentLayerFolderAsync(documentId, page, layerType, tempFile.Ref, cancellationToken);
                        // Detach keeps disposal of the temporary file from removing the file that
                        // was just moved into the cache folder.
                        tempFile.Detach();
                        return data;
                    });
                }
            }, cancellationToken);
        }

        public async Task<IInkObjectDataSet> TryGetTransientDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, DrawnGadget drawnGadget, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var transferProgress = new TransferProgress(downloadProgress);
            var server = await this.TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, 0L, cancellationToken, transferProgress);

            if (server == null) return null;
            // A layer flagged IgnoreBase stands alone and is returned without combining it with
            // any base.
            if (server.IgnoreBase) return server;

            // Without a drawn file there is no base to merge, so the server layer is returned
            // unchanged.
            if (drawnGadget?.DrawnFile == null) return server;

            var contentFile = await this.GetAssetFileAsync(drawnGadget.DrawnFile.Asset, cancellationToken, transferProgress);

            using (var source = await contentFile.OpenReadAsync().AsTask(cancellationToken))
            {
                var baseData = await InkObjectDeserializer.DeserializeAsync(source, cancellationToken);
                // The result holds the base's trimmed contents at the base size, with the server
                // layer merged on top.
                var data = new EditableInkObjectDataSet();
                data.AttachBase(baseData.Size, baseData.TrimContents());
                data.Marge(server);
                return data;
            }
        }
    }
}
