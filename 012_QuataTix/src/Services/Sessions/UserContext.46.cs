using System;
using System.Threading.Tasks;
using System.Threading;
using DravoNia.Foundation;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Documents;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        private async Task<StorageFile> TryGetDocumentPreviewImageAsync(Document document, int size, int frameIndex, DocumentThumbnailDownloadSyncContext.Progress downloadProgress, CancellationToken cancellationToken)
        {
            // Users without attachment support get null before any lock, database or network work.
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
            {
                return null;
            }
            // Locking on one key per document, size and frame means concurrent requests for the
            // same preview run one at a time, so the server is asked only once per key.
            using (var syncToken = _documentAnnotationThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), downloadProgress))
            using (await syncToken.Semaphore.WaitAsync(cancellationToken))
            {
                // ローカルキャッシュの存在チェック
                using (var dbhandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    var localThumbnail = await dbhandle.Connection.FindAsync<LocalDocumentAnnotationThumbnail>(entry => entry.LocalDocumentId == document.LocalId && entry.FrameIndex == frameIndex && entry.ThumbnailSize == size);
                    if (localThumbnail != null)
                    {
                        // This is a missing marker written when the server reported no image. It
                        // returns null without contacting the server for as long as the row stays.
                        if (localThumbnail.NotExist)
                        {
                            return null;
                        }
                        else
                        {
                            var localThumbnailFile = await _localDataRepository.TryGetAnnotationThumbnailFileAsync(document, localThumbnail.Extension, size, frameIndex, cancellationToken);
                            if (localThumbnailFile != null)
                            {
                                using (var tran = await dbhandle.BeginTransactionAsync())
                                {
                                    // The document row must exist alongside the cached thumbnail,
                                    // even when the image comes from disk.
                                    await EnsureLocalDocumentAsync(dbhandle.Connection, document);
                                    await tran.CommitAsync();
                                }
                                return localThumbnailFile;
                            }
                            else
                            {
                                // The row points to a file that is no longer on disk. Deleting the
                                // row lets the code below fetch the image again instead of
                                // returning null forever.
                                using (var tran = await dbhandle.BeginTransactionAsync())
                                {
                                    await dbhandle.Connection.DeleteAsync<LocalDocumentAnnotationThumbnail>(localThumbnail.LocalId);
                                    await tran.CommitAsync();
                                }
                            }
                        }
                    }
                }

                // フォルダーごとのロックの状態とかいろいろ考えると、ネットワーク経由かローカルキャッシュかどちらで取得できるかは事前に分からないので、ここで返すのでOK
                var thumbnailGeneration = await _remoteClientService.GetDocumentAnnotationThumbnailGenerationAsync(_signedInUser, document.RemoteId, size, frameIndex, cancellationToken);
                // A generation of zero or less means the server has no image. The missing marker
                // is stored so that later calls return null from the local row without asking the
                // server.
                if (thumbnailGeneration <= 0L)
                {
                    using (var dbhandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        using (var tran = await dbhandle.BeginTransactionAsync())
                        {
                            await EnsureLocalDocumentAsync(dbhandle.Connection, document);
                            // The empty extension and zero generation only fill the row; the true
                            // flag is what later calls read.
                            await EnsureLocalDocumentAnnotationThumbnailAsync(dbhandle.Connection, document, size, frameIndex, string.Empty, 0L, true);
                            await tran.CommitAsync();
                        }
                    }

                    return null;
                }

                // Image生成
                var thumbnailExtension = string.Empty;
                var imageFile = await Awaitables.Using(async () =>
                {
                    return await _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken);
                })
                .ProcessAsync(async tempFile =>
                {
                    // ※StorageFileでの取得は、現時点ではImageMagickでのサムネイル生成を実装してから有効になる
                    var preferredStorageItemAccess = UserTemporaryFileStorageItemAccess.Buffered;

                    // ネットワークから取得してファイルに保存。
                    await _remoteClientService.DownloadDocumentAnnotationThumbnailAsync(_signedInUser, document.RemoteId, tempFile.Path, size, frameIndex, preferredStorageItemAccess, downloadProgress.AmountOfDataTransferredSelectorOfReceivedBytes, cancellationToken);

                    // ローカルキャッシュに保存
                    return await CacheToLocalDatabase(async dbHandle =>
                    {
                        // The row is keyed by the server generation, so a newer generation on the
                        // server leads to a new cached file instead of reusing an older one.
                        var localThumbnail = await EnsureLocalDocumentAnnotationThumbnailAsync(dbHandle.Connection, document, size, frameIndex, thumbnailExtension, thumbnailGeneration, false);

                        // 他のスレッドでキャッシュされたかもしれないので
                        if (!localThumbnail.HasFile(size, frameIndex, thumbnailExtension, thumbnailGeneration))
                        {
                            // いったんローカルキャッシュ
                            await _localDataRepository.MoveDocumentAnnotationThumbnailAsync(localThumbnail, size, frameIndex, thumbnailExtension, thumbnailGeneration, tempFile.Path);
                        }

                        // ローカルキャッシュされかもしれないので改めて参照
                        var cachedImageFile = _localDataRepository.TryGetDocumentAnnotationThumbnailFile(localThumbnail, size, frameIndex, thumbnailExtension, thumbnailGeneration);

                        // This may be null if the file could not be found after the move.
                        return cachedImageFile;
                    });
                });

                return imageFile;
            }
        }
    }
}
