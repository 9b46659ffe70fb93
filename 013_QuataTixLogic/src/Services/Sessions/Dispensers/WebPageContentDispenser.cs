/*
 * Turns a captured page image and its two thumbnails into web page content backed by a registered
 * asset, doing every file step through one user transaction. The image's pixel size is read first.
 * The file is then registered, both thumbnails are moved and recorded, and the content is built
 * from the URI, size and asset file. CommitAsync and DisposeAsync only forward to the transaction,
 * so the dispenser's lifetime is the transaction's.
 */
using System;
using System.Threading;
using Windows.Storage;
using Windows.Storage.FileProperties;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards.Contents;
using DravoNia.Foundation;
using DravoNia.UI;

using System.Threading.Tasks;


namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public sealed class WebPageContentDispenser : IAsyncDisposable
    {
        private readonly IUserTransaction _userTransaction;

        public WebPageContentDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
        }

        private async Task<Asset> PrepareAssetAsync(StorageFile file, string description, CancellationToken cancellationToken)
        {
            Asset asset = await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(file, description, cancellationToken);
            return asset;
        }

        public async Task<WebPageContent> PayoutAsync(Uri uri, String description, StorageFile contentFile, StorageFile mediumThumbnailFile, StorageFile smallThumbnailFile, CancellationToken cancellationToken)
        {
            // The dimensions are read before the file is handed to the transaction, and the token
            // also cancels this WinRT call through AsTask.
            ImageProperties properties = await contentFile.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            Windows.Foundation.Size size = new Windows.Foundation.Size(properties.Width, properties.Height);
            Asset asset = await PrepareAssetAsync(contentFile, description, cancellationToken);

            // The asset file is created with index 0 to match the 0 passed to both thumbnail
            // moves.
            AssetFile assetFile = new AssetFile(asset, 0, true);

            await _userTransaction.MoveToUserAssetThumbnailFolderAsync(asset, smallThumbnailFile, ThumbnailSize.Small, 0, cancellationToken);
            // Each thumbnail is recorded by size with its file extension only after its move has
            // finished, so a failed move leaves it unrecorded.
            assetFile.Add(ThumbnailSize.Small, smallThumbnailFile.FileType);

            await _userTransaction.MoveToUserAssetThumbnailFolderAsync(asset, mediumThumbnailFile, ThumbnailSize.Medium, 0, cancellationToken);
            assetFile.Add(ThumbnailSize.Medium, mediumThumbnailFile.FileType);

            return new WebPageContent(uri, size, assetFile);
        }

        public Task CommitAsync()
        {
            return _userTransaction.CommitAsync();
        }

        /// <summary>
        /// Disposal is delegated entirely to the transaction, which this dispenser received from
        /// its caller.
        /// </summary>
        public async Task DisposeAsync()
        {
            await _userTransaction.DisposeAsync();
        }
    }
}
