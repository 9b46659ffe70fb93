/*
 * Records an asset's thumbnail in the local database and moves the thumbnail file into a temporary
 * thumbnail folder, while holding a locked connection inside one transaction. A second method
 * re-encodes a picture to fit the area for a thumbnail size and writes it to a new temporary file,
 * which it hands to the caller.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Thumbnails;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
        : IUserContext
    {
        public async Task EnsureUserAssetThumbnailAsync(Asset asset, ThumbnailSize size, uint frameIndex, StorageFile thumbnailFile, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                // The stored record takes its extension from the incoming file, and the move below
                // uses the same extension, so both stay in step.
                await this.EnsureLocalAssetThumbnailAsync(connection.Connection, asset, size, frameIndex, thumbnailFile.FileType);
                await this.EnsureLocalAssetAsync(connection.Connection, asset, false);
                var userThumbnailFile = await this._localDataRepository.MoveToTemporaryAssetThumbnailFolderAsync(asset, thumbnailFile, thumbnailFile.FileType, size, frameIndex, cancellationToken);

                // Commit is reached only if the record calls and the file move all finish without
                // throwing.
                await transaction.CommitAsync();
            }
        }

        public async Task<TemporaryFile> GenerateUserAssetThumbnailAsync(StorageFile pictureFile, ThumbnailSize size, CancellationToken cancellationToken = default(CancellationToken))
        {
            string extension;
            Guid encoderId;
            // The comparison ignores case, so ".PNG" keeps PNG. Any other type, such as ".gif" or
            // ".bmp", is re-encoded as JPEG with a ".jpg" extension.
            if (string.Equals(pictureFile.FileType, ".png", StringComparison.OrdinalIgnoreCase))
            {
                extension = ".png";
                encoderId = BitmapEncoder.PngEncoderId;
            }
            else
            {
                extension = ".jpg";
                encoderId = BitmapEncoder.JpegEncoderId;
            }

            // The lambda's result, the file returned by Detach(), is what this method returns.
            return await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(extension, cancellationToken))
                .ProcessWithDetachableAsync(async smallThumbnail =>
                {
                    using (var stream = await smallThumbnail.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                    using (var pictureStream = await pictureFile.OpenReadAsync().AsTask(cancellationToken))
                    {
                        await ImageUtils.FitWithinAreaAsync(
                            ThumbnailSpecifications.GetThumbnailArea(size),
                            pictureStream,
                            encoderId,
                            stream,
                            cancellationToken
                        );
                        // Flushing before the streams are disposed makes sure the encoded bytes
                        // are written before the file is handed back.
                        await stream.FlushAsync().AsTask(cancellationToken);
                    }

                    return smallThumbnail.Detach();
                });
        }
    }
}
