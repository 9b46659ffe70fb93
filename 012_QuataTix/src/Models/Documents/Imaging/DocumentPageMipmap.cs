/*
 * Renders and caches bitmaps of one document page at mipmap levels. Thumbnail files come from the
 * resolver as a page layer plus an optional annotation layer; they are drawn by a DX renderer into
 * an in-memory BMP stream and decoded into a BitmapImage. GetImageAsync reports everything through
 * progress: first a start entry, then any cached lower-level image, an optional Level400 preview,
 * and finally the requested level. Finished bitmaps go into a timestamped MipmapCache, and renders
 * of a level wait on a semaphore taken from _semaphoreContext for that level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Thumbnails;
using QuataTix.Services.Sessions;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Models.Documents.Imaging
{
    public sealed class DocumentPageMipmap
    {
        /// <summary>
        /// Page identity used for every resolver call; _pageIndex is cast to uint there, so it is
        /// expected to be non-negative.
        /// </summary>
        private readonly Document _document;
        private readonly int _pageIndex;
        private readonly DocumentAttachment _attachment;
        private readonly IDocumentResolver _resourceResolver;
        /// <summary>
        /// Hands out a semaphore token per processing level, which CreateAndStoreImageAsync waits
        /// on before checking the cache and rendering.
        /// </summary>
        private readonly SemaphoreContext<MipmapLevel> _semaphoreContext;
        /// <summary>
        /// Holds finished bitmaps per level. Its Timestamp lets an in-flight render detect that the
        /// cache was reset.
        /// </summary>
        private readonly MipmapCache _cache;


        public DocumentPageMipmap(Document document, int pageIndex, DocumentAttachment attachment, IDocumentResolver resourceResolver, DateTime timestamp)
        {
            _document = document;
            _pageIndex = pageIndex;
            _attachment = attachment;
            _resourceResolver = resourceResolver;
            _semaphoreContext = new SemaphoreContext<MipmapLevel>(1, 1);
            _cache = new MipmapCache(timestamp);
        }


        /// <summary>
        /// Exposes the cache object itself, not a snapshot, so enumeration reflects later stores
        /// and clears.
        /// </summary>
        public IEnumerable<KeyValuePair<MipmapLevel, BitmapImage>> Cache { get { return _cache; } }


        public void Clear(DateTime timestamp)
        {
            _cache.Clear(timestamp);
        }


        #region Resolve images
        /// <summary>
        /// Returns the layers to draw and the thumbnail's pixel size, which later serves as the
        /// content size. Download progress from both the page file and the annotation file flows
        /// into one TransferProgress.
        /// </summary>
        async Task<Tuple<IEnumerable<IDXLayerFactory>, Windows.Foundation.Size>> GetThumbnailLayerFactoriesAsync(ThumbnailSize thumbnailSize, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var progress = new TransferProgress(downloadProgress);
            var factories = new List<IDXLayerFactory>();

            // Retrieve image file and size
            var storageFile = await _resourceResolver.GetDocumentThumbnailFileAsync(_document, _attachment, thumbnailSize, (uint)_pageIndex, cancellationToken, progress);
            // Width and height are read once and used both for the scale-up test and as the render
            // size.
            var imageProperties = await storageFile.Properties.GetImagePropertiesAsync();
            Windows.Foundation.Size renderSize;
            // A Default thumbnail too small to display without scaling up is dropped, and the call
            // recurses with ThumbnailSize.Medium instead; the same progress wrapper is reused so
            // download amounts keep adding up.
            if (thumbnailSize == ThumbnailSize.Small && ThumbnailSpecifications.IsScaleUpRequired(imageProperties.Width, imageProperties.Height))
            {
                // The recursive call runs with Medium, so the Small-only condition cannot trigger
                // again and it recurses at most once.
                var pair = await GetThumbnailLayerFactoriesAsync(ThumbnailSize.Medium, withAnnotations, cancellationToken, progress);
                return pair;
            }
            // The page image is added first; the annotation layer, if any, is added after it, in
            // that order for the renderer.
            factories.Add(new DXImageLayerFactory(storageFile, Colors.Transparent));
            renderSize = new Windows.Foundation.Size(imageProperties.Width, imageProperties.Height);

            // Add annotations
            var annotationFile = (withAnnotations)
                               ? await _resourceResolver.TryGetDocumentAnnotationLayerThumbnailFileAsync(_document, _attachment, thumbnailSize, (uint)_pageIndex, cancellationToken, progress)
                               : null;
            // This is null when withAnnotations is false or when the resolver's Try call found no
            // annotation layer.
            if (annotationFile != null)
            {
                factories.Add(new DXImageLayerFactory(annotationFile, Colors.Transparent));
            }

            // Completed.
            var tuple = Tuple.Create((IEnumerable<IDXLayerFactory>)factories, renderSize);
            return tuple;
        }


        /// <summary>
        /// Picks the thumbnail size from the level: Level100 and below start from Small, which may
        /// still fall back to Medium; every higher level uses Medium directly.
        /// </summary>
        async Task<Tuple<IEnumerable<IDXLayerFactory>, Windows.Foundation.Size>> GetLayerFactoriesAsync(MipmapLevel level, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Optimize when the level is lower than or equal to Level100.
            if (level <= MipmapLevel.Level100)
            {
                var pair = await GetThumbnailLayerFactoriesAsync(ThumbnailSize.Small, withAnnotations, cancellationToken, progress);
                return pair;
            }

            // Acquire image file from resolver.
            {
                var pair = await GetThumbnailLayerFactoriesAsync(ThumbnailSize.Medium, withAnnotations, cancellationToken, progress);
                return pair;
            }
        }


        /// <summary>
        /// Sizes the render target from the level and content size through MipmapSpecifications. It
        /// builds each layer against that target, renders to BMP, and returns the renderer's own
        /// width and height.
        /// </summary>
        async Task<PixelSize> RenderToStreamAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, Windows.Foundation.Size contentSize, IEnumerable<IDXLayerFactory> factories, IRandomAccessStream stream, CancellationToken cancellationToken)
        {
            var mipmapSize = MipmapSpecifications.GetSize(level, contentSize);
            using (var renderer = imageRendererHost.Prepare(mipmapSize.Width, mipmapSize.Height))
            {
                var resourceTransit = renderer.TakeResources();
                var size = new Windows.Foundation.Size(renderer.Width, renderer.Height);
                foreach (var factory in factories)
                {
                    // Cancellation is checked after each awaited layer creation, so a cancelled
                    // request stops before the remaining layers are built.
                    var layer = await factory.CreateLayerAsync(resourceTransit, contentSize, size);
                    cancellationToken.ThrowIfCancellationRequested();
                    renderer.AddLayer(layer);
                }
                await renderer.RenderToStreamAsync(DXImageContainerFormats.Bmp, stream);
                cancellationToken.ThrowIfCancellationRequested();
                var scanifiedSize = new PixelSize(renderer.Width, renderer.Height);
                return scanifiedSize;
            }
        }


        /// <summary>
        /// Renders into a temporary stream and decodes it into a BitmapImage whose decode height
        /// matches the rendered pixel height.
        /// </summary>
        async Task<BitmapImage> CreateImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, Windows.Foundation.Size contentSize, IEnumerable<IDXLayerFactory> factories, CancellationToken cancellationToken)
        {
            using (var stream = new InMemoryRandomAccessStream())
            {
                var scanifiedSize = await RenderToStreamAsync(imageRendererHost, level, contentSize, factories, stream, cancellationToken);
                // The stream is flushed and rewound to 0 so SetSourceAsync reads the BMP from its
                // start instead of from the write position.
                await stream.FlushAsync();
                stream.Seek(0);
                var image = new BitmapImage();
                // IgnoreImageCache and Physical decoding keep the decoded bitmap at the rendered
                // pixel size rather than reusing a cached image or applying display scaling.
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.DecodePixelType = DecodePixelType.Physical;
                image.DecodePixelHeight = (int)scanifiedSize.Height;
                await image.SetSourceAsync(stream);
                cancellationToken.ThrowIfCancellationRequested();
                return image;
            }
        }


        /// <summary>
        /// Renders one processingLevel on behalf of a request for targetLevel. Every report carries
        /// both levels, so the caller can tell a preview from the final image.
        /// </summary>
        async Task CreateAndStoreImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel targetLevel, MipmapLevel processingLevel, bool withAnnotations, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // Both usings release the semaphore even when cancellation throws.
            using (var token = _semaphoreContext.GetToken(processingLevel))
            using (var disposable = await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // The cache is checked again after the wait, so a bitmap stored by an earlier
                // holder of this semaphore is reused rather than rendered twice.
                var image = _cache.Restore(processingLevel);
                if (image != null)
                {
                    progress.Report(new MipmapProgress(targetLevel, processingLevel, image));
                }
                else
                {
                    // The timestamp is captured before rendering so a reset during the await can
                    // be detected afterwards.
                    var timestamp = _cache.Timestamp;
                    // Create image.
                    var pair = await GetLayerFactoriesAsync(processingLevel, withAnnotations, cancellationToken, new Progress<AmountOfDataTransferred>(entry => progress.Report(new MipmapProgress(targetLevel, processingLevel, entry))));
                    cancellationToken.ThrowIfCancellationRequested();
                    var bitmap = await CreateImageAsync(imageRendererHost, processingLevel, pair.Item2, pair.Item1, cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();
                    // If the timestamp changed, for example through Clear, the bitmap is still
                    // reported but not stored, so a stale render cannot repopulate a reset cache.
                    if (timestamp == _cache.Timestamp)
                    {
                        _cache.Store(processingLevel, bitmap);
                    }
                    progress.Report(new MipmapProgress(targetLevel, processingLevel, bitmap));
                }
            }
        }


        /// <summary>
        /// Reports the first cached image found while walking the lower levels in reverse
        /// EnumerateLowerLevels order, then renders what is still needed. Example: a request above
        /// Level400 with only Level100 cached reports Level100, then renders and reports Level400,
        /// then renders the target.
        /// </summary>
        async Task ResolveImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, bool withAnnotations, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // Level100 is only a placeholder; restoringLevel is read only when restoredImage is
            // non-null.
            var restoringLevel = MipmapLevel.Level100;
            BitmapImage restoredImage = null;
            foreach (var lowerLevel in MipmapSpecifications.EnumerateLowerLevels(level).Reverse())
            {
                var image = _cache.Restore(lowerLevel);
                if (image != null)
                {
                    restoringLevel = lowerLevel;
                    restoredImage = image;
                    break;
                }
            }
            if (restoredImage != null)
            {
                progress.Report(new MipmapProgress(level, restoringLevel, restoredImage));
            }
            // Quick preview step: for levels above Level400, Level400 is rendered and reported first
            // unless a cached image at Level400 or higher was already reported, so the caller gets a
            // cheap image before the full one.
            if (level > MipmapLevel.Level400 && !(restoredImage != null && restoringLevel >= MipmapLevel.Level400))
            {
                await CreateAndStoreImageAsync(imageRendererHost, level, MipmapLevel.Level400, withAnnotations, cancellationToken, progress);
            }
            // The target is rendered even after a preview. If another caller stored it meanwhile,
            // CreateAndStoreImageAsync reports the cached copy instead.
            await CreateAndStoreImageAsync(imageRendererHost, level, level, withAnnotations, cancellationToken, progress);
        }


        public MipmapLevel GetLevel(Windows.Foundation.Size renderSize, bool isFilling)
        {
            // The estimate is based on the pixel area, width times height.
            var level = MipmapSpecifications.Estimate(renderSize.Width * renderSize.Height);
            // The estimated level is capped at Level400, so a size-based request never asks for more
            // than Level400; isFilling does not change the result.
            return (level <= MipmapLevel.Level400) ? level : MipmapLevel.Level400;
        }


        /// <summary>
        /// Because GetLevel caps the level at Level400, requests made through this overload never
        /// take the Level400 preview step in ResolveImageAsync.
        /// </summary>
        public async Task GetImageAsync(DXImageRendererHost imageRendererHost, Windows.Foundation.Size renderSize, bool isFilling, bool withAnnotations, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            var level = GetLevel(renderSize, isFilling);
            await GetImageAsync(imageRendererHost, level, withAnnotations, cancellationToken, progress);
        }


        /// <summary>
        /// Gets a image.
        /// </summary>
        /// <remarks>
        /// If the processing of this method is canceled, the progress does not notify completion.
        /// </remarks>
        /// <param name="imageRendererHost"></param>
        /// <param name="level"></param>
        /// <param name="withAnnotations"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task GetImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, bool withAnnotations, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // Report before beginning
            progress.Report(new MipmapProgress(level));

            // Try use cache
            var image = _cache.Restore(level);
            // On a cache hit, exactly two reports are made, the start entry and the image, and
            // nothing is rendered.
            if (image != null)
            {
                progress.Report(new MipmapProgress(level, level, image));
                return;
            }

            // Create image.
            await ResolveImageAsync(imageRendererHost, level, withAnnotations, cancellationToken, progress);
        }


        /// <summary>
        /// Converts the render size to a level with the same cap as GetImageAsync, so both agree on
        /// the required level.
        /// </summary>
        public bool TryGetCacheImage(Windows.Foundation.Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            requiredLevel = GetLevel(renderSize, isFilling);
            return TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
        }


        /// <summary>
        /// Synchronous cache-only lookup: the exact level first, then lower levels in the same
        /// reverse order that ResolveImageAsync uses. It never renders.
        /// </summary>
        public bool TryGetCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            var requiredImage = _cache.Restore(requiredLevel);
            if (requiredImage != null)
            {
                dstLevel = requiredLevel;
                dstImage = requiredImage;
                return true;
            }
            foreach (var lowerLevel in MipmapSpecifications.EnumerateLowerLevels(requiredLevel).Reverse())
            {
                var image = _cache.Restore(lowerLevel);
                if (image != null)
                {
                    dstLevel = lowerLevel;
                    dstImage = image;
                    return true;
                }
            }
            // Out parameters must be assigned on every path; on a miss the level falls back to
            // Level100 with a null image, and callers must check the return value.
            dstLevel = MipmapLevel.Level100;
            dstImage = null;
            return false;
        }
        #endregion
    }
}
