/*
 * Builds and caches bitmaps of one page of a submitted document at several resolution levels. A
 * caller asks for a level, either directly or from a render size. A cached image for that level is
 * reported at once. Otherwise the largest smaller cached level is reported as a placeholder, and
 * the missing levels are then built. To build a level, the code fetches the page thumbnail (and
 * optionally its annotation overlay) through the resolver, composites the layers with a DX
 * renderer into an in-memory BMP and decodes that into a BitmapImage. Builds of the same level are
 * serialized, and a build is cached only if the cache Timestamp has not changed since it began.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Thumbnails;
using QuataTix.Services.Sessions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Models.Submissions
{
    public sealed class SubmittedDocumentPageMipmap
    {
        private readonly MipmapCache _cache;
        private readonly SubmittedDocumentInfo _documentInfo;
        private readonly int _pageIndex;
        private readonly IDocumentResolver _resourceResolver;
        /// <summary>
        /// Gives out one semaphore token per MipmapLevel, each created with an initial and maximum
        /// count of 1, so only one build of a given level runs at a time.
        /// </summary>
        private readonly SemaphoreContext<MipmapLevel> _semaphoreContext;

        public SubmittedDocumentPageMipmap(SubmittedDocumentInfo documentInfo, int pageIndex, IDocumentResolver resourceResolver, DateTime timestamp)
        {
            _documentInfo = documentInfo;
            _pageIndex = pageIndex;
            _resourceResolver = resourceResolver;

            _semaphoreContext = new SemaphoreContext<MipmapLevel>(1, 1);

            // The cache starts with the supplied timestamp; CreateAndStoreImageAsync compares
            // against that value before storing.
            _cache = new MipmapCache(timestamp);
        }

        /// <summary>
        /// Enumerates the live cache object itself as level/image pairs, not a snapshot.
        /// </summary>
        public IEnumerable<KeyValuePair<MipmapLevel, BitmapImage>> Cache
        {
            get { return _cache; }
        }

        public void Clear(DateTime timestamp)
        {
            _cache.Clear(timestamp);
        }

        #region Get bitmap image

        /// <summary>
        /// Returns the layer factories plus the thumbnail's own pixel dimensions, which later serve
        /// as the content size for scaling.
        /// </summary>
        private async Task<Tuple<IEnumerable<IDXLayerFactory>, Size>> GetThumbnailLayerFactoriesAsync(ThumbnailSize thumbnailSize, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var transfer = new TransferProgress(downloadProgress);
            var layerFactories = new List<IDXLayerFactory>();

            // The page index is cast to uint with unchecked, so the cast never throws; the
            // TransferProgress wraps the caller's download progress.
            var imageFile = await _resourceResolver.GetDocumentThumbnailFileAsync(_documentInfo, thumbnailSize, unchecked((uint) _pageIndex), cancellationToken, transfer);
            var imageProperties = await imageFile.Properties.GetImagePropertiesAsync();

            // A Small thumbnail that the specification judges too small is discarded, and the call
            // recurses with Medium, passing the existing transfer wrapper as progress; Medium
            // never recurses again.
            if (thumbnailSize == ThumbnailSize.Small && ThumbnailSpecifications.IsScaleUpRequired(imageProperties.Width, imageProperties.Height))
            {
                // スケールアップ
                return await GetThumbnailLayerFactoriesAsync(ThumbnailSize.Medium, withAnnotations, cancellationToken, transfer);
            }
            else
            {
                // The base page image is always the first layer, so it is added to the renderer
                // before any annotation layer.
                layerFactories.Add(new DXImageLayerFactory(imageFile, Colors.Transparent));

                if (withAnnotations)
                {
                    // The annotation thumbnail is optional: a null result just means the page is
                    // rendered without an overlay.
                    var annotationImageFile = await _resourceResolver.TryGetDocumentAnnotationThumbnailFileAsync(_documentInfo, thumbnailSize, unchecked((uint) _pageIndex), cancellationToken, transfer);
                    if (annotationImageFile != null)
                    {
                        layerFactories.Add(new DXImageLayerFactory(annotationImageFile, Colors.Transparent));
                    }
                }

                // リサイズしたサイズを返却
                return Tuple.Create((IEnumerable<IDXLayerFactory>) layerFactories, new Size(imageProperties.Width, imageProperties.Height));
            }
        }

        private async Task<Tuple<IEnumerable<IDXLayerFactory>, Size>> GetLayerFactoriesAsync(MipmapLevel level, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Chooses the thumbnail source from the level. For example, Level100 or lower uses
            // Small, while Level200 or Level400 uses Medium.
            if (level <= MipmapLevel.Level100)
            {
                // Thumbnail.
                return await GetThumbnailLayerFactoriesAsync(ThumbnailSize.Small, withAnnotations, cancellationToken, progress);
            }
            else
            {
                // Wide.
                return await GetThumbnailLayerFactoriesAsync(ThumbnailSize.Medium, withAnnotations, cancellationToken, progress);
            }
        }

        private async Task<PixelSize> RenderToStreamAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, Size contentSize, IEnumerable<IDXLayerFactory> factories, IRandomAccessStream stream, CancellationToken cancellationToken)
        {
            // The output pixel size comes from the level and the thumbnail's content size, not
            // from the renderer host.
            var pixelSize = MipmapSpecifications.GetSize(level, contentSize);

            using (var renderer = imageRendererHost.Prepare(pixelSize.Width, pixelSize.Height))
            {
                {
                    // Add layers.
                    var transit = renderer.TakeResources();
                    var logicalSize = new Size(renderer.Width, renderer.Height);
                    // Layers are created and added in list order, and cancellation is checked
                    // after each one, so a cancelled request stops before any further layers are
                    // added.
                    foreach (var factory in factories)
                    {
                        var layer = await factory.CreateLayerAsync(transit, contentSize, logicalSize);
                        cancellationToken.ThrowIfCancellationRequested();

                        renderer.AddLayer(layer);
                    }
                }

                // Set image.
                await renderer.RenderToStreamAsync(DXImageContainerFormats.Bmp, stream);
                // The returned size is read from the renderer rather than from pixelSize, so it
                // reflects the surface actually prepared.
                cancellationToken.ThrowIfCancellationRequested();

                return new PixelSize(renderer.Width, renderer.Height);
            }
        }

        private async Task<BitmapImage> CreateImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, Size contentSize, IEnumerable<IDXLayerFactory> factories, CancellationToken cancellationToken)
        {
            using (var stream = new InMemoryRandomAccessStream())
            {
                var pixelSize = await RenderToStreamAsync(imageRendererHost, level, contentSize, factories, stream, cancellationToken);

                await stream.FlushAsync();
                // The stream must be flushed and rewound to position 0; otherwise SetSourceAsync
                // would start reading at the end of the rendered BMP.
                stream.Seek(0);

                // IgnoreImageCache stops the XAML image cache from reusing an earlier decode, and
                // the physical decode height matches the rendered height.
                var dstImage = new BitmapImage
                {
                    CreateOptions = BitmapCreateOptions.IgnoreImageCache,
                    DecodePixelType = DecodePixelType.Physical,
                    DecodePixelHeight = (int)pixelSize.Height,
                };

                await dstImage.SetSourceAsync(stream);
                cancellationToken.ThrowIfCancellationRequested();

                return dstImage;
            }
        }

        private async Task CreateAndStoreImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel targetLevel, MipmapLevel processingLevel, bool withAnnotations, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // The semaphore is taken per level, and the cache is checked again inside it, so a
            // second caller waiting for the same level reuses the first caller's result instead of
            // rendering again.
            using (var token = _semaphoreContext.GetToken(processingLevel))
            {
                using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
                {
                    var cachedImage = _cache.Restore(processingLevel);

                    if (cachedImage != null)
                    {
                        progress.Report(new MipmapProgress(targetLevel, processingLevel, cachedImage));
                    }
                    else
                    {
                        // Captures the cache Timestamp before the slow fetch and render; if it
                        // differs afterwards, the fresh image is still reported but not stored.
                        var timetamp = _cache.Timestamp;
                        // Download progress is forwarded to the caller as MipmapProgress tagged
                        // with both the requested and the processing level.
                        var layers = await GetLayerFactoriesAsync(processingLevel, withAnnotations, cancellationToken, new Progress<AmountOfDataTransferred>(entry => progress.Report(new MipmapProgress(targetLevel, processingLevel, entry))));
                        cancellationToken.ThrowIfCancellationRequested();

                        var dstImage = await CreateImageAsync(imageRendererHost, processingLevel, layers.Item2, layers.Item1, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();

                        // Cache image.
                        if (timetamp == _cache.Timestamp)
                        {
                            _cache.Store(processingLevel, dstImage);
                        }
                        progress.Report(new MipmapProgress(targetLevel, processingLevel, dstImage));
                    }
                }
            }
        }

        private async Task ResolveImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, bool withAnnotations, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // Level100 is only a default for the out value; dstImage stays null when nothing is
            // cached.
            MipmapLevel dstLevel = MipmapLevel.Level100;
            BitmapImage dstImage = null;

            // 低解像度から作っていく。
            foreach (var currentLevel in MipmapSpecifications.EnumerateLowerLevels(level).Reverse())
            {
                // The first cached hit in the reversed enumeration wins and is reported as a
                // placeholder before any build starts.
                var image = _cache.Restore(currentLevel);
                if (image != null)
                {
                    dstLevel = currentLevel;
                    dstImage = image;
                    break;
                }
            }

            if (dstImage != null)
            {
                progress.Report(new MipmapProgress(level, dstLevel, dstImage));
            }

            // Builds Level400 first when the target is above it and no cached placeholder reaches
            // Level400. For example, a request for a level above Level400 with only Level200
            // cached yields Level200, then Level400, then the target.
            if (MipmapLevel.Level400 < level && (dstImage == null || dstLevel < MipmapLevel.Level400))
            {
                // 100, 200 -> 400, 400, 400
                await CreateAndStoreImageAsync(imageRendererHost, level, MipmapLevel.Level400, withAnnotations, cancellationToken, progress);
            }

            // The target level is always built last; when the target is Level400 or lower, this is
            // the only build.
            await CreateAndStoreImageAsync(imageRendererHost, level, level, withAnnotations, cancellationToken, progress);
        }

        /// <summary>
        /// The estimate is clamped, so any level above Level400 becomes Level400; isFilling does
        /// not affect the result.
        /// </summary>
        public MipmapLevel GetLevel(Size renderSize, bool isFilling)
        {
            var level = MipmapSpecifications.Estimate(renderSize.Width * renderSize.Height);

            return level <= MipmapLevel.Level400 ? level : MipmapLevel.Level400;
        }

        public async Task GetImageAsync(DXImageRendererHost imageRendererHost, Windows.Foundation.Size renderSize, bool isFilling, bool withAnnotations, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            var level = GetLevel(renderSize, isFilling);

            await GetImageAsync(imageRendererHost, level, withAnnotations, cancellationToken, progress);
        }

        /// <summary>
        /// 指定したレベルの画像を取得します。
        /// </summary>
        public async Task GetImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, bool withAnnotations, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // The first report carries only the requested level, before any image is known.
            progress.Report(new MipmapProgress(level));

            // On a cache hit nothing is built, and the caller gets exactly one image report.
            var cachedImage = _cache.Restore(level);
            if (cachedImage != null)
            {
                progress.Report(new MipmapProgress(level, level, cachedImage));
            }
            else
            {
                await ResolveImageAsync(imageRendererHost, level, withAnnotations, cancellationToken, progress);
            }
        }

        /// <summary>
        /// requiredLevel is set even when the method returns false, so callers can still request
        /// that level afterwards.
        /// </summary>
        public bool TryGetCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            requiredLevel = GetLevel(renderSize, isFilling);

            return TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
        }

        /// <summary>
        /// Never renders or downloads; it only reads the cache.
        /// </summary>
        public bool TryGetCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            // 指定解像度の取得を試みる
            var image = _cache.Restore(requiredLevel);
            if (image != null)
            {
                dstLevel = requiredLevel;
                dstImage = image;

                return true;
            }

            // 指定解像度以下から、一番大きなものを返却。

            foreach (var lowerLevel in MipmapSpecifications.EnumerateLowerLevels(requiredLevel).Reverse())
            {
                // Returns the first cached level found in the reversed enumeration of lower
                // levels.
                var lowerImage = _cache.Restore(lowerLevel);
                if (lowerImage != null)
                {
                    dstLevel = lowerLevel;
                    dstImage = lowerImage;

                    return true;
                }
            }

            // On a miss, dstImage is null and dstLevel falls back to Level100, so callers must
            // check the return value.
            dstLevel = MipmapLevel.Level100;
            dstImage = null;

            return false;
        }
        #endregion
    }
}
