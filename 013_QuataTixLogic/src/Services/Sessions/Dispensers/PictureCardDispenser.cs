/*
 * Builds picture cards from image files inside a user transaction. PayoutAsync first tries, for
 * non-temporary files, to reuse an asset already registered for the file. Otherwise it registers
 * the file as an asset and renders Normal and Large JPEG thumbnails into user temporary files,
 * which are moved into the asset's thumbnail folder and then collected in a shared list.
 * CommitAsync detaches every collected file and commits the transaction, while DisposeAsync
 * disposes the collection and then the transaction. The static helpers check and shrink an image
 * on their own, without the transaction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Graphics;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Strokes;
using QuataTix.Logic.Models.Thumbnails;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public sealed class PictureCardDispenser : IAsyncDisposable
    {
        /// <summary>
        /// Thumbnails are always encoded with the JPEG encoder, and this value names both the
        /// temporary thumbnail files and the extension recorded in each AssetFile, so it must stay
        /// in step with that encoder.
        /// </summary>
        public const string ShrinkExtension = ".jpg";

        private readonly IUserTransaction _userTransaction;
        /// <summary>
        /// Temporary files detached from their creation scope after a successful thumbnail move;
        /// CommitAsync and DisposeAsync both act on them.
        /// </summary>
        private readonly AsyncDisposables<TemporaryFile> _temporaryFiles;

        public static async Task<bool> IsShringRequiredAsync(StorageFile file, CancellationToken cancellationToken)
        {
            var properties = await file.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            // Only the pixel width and height from the image properties decide the result.
            return PictureImageSizeChecker.IsShrinkRequiredAsync(properties.Width, properties.Height);
        }

        public static async Task ShrinkAsync(StorageFile sourceFile, StorageFile destinationFile, CancellationToken cancellationToken)
        {
            using (var sourceStream = await sourceFile.OpenReadAsync())
            using (var destinationStream = await destinationFile.OpenAsync(FileAccessMode.ReadWrite))
            {
                // The source is re-encoded as JPEG within a 1280 by 960 box, and the flush below
                // writes the encoded bytes before the streams are disposed.
                await ImageUtils.UniformSizeAsync(1280, 960, sourceStream, BitmapEncoder.JpegEncoderId, destinationStream, cancellationToken);
                await destinationStream.FlushAsync();
            }
        }

        public PictureCardDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        private async Task<string> PrepareThumbnailFileAsync(StorageFile file, Asset asset, ThumbnailSize thumbnailSize, CancellationToken cancellationToken)
        {
            // The temporary file is detached only after the render and the move both succeed, so
            // if either throws, the file stays with the Using scope.
            await Awaitables.Using(() => _userTransaction.CreateUserTemporaryFileAsync(ShrinkExtension, cancellationToken))
                .ProcessWithDetachableAsync(async tempFile =>
                {
                    using (var destinationStream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                    using (var sourceStream = await file.OpenReadAsync().AsTask(cancellationToken))
                    {
                        // The target area depends on the thumbnail size, so the Normal and Large
                        // calls produce different images from the same source.
                        await ImageUtils.FitWithinAreaAsync(ThumbnailSpecifications.GetThumbnailArea(thumbnailSize), sourceStream, BitmapEncoder.JpegEncoderId, destinationStream, cancellationToken);
                        await destinationStream.FlushAsync().AsTask(cancellationToken);
                    }
                    // Index 0 matches the AssetFile index and the lookup index used in
                    // TryRecycleAsync.
                    await _userTransaction.MoveToUserAssetThumbnailFolderAsync(asset, tempFile.Ref.Ref, thumbnailSize, 0, cancellationToken);
                    _temporaryFiles.Add(tempFile.Detach());
                });
            // The same extension is returned for every size because every thumbnail is encoded as
            // JPEG.
            return ShrinkExtension;
        }

        private async Task<Asset> PrepareAssetAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            // Temporary files, such as captures, are moved into the local asset folder under the
            // "captured" label, while other files are registered where they are.
            if (isTemporaryFile)
            {
                return await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(file, "captured", cancellationToken);
            }
            else
            {
                return await _userTransaction.RegisterLocalAssetFileAsync(file, null, cancellationToken);
            }
        }

        private async Task<PictureCard> TryRecycleAsync(StorageFile file, CancellationToken cancellationToken)
        {
            var asset = await _userTransaction.FindAssetFromLocalFileAsync(file, cancellationToken);
            // A null result tells PayoutAsync to register the file and build a card from scratch.
            if (asset == null)
            {
                return null;
            }
            var property = await file.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            var actualSize = new Size(property.Width, property.Height);
            var tag = _userTransaction.SignedInUser.PersonalUser.ToTag();
            var assetFile = new AssetFile(asset, 0, true);
            var thumbnail200Extension = await _userTransaction.TryGetAssetThumbnailExtension(asset, ThumbnailSize.Normal, 0);
            // No thumbnails are generated here, so a recycled card lacks any size whose extension
            // is not found.
            if (thumbnail200Extension != null)
            {
                assetFile.Add(ThumbnailSize.Normal, thumbnail200Extension);
            }
            var thumbnail600Extension = await _userTransaction.TryGetAssetThumbnailExtension(asset, ThumbnailSize.Large, 0);
            if (thumbnail600Extension != null)
            {
                assetFile.Add(ThumbnailSize.Large, thumbnail600Extension);
            }
            var picture = new PictureContent(actualSize, assetFile);
            // The drawing canvas is sized from the picture's actual pixel size.
            var drawing = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(actualSize));
            var title = new TitleGadget() { Forecolor = Colors.White, HorizontalAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
            return new PictureCard() { Author = tag, Content = picture, TitleGadget = title, DrawnGadget = drawing };
        }

        public async Task<PictureCard> PayoutAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            // Temporary files skip recycling and are always registered as new assets.
            if (!isTemporaryFile)
            {
                var recycled = await TryRecycleAsync(file, cancellationToken);
                if (recycled != null)
                {
                    return recycled;
                }
            }

            var property = await file.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            var actualSize = new Size(property.Width, property.Height);
            // The asset must exist before the thumbnails are prepared, because they are moved into
            // this asset's thumbnail folder.
            var asset = await PrepareAssetAsync(file, isTemporaryFile, cancellationToken);
            var tag = _userTransaction.SignedInUser.PersonalUser.ToTag();
            var assetFile = new AssetFile(asset, 0, true);
            var thumbnail200Extension = await PrepareThumbnailFileAsync(file, asset, ThumbnailSize.Normal, cancellationToken);
            assetFile.Add(ThumbnailSize.Normal, thumbnail200Extension);
            var thumbnail600Extension = await PrepareThumbnailFileAsync(file, asset, ThumbnailSize.Large, cancellationToken);
            assetFile.Add(ThumbnailSize.Large, thumbnail600Extension);
            var picture = new PictureContent(actualSize, assetFile);
            var drawing = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(actualSize));
            var title = new TitleGadget() {Forecolor = Colors.White, HorizontalAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
            return new PictureCard() { Author = tag, Content = picture, TitleGadget = title, DrawnGadget = drawing };
        }

        public Task CommitAsync()
        {
            // The collected temporary files are detached before the transaction commits.
            foreach (var each in _temporaryFiles)
            {
                each.Detach();
            }
            return _userTransaction.CommitAsync();
        }

        /// <summary>
        /// The remaining temporary files are deleted before the transaction is disposed.
        /// </summary>
        public async Task DisposeAsync()
        {
            // The temporary files are handled before the transaction is disposed.
            await _temporaryFiles.DisposeAsync();
            await _userTransaction.DisposeAsync();
        }
    }
}
