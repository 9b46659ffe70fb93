/*
 * Turns an ink data set into a drawn gadget inside one user transaction. The ink is serialized
 * into a temporary file that is registered as an asset, and small and large PNG thumbnails are
 * rendered from the same data and moved into the thumbnail folder. Each temporary file that has
 * been used is detached from its using scope and kept in a shared collection. CommitAsync detaches
 * those files and commits the transaction, while DisposeAsync disposes the remaining files and
 * then the transaction, so a payout should end with CommitAsync or DisposeAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Serializing;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public sealed class DrawnGadgetDispenser : IAsyncDisposable
    {
        private readonly IUserTransaction _userTransaction;
        /// <summary>
        /// Temporary files whose contents have already been moved into assets, held here until
        /// CommitAsync or DisposeAsync.
        /// </summary>
        private readonly AsyncDisposables<TemporaryFile> _temporaryFiles; 

        public DrawnGadgetDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        private async Task<AssetFile> PrepareAssetFileAsync(IInkObjectDataSet dataSet, CancellationToken cancellationToken)
        {
            // Until Detach is called, the temporary file belongs to this Using scope, so a failure
            // in serialization or registration leaves it to that scope.
            var assetFile = await Awaitables.Using(
                () =>
                    _userTransaction.CreateUserTemporaryFileAsync(".lnstroke", cancellationToken))
                .ProcessWithDetachableAsync(async tempFile =>
                {
                    using (var contentStream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite)
                        .AsTask(cancellationToken))
                    {
                        await InkObjectSerializer.SerializeAsync(dataSet, contentStream, cancellationToken);
                    }

                    // The stream is closed before this call, so the file is complete when it is
                    // registered and moved.
                    var asset = await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(
                        tempFile.Ref.Ref,
                        "drawn", cancellationToken);
                    // Detach runs only after the move succeeds, so only registered files join the
                    // shared collection.
                    _temporaryFiles.Add(tempFile.Detach());
                    return new AssetFile(asset, 0u, true);
                });

            return assetFile;
        }

        private async Task<string> PrepareThumbnailFileAsync(
            Windows.Foundation.Size contentSize,
            DXInkLayerFactory inkLayerFactory,
            Asset asset,
            ThumbnailSize thumbnailSize,
            CancellationToken cancellationToken)
        {
            var extension = await Awaitables.Using(
                () =>
                    _userTransaction.CreateUserTemporaryFileAsync(".png", cancellationToken))
                .ProcessWithDetachableAsync(async tempFile =>
                {
                    // The render size is derived from both the requested thumbnail size and the
                    // content size.
                    var thumbnailRenderSize = ThumbnailSpecifications.GetThumbnailRenderSize(thumbnailSize, contentSize);
                    using (var renderer = new DXImageRenderer(thumbnailRenderSize.Width, thumbnailRenderSize.Height))
                    {
                        var layerResources = renderer.TakeResources();
                        // The layer maps the full content size onto the smaller render size.
                        var layer = await inkLayerFactory.CreateLayerAsync(
                            layerResources,
                            contentSize, new Windows.Foundation.Size(thumbnailRenderSize.Width, thumbnailRenderSize.Height));
                        renderer.AddLayer(layer);

                        using (var outputStream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite)
                            .AsTask(cancellationToken))
                        {
                            await renderer.RenderToPngStreamAsync(outputStream);
                            // Flushing inside the using block makes sure the PNG bytes are written
                            // before the stream is disposed and the file moved.
                            await outputStream.FlushAsync().AsTask(cancellationToken);
                        }
                    }

                    // The move runs after the renderer and the stream are disposed.
                    await _userTransaction.MoveToUserAssetThumbnailFolderAsync(
                        asset, tempFile.Ref.Ref, thumbnailSize, 0u, cancellationToken);
                    _temporaryFiles.Add(tempFile.Detach());
                    return ".png";
                });

            return extension;
        }

        public async Task<DrawnGadget> PayoutAsync(
            Windows.Foundation.Size contentSize,
            IInkObjectDataSet dataSet,
            CancellationToken cancellationToken)
        {
            var assetFile = await PrepareAssetFileAsync(dataSet, cancellationToken);

            // One factory serves both thumbnails, so the ink data is read into a single layer
            // source.
            var inkLayerFactory = new DXInkLayerFactory(dataSet);

            var extension = await PrepareThumbnailFileAsync(contentSize, inkLayerFactory,
                assetFile.Asset, ThumbnailSize.Small, cancellationToken);
            // Each thumbnail's extension is recorded on the asset file, small first and then
            // large.
            assetFile.Add(ThumbnailSize.Small, extension);

            extension = await PrepareThumbnailFileAsync(contentSize, inkLayerFactory,
                assetFile.Asset, ThumbnailSize.Large, cancellationToken);
            assetFile.Add(ThumbnailSize.Large, extension);

            // The gadget takes its size from the data set, not from contentSize.
            return new DrawnGadget(dataSet.Size, assetFile);
        }

        public Task CommitAsync()
        {
            // Detaching every file before commit keeps the committed assets out of temporary-file
            // disposal.
            foreach (var temporaryFile in _temporaryFiles)
            {
                temporaryFile.Detach();
            }
            return _userTransaction.CommitAsync();
        }

        public async Task DisposeAsync()
        {
            // Files are disposed before the transaction they were created under.
            await _temporaryFiles.DisposeAsync();
            await _userTransaction.DisposeAsync();
        }
    }
}
