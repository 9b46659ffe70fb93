/*
 * Turns a map image and its two thumbnails into MapContent within a user transaction. PayoutAsync
 * reads the image's pixel size and registers the image as an asset described as "Map". It then
 * places the small and then the medium thumbnail under that asset, recording each thumbnail's file
 * type on the AssetFile. CommitAsync and DisposeAsync act on the same transaction.
 */
namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Windows.Foundation;
    using Windows.Storage;

    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Logic.Models.Assets;
    using QuataTix.Logic.Models.Cards.Contents;

    public sealed class MapContentDispenser : IAsyncDisposable
    {
        private readonly IUserTransaction _userTransaction;

        public MapContentDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
        }

        private async Task<Asset> PrepareAssetAsync(StorageFile file, string description, CancellationToken cancellationToken)
        {
            return await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(file, description, cancellationToken);
        }

        public async Task<MapContent> PayoutAsync(MapLayout mapLayout, StorageFile contentFile, StorageFile mediumThumbnailFile, StorageFile smallThumbnailFile, CancellationToken cancellationToken)
        {
            // The dimensions are read first, before contentFile is handed to
            // RegisterAndMoveToLocalAssetFolderAsync.
            var contentProperties = await contentFile.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            var contentSize = new Windows.Foundation.Size(contentProperties.Width, contentProperties.Height);

            var asset = await PrepareAssetAsync(contentFile, "Map", cancellationToken);

            var assetFile = new AssetFile(asset, 0, true);
            // Each Add follows its move, so an exception from a move ends the payout before that
            // size is recorded.
            await _userTransaction.MoveToUserAssetThumbnailFolderAsync(asset, smallThumbnailFile, ThumbnailSize.Small, 0, cancellationToken);
            assetFile.Add(ThumbnailSize.Small, smallThumbnailFile.FileType);
            await _userTransaction.MoveToUserAssetThumbnailFolderAsync(asset, mediumThumbnailFile, ThumbnailSize.Medium, 0, cancellationToken);
            assetFile.Add(ThumbnailSize.Medium, mediumThumbnailFile.FileType);

            // Mode, region and annotations come straight from mapLayout; only the size and the
            // asset file are produced here.
            return new MapContent(contentSize, mapLayout.Mode, mapLayout.Region, assetFile, mapLayout.Annotations);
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
