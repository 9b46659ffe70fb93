/*
 * Renders a document page's annotation layer to a PNG thumbnail in a temporary file and uploads it
 * to the remote service. The page card supplies the canvas size and the annotation layer supplies
 * the ink. A missing layer ends the call early, and any error while rendering or uploading is
 * swallowed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Documents;
using QuataTix.Models.Local;
using QuataTix.Models.Submissions;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using DravoNia.UI.DX;
using DravoNiaPdf;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext
    {

        /// <summary>
        /// ドキュメント書類のページ注釈層のサムネールを生成し、リモートサーバーにアップロードします。
        /// </summary>
        /// <param name="documentId">このミドルウェア内での書類書類の識別子。</param>
        /// <param name="page">ページ番号。</param>
        /// <param name="progress">アップロード サムネイル用の転送進行状況を報告する進行状況トラッカー。</param>
        /// <param name="cancellationToken">操作を取り消すキャンセル トークン。</param>
        /// <returns>操作を表す非同期タスク。</returns>
        public async Task CreateDocumentAnnotationThumbnailAsync(long documentId, int page, IProgress<AmountOfDataTransferred> progress, CancellationToken cancellationToken)
        {
            // Only the card's content size is used below, as the size the ink is drawn against.
            var card = await GetDocumentPageAsync(documentId, cancellationToken, progress, page);
            // The page's current annotation layer; with none there is nothing to draw.
            var dataSet = await TryGetDocumentAttachmentLayerAsync(documentId, page, DocumentAttachmentLayerType.AnnotationLayer, 0L, cancellationToken, progress);
            // With no layer, no temporary file is created and nothing is uploaded.
            if (dataSet == null)
            {
                return;
            }
            // The same factory feeds the renderer and supplies the generation sent with the
            // upload, so the thumbnail is tagged with the layer version it was drawn from.
            var inkLayerFactory = new DXInkLayerFactory(dataSet);

            // The ".png" extension matches the Png container format the renderer writes.
            await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(".png", cancellationToken)).ProcessAsync(async tempFile =>
            {
                try
                {
                    // The stream is disposed at the end of this block, before the upload reads the
                    // file.
                    using (var stream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                    {
                        // Only the annotation layer is drawn, wrapped as a one-item sequence.
                        await DXCardRenderer.RenderThumbnailToStreamAsync(new DXImageRendererHost(), Enumerable.Repeat(inkLayerFactory, 1), card.Content.Size, ThumbnailSize.Medium, DXImageContainerFormats.Png, stream, cancellationToken);
                        // Flushing makes the rendered bytes reach the file before the stream
                        // closes.
                        await stream.FlushAsync().AsTask(cancellationToken);
                    }

                    await _remoteClientService.UpdateDocumentAnnotationThumbnailAsync(this._signedInUser, documentId, page, inkLayerFactory.Generation, tempFile.Ref, cancellationToken, progress);
                }
                catch
                {   // サムネイルの自動更新失敗時は何もエラーの通知を行いません。
                }
            });
        }
    }
}
