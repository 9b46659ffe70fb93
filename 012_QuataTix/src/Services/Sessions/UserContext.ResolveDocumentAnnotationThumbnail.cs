using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Imaging;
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
        /// このドキュメント書類のページ注釈層に指定されたフレームインデックスのサムネイルをリモートサーバーから取得します。
        /// </summary>
        /// <remarks>
        /// ダウンロードしたサムネールはキャッシュに保存され、ローカルストレージに保存して、このユーザーコンテキストを終了した後も再利用できるようにします。
        /// </remarks>
        /// <param name="document">サムネイルを参照するドキュメント書類。</param>
        /// <param name="size">参照のヒントとして使用されるサムネイルのサイズ。</param>
        /// <param name="frameIndex">予め生成されたフレームのインデックス。</param>
        /// <param name="downloadProgress">ダウンロード転送進行状況を報告する進行状況トラッカー。</param>
        /// <param name="cancellationToken">操作をキャンセルするキャンセル トークン。</param>
        /// <returns>ダウンロードしたサムネイル画像の一時ファイルを表すストレージ ファイルを返す非同期タスク。</returns>
        public async Task<StorageFile> TryDownloadDocumentAnnotationThumbnailAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync(async () =>
            {
                var thumbnailExtension = string.Empty;

                // The file is created without an extension because the real extension is only
                // known from the response headers.
                using (var tempFile = await this.CreateUserTemporaryFileAsync(string.Empty, cancellationToken))
                {
                    // リモートサーバーにクエリして書類の注釈レイヤーを取得します。
                    using (var res = await _remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(this._signedInUser, document.Document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, downloadProgress))
                    {
                        if (res == null)
                        {
                            // 404 は書類が参照されていないかもしれず、これは有効なケースです。
                            // サムネイルが存在しないことをローカル データベースに記録します。
                            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                // The document row is ensured first because the thumbnail row is
                                // recorded against this document.
                                await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
                                // An empty extension with generation 0 marks that the server has
                                // no thumbnail for this frame; the row is marked not existing,
                                // which keeps later lookups from asking the server again.
                                await this.EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document.Document, size, frameIndex, string.Empty, 0, notExist: true);
                                await transaction.CommitAsync();
                            }
                            return null;
                        }

                        // 最新の注釈レイヤー ID の一時ファイルを削除せずに保持するローカル データベースのトランザクションを作成します。

                        // HTTP 応答から保存ファイルの拡張子を設定します。
                        string extension;
                        // If the header gives no extension, the empty string set above is kept and
                        // the file is stored without one.
                        if (HttpAccessExtension.TryGetExtensionFromContentDisposition(res.Headers, out extension))
                            thumbnailExtension = extension;

                        long generation;
                        // When the header carries no generation, 0 is stored. A later thumbnail
                        // that does report a generation is then compared against 0.
                        if (!TryGetDocumentGenerationFromContentDisposition(res.Headers, out generation))
                            generation = 0;

                        using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            // The document row is ensured again in this new transaction, because
                            // the 404 branch above returned before reaching here.
                            await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
                            await this.EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document.Document, size, frameIndex, thumbnailExtension, generation, notExist: false);
                            // The move runs inside the transaction, so a failed move or commit
                            // leaves no database row pointing to a missing file.
                            await _localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                            await transaction.CommitAsync();
                            // Detach hands the file to the caller so the using block does not
                            // delete it. This runs only after the commit succeeds, so if any
                            // earlier step throws, the temporary file is still cleaned up.
                            return tempFile.Detach();
                        }
                    }
                }
            }, cancellationToken);
        }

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
            var inkLayerFactory = new DXInkLayerFactory(
                InkDatabase.GetFromDocument(documentId),
                page,
                DravoNia.Foundation.Resolver.Resolve<IDXModelRepresenter>(),
                DravoNia.Foundation.Resolver.Resolve<IUserTemporaryFileFactory>());

            try
            {
                 var card = await this.GetDocumentAnnotationAsync(documentId, page, cancellationToken);

                using (var tempFile = await this.CreateUserTemporaryFileAsync(".png", cancellationToken))
                {
                    // Render and upload failures are swallowed, but cancellation during the card
                    // lookup above still reaches the caller.
                    try
                    {
                        using (var stream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                        {
                            // Always renders at the regular size, whatever size callers later ask
                            // for when downloading.
                            await DXCardRenderer.RenderThumbnailToStreamAsync(new DXImageRendererHost(), Enumerable.Repeat(inkLayerFactory, 1), card.Content.Size, ThumbnailSize.Medium, DXImageContainerFormats.Png, stream, cancellationToken);
                            await stream.FlushAsync().AsTask(cancellationToken);
                        }

                        // Uses the generation from the same factory that rendered the image, so
                        // the uploaded thumbnail is tagged with the ink state it was drawn from.
                        await _remoteClientService.UpdateDocumentAnnotationThumbnailAsync(this._signedInUser, documentId, page, inkLayerFactory.Generation, tempFile.Ref, cancellationToken, progress);
                    }
                    catch
                    {   // サムネイルの自動更新失敗時は何もエラーの通知を行いません。
                    }
                }
            }
            finally
            {
                // Disposed in finally because the factory is created before the awaits that can
                // throw.
                inkLayerFactory.Dispose();
            }
        }
    }
}
