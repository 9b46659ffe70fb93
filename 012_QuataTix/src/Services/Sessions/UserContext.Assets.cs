using Bing.Maps;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using DravoNia.Foundation;
using DravoNia.UI;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using ThumbnailTuple = System.Tuple<Windows.Storage.StorageFile, long>;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
        #region ドキュメントサムネイル
        /// <summary>
        /// <para>指定されたドキュメントのキャッシュから指定されたサイズ、フレーム番号のサムネイル画像ファイルを取得する。サムネイルが存在しない場合はnullを返す。</para>
        /// </summary>
        /// <param name="document">検索対象のドキュメント。</param>
        /// <param name="size">検索対象のサムネイルサイズ。</param>
        /// <param name="frameIndex">検索対象のフレーム番号。</param>
        /// <returns>指定されたドキュメントのサムネイル画像ファイルおよび世代のタプル。サムネイル画像が存在しない場合はnull。</returns>
        [DebuggerStepThrough]
        private async Task<ThumbnailTuple> TryGetDocumentThumbnailFileCacheAsync(Document document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            using (var db = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // The row is matched on local document id, frame index and size; the connection
                // stays locked for the whole lookup so the row cannot change between the check and
                // the delete below.
                var stored = await db.Connection.FindAsync<LocalDocumentThumbnail>(entry => entry.LocalDocumentId == document.LocalId && entry.FrameIndex == (int)frameIndex && entry.ThumbnailSize == size);
                if (stored is null)
                {
                    return null;
                }

                // The file name depends on the stored extension, so the row must be read before
                // the file can be located.
                var file = await _localDataRepository.TryGetDocumentThumbnailFileAsync(document, stored.Extension, size, frameIndex, cancellationToken);
                if (file is null)
                {
                    // A row whose image file no longer exists is removed, so the next call sees no
                    // cache entry and downloads the thumbnail again.
                    using (var transaction = await db.BeginTransactionAsync())
                    {
                        await db.Connection.DeleteAsync<LocalDocumentThumbnail>(stored.LocalId);
                        await transaction.CommitAsync();
                    }

                    return null;
                }

                using (var transaction = await db.BeginTransactionAsync())
                {
                    // The thumbnail is returned only after the owning document row is ensured in
                    // the same transaction.
                    await EnsureLocalDocumentAsync(db.Connection, document);
                    await transaction.CommitAsync();

                    // Item2 is the stored generation of the thumbnail, returned with the file.
                    return Tuple.Create(file, stored.Generation);
                }
            }
        }

        /// <summary>
        /// ドキュメントのサムネイルをダウンロードして、ローカルのキャッシュに反映します。
        /// </summary>
        [
            DebuggerStepThrough
        ]
        private async Task<StorageFile> DownloadDocumentThumbnailAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // The token is keyed by document, size and frame, so only one download for the same
            // thumbnail runs at a time while downloads of other thumbnails proceed.
            using (var syncToken = _documentThumbnailDownloadSyncContext.GetToken(key: new ThumbnailKey(document.LocalId, size, frameIndex), progress: downloadProgress, argumentFactory: null))
            using (await ConcurrentRestrictor.WaitAsync(semaphore: syncToken.Semaphore, cancellationToken: cancellationToken))
            {
                // A caller that waited on the semaphore may find the thumbnail already saved by
                // the previous holder and return it without downloading again.
                var cache = await TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                if (cache != null)
                {
                    return cache.Item1;
                }

                var thumbnailExtension = String.Empty;
                // The downloaded image goes to a temporary file that is released when this block
                // finishes.
                return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
                    .ProcessAsync<StorageFile>(async (tempFile) =>
                {
                    using
                    (
                        var responseInfo = await _remoteDataRepository.DownloadFileAsync(path: $"/userdata/{document.Cover.Id}", destination: tempFile, downloadProgress: null, cancellationToken: cancellationToken)
                    )
                    using (var tempFileStream = await tempFile.OpenForReadAsync())
                    {
                        // With an empty extension the decoder falls back to the JPEG decoder id;
                        // the PNG id is used only if that id is null.
                        var source = await BitmapDecoder.CreateAsync(
                            stream: tempFileStream,
                            decoderId: Imaging.Pages.IsSupportedFileExtension(thumbnailExtension)
                            ? Imaging.Pages.GetCanvasDecoderIds(thumbnailExtension)
                            : (BitmapDecoder.JpegDecoderId as Guid?) ?? BitmapDecoder.PngDecoderId);
                        using
                        (
                            var converted = await
                                Imaging.Pages.ConvertToThumbnailAsync(bitmap: source, thumbnailSize: size.ToInt32())
                        )
                        using (var convertedStream = converted.AsStream().AsInputStream())
                        {
                            // サムネイルをローカルの一時ファイルキャッシュに保存します。
                            await UpdateDocumentThumbnailCacheAsync(document, convertedStream.AsStreamForRead(), frameIndex, size, cancellationToken);
                        }
                    }

                    // The result is read back through the cache lookup, so the caller gets the
                    // file recorded in the database, or null if it could not be found.
                    return
                    (
                        await TryGetDocumentThumbnailFileCacheAsync(document: document, size: size, frameIndex: frameIndex, cancellationToken: cancellationToken)
                    )?.Item1;
                });
            }
        }
        #endregion
    }
}
