/*
 * Downloads assets into local storage and resolves cached thumbnails, keeping the local SQLite
 * records and the stored files in step. A download first writes into a temporary file. Then,
 * holding the locked database connection inside one transaction, it records the asset and moves
 * the file into the temporary asset folder before committing. Thumbnail lookup reads the thumbnail
 * row under the same lock and returns the file when it exists. When the file is gone, it deletes
 * the row, so later lookups miss instead of finding a dangling record.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading;
using Windows.Storage;
using SQLite;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic;
using QuataTix.Logic.Services;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<StorageFile> DownloadAssetAsync(Asset asset, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync(() => DownloadAssetCoreAsync(asset, downloadProgress, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Resources are taken in order: temporary file, download, connection lock, transaction.
        /// The lock is taken only after the download call returns, and all four are disposed in
        /// reverse order.
        /// </summary>
        private async Task<StorageFile> DownloadAssetCoreAsync(Asset asset, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            using (var tempFile = _localDataRepository.CreateTemporaryFile())
            using (var context = await _remoteClientService.DownloadAssetAsync(_signedInUser, asset.RemoteId, tempFile.Ref, cancellationToken, downloadProgress))
            using (var connectionToken = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connectionToken.BeginTransactionAsync())
            {
                string extension;
                if (context.Headers.TryGetExtensionFromContentDisposition(out extension))
                {
                    // URLから推測した拡張子よりもサーバーからのオリジナルを優先
                    asset.Extension = extension;
                }

                // The extension is assigned before this call and before the move, so both the
                // record and the moved file use the server-supplied extension when one was given.
                await EnsureLocalAssetAsync(connectionToken.Connection, asset, true);

                await _localDataRepository.MoveToTemporaryAssetFolderAsync(asset, tempFile.Ref, cancellationToken);

                // Committing after the move means an exception from EnsureLocalAssetAsync or the
                // move skips the commit.
                await transaction.CommitAsync();

                return tempFile.Detach();
            }
        }

        /// <summary>
        /// A thumbnail row is keyed by asset LocalId, frame index and size. An existing row keeps
        /// its LocalId and only its Extension changes. Otherwise a new row with a fresh Guid is
        /// inserted.
        /// </summary>
        private static async Task UpsertAssetThumbnailAsync(SQLiteConnection connection, Asset asset, uint frameIndex, ThumbnailSize size, string newExtension)
        {
            var localAssetThumbnail = await connection.FindAssetThumbnailAsync(asset.LocalId, (int)frameIndex, size);

            if (localAssetThumbnail == null)
            {
                localAssetThumbnail = new LocalAssetThumbnail
                {
                    LocalId = Guid.NewGuid(),
                    LocalAssetId = asset.LocalId,
                    Extension = newExtension,
                    FrameIndex = (int)frameIndex,
                    ThumbnailSize = size,
                };
                await connection.InsertAsync(localAssetThumbnail);
            }
            else
            {
                localAssetThumbnail.Extension = newExtension;
                await connection.UpdateAsync(localAssetThumbnail);
            }
        }

        public async Task<StorageFile> TryGetAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            using (var connectionToken = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // The connection lock is held for the whole method, so the lookup, the file check
                // and any following write happen without another locked user in between.
                var localAssetThumbnail = await connectionToken.Connection.FindAssetThumbnailAsync(asset.LocalId, (int)frameIndex, size);

                if (localAssetThumbnail == null)
                {
                    return null;
                }

                var file = await _localDataRepository.TryGetAssetThumbnailFileAsync(asset, localAssetThumbnail.Extension, size, frameIndex, cancellationToken);

                if (file != null)
                {
                    using (var transactionToken = await connectionToken.BeginTransactionAsync())
                    {
                        // This runs only when the thumbnail file was found, and it passes false
                        // where the download path passes true.
                        await EnsureLocalAssetAsync(connectionToken.Connection, asset, false);

                        await transactionToken.CommitAsync();
                    }

                    return file;
                }
                else
                {
                    // A row whose file no longer exists is stale. Deleting it means the next call
                    // returns null at the first lookup without asking storage.
                    using (var transactionToken = await connectionToken.BeginTransactionAsync())
                    {
                        await connectionToken.Connection.DeleteAsync<LocalAssetThumbnail>(localAssetThumbnail.LocalId);

                        await transactionToken.CommitAsync();
                    }

                    return null;
                }
            }
        }
    }
}
