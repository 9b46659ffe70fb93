/*
 * Turns a captured web page image and its two thumbnails into a WebPageContent backed by a
 * registered asset, doing all the work through the supplied user transaction. PayoutAsync reads
 * the image dimensions, registers the content file and moves it into the local asset folder, then
 * moves the small and medium thumbnails into the asset thumbnail folder and records their file
 * types on the AssetFile. CommitAsync applies the transaction to the database, and DisposeAsync
 * disposes of it.
 */
using QuataTix.Models.Assets;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Remote;
using DravoNia.Foundation;
using DravoNia.UI;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Services.Sessions.Dispensers
{
    /// <summary>
    /// WEBページコンテンツを払い出すオブジェクトです。
    /// </summary>
    public sealed class WebPageContentDispenser :
        IAsyncDisposable
    {
        private readonly IUserTransaction _userTransaction;

        public WebPageContentDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
        }

        /// <summary>
        /// アセットを準備します。
        /// </summary>
        private async Task<Asset> PrepareAssetAsync(
            StorageFile file, string description,
            CancellationToken cancellationToken)
        {
            var asset = await _userTransaction.
                RegisterAndMoveToLocalAssetFolderAsync(file, description, cancellationToken);
            return asset;
        }

        /// <summary>
        /// WEBページコンテンツを払い出します。
        /// </summary>
        public async Task<WebPageContent> PayoutAsync(
            Uri uri, string description,
            StorageFile contentFile,
            StorageFile mediumThumbnailFile,
            StorageFile smallThumbnailFile,
            CancellationToken cancellationToken)
        {
            // 壁紙サイズを取得する。
            var imageProperties = await contentFile.Properties.
                GetImagePropertiesAsync().AsTask(cancellationToken);
            // The image's pixel width and height become the content's size, and they are read
            // before the file is registered and moved.
            var size = new Size(imageProperties.Width, imageProperties.Height);

            // アセットを作成する。
            var asset = await PrepareAssetAsync(
                contentFile, description, cancellationToken);
            // The thumbnails below are moved with the same index 0 that is passed here.
            var assetFile = new AssetFile(asset, 0, true);

            // 小サムネイルを作成する。
            await _userTransaction.MoveToUserAssetThumbnailFolderAsync(
                asset, smallThumbnailFile, ThumbnailSize.Small, 0, cancellationToken);
            // Only the thumbnail's file type is recorded on the AssetFile, after the file has been
            // moved for the asset.
            assetFile.Add(ThumbnailSize.Small, smallThumbnailFile.FileType);

            // 中サムネイルを作成する。
            await _userTransaction.MoveToUserAssetThumbnailFolderAsync(
                asset, mediumThumbnailFile, ThumbnailSize.Medium, 0, cancellationToken);
            assetFile.Add(ThumbnailSize.Medium, mediumThumbnailFile.FileType);

            // This size is the image size, which the WebPageCardDispenser overload later treats as
            // the window size.
            return new WebPageContent(uri, size, assetFile);
        }

        /// <summary>
        /// 行ったトランザクションをデータベースに反映します。
        /// </summary>
        public Task CommitAsync()
        {
            // Without this call the registrations done by PayoutAsync are not applied to the
            // database.
            return _userTransaction.CommitAsync();
        }

        #region IAsyncDisposableの実装

        public async Task DisposeAsync()
        {
            // The transaction is the only resource held, and awaiting its disposal lets any
            // failure reach the caller.
            await _userTransaction.DisposeAsync();
        }

        #endregion
    }
}
