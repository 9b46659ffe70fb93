/*
 * Downloads a thumbnail for one frame of an asset, or takes one already on disk, and records it in
 * the local database. On the download path the file lands in a caller-supplied temporary file, and
 * an extension is read from the response's Content-Disposition header. Both paths then lock the
 * database connection and open one transaction. Inside it they ensure the thumbnail row and the
 * asset row exist, move the file into the temporary thumbnail folder, and commit.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Prism.Windows.AppModel;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory,
            ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// The returned file is handed out through Detach only after the commit. If anything throws
        /// or is cancelled before that, the file stays with tempFile.
        /// </summary>
        private async Task<StorageFile> RunDownloadAssetThumbnailAsync(
                Asset asset, ThumbnailSize size, uint frameIndex,
                IProgressSemaphoreToken<AmountOfDataTransferred> syncToken,
                TemporaryFile tempFile,
                CancellationToken cancellationToken)
        {
            // Stays null when the header yields no extension, and that null goes to both the
            // thumbnail row and the move.
            var thumbnailExtension = (string)null;
            using (var response = await _remoteClientService.DownloadAssetThumbnailAsync(
                    _signedInUser, asset.RemoteId, size, frameIndex,
                    tempFile.Ref,
                    cancellationToken, syncToken.Progress))
            {
                string extension;
                if (HttpAccessExtension.TryGetExtensionFromContentDisposition(
                        response.Headers, out extension))
                {
                    thumbnailExtension = extension;
                }
                // The row writes and the file move share one transaction, so a failing move skips
                // the commit and the rows are not kept.
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var transaction = await connection.BeginTransactionAsync())
                {
                    await EnsureLocalAssetThumbnailAsync(connection.Connection,
                            asset, size, frameIndex, thumbnailExtension);

                    await EnsureLocalAssetAsync(connection.Connection, asset, false);

                    await _localDataRepository.MoveToTemporaryAssetThumbnailFolderAsync(
                        asset, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);

                    await transaction.CommitAsync();
                    return tempFile.Detach();
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the download path for a file that already exists, taking its
        /// extension from the StorageFile's FileType, such as ".png".
        /// </summary>
        private async Task RegisterAssetThumbnailAsync(Asset asset,
                ThumbnailSize size, uint frameIndex,
                StorageFile thumbnailFile,
                CancellationToken cancellationToken)
        {
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                await EnsureLocalAssetThumbnailAsync(connection.Connection,
                        asset, size, frameIndex, thumbnailFile.FileType);

                await EnsureLocalAssetAsync(connection.Connection, asset, false);

                await _localDataRepository.MoveToTemporaryAssetThumbnailFolderAsync(
                    asset, thumbnailFile, thumbnailFile.FileType, size, frameIndex, cancellationToken);

                await transaction.CommitAsync();
            }
        }
    }
}
