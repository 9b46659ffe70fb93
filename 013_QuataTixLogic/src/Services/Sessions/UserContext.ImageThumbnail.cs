/*
 * Resolves the annotation thumbnail image of a document for one size and frame index, returning a
 * local file or null. Concurrent requests for the same document, size and frame are serialized
 * through a per-key sync token and semaphore before anything else runs. The local database record
 * is checked first: a record marked as absent returns null, a record whose file still exists
 * returns that file, and a record whose file is gone is deleted. Otherwise the remote generation
 * is queried, and a non-positive result is stored locally as an absence marker; a positive one
 * leads to a download into a new user temporary file.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Stores;
using QuataTix.Logic.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns null when attachments are unsupported, when the thumbnail is recorded as absent,
        /// or when the remote generation is not positive; otherwise it returns the cached file or
        /// the result of the download.
        /// </summary>
        async Task<StorageFile> ResolveImageThumbnailAsync
            (Document document, ThumbnailSize size, int frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken) => await this.Run(async () =>
        {
            // Checked before taking the sync token or any database lock, so unsupported users
            // never touch shared state.
            if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                return null;

            // 多重実行抑制
            using (var syncToken = this._documentAnnotationThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), downloadProgress))
            using (var semaphoreReleaser = await syncToken.Semaphore.WaitAsync(cancellationToken))
            {
                // ローカルDBから情報を取得する
                using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    // Matches the same triple the sync token is keyed on (document LocalId, size,
                    // frameIndex), so the semaphore guards exactly this record.
                    var thumbnail = await connection.Connection
                        .FindAsync<LocalDocumentAnnotationThumbnail>(entry =>
                        entry.LocalDocumentId == document.LocalId &&
                        entry.FrameIndex == (Int32)frameIndex &&
                        entry.ThumbnailSize == size);

                    if (thumbnail != null)
                    {
                        // A stored absence marker answers the request without contacting the
                        // server.
                        if (thumbnail.NotExist)
                            return null;

                        // 画像解決を試みる
                        var file = await this._localDataRepository.TryGetDocumentAnnotationThumbnailFileAsync(document, thumbnail.Extension, size, frameIndex, cancellationToken);
                        // A found file is returned as is; checking whether it is outdated is not
                        // done in this method.
                        if (file != null)
                        {
                            // ここではダウンロードは行わず、有無の判定 resolveに留める
                            // 見つかった。すでに最新の可能性もあるし、リモートの情報を確認して古ければダウンロードなどするが、いったんココでは返して終わる
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                // ここでドキュメント情報もローカルDBに保存しておく
                                await this.EnsureLocalDocumentAsync(connection.Connection, document);

                                // The document row is committed before the file is returned, so
                                // the local database holds the document alongside its thumbnail
                                // record.
                                await transaction.CommitAsync();
                            }
                            return file;
                        }
                        else
                        {
                            // ローカルに存在しない場合、最新情報取得とダウンロード試行をするので、ローカルDBの情報自体は削除する。
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                // With the stale record gone, execution falls through to the
                                // remote query, which either writes a fresh absence marker or
                                // downloads again.
                                await connection.Connection.DeleteAsync<LocalDocumentAnnotationThumbnail>(thumbnail.LocalId);

                                await transaction.CommitAsync();
                            }
                        }
                    }
                }

                // リモートサーバー情報を取得する

                // 次回以降の高速化用のキャッシュを更新したので、ロック時間短縮のためにSQLiteのロックを解除したのち、リモートサーバへ情報を取得しに行く
                var generationResult = await this._remoteClientService.GetDocumentAnnotationThumbnailGenerationAsync(
                    this._signedInUser, document.RemoteId, size, frameIndex, cancellationToken);

                // アノテーション画像がない場合、および画像があるかどうかわからない場合はnullで返る
                if (generationResult <= 0)
                {
                    // リモートに存在しない場合、画像の存在情報を削除しておく。
                    using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                    {
                        // The document row and the absence marker are written in one transaction,
                        // so neither is committed without the other.
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            // ここでドキュメント情報もローカルDBに保存しておく
                            await this.EnsureLocalDocumentAsync(connection.Connection, document);
                            // Stored with an empty extension and notExist set, so later calls for
                            // this key return null at the NotExist check without a remote call.
                            await this.EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document, size, frameIndex, String.Empty, 0, notExist: true);

                            // The lock is held only for this write; the database connection is
                            // released before the download step.
                            await transaction.CommitAsync();
                        }
                    }

                    // 見つからなかった
                    return null;
                }

                // thumbnailの拡張子はとれないので、拡張子なしで書き込む
                var thumbnailExtension = String.Empty;

                // ダウンロードする
                return await Awaitables.Using(async () => await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
                    .ProcessAsync(async tempFile => await this._remoteClientService.DownloadDocumentAnnotationThumbnailAsync(
                        this._signedInUser, document.RemoteId, tempFile.Value, size, frameIndex, syncToken,
                        cancellationToken));
            }
        });
    }
}
