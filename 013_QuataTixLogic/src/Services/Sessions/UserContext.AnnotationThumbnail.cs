/*
 * Returns a local annotation thumbnail file for a document at a given size and frame, or null when
 * there is none to show. If the signed-in user's capabilities do not support document attachments,
 * it returns null at once. Otherwise it queues requests for the same thumbnail behind one
 * semaphore and asks the remote side for the current generation number. It then checks the local
 * database: a cached row that is still current yields either null (absence was recorded) or the
 * stored file, and a row whose file is gone is deleted. With no usable cache, the generation
 * decides between throwing, recording absence, or generating a new thumbnail into a temporary
 * file.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Builders.Documents;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Resources;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Sources.Remote.Services;
using QuataTix.Logic.Sources.Remote.Services.DocumentAnnotationThumbnail;
using QuataTix.Logic.Sources.Remote.Services.Resources;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
        : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// ドキュメントのアノテーションサムネイルの取得を試みます。
        /// </summary>
        public async Task<StorageFile> TryGetDocumentAnnotationThumbnailAsync(Document document, int size, int frameIndex, DownloadProgressHandler downloadProgress, CancellationToken cancellationToken)
        {
            // サポートされていない場合はダウンロードしない
            if (!this._signedInUser.GetCapabilities().IsDocumentAttachmentSupported) return null;

            // The token is keyed by local document id, size and frame index, so concurrent calls
            // for the same thumbnail share one semaphore and the given progress handler; no
            // converter is passed.
            var syncToken = this._documentAnnotationThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), downloadProgress, default(Func<AmountOfDataTransferred, AmountOfDataTransferred>));
            try
            {
                IDisposable lockHandle = default(IDisposable);
                try
                {
                    // アノテーションサムネイル取得要求を一つにキューする
                    lockHandle = await ConcurrentRestrictor.WaitAsync(((ISemaphoreToken)syncToken).Semaphore, cancellationToken);

                    // アノテーションサムネイル生成状態を取得する
                    var generationResult = await this.TryGetDocumentAnnotationThumbnailGenerationAsync(document.RemoteId, size, frameIndex, cancellationToken);
                    var dbConnectionHandle = default(SQLiteConnectionHandle);
                    try
                    {
                        // The database lock covers only the cache lookup and is released in the
                        // finally block, before any generation or download work begins.
                        dbConnectionHandle = await this._localDatabaseService.LockConnectionAsync(cancellationToken);

                        // データベースからサムネイル情報を取得する
                        var dbConnection = dbConnectionHandle.Connection;
                        var thumbnailEntry = await dbConnection.FindAsync<LocalDocumentAnnotationThumbnail>(entry => entry.LocalDocumentId == document.LocalId && entry.FrameIndex == frameIndex && entry.ThumbnailSize == size);
                        // A cached row counts as current when the remote generation is unknown or
                        // equals the stored one. For example, a stored generation of 3 with a
                        // remote value of 5 skips the cache, and the method then regenerates
                        // because 5 > 0.
                        if (thumbnailEntry != null && (!generationResult.HasValue || generationResult.Value == thumbnailEntry.Generation))
                        {
                            // サムネイルが存在しない情報が記録されているときは null を返す
                            if (thumbnailEntry.NotExist)
                            {
                                // Returning here still runs every enclosing finally block, which
                                // releases the connection, the semaphore and the sync token.
                                return null;
                            }

                            // サムネイル情報が存在するとき、サムネイルファイルを取得する（ファイルが既に不要となっている場合はnull）
                            var alreadyExistsThumbnailFile = await this._localDataRepository.TryGetDocumentAnnotationThumbnailFileAsync(document, thumbnailEntry.Extension, size, frameIndex, cancellationToken);
                            if (alreadyExistsThumbnailFile != null)
                            {
                                // The document row is ensured inside a transaction so the cached
                                // thumbnail row stays tied to a local document entry.
                                var transaction = await dbConnectionHandle.BeginTransactionAsync();
                                try
                                {
                                    // 必要ならドキュメントを追加した上でファイルを返す
                                    await this.EnsureLocalDocumentAsync(dbConnectionHandle.Connection, document);
                                    await transaction.CommitAsync();
                                }
                                finally
                                {
                                    transaction?.Dispose();
                                }
                                return alreadyExistsThumbnailFile;
                            }
                            else
                            {
                                // The row claims a file that no longer exists, so the row is
                                // deleted and execution falls through to regenerate the thumbnail
                                // below.
                                var transaction = await dbConnectionHandle.BeginTransactionAsync();
                                try
                                {
                                    // データベースのサムネイル情報を削除する
                                    await dbConnection.DeleteAsync<LocalDocumentAnnotationThumbnail>(thumbnailEntry.LocalId);
                                    await transaction.CommitAsync();
                                }
                                finally
                                {
                                    transaction?.Dispose();
                                }
                            }
                        }
                    }
                    finally
                    {
                        dbConnectionHandle?.Dispose();
                    }

                    // ドキュメント情報が準備できていない場合はエラー
                    if (!generationResult.HasValue)
                    {
                        // This is reached only when no cached entry was usable and the remote
                        // generation could not be determined.
                        throw new FileNotFoundException();
                    }

                    // リモートドキュメントのアノテーションサムネイルを取得する
                    if (generationResult.Value <= 0)
                    {
                        // アノテーションのない場合はサムネイルが存在しないことを記録する
                        var notExistConnectionHandle = default(SQLiteConnectionHandle);
                        try
                        {
                            notExistConnectionHandle = await this._localDatabaseService.LockConnectionAsync(cancellationToken);
                            // Both inserts run in one transaction, so the absence record is never
                            // committed without its document row.
                            var transaction = await notExistConnectionHandle.BeginTransactionAsync();
                            try
                            {
                                // ドキュメントを作成してからアノテーションサムネイルが存在しない情報を追加する
                                await this.EnsureLocalDocumentAsync(notExistConnectionHandle.Connection, document);
                                // This records absence with an empty extension and generation 0. A
                                // later call takes the null path at 53 only while the remote
                                // generation is unknown or still equals 0.
                                await this.EnsureLocalDocumentAnnotationThumbnailAsync(notExistConnectionHandle.Connection, document, size, frameIndex, string.Empty, 0, true);
                                await transaction.CommitAsync();
                            }
                            finally
                            {
                                transaction?.Dispose();
                            }
                        }
                        finally
                        {
                            notExistConnectionHandle?.Dispose();
                        }
                        return null;
                    }
                    else
                    {
                        // 実際にアノテーションサムネイルを作成する

                        // 一時ファイルを作成し、アノテーションサムネイルを取得する
                        var thumbnailExtension = string.Empty;
                        // A user temporary file with an empty extension is created and handed to
                        // the core generator. The core call receives the thumbnail key, a delegate
                        // that fills the temp file through GetCacheFileAsync, and the progress
                        // handler. The fetch passes false and uses the core call's own
                        // cancellation token.
                        return await Awaitables.Using(async () =>
                        {
                            return await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken);
                        }).ProcessAsync(async tempFile =>
                        {
                            // アノテーションサムネイルを生成する
                            // ドキュメント生成にはオリジナルデータが取得済みであることが前提条件
                            return await this.GetDocumentAnnotationThumbnailCoreAsync(new ThumbnailKey(document.LocalId, size, frameIndex),
                                async cancellationToken2 => await GetCacheFileAsync(this, document, size, frameIndex, tempFile, thumbnailExtension, false, cancellationToken2),
                                downloadProgress);
                        });
                    }
                }
                finally
                {
                    // The semaphore is released before the sync token is disposed. This matches
                    // the reverse of the order in which they were acquired.
                    lockHandle?.Dispose();
                }
            }
            finally
            {
                ((IDisposable)syncToken)?.Dispose();
            }
        }
    }
}
