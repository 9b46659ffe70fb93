/*
 * Serves document thumbnails from a local cache and downloads them on a miss. The interface method
 * takes a per-thumbnail sync token and a concurrency slot, then calls the private lookup. The
 * lookup reads the database row, deletes the row if its file is gone, and otherwise refreshes the
 * document record. On a miss, the thumbnail is downloaded into a temporary file and its extension
 * and generation are read from the response headers. The rows are then ensured and the file moved
 * into the thumbnail folder under one committed transaction.
 */
namespace QuataTix.Logic.Services.Sessions
{
    using DravoNia;
    using DravoNia.Foundation;
    using DravoNia.Foundation.Diagnostics;
    using DravoNia.Net;
    using DravoNia.UI;
    using QuataTix.Logic.Models.Documents;
    using QuataTix.Logic.Models.Local.Containers;
    using QuataTix.Logic.Models.Local.Entities;
    using QuataTix.Logic.Services;
    using QuataTix.Logic.Services.Local;
    using QuataTix.Logic.Services.Remote;
    using SQLite;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.Storage.Streams;

    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        async Task<StorageFile> IUserTemporaryFileFactory.TryGetDocumentThumbnailFileCacheAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // The key combines local id, size and frame index, so concurrent requests for the same
            // thumbnail share one token, its semaphore and its progress reporting.
            using (var syncToken = this._documentThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), downloadProgress, (Func<AmountOfDataTransferred, AmountOfDataTransferred>)null))
            {
                // NOTE: ネットワークをフルに活かすためダウンロードを同時に進める。
                //       ただし、多少は一つのタスクを集中的に動かしてなるべく早くそれぞれの作業完了になって欲しいため
                //       同時に動くダウンロードタスクを制限している。
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                {
                    // NOTE: キャッシュは重複して保存しない。
                    //       もし二つのインスタンスが並行してキャッシュをアイテムを更新するなら、
                    //       片方のインスタンスの更新結果は無視される

                    var generationAndFile = await this.TryGetDocumentThumbnailFileCacheAsync(document, size, frameIndex, cancellationToken);
                    // On a hit only the file is returned; the stored generation in Item2 is not
                    // used by this method.
                    if (generationAndFile != null)
                        return generationAndFile.Item1;

                    // Starts empty, so the temporary file is created without an extension; a
                    // header value, when present, replaces it before the rows are written and the
                    // file is moved.
                    var thumbnailExtension = string.Empty;

                    // The temporary file stays owned by the Using wrapper until Detach hands it to
                    // the caller, so a failure before that point disposes it.
                    var file = await Awaitables.Using(async () => await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken)).ProcessAsync(async tempFile =>
                    {
                        using (var response = await this._remoteClientService.DownloadDocumentThumbnailAsync(this._signedInUser, document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
                        using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            string extension;
                            if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
                            {
                                thumbnailExtension = extension;
                            }
                            long generation;
                            // A missing or unreadable generation in the headers is recorded as 0.
                            if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out generation))
                            {
                                generation = 0L;
                            }
                            // The document row is ensured before its thumbnail row, and both use
                            // the same locked connection as the transaction.
                            await this.EnsureLocalDocumentAsync(connection.Connection, document);
                            await this.EnsureLocalDocumentThumbnailAsync(connection.Connection, document, size, frameIndex, thumbnailExtension, generation);
                            // The move runs before the commit, so if it throws, the transaction is
                            // never committed.
                            await this._localDataRepository.MoveToDocumentThumbnailFolderAsync(document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                            await transaction.CommitAsync();
                            // Detached after the commit, so disposal leaves the cached file in place.
                            return tempFile.Detach();
                        }
                    });

                    return file;
                }
            }
        }

        /// <summary>
        /// Returns null on a miss; otherwise returns the file and its stored generation. The
        /// connection lock is held for the whole lookup.
        /// </summary>
        private async Task<Tuple<StorageFile, long>> TryGetDocumentThumbnailFileCacheAsync(Document document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // The row is matched on all three parts of the thumbnail key, with both enum and
                // uint compared as int.
                var entry = await connection.Connection.FindAsync<LocalDocumentThumbnail>(
                    e => e.LocalDocumentId == document.LocalId
                    && e.FrameIndex == (int)frameIndex
                    && (int)e.ThumbnailSize == (int)size);

                // NOTE: キャッシュミス。
                if (entry == null)
                    return null;

                // NOTE: キャッシュがストレージアイテムとして無効なら消す。
                var item = await this._localDataRepository.TryGetDocumentThumbnailFileAsync(document, entry.Extension, size, frameIndex, cancellationToken);
                if (item == null)
                {
                    using (var transaction = await connection.BeginTransactionAsync())
                    {
                        // With the row gone, the caller sees a miss and downloads the thumbnail
                        // again.
                        await connection.Connection.DeleteAsync<LocalDocumentThumbnail>(entry.LocalId);
                        await transaction.CommitAsync();
                    }

                    return null;
                }

                // NOTE: 使用日時を更新。
                using (var transaction = await connection.BeginTransactionAsync())
                {
                    // The usage update relies on EnsureLocalDocumentAsync, committed in its own
                    // transaction before the hit is returned.
                    await this.EnsureLocalDocumentAsync(connection.Connection, document);
                    await transaction.CommitAsync();
                }

                // Item1 is the cached file and Item2 is the generation saved when it was
                // downloaded.
                return Tuple.Create(item, entry.Generation);
            }
        }
    }
}
