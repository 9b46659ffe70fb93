/*
 * Fetches a document annotation thumbnail for one size and frame into a user temporary file and
 * records it in the local database, and renders a card with its ink layer to a PNG that is then
 * uploaded. A download writes its local record in one transaction on the locked connection, so the
 * document row and the thumbnail row commit together. A download that finds the thumbnail also
 * updates the shared thumbnailExtension field.
 */
namespace QuataTix.Logic.Services.Sessions
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;
    using DravoNia.Foundation;
    using DravoNia.UI;
    using DravoNia.UI.DX;
    using DravoNiaDX;
    using QuataTix.Logic.Models;
    using QuataTix.Logic.Models.Cards;
    using QuataTix.Logic.Models.Cards.Imaging;
    using QuataTix.Logic.Models.Submissions;
    using QuataTix.Logic.Services.Local;
    using QuataTix.Logic.Services.Remote;

    public sealed partial class UserContext
        : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns null when the remote has no thumbnail, otherwise the downloaded file after its
        /// record is written and the file moved into the thumbnail folder.
        /// </summary>
        async Task<StorageFile> RunDownloadAsync(QuataTix.Logic.Models.Submissions.SubmittedDocumentInfo document, DravoNia.UI.ThumbnailSize size, uint frameIndex, System.IProgress<DravoNia.Foundation.AmountOfDataTransferred> downloadProgress, System.Threading.CancellationToken cancellationToken)
        {
            // The whole body runs through the static RunDownloadAsync with the same cancellation
            // token.
            return await UserContext.RunDownloadAsync(async () =>
            {
                // The temporary file is the download target, so it exists before the remote call
                // writes into it.
                using (var tempFile = await this.CreateUserTemporaryFileAsync(cancellationToken))
                using (var responseInformation = await this._remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(this._signedInUser, document.Document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, downloadProgress))
                {
                    if (responseInformation == null) // データが見つからなかった。
                    {
                        using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            // The parent document record is ensured first, so the thumbnail record
                            // written next has a document to belong to.
                            await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);

                            // The not-found branch records an empty extension, zero and true; the
                            // found branch passes false instead.
                            await this.EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document.Document, size, frameIndex, string.Empty, 0L, true);

                            await transaction.CommitAsync();
                        }

                        // Null tells the caller there is no file, after the missing thumbnail has
                        // been recorded.
                        return null;
                    }
                    else
                    {
                        string thumbnailExtension;
                        // Only overwrites the shared extension when the header carries one; this
                        // download uses its own extension, empty when the header has none.
                        if (responseInformation.Headers.TryGetExtensionFromContentDisposition(out thumbnailExtension))
                        {
                            // The field keeps the last extension found, so a later download
                            // without one leaves it unchanged.
                            this.thumbnailExtension = thumbnailExtension;
                        }
                        else
                        {
                            thumbnailExtension = string.Empty;
                        }

                        long didgen;
                        // If the header gives no generation, didgen becomes 0, the same value the
                        // not-found branch stores.
                        if (!TryGetDocumentGenerationFromContentDisposition(responseInformation.Headers, out didgen))
                        {
                            didgen = 0L;
                        }

                        using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);

                            await this.EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document.Document, size, frameIndex, thumbnailExtension, didgen, false);
                            // The move happens before the commit, so if it throws, the transaction
                            // is not committed.
                            await this._localDataRepository.MoveToDocumentAnnotationThumbnailFolderAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);

                            await transaction.CommitAsync();
                        }

                        // The file is handed out through Detach rather than returned as the
                        // wrapper that the using block disposes.
                        return tempFile.Detach();
                    }
                }
            }, cancellationToken);
        }

        // 注釈を引いたカードを描画して、一時ファイルにしてしまう。
        async Task<TemporaryFile> CreateCardThumbnailTemporaryFileAsync(QuataTix.Logic.Models.Cards.Imaging.DXInkLayerFactory inkLayerFactory, ICard card, long documentId, int page, TransferProgress transferProgress, CancellationToken cancellationToken)
        {
            // The ".png" extension matches the PNG format the renderer writes below.
            var tempFile = await this.CreateUserTemporaryFileAsync(".png", cancellationToken);
            try
            {
                // The stream is closed before the upload, so the file is no longer held open when
                // it is sent.
                using (var thumbnailStream = await tempFile.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                {
                    // 注釈を引いたカードのサムネイルを取る。
                    await DXCardRenderer.RenderThumbnailToStreamAsync(new DXImageRendererHost(), new[] { inkLayerFactory }, card.Content.Size, ThumbnailSize.Minimum, DXImageContainerFormats.Png, thumbnailStream, cancellationToken);
                    // The flush makes the rendered bytes reach the file before the stream is
                    // disposed and the file uploaded.
                    await thumbnailStream.FlushAsync().AsTask(cancellationToken);
                }

                // The upload is tagged with the ink layer's Generation, and page is used only
                // here, since rendering always uses ThumbnailSize.Minimum.
                await this._remoteClientService.UpdateDocumentAnnotationThumbnailAsync(this._signedInUser, documentId, page, inkLayerFactory.Generation, tempFile.Ref, cancellationToken, transferProgress);

                return tempFile;
            }
            catch
            {
                // On any failure the temporary file is disposed and the exception is rethrown; on
                // success the caller owns it.
                tempFile.Dispose();

                throw;
            }
        }
    }
}
