using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media;
using Windows.Foundation;
using Prism.Windows.AppModel;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNiaDX;
using QuataTix.Services.Sessions;
using DravoNia.Foundation;
using Windows.Storage.Streams;

namespace QuataTix.Models.Cards.Imaging
{
    public sealed class CardMipmap
    {
        readonly ICard _card;
        readonly IResourceLoader _resourceLoader;
        readonly IResourceResolver _resourceResolver;

        /// <summary>
        /// Supplies the semaphore that CreateAndStoreImageAsync waits on, looked up by the level
        /// being processed.
        /// </summary>
        readonly SemaphoreContext<MipmapLevel> _semaphoreContext = new SemaphoreContext<MipmapLevel>(1, 1);

        /// <summary>
        /// Holds at most one BitmapImage per level and carries a Timestamp that generation compares
        /// before and after rendering.
        /// </summary>
        readonly MipmapCache _cache;


        public CardMipmap(
            ICard card,
            IResourceLoader resourceLoader,
            IResourceResolver resourceResolver,
            DateTime timestamp)
        {
            _card = card;
            _resourceLoader = resourceLoader;
            _resourceResolver = resourceResolver;

            // The constructor's timestamp becomes the cache's starting Timestamp.
            _cache = new MipmapCache(timestamp);
        }


        //
        // 画像キャッシュを消去します。
        //
        public void Clear(DateTime timestamp)
        {
            // Generations already running read the cache Timestamp before rendering and store
            // their result only if it is unchanged afterwards.
            _cache.Clear(timestamp);
        }


        /// <summary>
        /// The returned factories are consumed once, in order, by RenderToStreamAsync, each
        /// becoming one layer.
        /// </summary>
        private async Task<IEnumerable<IDXLayerFactory>> GetLayerFactoriesAsync(
            MipmapLevel level,
            bool withAnnotations,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            // Levels up to Level100 draw from small thumbnails, and levels up to Level400
            // from medium ones. Anything higher loads the full image layers.
            if (level <= MipmapLevel.Level100)
            {
                return await _card.GetThumbnailLayerFactoriesAsync(_resourceLoader, _resourceResolver,
                    ThumbnailSize.Small, withAnnotations, forPrinting: false, cancellationToken: cancellationToken, downloadProgress: progress);
            }
            else if (level <= MipmapLevel.Level400)
            {
                return await _card.GetThumbnailLayerFactoriesAsync(_resourceLoader, _resourceResolver,
                    ThumbnailSize.Medium, withAnnotations, forPrinting: false, cancellationToken: cancellationToken, downloadProgress: progress);
            }

            return await _card.GetImageLayerFactoriesAsync(_resourceLoader, _resourceResolver,
                withAnnotations, forPrinting: false, cancellationToken: cancellationToken, downloadProgress: progress);
        }


        //
        // 指定レベルの画像を生成して、指定のストリームにファイルフォーマットを伴うかたちで書き込みます。
        //
        private async Task<PixelSize> RenderToStreamAsync(
            DXImageRendererHost imageRendererHost, MipmapLevel level,
            IEnumerable<IDXLayerFactory> factories, IRandomAccessStream stream, CancellationToken cancellationToken)
        {
            PixelSize pixelSize;

            // レンダリング先の情報を準備します。
            var actualSize = _card.Content.Size;
            {
                // The requested size comes from the level and the content size, but the renderer's
                // own Width and Height are what set targetSize and the returned PixelSize.
                var imageSize = MipmapSpecifications.GetSize(level, actualSize);
                using (var imageRenderer = imageRendererHost.Prepare(imageSize.Width, imageSize.Height))
                {
                    // レンダリングリソースを準備して、各レイヤーを作ります。

                    var resources = imageRenderer.TakeResources();
                    {
                        var targetSize = new Size(imageRenderer.Width, imageRenderer.Height);

                        // Factories are walked one at a time so each layer finishes before the
                        // next starts; layers are added in enumeration order, which sets their
                        // drawing order.
                        using (var factoryEnum = factories.GetEnumerator())
                        {
                            while (factoryEnum.MoveNext())
                            {
                                var layer = await factoryEnum.Current.CreateLayerAsync(resources, actualSize, targetSize);
                                // A cancel during layer creation throws before that layer is
                                // added, and the using blocks still dispose the renderer.
                                cancellationToken.ThrowIfCancellationRequested();
                                imageRenderer.AddLayer(layer);
                            }
                        }
                    }

                    // 書き出します。
                    await imageRenderer.RenderToStreamAsync(DXImageContainerFormats.Bmp, stream);
                    cancellationToken.ThrowIfCancellationRequested();
                    // The pixel size is read inside the using block, before the renderer is
                    // disposed.
                    pixelSize = new PixelSize(imageRenderer.Width, imageRenderer.Height);
                }
            }

            return pixelSize;
        }


        //
        // 指定レベルの画像を生成して、指定のストリームにファイルフォーマットを伴うかたちで書き込みます。
        //
        private async Task<PixelSize> RenderToStreamAsync(
            DXImageRendererHost imageRendererHost, MipmapLevel processingLevel, bool withAnnotations,
            IRandomAccessStream stream, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            var factories = await GetLayerFactoriesAsync(processingLevel, withAnnotations, cancellationToken, progress);
            cancellationToken.ThrowIfCancellationRequested();

            var pixelSize = await RenderToStreamAsync(imageRendererHost, processingLevel, factories, stream, cancellationToken);
            // Flushing and rewinding to 0 are needed because the decoder reads from the current
            // position; without Seek it would start at the end of the BMP data.
            await stream.FlushAsync();
            stream.Seek(0);

            return pixelSize;
        }


        private static async Task<BitmapImage> ToBitmapImageAsync(
            IRandomAccessStream stream, PixelSize pixelSize, CancellationToken cancellationToken)
        {
            var image = new BitmapImage();
            // IgnoreImageCache makes each decode come from this stream rather than from a
            // previously cached image.
            image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            image.DecodePixelType = DecodePixelType.Physical;
            // Only the height is set, so the decoder keeps the aspect ratio and decodes at the
            // rendered pixel height.
            image.DecodePixelHeight = (int)pixelSize.Height;
            // AsTask with the token lets a cancel stop the decode itself.
            await image.SetSourceAsync(stream).AsTask(cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            return image;
        }


        //
        // 画像を生成して、それを BitmapImage にして返します。
        //
        private async Task<BitmapImage> CreateImageAsync(
            DXImageRendererHost imageRendererHost,
            MipmapLevel processingLevel, bool withAnnotations,
            CancellationToken cancellationToken, Progress<AmountOfDataTransferred> progress)
        {
            // The stream is disposed on return; SetSourceAsync has finished reading it by then.
            using (var stream = new InMemoryRandomAccessStream())
            {
                var pixelSize = await RenderToStreamAsync(
                    imageRendererHost, processingLevel, withAnnotations, stream, cancellationToken, progress);

                return await ToBitmapImageAsync(stream, pixelSize, cancellationToken);
            }
        }


        private async Task CreateAndStoreImageAsync(
            DXImageRendererHost imageRendererHost,
            MipmapLevel targetLevel, MipmapLevel processingLevel, bool withAnnotations,
            CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // The token and the wait are both scoped to this block, so they end together when the
            // level's work is done or fails.
            using (var token = _semaphoreContext.GetToken(processingLevel))
            {
                using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
                {
                    // 保持している画像を探します。
                    var cacheImage = _cache.Restore(processingLevel);
                    // The cache is checked again after the wait, so an image stored by an earlier
                    // waiter for the same level is reused instead of rendered twice.
                    if (cacheImage != null)
                    {
                        progress.Report(new MipmapProgress(targetLevel, processingLevel, cacheImage));
                    }
                    else
                    {
                        // 画像を生成します。
                        var timestamp = _cache.Timestamp;
                        // Download progress from loading resources is wrapped into MipmapProgress
                        // carrying both the target and the processing level.
                        var image = await CreateImageAsync(imageRendererHost, processingLevel, withAnnotations, cancellationToken,
                            new Progress<AmountOfDataTransferred>(
                                (entry) => progress.Report(new MipmapProgress(targetLevel, processingLevel, entry))));
                        // A cancel after rendering throws here, so a cancelled image is neither
                        // stored nor reported.
                        cancellationToken.ThrowIfCancellationRequested();

                        // キャンセルされていない時だけ保持します。
                        if (timestamp == _cache.Timestamp)
                        {
                            _cache.Store(processingLevel, image);
                        }

                        // The image is reported even when it was not stored because the Timestamp
                        // changed.
                        progress.Report(new MipmapProgress(targetLevel, processingLevel, image));
                    }
                }
            }
        }


        private async Task ResolveImageAsync(
            DXImageRendererHost imageRendererHost, MipmapLevel level, bool withAnnotations,
            CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // 比較的小さな画像、例えばプレビューを生成します。
            {
                // Level100 is only a default; it is reported only when alternativeImage is found,
                // which also overwrites it.
                MipmapLevel alternativeLevel = MipmapLevel.Level100;
                BitmapImage alternativeImage = null;

                // Lower levels are tried in the reverse of EnumerateLowerLevels order, and the
                // first cached one wins.
                foreach (var lowerLevel in MipmapSpecifications.EnumerateLowerLevels(level).Reverse())
                {
                    var image = _cache.Restore(lowerLevel);
                    if (image != null)
                    {
                        alternativeLevel = lowerLevel;
                        alternativeImage = image;
                        break;
                    }
                }

                if (alternativeImage != null)
                {
                    progress.Report(new MipmapProgress(level, alternativeLevel, alternativeImage));
                }

                if (level > MipmapLevel.Level400 && (alternativeImage == null || alternativeLevel < MipmapLevel.Level400))
                {
                    // Here the target level is the requested level, but the processing level is
                    // Level400. Progress therefore tells the caller which image this is and what it
                    // stands in for.
                    await CreateAndStoreImageAsync(imageRendererHost, level,
                        MipmapLevel.Level400, withAnnotations, cancellationToken, progress);
                }
            }

            // The requested level is always rendered here; CreateAndStoreImageAsync rechecks the
            // cache once it holds the level's semaphore.
            await CreateAndStoreImageAsync(imageRendererHost, level, level, withAnnotations, cancellationToken, progress);
        }


        //
        // 然るべきイメージレベルを選択して返します。
        //
        public MipmapLevel GetLevel(Size renderSize, bool isFilling)
        {
            // isFilling is passed through so the estimate can differ for the same render size.
            var estimated = MipmapSpecifications.Estimate(_card.Content.Size, renderSize, isFilling);
            return estimated;
        }


        //
        // 指定した描画サイズに見合った画像を生成して取得します。
        //
        public async Task GetImageAsync(
            DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, bool withAnnotations,
            CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            var level = GetLevel(renderSize, isFilling);
            await GetImageAsync(imageRendererHost, level, withAnnotations, cancellationToken, progress);
        }


        //
        // 指定した画像レベルの画像を生成して取得します。
        //
        public async Task GetImageAsync(
            DXImageRendererHost imageRendererHost, MipmapLevel level, bool withAnnotations,
            CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            // The first report carries only the level, announcing the request before any image is
            // available.
            progress.Report(new MipmapProgress(level));
            var finalCacheImage = _cache.Restore(level);
            // A cached image at the exact level ends the call with a single image report and no
            // rendering.
            if (finalCacheImage != null)
            {
                progress.Report(new MipmapProgress(level, level, finalCacheImage));
                return;
            }

            await ResolveImageAsync(imageRendererHost, level, withAnnotations, cancellationToken, progress);
        }


        //
        // 与えられた描画サイズに見合う画像を、キャッシュの中から取得して、あれば返します。
        //
        public bool TryGetCacheImage(
            Size renderSize, bool isFilling,
            out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            // requiredLevel is set whether or not an image is found, so callers can still request
            // that level after a miss.
            requiredLevel = GetLevel(renderSize, isFilling);

            return TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
        }


        //
        // 与えられた画像レベルに見合う画像を、キャッシュの中から取得して、あれば返します。
        //
        public bool TryGetCacheImage(
            MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            // キャッシュされている最もイメージレベルの高いものを探します。
            {
                // An exact hit is checked first so the requested level is preferred over any lower
                // one.
                var image = _cache.Restore(requiredLevel);
                if (image != null)
                {
                    dstLevel = requiredLevel;
                    dstImage = image;
                    return true;
                }
            }
            // Same reversed walk as ResolveImageAsync, so both pick the same fallback from the
            // same cache state.
            foreach (var level in MipmapSpecifications.EnumerateLowerLevels(requiredLevel).Reverse())
            {
                var image = _cache.Restore(level);
                if (image != null)
                {
                    dstLevel = level;
                    dstImage = image;
                    return true;
                }
            }

            // On a miss, Level100 with a null image is only a placeholder. Callers must check the
            // return value.
            dstLevel = MipmapLevel.Level100;
            dstImage = null;
            return false;
        }


        //
        // 画像キャッシュの不足分を、既存のものを再利用して補います。
        //
        public void Fill(IEnumerable<KeyValuePair<MipmapLevel, BitmapImage>> cache)
        {
            foreach (var cacheEntry in cache)
            {
                // Existing entries are never overwritten; if the input repeats a level, the first
                // entry is stored and later ones are skipped because Restore then finds it.
                if (_cache.Restore(cacheEntry.Key) == null)
                {
                    _cache.Store(cacheEntry.Key, cacheEntry.Value);
                }
            }
        }
    }
}
