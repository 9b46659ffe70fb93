/*
 * Keeps a local cache of document snapshot thumbnails, keyed by document, snapshot ID, thumbnail
 * size and frame index. TryGetDocumentThumbnailSnapshotFileCacheAsync holds the local database
 * connection, looks up the thumbnail row, and then asks the local data repository for the file. If
 * the row exists but the file is gone, it deletes the row.
 * GetDocumentThumbnailSnapshotFileCacheAsync makes callers with the same key wait on a shared
 * semaphore and checks the cache again. On a miss it downloads into a temporary file, records the
 * rows and moves the file into the snapshot folder in one transaction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Services.Http;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Models.Contents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Resources;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote.Documents;
using QuataTix.Logic.Services.Remote.Documents;
using QuataTix.Logic.Services.Private;
using SQLite;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using System.Collections.Concurrent;

namespace QuataTix.Logic.Services.Sessions
{
    partial class UserContext
    {
        #region Document thumbnail

        // キャッシュされたスナップショットのサムネイル
        // スナップショットの ID で指定する。
        // frameIndex はページ番号で、画像ファイルの場合は常に 0。1-2の場合は 1, 2を明示する。
        public async Task<StorageFile> TryGetDocumentThumbnailSnapshotFileCacheAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // The connection handle is disposed only at the end of the block, so it covers the
            // lookup and both of the later transactions.
            using (var databaseConnection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // All four key parts must match, so frame 0 and frame 2 of the same snapshot at
                // the same size are separate rows.
                var localThumbnail = await databaseConnection.Connection.FindAsync<LocalDocumentSnapshotThumbnail>(entry => 
                    entry.LocalDocumentId == document.LocalId && 
                    entry.SnapshotId == snapshotId && 
                    entry.FrameIndex == (int)frameIndex &&
                    entry.ThumbnailSize == size);
                // Without a row the repository is never asked, so a file on disk with no row
                // counts as a miss.
                if (localThumbnail == null)
                {
                    return null;
                }

                // The extension stored in the row is passed on to locate the file, so the file can
                // only be found if this value is correct.
                var file = await this._localDataRepository.TryGetDocumentThumbnailSnapshotFileAsync(document, snapshotId, localThumbnail.Extension, size, frameIndex, cancellationToken);

                if (file != null)
                {
                    using (var transaction = await databaseConnection.BeginTransactionAsync())
                    {
                        // On a hit, the local document row is ensured and committed before the
                        // file is returned.
                        await this.EnsureLocalDocumentAsync(databaseConnection.Connection, document);
                        await transaction.CommitAsync();
                    }

                    return file;
                }

                // ファイルがない時はデータベースのステイジングファイル情報を消しておく。
                using (var transaction = await databaseConnection.BeginTransactionAsync())
                {
                    // Deleting the row by its LocalId makes the next lookup return at the no-row
                    // check. The download path can then record a new row and file.
                    await databaseConnection.Connection.DeleteAsync<LocalDocumentSnapshotThumbnail>(localThumbnail.LocalId);
                    await transaction.CommitAsync();
                }

                return null;
            }
        }

        // スナップショットのサムネイルをキャッシュに保存する。
        // 必要に応じてサーバからのダウンロードが行われる。
        // スナップショットの ID で指定する。
        public async Task<StorageFile> GetDocumentThumbnailSnapshotFileCacheAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // ダウンロード手順をシリアライズ
            using (var syncToken = this._documentSnapshotThumbnailDownloadSyncContext.GetToken(new ThumbnailSnapshotKey(document.LocalId, snapshotId, size, frameIndex), downloadProgress, null))
            {
                // Every caller whose ThumbnailSnapshotKey has the same document, snapshot, size
                // and frame waits on this token's semaphore, so their checks and downloads don't
                // run side by side.
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                {
                    // すでにダウンロードがあるか確認
                    var file = await this.TryGetDocumentThumbnailSnapshotFileCacheAsync(document, snapshotId, size, frameIndex, cancellationToken);
                    // This check runs inside the semaphore, so a caller that waited behind a
                    // finished download reuses that file and does not download it again.
                    if (file != null)
                    {
                        return file;
                    }

                    string thumbnailExtension = string.Empty;

                    // 一時ファイルに保存してから正実体に上書きする
                    var resultStagingFile = await Awaitables.Using(() => this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
                        .ProcessAsync(async tempFile =>
                        {
                            // The download finishes before the database lock is taken, so the
                            // connection is not held while data is transferred.
                            await this._remoteService.DownloadAsync(dataLink, tempFile, downloadProgress, cancellationToken);

                            using (var databaseConnection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                            {
                                // LocalDataRepository に保管する。
                                using (var transaction = await databaseConnection.BeginTransactionAsync())
                                {
                                    // The local document and thumbnail rows are ensured after
                                    // the download finishes, under the database lock, and the file
                                    // moves into the snapshot folder, where the cache lookup finds it.
                                    await this.EnsureLocalDocumentAsync(databaseConnection.Connection, document);
                                    await this.EnsureLocalDocumentSnapshotThumbnailAsync(databaseConnection.Connection, document, size, frameIndex, thumbnailExtension, snapshotId);
                                    // The move runs inside the transaction before the commit. If
                                    // the move throws, the commit is never reached.
                                    await this._localDataRepository.MoveToDocumentThumbnailSnapshotFolderAsync(document, snapshotId, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                                    await transaction.CommitAsync();
                                }

                                // 呼び出し元にはステイジングファイルを返す。
                                return tempFile.Detach();
                            }
                        });
                    // If the download or the move throws, the exception leaves the callback before
                    // Detach runs, so no file is returned to the caller.
                    return resultStagingFile;
                }
            }
        }

        #endregion
    }
}
