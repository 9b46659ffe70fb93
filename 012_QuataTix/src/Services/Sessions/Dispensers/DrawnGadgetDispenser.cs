/*
 * Turns a drawn ink data set into a stored asset with small and medium PNG previews, all inside
 * one user transaction. PayoutAsync first serializes the data set to a temporary file that is
 * registered into the local asset folder, then renders each preview through one shared layer
 * factory and moves it into the thumbnail folder. Each produced file is detached from its creation
 * scope and kept in a shared list. CommitAsync releases that list before committing, so callers
 * must commit before disposing to keep the output.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.UI;
using Windows.Storage.Streams;
using QuataTix.Serializing;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Thumbnails;
using DravoNiaDX;

namespace QuataTix.Services.Sessions.Dispensers
{
    public sealed class DrawnGadgetDispenser : IAsyncDisposable
    {
        private readonly IUserTransaction _userTransaction;
        /// <summary>
        /// Files produced by both preparation methods. Until CommitAsync detaches them, disposing
        /// this dispenser cleans them up.
        /// </summary>
        private readonly AsyncDisposables<TemporaryFile> _temporaryFiles;


        public DrawnGadgetDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;
            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }


        private async Task<AssetFile> PrepareAssetFileAsync(IInkObjectDataSet dataSet, CancellationToken cancellationToken)
        {
            // Detach hands the file from this using scope over to _temporaryFiles, so it outlives
            // the method until commit or disposal.
            var assetFile = await Awaitables.Using(() =>
                _userTransaction.CreateUserTemporaryFileAsync(".lnstroke", cancellationToken)).
                    ProcessWithDetachableAsync(async tempFile =>
                    {
                        using (var stream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                        {
                            // The stream is closed before the file is registered and moved, so the
                            // file is not held open during the move.
                            await InkObjectSerializer.SerializeAsync(dataSet, stream, cancellationToken);
                        }
                        var asset = await _userTransaction.RegisterAndMoveToLocalAssetFolderAsync(tempFile.Ref.Ref, "drawn", cancellationToken);
                        _temporaryFiles.Add(tempFile.Detach());

                        return new AssetFile(asset, 0u, true);
                    });
            return assetFile;
        }



        private async Task<string> PrepareThumbnailFileAsync(Size contentSize, DXInkLayerFactory inkLayerFactory, Asset asset, ThumbnailSize thumbnailSize, CancellationToken cancellationToken)
        {
            var content = await Awaitables.Using(() =>
                _userTransaction.CreateUserTemporaryFileAsync(".png", cancellationToken)).
                    ProcessWithDetachableAsync(async tempFile =>
                    {
                        // The pixel size comes from both the requested preview size and the
                        // drawing's content size, so each preview size gets its own render size.
                        var thumbnailSizeNumeric = ThumbnailSpecifications.GetThumbnailRenderSize(thumbnailSize, contentSize);
                        using var renderer = new DXImageRenderer(thumbnailSizeNumeric.Width, thumbnailSizeNumeric.Height);

                        var layerResources = renderer.TakeResources();

                        // The layer maps the full content size onto the render size, so the whole
                        // drawing is scaled into the preview.
                        var layer = await inkLayerFactory.CreateLayerAsync(layerResources, contentSize, new Size(thumbnailSizeNumeric.Width, thumbnailSizeNumeric.Height));
                        renderer.AddLayer(layer);

                        using (var stream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                        {
                            await renderer.RenderToPngStreamAsync(stream);
                            // Flushing before the stream closes and the file moves ensures the PNG
                            // is fully written.
                            await stream.FlushAsync().AsTask(cancellationToken);
                        }

                        await _userTransaction.MoveToUserAssetThumbnailFolderAsync(asset, tempFile.Ref.Ref, thumbnailSize, 0u, cancellationToken);

                        _temporaryFiles.Add(tempFile.Detach());

                        // Only the extension is returned; PayoutAsync records it against the
                        // thumbnail size in the asset file.
                        return ".png";
                    });
            return content;
        }


        public async Task<DrawnGadget> PayoutAsync(Size contentSize, IInkObjectDataSet dataSet, CancellationToken cancellationToken)
        {
            var assetFile = await PrepareAssetFileAsync(dataSet, cancellationToken);
           
            // One factory built from the data set serves both previews.
            var layerFactory = new DXInkLayerFactory(dataSet);
            // The asset file must be prepared first, because each preview is moved against its
            // asset.
            var small = await PrepareThumbnailFileAsync(contentSize, layerFactory, assetFile.Asset, ThumbnailSize.Small, cancellationToken);
            assetFile.Add(ThumbnailSize.Small ,small);

            var medium = await PrepareThumbnailFileAsync(contentSize, layerFactory, assetFile.Asset, ThumbnailSize.Medium, cancellationToken);
            assetFile.Add(ThumbnailSize.Medium, medium);

            // The gadget takes the data set's own size, not the contentSize used for rendering.
            return new DrawnGadget(dataSet.Size, assetFile);
        }


        public Task CommitAsync()
        {
            // Detaching each file stops the later DisposeAsync from deleting files that belong to
            // the committed change.
            foreach (var tempFile in _temporaryFiles)
            {
                tempFile.Detach();
            }
            return _userTransaction.CommitAsync();
        }


        public async Task DisposeAsync()
        {
            // The still-tracked temporary files are removed first, which on an abandoned change
            // deletes the asset and previews, and only then is the transaction disposed.
            await _temporaryFiles.DisposeAsync();
            await _userTransaction.DisposeAsync();
        }
    }
}
