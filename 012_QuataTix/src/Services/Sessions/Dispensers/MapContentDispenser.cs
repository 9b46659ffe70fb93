/*
 * Turns a map image and its two thumbnails into map content stored as a user asset. The image's
 * pixel size is read first, then the image is registered through the shared user transaction, and
 * each thumbnail is moved into that asset's thumbnail folder and recorded with its file type.
 * Nothing is committed inside PayoutAsync: the caller commits through CommitAsync, and
 * DisposeAsync releases the transaction.
 */
using DravoNia.Foundation;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards.Contents;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace QuataTix.Services.Sessions.Dispensers
{
    public sealed class MapContentDispenser : IAsyncDisposable
    {
        private readonly IUserTransaction _userTransaction;

        public MapContentDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
        }

        private async Task<Models.Assets.Asset> PrepareAssetAsync(StorageFile file, string description, CancellationToken cancellationToken)
        {
            return await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(file, description, cancellationToken);
        }

        public async Task<MapContent> PayoutAsync(
            MapLayout mapLayout,
            StorageFile contentFile, StorageFile mediumThumbnailFile, StorageFile smallThumbnailFile,
            CancellationToken cancellationToken)
        {
            // The pixel size is read before the file is handed to the transaction, so it comes
            // from the file as passed in.
            var properties = await contentFile.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            var contentSize = new Size(properties.Width, properties.Height);

            var contentAsset = await PrepareAssetAsync(contentFile, "Map", cancellationToken);
            // Frame index 0 with thumbnails enabled; the entries added below tell later readers
            // which thumbnail sizes exist and what file type each has.
            var contentVariantAsset = new AssetFile(contentAsset, 0, true);

            // Each thumbnail is recorded only after its move succeeds, so a cancelled or failed
            // move leaves no entry for it.
            await _userTransaction.MoveToUserAssetThumbnailFolderAsync(contentAsset, smallThumbnailFile, DravoNia.UI.ThumbnailSize.Small, 0, cancellationToken);
            contentVariantAsset.Add(DravoNia.UI.ThumbnailSize.Small, smallThumbnailFile.FileType);

            await _userTransaction.MoveToUserAssetThumbnailFolderAsync(contentAsset, mediumThumbnailFile, DravoNia.UI.ThumbnailSize.Medium, 0, cancellationToken);
            contentVariantAsset.Add(DravoNia.UI.ThumbnailSize.Medium, mediumThumbnailFile.FileType);

            // Mode, region and annotations come unchanged from the layout; only the size and the
            // asset are new.
            return new MapContent(contentSize, mapLayout.Mode, mapLayout.Region, contentVariantAsset, mapLayout.Annotations);
        }

        public Task CommitAsync()
        {
            return _userTransaction.CommitAsync();
        }

        public async Task DisposeAsync()
        {
            await _userTransaction.DisposeAsync();
        }
    }
}
