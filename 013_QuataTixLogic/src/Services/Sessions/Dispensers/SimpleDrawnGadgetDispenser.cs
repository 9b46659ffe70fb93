/*
 * Turns an ink data set into a DrawnGadget by serializing it to a temporary .lnstroke file
 * registered as a "drawn" asset, then rendering small and medium PNG thumbnails into the asset's
 * thumbnail folder, all through one user transaction. Each temporary file is detached from its
 * local using scope once handed to the transaction and kept in a collection owned by the
 * dispenser. CommitAsync detaches those files again and commits the transaction, so the expected
 * order is PayoutAsync, CommitAsync, Dispose.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNiaDX;

using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Serializing;

namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public sealed class SimpleDrawnGadgetDispenser : IDisposable
    {
        private readonly IUserTransaction _userTransaction;

        /// <summary>
        /// Collects the temporary files handed to the transaction by each payout, so they live as
        /// long as the dispenser.
        /// </summary>
        private readonly Disposables<TemporaryFile> _temporaryFiles;

        public SimpleDrawnGadgetDispenser(IUserTransaction userTransaction)
        {
            _userTransaction = userTransaction;

            _temporaryFiles = new Disposables<TemporaryFile>();
        }

        private async Task<AssetFile> PrepareAssetFileAsync(
            IInkObjectDataSet dataSet,
            CancellationToken cancellationToken)
        {
            /* 内容物はとりあえず .lnstroke */
            var temporaryFile = await _userTransaction
                .CreateUserTemporaryFileAsync(".lnstroke", cancellationToken);
            // If serializing or registering throws, Detach is never reached and the using block
            // disposes the attached wrapper; otherwise the detached file moves into
            // _temporaryFiles.
            using (var detachable = temporaryFile.Attach())
            {
                // The stream is closed by its own using before registration, so no handle on the
                // file stays open when it is passed to the transaction.
                using (var stream = await detachable.Ref.Ref.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite)
                    .AsTask(cancellationToken))
                {
                    await InkObjectSerializer.SerializeAsync(dataSet, stream, cancellationToken);
                }

                var asset = await _userTransaction
                    .RegisterAndMoveToLocalAssetFolderAsync(detachable.Ref.Ref, "drawn", cancellationToken);

                _temporaryFiles.Add(detachable.Detach());

                return new AssetFile(asset, 0, true);
            }
        }

        private async Task<string> PrepareThumbnailFileAsync(
            DXImageRendererHost host, Windows.Foundation.Size contentSize, Asset asset, ThumbnailSize thumbnailSize,
            IDXLayerFactory layerFactory,
            CancellationToken cancellationToken)
        {
            var temporaryFile = await _userTransaction
                .CreateUserTemporaryFileAsync(".png", cancellationToken);
            using (var detachable = temporaryFile.Attach())
            {
                using (var stream = await detachable.Ref.Ref.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite)
                    .AsTask(cancellationToken))
                {
                    // The single ink layer factory is passed as a one-element sequence, and the
                    // same contentSize is used for every thumbnail size.
                    await DXCardRenderer.RenderThumbnailToStreamAsync(
                        host,
                        Enumerable.Repeat(layerFactory, 1),
                        contentSize,
                        thumbnailSize,
                        DXImageContainerFormats.Png,
                        stream,
                        cancellationToken);

                    // Flushed inside the using so the PNG bytes are written before the stream
                    // closes and the file is moved.
                    await stream.FlushAsync().AsTask(cancellationToken);
                }

                await _userTransaction.MoveToUserAssetThumbnailFolderAsync(
                    asset, detachable.Ref.Ref, thumbnailSize, 0, cancellationToken);

                _temporaryFiles.Add(detachable.Detach());

                // Only the extension is returned; PayoutAsync records it per thumbnail size on the
                // asset file.
                return ".png";
            }
        }

        public async Task<DrawnGadget> PayoutAsync(
            Windows.Foundation.Size contentSize,
            IInkObjectDataSet dataSet,
            CancellationToken cancellationToken)
        {
            var assetFile = await PrepareAssetFileAsync(dataSet, cancellationToken);

            // One renderer host and one layer factory are shared by both thumbnail renders.
            var host = new DXImageRendererHost();
            var layerFactory = new DXInkLayerFactory(dataSet);

            // Thumbnails need assetFile.Asset, so the stroke asset must be registered first.
            var smallThumbnail = await PrepareThumbnailFileAsync(
                host, contentSize, assetFile.Asset, ThumbnailSize.Small, layerFactory, cancellationToken);
            assetFile.Add(ThumbnailSize.Small, smallThumbnail);

            var mediumThumbnail = await PrepareThumbnailFileAsync(
                host, contentSize, assetFile.Asset, ThumbnailSize.Medium, layerFactory, cancellationToken);
            assetFile.Add(ThumbnailSize.Medium, mediumThumbnail);

            // The gadget takes its size from the data set, while contentSize only feeds the
            // thumbnail renders.
            return new DrawnGadget(dataSet.Size, assetFile);
        }

        public Task CommitAsync()
        {
            // Every temporary file gathered by earlier payouts is detached before the transaction
            // commits.
            foreach (var temporaryFile in _temporaryFiles)
            {
                temporaryFile.Detach();
            }

            return _userTransaction.CommitAsync();
        }

        public void Dispose()
        {
            // The temporary files are disposed before the transaction, and without a prior commit
            // both are discarded.
            _temporaryFiles.Dispose();
            _userTransaction.Dispose();
        }
    }
}
