/*
 * Renders a large JPEG thumbnail of one document page and uploads it to the remote service. The
 * page card is fetched first, then its latest extension ink layer, and both feed the layer
 * factories that draw the image. The image is written to a user temporary file, which is then sent
 * together with the ink layer's generation. Every step shares one progress wrapper and one
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Cards.Physical;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
    // 認証済みユーザのセッションで展開されるメソッド等
    /// <summary>
    /// 認証済みユーザのセッション属性 
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region DocumentPageThumbnail methods

        public async Task PutDocumentPageThumbnailAsync(long documentId, int page, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress = null)
        {
            // The thumbnail is skipped silently when the signed-in user's capabilities do not
            // support document attachments, so callers get no error in that case.
            var capabilities = this._signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported)
                return;

            // A single wrapper around the caller's progress is passed to every fetch and to the
            // upload.
            var transferProgress = new TransferProgress(progress);

            // カードの生成
            var card = await this.GetDocumentPageAsync(documentId, page, cancellationToken, transferProgress);

            // SVGインクレイヤーの生成
            var inkLayerDataSet = await this.TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(card.DrawnGadget, documentId, page, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            // With no ink layer data set there is nothing to draw, so no thumbnail is rendered or
            // uploaded.
            if (inkLayerDataSet == null)
                return;

            // This factory is used both for rendering and for its Generation value at upload time.
            var inkLayerFactory = new DXInkLayerFactory(inkLayerDataSet);

            // レイヤーファクトリ
            var layerFactories = await card.GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(this._resourceLoader, this, ThumbnailSize.Large, inkLayerFactory, cancellationToken, transferProgress);

            // 生成したページプレビュー画像の JPEG イメージを一時ファイルに保存する
            // サムネイル生成
            await Awaitables.Using(async () => await this.CreateUserTemporaryFileAsync(".jpg", cancellationToken))
                            .ProcessAsync(async (tempFile) =>
                            {
                                // The stream is disposed before the upload starts.
                                using (var stream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                                {
                                    await DXCardRenderer.RenderThumbnailToStreamAsync(new DXImageRendererHost(), layerFactories, card.Content.Size, ThumbnailSize.Large, DXImageContainerFormats.Jpeg, stream, cancellationToken);
                                    // Flushing before the stream closes makes sure the JPEG bytes
                                    // reach the file before it is uploaded.
                                    await stream.FlushAsync().AsTask(cancellationToken);
                                }

                                // The upload is tagged with the generation of the ink layer that
                                // was rendered.
                                await this._remoteClientService.UpdateDocumentThumbnailAsync(this._signedInUser, documentId, page, inkLayerFactory.Generation, tempFile.Ref, cancellationToken, transferProgress);
                            });
        }

        #endregion
      
    }
}
