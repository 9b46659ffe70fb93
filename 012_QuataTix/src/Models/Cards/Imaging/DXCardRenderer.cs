/*
 * Renders card imagery by turning a sequence of layer factories into layers on a renderer obtained
 * from a DXImageRendererHost, then encoding the result into a stream. Two entry points size the
 * output from a ThumbnailSize, and two take an explicit render size. The Create* methods wrap the
 * stream-writing ones: they render BMP into an in-memory stream and decode it into a BitmapImage.
 * Cancellation is checked only after each awaited step, because the token is not passed to the
 * factories or the renderer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Thumbnails;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.UI.DX;
using DravoNiaDX;

namespace QuataTix.Models.Cards.Imaging
{
    public static class DXCardRenderer
    {
        #region Public methods

        /// <summary>
        /// Returns the renderer's own width and height, so callers learn the pixel size that was
        /// actually written to the stream.
        /// </summary>
        public static async Task<PixelSize> RenderThumbnailToStreamAsync(DXImageRendererHost imageRendererHost, IEnumerable<IDXLayerFactory> factories, Size contentSize, ThumbnailSize thumbnailSize, Guid containerFormat, IRandomAccessStream stream, CancellationToken cancellationToken)
        {
            PixelSize renderSize = ThumbnailSpecifications.GetThumbnailRenderSize(thumbnailSize, contentSize);

            // The using block disposes the scoped renderer after encoding, so all layers must be
            // added and rendered inside it.
            using (DXScopedImageRenderer renderer = imageRendererHost.Prepare(renderSize.Width, renderSize.Height))
            {
                // One resource transit taken from the renderer is shared by every factory. Each
                // factory receives both the original contentSize and the renderer's container
                // size.
                DXResourceTransit resourceTransit = renderer.TakeResources();
                Size containerSize = new Size(renderer.Width, renderer.Height);

                // Layers are added in the order the factories enumerate. With an empty sequence
                // the loop is skipped and rendering is still called.
                foreach (IDXLayerFactory factory in factories)
                {
                    var layer = await factory.CreateLayerAsync(resourceTransit, contentSize, containerSize);
                    // A cancelled request throws before the new layer is added, and the using
                    // block still disposes the renderer.
                    cancellationToken.ThrowIfCancellationRequested();
                    renderer.AddLayer(layer);
                }

                await renderer.RenderToStreamAsync(containerFormat, stream);
                cancellationToken.ThrowIfCancellationRequested();

                return new PixelSize(renderer.Width, renderer.Height);
            }
        }

        public async static Task<BitmapImage> CreateThumbnailImageAsync(DXImageRendererHost imageRendererHost, IEnumerable<IDXLayerFactory> factories, Size contentSize, ThumbnailSize thumbnailSize, CancellationToken cancellationToken)
        {
            using (InMemoryRandomAccessStream stream = new InMemoryRandomAccessStream())
            {
                PixelSize renderSize = await RenderThumbnailToStreamAsync(imageRendererHost, factories, contentSize, thumbnailSize, DXImageContainerFormats.Bmp, stream, cancellationToken);

                await stream.FlushAsync();
                // Rewinds to the start, because writing left the position at the end and
                // SetSourceAsync reads from the current position.
                stream.Seek(0);

                // IgnoreImageCache forces a fresh decode on every call. A physical
                // DecodePixelHeight equal to the rendered height decodes at the exact pixel size
                // just written.
                var image = new BitmapImage() { CreateOptions = BitmapCreateOptions.IgnoreImageCache, DecodePixelType = DecodePixelType.Physical, DecodePixelHeight = (int)renderSize.Height };
                await image.SetSourceAsync(stream);
                cancellationToken.ThrowIfCancellationRequested();

                return image;
            }
        }

        public static async Task<PixelSize> RenderToStreamAsync(DXImageRendererHost imageRendererHost, IEnumerable<IDXLayerFactory> factories, Size contentSize, Size renderSize, Guid containerFormat, IRandomAccessStream stream, CancellationToken cancellationToken)
        {
            // Unlike the thumbnail path, the pixel size comes from combining contentSize with the
            // requested renderSize through Math2D and converting the result to whole pixels.
            PixelSize renderPixelSize = Math2D.ToPixelSize(Math2D.CreateUniformSize(contentSize, renderSize));

            using (DXScopedImageRenderer renderer = imageRendererHost.Prepare(renderPixelSize.Width, renderPixelSize.Height))
            {
                DXResourceTransit resourceTransit = renderer.TakeResources();
                Size containerSize = new Size(renderer.Width, renderer.Height);

                foreach (IDXLayerFactory factory in factories)
                {
                    var layer = await factory.CreateLayerAsync(resourceTransit, contentSize, containerSize);
                    cancellationToken.ThrowIfCancellationRequested();
                    renderer.AddLayer(layer);
                }

                await renderer.RenderToStreamAsync(containerFormat, stream);
                cancellationToken.ThrowIfCancellationRequested();

                return new PixelSize(renderer.Width, renderer.Height);
            }
        }

        public async static Task<BitmapImage> CreateImageAsync(DXImageRendererHost imageRendererHost, IEnumerable<IDXLayerFactory> factories, Size contentSize, Size renderSize, CancellationToken cancellationToken)
        {
            using (InMemoryRandomAccessStream stream = new InMemoryRandomAccessStream())
            {
                // Follows the same stream-and-decode sequence as CreateThumbnailImageAsync and
                // differs only in how the render size is chosen.
                var renderedSize = await RenderToStreamAsync(imageRendererHost, factories, contentSize, renderSize, DXImageContainerFormats.Bmp, stream, cancellationToken);

                await stream.FlushAsync();
                stream.Seek(0);

                var image = new BitmapImage() { CreateOptions = BitmapCreateOptions.IgnoreImageCache, DecodePixelType = DecodePixelType.Physical, DecodePixelHeight = (int)renderedSize.Height };
                await image.SetSourceAsync(stream);
                cancellationToken.ThrowIfCancellationRequested();

                return image;
            }
        }

        #endregion
    }
}
