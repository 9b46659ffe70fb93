/*
 * Turns a video StorageFile into a VideoCard inside a user transaction. PayoutAsync first tries,
 * for files that are not temporary, to reuse an asset already registered for the file along with
 * its stored thumbnails. Otherwise it registers the file as a new asset and renders its first
 * frame into wide and square JPEG thumbnails, each written to a temporary file that is moved into
 * the asset's thumbnail folder and then kept in _temporaryFiles. Callers invoke PayoutAsync as
 * needed, then CommitAsync to commit the transaction, and finally DisposeAsync, which releases any
 * temporary files still held and the transaction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Containers;
using QuataTix.Logic.Models.Thumbnails;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    /// <summary>
    /// Builds video cards and owns the transaction it is given, which is disposed along with it.
    /// </summary>
    public sealed class VideoCardDispenser : IAsyncDisposable
    {
        /// <summary>
        /// All asset registration, temporary file creation, moves, commit and disposal go through
        /// this transaction.
        /// </summary>
        private readonly IUserTransaction _userTransaction;
        /// <summary>
        /// Collects temporary thumbnail files after they have been moved into an asset's thumbnail
        /// folder, until CommitAsync or DisposeAsync handles them.
        /// </summary>
        private readonly AsyncDisposables<TemporaryFile> _temporaryFiles;

        /// <summary>
        /// Serves as the temporary file extension and as the value recorded in each new AssetFile
        /// entry, matching the JPEG render format.
        /// </summary>
        private const string ThumbnailExtension = ".jpg";

        public VideoCardDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        /// <summary>
        /// Equal size counts as over the limit: with limitBytes 1000, a 1000-byte file returns
        /// true. The limit is cast to ulong, so a negative value wraps to a very large number.
        /// </summary>
        public static async Task<bool> IsOverMaxBytesAsync(StorageFile file, long limitBytes)
        {
            var property = await file.GetBasicPropertiesAsync();
            return property.Size >= (ulong)limitBytes;
        }

        private async Task PrepareThumbnailFileAsync(VideoFrame frame, Asset asset, ThumbnailSize thumbnailSize, CancellationToken cancellationToken)
        {
            // The temporary file is created through the transaction and handed to the callback as
            // a detachable resource.
            await Awaitables.Using(async () => await _userTransaction.CreateUserTemporaryFileAsync(ThumbnailExtension, cancellationToken))
                .ProcessWithDetachableAsync(async tempFile =>
                {
                    using (var stream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                    {
                        // The render size comes from the requested thumbnail kind and the frame's
                        // own width and height.
                        var size = ThumbnailSpecifications.GetThumbnailRenderSize(thumbnailSize,
                            new Size(frame.Width, frame.Height));
                        await frame.RenderToStreamAsync(size.Width, size.Height, DXImageContainerFormats.Jpeg, stream)
                            .AsTask(cancellationToken);
                        // Flushing makes sure the rendered bytes are written before the file is
                        // moved.
                        await stream.FlushAsync();
                    }

                    await _userTransaction
                        .MoveToUserAssetThumbnailFolderAsync(asset, tempFile.Ref.Ref, thumbnailSize, 0, cancellationToken);
                    // The file is detached only after the move succeeds, and is then held in
                    // _temporaryFiles.
                    _temporaryFiles.Add(tempFile.Detach());
                });
        }

        private async Task<Asset> PrepareAssetAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            // Temporary files are registered and moved into the local asset folder under
            // "captured". Other files are registered in place.
            if (isTemporaryFile)
            {
                return await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(file, "captured", cancellationToken);
            }
            else
            {
                return await _userTransaction.RegisterLocalAssetFileAsync(file, null, cancellationToken);
            }
        }

        private async Task<VideoCard> TryRecycleAsync(StorageFile file, CancellationToken cancellationToken)
        {
            var asset = await _userTransaction.FindAssetFromLocalFileAsync(file, cancellationToken);
            // A null result means no asset matches the file, and PayoutAsync falls back to
            // creating a new one.
            if (asset == null)
                return null;

            var authorTag = _userTransaction.SignedInUser.PersonalUser.ToTag();
            using (var stream = await file.OpenReadAsync().AsTask(cancellationToken))
            {
                // Only the first video stream is read. Its dimensions and duration describe the
                // card, and no frame is decoded.
                var reader = new MediaReader(stream, MediaStreamTypes.Video).OpenFirstVideoStream();
                var windowSize = new Size(reader.Width, reader.Height);
                var durationSeconds = reader.DurationSeconds;

                var assetFile = new AssetFile(asset, 0, true);
                // Each stored thumbnail is added only when the lookup returns a value, so a
                // recycled card may have neither, one, or both.
                var widePath = await _userTransaction.TryGetAssetThumbnailExtension(asset, ThumbnailSize.Wide, 0);
                if (widePath != null)
                    assetFile.Add(ThumbnailSize.Wide, widePath);
                var squarePath = await _userTransaction.TryGetAssetThumbnailExtension(asset, ThumbnailSize.Square, 0);
                if (squarePath != null)
                    assetFile.Add(ThumbnailSize.Square, squarePath);

                var contentModel = new VideoContent(windowSize, 0, durationSeconds, 1, false, assetFile);
                var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
                var titleGadget = new TitleGadget
                {
                    Forecolor = Colors.White,
                    HorizontalAlignment = Windows.UI.Xaml.TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Bottom,
                };
                var createdCard = new VideoCard
                {
                    DurationSeconds = durationSeconds,
                    Author = authorTag,
                    Content = contentModel,
                    TitleGadget = titleGadget,
                    DrawnGadget = drawnGadget,
                };
                return createdCard;
            }
        }

        public async Task<VideoCard> PayoutAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            // Temporary files never try to reuse an asset, so each one always becomes a new asset.
            if (!isTemporaryFile)
            {
                var recycled = await TryRecycleAsync(file, cancellationToken);
                if (recycled != null)
                    return recycled;
            }

            var asset = await PrepareAssetAsync(file, isTemporaryFile, cancellationToken);
            var authorTag = _userTransaction.SignedInUser.PersonalUser.ToTag();
            using (var stream = await file.OpenReadAsync().AsTask(cancellationToken))
            {
                var reader = new MediaReader(stream, MediaStreamTypes.Video).OpenFirstVideoStream();
                var windowSize = new Size(reader.Width, reader.Height);
                var durationSeconds = reader.DurationSeconds;

                var assetFile = new AssetFile(asset, 0, true);

                // A single decoded frame feeds both thumbnails, rendered wide first and then
                // square.
                var frame = await reader.NextFrameAsync();
                await PrepareThumbnailFileAsync(frame, asset, ThumbnailSize.Wide, cancellationToken);
                assetFile.Add(ThumbnailSize.Wide, ThumbnailExtension);
                await PrepareThumbnailFileAsync(frame, asset, ThumbnailSize.Square, cancellationToken);
                assetFile.Add(ThumbnailSize.Square, ThumbnailExtension);
                // The local reference to the frame is dropped once both thumbnails are rendered.
                frame = null;

                var contentModel = new VideoContent(windowSize, 0, durationSeconds, 1, false, assetFile);
                // The canvas size is derived from the video's dimensions, and the title is drawn
                // in white, centered along the bottom.
                var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
                var titleGadget = new TitleGadget
                {
                    Forecolor = Colors.White,
                    HorizontalAlignment = Windows.UI.Xaml.TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Bottom,
                };
                var createdCard = new VideoCard
                {
                    DurationSeconds = durationSeconds,
                    Author = authorTag,
                    Content = contentModel,
                    TitleGadget = titleGadget,
                    DrawnGadget = drawnGadget,
                };
                return createdCard;
            }
        }

        public Task CommitAsync()
        {
            // Each held temporary file is detached before the transaction commits, so the later
            // DisposeAsync finds none still held to release.
            foreach (var tempFile in _temporaryFiles)
            {
                tempFile.Detach();
            }
            return _userTransaction.CommitAsync();
        }

        public async Task DisposeAsync()
        {
            // Any temp files still held are released first, and then the transaction is disposed,
            // so uncommitted changes are discarded.
            await _temporaryFiles.DisposeAsync();
            await _userTransaction.DisposeAsync();
        }
    }
}
