/*
 * Rebuilds the thumbnail for one document page and sends it to the remote service. The method
 * fetches the page card first, then the newest extension ink layer for that page. If no ink data
 * set is returned, it stops without rendering or uploading. Otherwise it renders the card's
 * thumbnail layer factories, with the drawn layer replaced by that ink, as a JPEG into a user
 * temporary file, then uploads the file tagged with the ink layer's generation. One
 * TransferProgress wrapper around the caller's progress is shared by every network step.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.UI;
using DravoNia.UI.DX;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IUserContext
    {
        /// <summary>
        /// Renders the page at ThumbnailSize.Medium as a JPEG with its latest extension ink layer
        /// and uploads it. Does nothing when the signed-in user's capabilities lack document
        /// attachment support.
        /// </summary>
        public async Task UpdateDocumentThumbnailAsync(
            CancellationToken cancellationToken,
            long documentId,
            int page,
            IProgress<AmountOfDataTransferred> progress = null)
        {
            var capabilities = _signedInUser.GetCapabilities();
            if (capabilities.IsDocumentAttachmentSupported)
            {
                // The same wrapper is passed to the page fetch, the ink layer lookup, the layer
                // factory build and the upload.
                var transferProgress = new TransferProgress(progress);

                var card = await GetDocumentPageAsync(documentId, cancellationToken, transferProgress, page);

                var thumbnailDataSet =
                    await TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(
                        card.DrawnGadget, documentId, page, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
                // When the lookup yields no data set, nothing is rendered or uploaded.
                if (thumbnailDataSet == null)
                    return;
                // The factory is kept in a variable because its Generation is sent with the upload
                // at the end.
                var inkLayerFactory = new DXInkLayerFactory(thumbnailDataSet);
                // These factories use the ink layer above in place of the card's own drawn layer.
                var layerFactories =
                    await card.GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(
                        _resourceLoader, this, ThumbnailSize.Medium, inkLayerFactory, cancellationToken, transferProgress);

                await
                    Awaitables
                        .Using(() => CreateUserTemporaryFileAsync(".jpg", cancellationToken))
                        .ProcessAsync(async tempFile =>
                        {
                            // The using block closes the stream before the upload starts, so the
                            // whole rendered image is written before the file is sent.
                            using (var stream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite)
                                .AsTask(cancellationToken))
                            {
                                await
                                    DXCardRenderer
                                        .RenderThumbnailToStreamAsync(
                                            new DXImageRendererHost(),
                                            layerFactories,
                                            card.Content.Size,
                                            ThumbnailSize.Medium,
                                            DravoNiaDX.DXImageContainerFormats.Jpeg,
                                            stream,
                                            cancellationToken);
                                // Flushing pushes the rendered JPEG bytes to the file before the
                                // stream is disposed.
                                await stream.FlushAsync().AsTask(cancellationToken);
                            }

                            // The file just written is uploaded along with the generation of the
                            // ink layer used to render it.
                            await
                                _remoteClientService.UpdateDocumentThumbnailAsync(
                                    _signedInUser,
                                    documentId,
                                    page,
                                    inkLayerFactory.Generation,
                                    tempFile.Ref,
                                    cancellationToken,
                                    transferProgress);
                        });
            }
        }
    }
}
