/*
 * Renders card thumbnails with a DirectX image blender sized for the requested thumbnail size.
 * Layers from the factories are stacked in order, and the result is encoded as JPEG, PNG or an
 * in-memory BMP. Each pipeline runs on the thread pool through Task.Run. The cancellation token
 * gates only the start of that work, plus one final check in GetThumbnailImageAsync; it is never
 * handed to the layer factories.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Logic.Models.Thumbnails;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.Models.Cards.Thumbnails
{
    public static class DXThumbnailRenderer
    {
        public static Task RenderToJpegStreamAsync(
            DXImageBlenderHost imageBlenderHost,
            IEnumerable<IDXLayerFactory> factories,
            Size contentSize,
            ThumbnailSize thumbnailSize,
            IRandomAccessStream stream,
            CancellationToken cancellationToken)
        {
            // If the token is already cancelled, the task is cancelled and nothing renders. Once
            // the body is running, this method never checks the token again.
            return Task.Run(async () =>
            {
                // The pixel size comes from both the thumbnail size category and the content size.
                var renderSize = ThumbnailSpecifications.GetThumbnailRenderSize(thumbnailSize, contentSize);

                using (var imageBlender = imageBlenderHost.Prepare(renderSize.Width, renderSize.Height))
                {
                    // The transit resources are used only to build layers. They are disposed once
                    // every layer has been added, before the blender renders.
                    using (var transit = imageBlender.TakeResources())
                    {
                        // Layers are sized from the blender's own Width and Height as reported
                        // after Prepare, not from renderSize.
                        var transitRenderSize = new Size(imageBlender.Width, imageBlender.Height);
                        // Factories are awaited one at a time, so layers go into the blender in
                        // the order the enumeration yields them. ConfigureAwait(false) keeps each
                        // continuation on the thread pool.
                        foreach (var factory in factories)
                        {
                            var layer = await factory.CreateLayerAsync(transit, contentSize, transitRenderSize).ConfigureAwait(false);
                            imageBlender.AddLayer(layer);
                        }
                    }

                    // The image is written into the caller's stream. The stream is not rewound or
                    // disposed here; the caller owns it.
                    imageBlender.RenderToJpegStream(stream);
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Same pipeline as RenderToJpegStreamAsync, differing only in the final PNG encoding.
        /// </summary>
        public static Task RenderToPngStreamAsync(
            DXImageBlenderHost imageBlenderHost,
            IEnumerable<IDXLayerFactory> factories,
            Size contentSize,
            ThumbnailSize thumbnailSize,
            IRandomAccessStream stream,
            CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                var renderSize = ThumbnailSpecifications.GetThumbnailRenderSize(thumbnailSize, contentSize);

                using (var imageBlender = imageBlenderHost.Prepare(renderSize.Width, renderSize.Height))
                {
                    using (var transit = imageBlender.TakeResources())
                    {
                        var transitRenderSize = new Size(imageBlender.Width, imageBlender.Height);
                        foreach (var factory in factories)
                        {
                            var layer = await factory.CreateLayerAsync(transit, contentSize, transitRenderSize).ConfigureAwait(false);
                            imageBlender.AddLayer(layer);
                        }
                    }

                    imageBlender.RenderToPngStream(stream);
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Helper for GetThumbnailImageAsync. It renders into a new in-memory stream and returns
        /// that stream with the blender's pixel dimensions; the caller must dispose the container.
        /// </summary>
        private static Task<ImageStreamContainer> GetThumbnailStreamAsync(
            DXImageBlenderHost imageBlenderHost,
            IEnumerable<IDXLayerFactory> factories,
            Size contentSize,
            ThumbnailSize thumbnailSize,
            CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                var renderSize = ThumbnailSpecifications.GetThumbnailRenderSize(thumbnailSize, contentSize);

                using (var imageBlender = imageBlenderHost.Prepare(renderSize.Width, renderSize.Height))
                {
                    using (var transit = imageBlender.TakeResources())
                    {
                        var transitRenderSize = new Size(imageBlender.Width, imageBlender.Height);
                        foreach (var factory in factories)
                        {
                            var layer = await factory.CreateLayerAsync(transit, contentSize, transitRenderSize).ConfigureAwait(false);
                            imageBlender.AddLayer(layer);
                        }
                    }

                    // If anything throws before Detach, the using scope disposes the stream. After
                    // Detach, the returned container holds the stream and closes it on Dispose.
                    using (var id = Detachable.Attach(new InMemoryRandomAccessStream()))
                    {
                        imageBlender.RenderToBmpStream(id.Ref);
                        // Flushing before the rewind ensures all BMP bytes are in the stream when
                        // a reader starts.
                        await id.Ref.FlushAsync();

                        // Writing leaves the position at the end, so it is reset to 0 for the
                        // decoder to read from the start.
                        id.Ref.Seek(0);
                        return new ImageStreamContainer(id.Detach(), (int)imageBlender.Width, (int)imageBlender.Height);
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Produces a XAML BitmapImage from the rendered BMP. The in-memory stream lives only until
        /// the bitmap has taken its source.
        /// </summary>
        public static async Task<BitmapImage> GetThumbnailImageAsync(
            DXImageBlenderHost imageBlenderHost,
            IEnumerable<IDXLayerFactory> factories,
            Size contentSize,
            ThumbnailSize thumbnailSize,
            CancellationToken cancellationToken)
        {
            using (var container = await GetThumbnailStreamAsync(imageBlenderHost, factories, contentSize, thumbnailSize, cancellationToken))
            {
                // IgnoreImageCache makes every call decode this fresh stream rather than reuse a
                // cached image. Setting only DecodePixelHeight, in physical pixels, keeps the
                // aspect ratio while decoding at the rendered height.
                var bitmap = new BitmapImage() { CreateOptions = BitmapCreateOptions.IgnoreImageCache, DecodePixelType = DecodePixelType.Physical, DecodePixelHeight = container.PixelHeight };
                await bitmap.SetSourceAsync(container.Stream);

                // Cancellation is checked only after rendering and decoding. A request cancelled
                // mid-way still does the work, then throws OperationCanceledException instead of
                // returning; the using disposes the stream either way.
                cancellationToken.ThrowIfCancellationRequested();
                return bitmap;
            }
        }
    }
}
