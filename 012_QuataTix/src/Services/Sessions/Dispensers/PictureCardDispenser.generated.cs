/*
 * Turns an image file into a PictureCard through a shared user transaction. PayoutAsync first
 * tries to rebuild a card from an asset already registered for a non-temporary file. Otherwise it
 * registers the file as an asset and renders small and medium JPEG thumbnails into user temporary
 * files, which are moved into the asset's thumbnail folder. Each moved temporary file is detached
 * from its scope and tracked, so CommitAsync can detach them all before committing, while
 * DisposeAsync disposes them and then the transaction. The static helpers check and shrink a
 * source image without needing an instance.
 */
#pragma warning disable 1591

namespace QuataTix.Services.Sessions.Dispensers
{
    using System;
    using IAsyncDisposable = DravoNia.Foundation.IAsyncDisposable;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Graphics.Imaging;
    using Windows.Storage;
    using Windows.Storage.Streams;
    using Windows.UI;
    using Windows.UI.Xaml;
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Models.Assets;
    using QuataTix.Models.Cards;
    using QuataTix.Models.Cards.Contents;
    using QuataTix.Models.Cards.Gadgets;
    using QuataTix.Models.Cards.Metadata;
    using QuataTix.Models.Thumbnails;

    public sealed class PictureCardDispenser : IAsyncDisposable
    {
        /// <summary>
        /// Extension used when creating thumbnail temporary files; PrepareThumbnailFileAsync also
        /// returns it as the value recorded in AssetFile for each thumbnail size.
        /// </summary>
        public const string ShrinkExtension = ".jpg";
        private readonly IUserTransaction _userTransaction;

        /// <summary>
        /// Holds every thumbnail temporary file whose move succeeded; CommitAsync calls Detach on
        /// each, and DisposeAsync disposes the whole collection.
        /// </summary>
        private readonly AsyncDisposables<TemporaryFile>
            _temporaryFiles;

        /// <summary>
        /// Reads the image's pixel width and height from the file's properties and lets
        /// PictureImageSizeChecker decide from those two numbers alone.
        /// </summary>
        public static async Task<bool> IsShringRequiredAsync(
            StorageFile file, CancellationToken cancellationToken)
        {
            var props = await file.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            return PictureImageSizeChecker.IsShrinkRequiredAsync(
                props.Width, props.Height);
        }

        /// <summary>
        /// Re-encodes the source as JPEG into the destination, sized by ImageUtils.UniformSizeAsync
        /// against a 1280 by 960 bound; the token reaches only the resize step, not the two file
        /// opens.
        /// </summary>
        public static async Task ShrinkAsync(
            StorageFile sourceFile, StorageFile destinationFile,
            CancellationToken cancellationToken)
        {
            using (var sourceStream = await sourceFile.OpenReadAsync())
            using (var destinationStream =
                    await destinationFile.OpenAsync(FileAccessMode.ReadWrite))
            {
                await ImageUtils.UniformSizeAsync(
                    1280,
                    960,
                    sourceStream, BitmapEncoder.JpegEncoderId,
                    destinationStream, cancellationToken);
                // Flushes while the stream is still open so the encoded bytes are written before
                // both streams are disposed.
                await destinationStream.FlushAsync();
            }
        }

        public PictureCardDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        /// <summary>
        /// Fits the image within the area defined for the given thumbnail size, writes it to a new
        /// temporary file, moves that file into the asset's thumbnail folder at index 0, and
        /// returns the extension rather than a path.
        /// </summary>
        private async Task<string> PrepareThumbnailFileAsync(
            StorageFile file, Asset asset, ThumbnailSize thumbnailSize,
            CancellationToken cancellationToken)
        {
            await Awaitables.Using(
                    async () => await _userTransaction
                        .CreateUserTemporaryFileAsync(ShrinkExtension, cancellationToken))
                .ProcessWithDetachableAsync(async tempFile =>
                {
                    using (var tempStream = await tempFile.Ref.Ref.OpenAsync(
                        FileAccessMode.ReadWrite).AsTask(cancellationToken))
                    using (var source = await file.OpenReadAsync().AsTask(cancellationToken))
                    {
                        await ImageUtils.FitWithinAreaAsync(
                            ThumbnailSpecifications.GetThumbnailArea(thumbnailSize),
                            source, BitmapEncoder.JpegEncoderId, tempStream,
                            cancellationToken);

                        // Flushes before the move so the moved file holds the complete encoded
                        // image.
                        await tempStream.FlushAsync().AsTask(cancellationToken);
                    }

                    await _userTransaction.MoveToUserAssetThumbnailFolderAsync(
                        asset, tempFile.Ref.Ref, thumbnailSize, 0, cancellationToken);

                    // Detach runs only after the move has completed, and the detached file is kept
                    // so CommitAsync and DisposeAsync can handle it later.
                    _temporaryFiles.Add(tempFile.Detach());
                });

            return ShrinkExtension;
        }

        private async Task<Asset> PrepareAssetAsync(
            StorageFile file, bool isTemporaryFile,
            CancellationToken cancellationToken)
        {
            // Temporary files are registered and moved into the local asset folder with the
            // "captured" argument; any other file is registered in place with null as its second
            // argument.
            if (isTemporaryFile)
            {
                return await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(
                    file, "captured", cancellationToken);
            }
            else
            {
                return await _userTransaction
                    .RegisterLocalAssetFileAsync(file, null, cancellationToken);
            }
        }

        /// <summary>
        /// Returns null when the transaction knows no asset for this file; otherwise it builds a
        /// card from the existing asset without rendering anything new. A thumbnail size is added
        /// only when its extension is still found, so the AssetFile may hold zero, one or two
        /// sizes.
        /// </summary>
        private async Task<PictureCard> TryRecycleAsync(
            StorageFile file, CancellationToken cancellationToken)
        {
            var asset = await _userTransaction.FindAssetFromLocalFileAsync(
                file, cancellationToken);

            if (asset == null)
            {
                return null;
            }

            var properties = await file.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            // The canvas takes the image's pixel dimensions directly; a 4000 by 3000 image gives a
            // 4000 by 3000 canvas.
            var canvasSize = new Windows.Foundation.Size(properties.Width, properties.Height);
            var author = UserAuthorExtension.ToTag(_userTransaction.SignedInUser.PersonalUser);
            var assetFile = new AssetFile(asset, 0, true);

            var fileName = await _userTransaction.TryGetAssetThumbnailExtension(
                asset, ThumbnailSize.Small, 0);

            if (fileName != null)
            {
                assetFile.Add(ThumbnailSize.Small, fileName);
            }

            var largeFileName = await _userTransaction.TryGetAssetThumbnailExtension(
                asset, ThumbnailSize.Medium, 0);
            if (largeFileName != null)
            {
                assetFile.Add(ThumbnailSize.Medium, largeFileName);
            }

            var content = new PictureContent(canvasSize, assetFile);
            // The drawing layer's size is derived from the picture canvas through
            // CanvasSizeFromWindowSize.
            var drawABit = new DrawnGadget(
                DrawnGadget.CanvasSizeFromWindowSize(canvasSize));
            var title = new TitleGadget
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            return new PictureCard
            {
                Author = author,
                Content = content,
                TitleGadget = title,
                DrawnGadget = drawABit
            };
        }

        /// <summary>
        /// Temporary files never try recycling, so they always produce a new asset; other files
        /// reuse an existing asset when TryRecycleAsync finds one.
        /// </summary>
        public async Task<PictureCard> PayoutAsync(
            StorageFile file, bool isTemporaryFile,
            CancellationToken cancellationToken)
        {
            var card = isTemporaryFile
                ? null
                : await TryRecycleAsync(file, cancellationToken);

            if (card != null)
            {
                return card;
            }

            // The image properties are read before PrepareAssetAsync, which for temporary files
            // moves the file into the asset folder.
            var properties = await file.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            var canvasSize = new Windows.Foundation.Size(properties.Width, properties.Height);
            var asset = await PrepareAssetAsync(
                file, isTemporaryFile, cancellationToken);
            var author = UserAuthorExtension.ToTag(_userTransaction.SignedInUser.PersonalUser);
            var assetFile = new AssetFile(asset, 0, true);

            // Thumbnails are rendered after the asset exists because each one is moved into that
            // asset's thumbnail folder; Small is rendered first, then Medium.
            assetFile.Add(
                ThumbnailSize.Small,
                await PrepareThumbnailFileAsync(
                    file, asset, ThumbnailSize.Small, cancellationToken));

            assetFile.Add(
                ThumbnailSize.Medium,
                await PrepareThumbnailFileAsync(
                    file, asset, ThumbnailSize.Medium, cancellationToken));

            var content = new PictureContent(canvasSize, assetFile);
            var drawABit = new DrawnGadget(
                DrawnGadget.CanvasSizeFromWindowSize(canvasSize));
            var title = new TitleGadget
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            return new PictureCard
            {
                Author = author,
                Content = content,
                TitleGadget = title,
                DrawnGadget = drawABit
            };
        }

        /// <summary>
        /// Detaches every tracked temporary file so it is not released when the collection is
        /// disposed, then commits the transaction; the files stay in the collection.
        /// </summary>
        public Task CommitAsync()
        {
            foreach (var tempFile in _temporaryFiles)
            {
                tempFile.Detach();
            }

            return _userTransaction.CommitAsync();
        }

        /// <summary>
        /// The remaining temporary files are disposed before the transaction. Files still attached
        /// after an uncommitted session are released here.
        /// </summary>
        public async Task DisposeAsync()
        {
            await _temporaryFiles.DisposeAsync();
            await _userTransaction.DisposeAsync();
        }
    }
}
#pragma warning restore 1591
