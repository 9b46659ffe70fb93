/*
 * Builds a JPEG-named thumbnail of one document page and hands its upload to a background task.
 * There are two paths, one for the user thumbnail and one for the system thumbnail. The user path
 * runs only when the signed-in user's capabilities support document attachments. It draws the
 * latest annotation ink layer onto a base thumbnail image, and it produces nothing when no such
 * layer exists. The system path renders a low-resolution thumbnail from a card supplied by the
 * card loader, and it produces nothing when that card is null. Both paths write the encoded image
 * to a temporary file and copy it to a second temporary file. They then register a task that
 * uploads that copy through the per-document update sync context and deletes the copy afterwards.
 * The returned task completes once the upload is registered, not when the upload finishes.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Activation;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Collections;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Directories;
using QuataTix.Logic.Models.Extensions;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Entities;
using QuataTix.Logic.Models.Security;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions.SignOut;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// サインイン ユーザのコンテキスト
    /// </summary>
    public sealed partial class UserContext :
        IUserContext
    {
        #region IDocumentPublisher

        /// <summary>
        /// ユーザのサムネイルを用意します。
        /// </summary>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <param name="progress">進行状況通知を受け取るオブジェクト</param>
        /// <param name="documentId">ドキュメント サーバ ID</param>
        /// <param name="page">ページ番号</param>
        /// <returns>非同期操作</returns>
        public Task PublishDocumentUserThumbnailAsync(
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress,
            long documentId,
            int page)
        {
            // The method is not async and returns the core's task unchanged. Because the core is
            // async, its exceptions surface through that task rather than being thrown here.
            return PublishDocumentUserThumbnailAsyncCore(
                cancellationToken, progress, documentId, page);
        }

        /// <summary>
        /// ユーザのサムネイルを用意します。
        /// </summary>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <param name="progress">進行状況通知を受け取るオブジェクト</param>
        /// <param name="documentId">ドキュメント サーバ ID</param>
        /// <param name="page">ページ番号</param>
        /// <returns>非同期操作</returns>
        private async Task PublishDocumentUserThumbnailAsyncCore(
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress,
            long documentId,
            int page)
        {
            // Capabilities are checked before anything is loaded. If attachments are unsupported,
            // the task completes at once with no download and no temporary file.
            var usingCapability = _signedInUser.GetCapabilities();
            if (!usingCapability.IsDocumentAttachmentSupported)
            {
                // ドキュメント付属ファイルが非対応。
                // サムネイルはサーバが用意する。
                return;
            }

            // One TransferProgress wraps the caller's progress. The page fetch, the ink layer
            // fetch and the base image fetch all share it.
            var transferProgress = new TransferProgress(progress);

            // The card serves two purposes. Its AnnotationGadget selects the ink layer data, and
            // the card itself is the drawing target passed to CreateNewInkLayerAsync.
            var card = await GetDocumentPageAsync(documentId, page, cancellationToken, transferProgress);
            // The query asks only for the annotation layer type. A null result means the thumbnail
            // has nothing to draw, and the method ends without creating a temporary file.
            var inkLayerDataSet = await TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(
                card.AnnotationGadget,
                documentId,
                page,
                DocumentAttachmentLayerType.AnnotationLayer,
                cancellationToken, 
                transferProgress);
            if (inkLayerDataSet != null)
            {
                // The factory is built from the fetched layer data. It supplies both the image
                // format ID used for encoding and the step that draws the ink.
                var inkLayerFactory = new DXInkLayerFactory(inkLayerDataSet);
                // The first lambda only creates the temporary file. All writing happens in the
                // ProcessAsync callback, which receives that file.
                await Awaitables.Using(
                    async () =>
                    {
                        //
                        // 一旦、一時ファイルに保存する。
                        //

                        var imageFileExtension = ".jpg";
                        // The file name's extension is fixed here. It is chosen independently of
                        // the format ID read later for encoding.
                        var filePath = PathEx.GetRandomTempFilePath(imageFileExtension);
                        var file = await StorageFile.GetFileFromPathAsync(filePath);
                        // TemporaryFile owns the temp file for the scope of Awaitables.Using. The
                        // upload registered below reads its own copy after this step returns.
                        return new TemporaryFile(file);
                    })
                    .ProcessAsync(async tempFile =>
                    {
                        // The format ID is read once. The same value is used to encode the image
                        // and, lowercased, is passed with the upload, so the two always agree.
                        var localImageFormatId = inkLayerFactory.ImageFormatIdForThumbnail;

                        //
                        // サムネイルを作り、一時ファイルに保存する。
                        //

                        var cardLoader = GetService<ICardLoader>();
                        // The base image is converted to 32-bit RGBA and disposed when this block
                        // ends. All drawing and encoding must happen inside the block.
                        using (var thumbnailBmpImage = (await cardLoader.GetPublishingThumbnailImageFormatAsync(_signedInUser.GetCapabilities(), cancellationToken, transferProgress)).ToRgba32bppImage())
                        {
                            // The ink is drawn before the image is saved. Saving first would
                            // encode the base image without the annotations.
                            await inkLayerFactory.CreateNewInkLayerAsync(card, thumbnailBmpImage);
                            // Quality 100.0 is passed to the encoder. The encoded stream and the
                            // file stream are both disposed after the copy.
                            using (var thumbnailStream = await thumbnailBmpImage.SaveAsStreamAsync(localImageFormatId, 100.0, cancellationToken))
                            using (var tempFileStream = await tempFile.File.OpenStreamForWriteAsync())
                            {
                                // The whole encoded stream is copied from its current position
                                // into the temporary file.
                                await thumbnailStream.CopyToAsync(tempFileStream);
                                // Flushing before the write stream closes makes the bytes present
                                // in the file before it is copied below.
                                await tempFileStream.FlushAsync();
                            }
                        }

                        // A second temporary path receives the copy. The background task deletes
                        // this copy, never the TemporaryFile itself.
                        var uploadFile = await StorageFile.GetFileFromPathAsync(PathEx.GetRandomTempFilePath(".jpg"));
                        // CopyAndReplaceAsync overwrites the contents of the target file with the
                        // contents of the temporary file.
                        await tempFile.File.CopyAndReplaceAsync(uploadFile);

                        // ドキュメントのサムネイルを非同期にアップロードする。
                        GetService<IConcurrentTaskManagementService>()
                            .RegisterTask(async () =>
                            {
                                // The try covers only the upload work. The finally below runs
                                // whether the upload succeeds, throws or is cancelled.
                                try
                                {
                                    // The work is keyed by DocumentKey(documentId). Updates for
                                    // the same document are routed through the same sync context,
                                    // and the callback receives the context's own cancellation
                                    // token rather than the caller's.
                                    await _documentUpdateSyncContext.ProcessAsync(
                                        new DocumentKey(documentId),
                                        async cancellationToken3 =>
                                        {
                                            // progress3 is always null here. The ?? below
                                            // therefore always passes Progress.Default, and the
                                            // background upload reports nothing to the original
                                            // caller.
                                            IProgress<AmountOfDataTransferred> progress3 = null;
                                            // The user-thumbnail endpoint receives the lowercased
                                            // format ID and the copied file.
                                            await _signedInUser.UpdateDocumentUserThumbnailAsync(
                                                cancellationToken3,
                                                progress3 ?? Progress.Default<AmountOfDataTransferred>(),
                                                documentId,
                                                localImageFormatId.ToLowerInvariant(),
                                                uploadFile,
                                                true);
                                        },
                                        progress3 => null,
                                        Mixin.Break<AmountOfDataTransferred>(),
                                        () => { });
                                }
                                finally
                                {
                                    // Deleting in finally removes the upload copy on every
                                    // outcome. If this delete throws, its exception replaces any
                                    // exception from the upload.
                                    await uploadFile.DeleteAsync();
                                }
                            });
                    });
            }
        }

        /// <summary>
        /// ドキュメントのサムネイルを用意します。
        /// </summary>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <param name="progress">進行状況通知を受け取るオブジェクト</param>
        /// <param name="documentId">ドキュメント サーバ ID</param>
        /// <param name="page">ページ番号</param>
        /// <returns>非同期操作</returns>
        public Task PublishDocumentSystemThumbnailAsync(
            CancellationToken cancellationToken, 
            IProgress<AmountOfDataTransferred> progress,
            long documentId, 
            int page)
        {
            // This forwards to the core like the user variant, except that no capability check
            // happens before the core runs.
            return PublishDocumentSystemThumbnailAsyncCore(
                cancellationToken, progress, documentId, page);
        }

        /// <summary>
        /// ドキュメントのサムネイルを用意します。
        /// </summary>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <param name="progress">進行状況通知を受け取るオブジェクト</param>
        /// <param name="documentId">ドキュメント サーバ ID</param>
        /// <param name="page">ページ番号</param>
        /// <returns>非同期操作</returns>
        private async Task PublishDocumentSystemThumbnailAsyncCore(
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress,
            long documentId,
            int page)
        {
            // The wrapper shares the caller's progress with the card fetch.
            var transferProgress = new TransferProgress(progress);

            var cardLoader = GetService<ICardLoader>();
            var usingCapability = _signedInUser.GetCapabilities();
            // The card loader decides which card represents the page, given the current
            // capabilities. A null card ends the method without creating a temporary file or
            // registering an upload.
            var card = await cardLoader.GetPublishingThumbnailCardAsync(
                documentId,
                page,
                usingCapability,
                cancellationToken,
                transferProgress);

            if (card != null)
            {
                await Awaitables.Using(
                    async () =>
                    {
                        //
                        // 一旦、一時ファイルに保存する。
                        //

                        var imageFileExtension = ".jpg";
                        var filePath = PathEx.GetRandomTempFilePath(imageFileExtension);
                        var file = await StorageFile.GetFileFromPathAsync(filePath);
                        return new TemporaryFile(file);
                    })
                    .ProcessAsync(async tempFile =>
                    {
                        // The format ID comes from the card's IImageFormatIdService, not from an
                        // ink layer factory. It drives both the encoding and the uploaded format
                        // name.
                        var localImageFormatId = card.GetService<IImageFormatIdService>().ImageFormatIdForThumbnail;

                        //
                        // サムネイルを作り、一時ファイルに保存する。
                        //

                        using (var thumbnailStream = await card.ToLowResolutionThumbnailAsync(localImageFormatId, 100.0, cancellationToken))
                        using (var tempFileStream = await tempFile.File.OpenStreamForWriteAsync())
                        {
                            // The low-resolution thumbnail stream is copied into the temporary
                            // file, as in the user path.
                            await thumbnailStream.CopyToAsync(tempFileStream);
                            // Flushing before disposal makes the data present in the file before
                            // the copy.
                            await tempFileStream.FlushAsync();
                        }

                        // An independent copy is made for the background task, which deletes it
                        // after uploading.
                        var uploadFile = await StorageFile.GetFileFromPathAsync(PathEx.GetRandomTempFilePath(".jpg"));
                        // The target file's contents are replaced with the freshly written
                        // thumbnail.
                        await tempFile.File.CopyAndReplaceAsync(uploadFile);

                        // ドキュメントのサムネイルを非同期にアップロードする。
                        GetService<IConcurrentTaskManagementService>()
                            .RegisterTask(async () =>
                            {
                                // The try surrounds only the upload, so cleanup in finally still
                                // runs after a failure or cancellation.
                                try
                                {
                                    // The same per-document keying as the user path applies, so
                                    // system and user thumbnail uploads for one document go
                                    // through the same DocumentKey.
                                    await _documentUpdateSyncContext.ProcessAsync(
                                        new DocumentKey(documentId),
                                        async cancellationToken3 =>
                                        {
                                            // progress3 is always null, so Progress.Default is
                                            // always used and the caller sees no progress from
                                            // this upload.
                                            IProgress<AmountOfDataTransferred> progress3 = null;
                                            // This path calls the document-thumbnail endpoint,
                                            // where the user path calls the user-thumbnail
                                            // endpoint. The arguments are otherwise the same.
                                            await _signedInUser.UpdateDocumentThumbnailAsync(
                                                cancellationToken3,
                                                progress3 ?? Progress.Default<AmountOfDataTransferred>(),
                                                documentId,
                                                localImageFormatId.ToLowerInvariant(),
                                                uploadFile,
                                                true);
                                        },
                                        progress3 => null,
                                        Mixin.Break<AmountOfDataTransferred>(),
                                        () => { });
                                }
                                finally
                                {
                                    // The copied upload file is removed whatever the upload's
                                    // outcome.
                                    await uploadFile.DeleteAsync();
                                }
                            });
                    });
            }
        }

        #endregion
    }
}
