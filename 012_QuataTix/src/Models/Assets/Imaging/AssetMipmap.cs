/*
 * Renders and caches bitmaps of one page of an asset at discrete mipmap levels. A request first
 * reports a start notice, then returns the cached image for the level if there is one. Otherwise
 * it reports the best cached lower level, renders a Level400 image first when the requested level
 * is above that, and then renders the requested level. Rendering fetches a thumbnail file through
 * the resolver, wraps it in a DX image layer, renders to an in-memory BMP stream and decodes that
 * into a BitmapImage. Each level's work runs under that level's semaphore token, and a result is
 * stored only if the cache timestamp is unchanged since work began.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Models.Assets.Imaging
{
	public sealed class AssetMipmap
	{
		private readonly Asset _asset;
		private readonly int _pageIndex;
		private readonly IAssetResolver _assetResolver;
		/// <summary>
		/// Gives out one semaphore per mipmap level through GetToken; CreateAndStoreImageAsync
		/// holds it while it checks and fills that level, so work on the same level waits for
		/// earlier work.
		/// </summary>
		private readonly SemaphoreContext<MipmapLevel> _semaphoreContext;
		private readonly MipmapCache _cache;

		public AssetMipmap(Asset asset, int pageIndex, IAssetResolver assetResolver, DateTime timestamp)
		{
			_asset = asset;
			_pageIndex = pageIndex;
			_assetResolver = assetResolver;
			_semaphoreContext = new SemaphoreContext<MipmapLevel>(1, 1);
			_cache = new MipmapCache(timestamp);
		}

		/// <summary>
		/// Exposes the live cache contents as level/image pairs without copying them.
		/// </summary>
		public IEnumerable<KeyValuePair<MipmapLevel, BitmapImage>> Cache
		{
			get { return _cache; }
		}

		/// <summary>
		/// Passing a new timestamp here makes renders already in flight skip storing, because
		/// CreateAndStoreImageAsync compares the timestamp before and after rendering.
		/// </summary>
		public void Clear(DateTime timestamp)
		{
			_cache.Clear(timestamp);
		}

		/// <summary>
		/// A small thumbnail that needs scaling up is replaced by the medium one; the recursion
		/// ends after one step because only Small can recurse. The returned size is the thumbnail's
		/// pixel size and serves as the content size for rendering.
		/// </summary>
		private async Task<Tuple<IEnumerable<IDXLayerFactory>, Size>> GetThumbnailLayerFactoriesAsync(
			ThumbnailSize thumbnailSize,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress
		)
		{
			var file = await _assetResolver.GetAssetThumbnailFileAsync(_asset, thumbnailSize, (uint)_pageIndex, cancellationToken, downloadProgress);
			var imageProperties = await file.Properties.GetImagePropertiesAsync();
			if (thumbnailSize == ThumbnailSize.Small && ThumbnailSpecifications.IsScaleUpRequired(imageProperties.Width, imageProperties.Height)) {
				var larger = await GetThumbnailLayerFactoriesAsync(ThumbnailSize.Medium, cancellationToken, downloadProgress);
				return larger;
			}
			else {
				return Tuple.Create(
					(IEnumerable<IDXLayerFactory>)new List<IDXLayerFactory>() { new DXImageLayerFactory(file, Colors.Transparent), },
					new Size(imageProperties.Width, imageProperties.Height)
				);
			}
		}

		private async Task<Tuple<IEnumerable<IDXLayerFactory>, Size>> GetLayerFactoriesAsync(MipmapLevel level, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// Levels up to Level100 use the small thumbnail; every higher level uses the medium
			// one.
			if (level <= MipmapLevel.Level100) {
				var mipmaps = await GetThumbnailLayerFactoriesAsync(ThumbnailSize.Small, cancellationToken, progress);
				return mipmaps;
			}
			else {
				var mipmaps = await GetThumbnailLayerFactoriesAsync(ThumbnailSize.Medium, cancellationToken, progress);
				return mipmaps;
			}
		}

		private async Task<PixelSize> RenderToStreamAsync(
			DXImageRendererHost imageRendererHost,
			MipmapLevel level,
			Size contentSize,
			IEnumerable<IDXLayerFactory> factories,
			IRandomAccessStream stream,
			CancellationToken cancellationToken
		)
		{
			// The renderer's own Width and Height are used afterwards rather than size, so layout
			// and the decode height follow what the renderer actually prepared.
			var size = MipmapSpecifications.GetSize(level, contentSize);
			using (var renderer = imageRendererHost.Prepare(size.Width, size.Height)) {
				var resources = renderer.TakeResources();
				var renderSize = new Size((double)renderer.Width, (double)renderer.Height);
				// Layers are created and added in the order the factories yield them, and
				// cancellation is checked after each one.
				foreach (var factory in factories) {
					var layer = await factory.CreateLayerAsync(resources, contentSize, renderSize);
					cancellationToken.ThrowIfCancellationRequested();
					renderer.AddLayer(layer);
				}
				await renderer.RenderToStreamAsync(DXImageContainerFormats.Bmp, stream);
				cancellationToken.ThrowIfCancellationRequested();
				var actualSize = new PixelSize(renderer.Width, renderer.Height);
				return actualSize;
			}
		}

		private async Task<BitmapImage> CreateImageAsync(
			DXImageRendererHost imageRendererHost,
			MipmapLevel level,
			Size contentSize,
			IEnumerable<IDXLayerFactory> factories,
			CancellationToken cancellationToken
		)
		{
			using (var stream = new InMemoryRandomAccessStream()) {
				var actualSize = await RenderToStreamAsync(imageRendererHost, level, contentSize, factories, stream, cancellationToken);
				// The stream is rewound after flushing so the decoder reads the BMP from its first
				// byte.
				await stream.FlushAsync();
				stream.Seek(0);
				// Only the decode height is set, so the width follows the image's aspect ratio;
				// IgnoreImageCache keeps the XAML image cache from returning an older decode.
				var image = new BitmapImage() {
					CreateOptions = BitmapCreateOptions.IgnoreImageCache,
					DecodePixelType = DecodePixelType.Physical,
					DecodePixelHeight = (int)actualSize.Height,
				};
				await image.SetSourceAsync(stream);
				cancellationToken.ThrowIfCancellationRequested();
				return image;
			}
		}

		private async Task CreateAndStoreImageAsync(
			DXImageRendererHost imageRendererHost,
			MipmapLevel targetLevel,
			MipmapLevel processingLevel,
			CancellationToken cancellationToken,
			IProgress<MipmapProgress> progress
		)
		{
			// Download progress from the thumbnail fetch is forwarded, tagged with both the
			// requested and the processing level.
			var loadProgress = new Progress<AmountOfDataTransferred>(_ => {
				progress.Report(new MipmapProgress(targetLevel, processingLevel, _));
			});
			using (var token = _semaphoreContext.GetToken(processingLevel))
			using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken)) {
				// The cache is checked again inside the lock, so a caller that waited behind
				// another render of the same level reuses its result.
				var cache = _cache.Restore(processingLevel);
				if (cache != null) {
					progress.Report(new MipmapProgress(targetLevel, processingLevel, cache));
				}
				else {
					// リソースを取得する
					var timestamp = _cache.Timestamp;
					var factories = await GetLayerFactoriesAsync(processingLevel, cancellationToken, loadProgress);
					cancellationToken.ThrowIfCancellationRequested();
					// 描画する
					var image = await CreateImageAsync(imageRendererHost, processingLevel, factories.Item2, factories.Item1, cancellationToken);
					cancellationToken.ThrowIfCancellationRequested();
					// キャッシュに入れられたタイムスタンプが同じなら登録する
					if (timestamp == _cache.Timestamp) {
						_cache.Store(processingLevel, image);
					}
					// 通知する
					progress.Report(new MipmapProgress(targetLevel, processingLevel, image));
				}
			}
		}

		private async Task ResolveImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			var resolvedLevel = MipmapLevel.Level100;
			BitmapImage resolvedImage = null;
			// Lower levels are scanned in reverse of the order EnumerateLowerLevels yields them,
			// and the first cached image found is reported at once as a placeholder.
			foreach (var lowerLevel in MipmapSpecifications.EnumerateLowerLevels(level).Reverse()) {
				var image = _cache.Restore(lowerLevel);
				if (image != null) {
					resolvedLevel = lowerLevel;
					resolvedImage = image;
					break;
				}
			}
			if (resolvedImage != null) {
				progress.Report(new MipmapProgress(level, resolvedLevel, resolvedImage));
			}
			// For a level above Level400 with only Level100 cached, Level100 is reported, Level400
			// is rendered, then the requested level. If Level400 is already cached, the
			// intermediate render is skipped.
			if (level > MipmapLevel.Level400 && (resolvedImage == null || resolvedLevel < MipmapLevel.Level400)) {
				await CreateAndStoreImageAsync(imageRendererHost, level, MipmapLevel.Level400, cancellationToken, progress);
			}
			await CreateAndStoreImageAsync(imageRendererHost, level, level, cancellationToken, progress);
		}

		public MipmapLevel GetLevel(Size renderSize, bool isFilling)
		{
			var level = MipmapSpecifications.Estimate(renderSize.Width * renderSize.Height);
			// Caps the estimate from the render area at Level400, so the size-based overloads
			// never request a higher level; only the level-based overload can.
			return level <= MipmapLevel.Level400 ? level : MipmapLevel.Level400;
		}

		public async Task GetImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			var level = GetLevel(renderSize, isFilling);
			await GetImageAsync(imageRendererHost, level, cancellationToken, progress);
		}

		public async Task GetImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			// The first report carries only the level, before any image is available.
			progress.Report(new MipmapProgress(level));
			var bitImage = _cache.Restore(level);
			if (bitImage != null) {
				progress.Report(new MipmapProgress(level, level, bitImage));
			}
			else {
				await ResolveImageAsync(imageRendererHost, level, cancellationToken, progress);
			}
		}

		public bool TryGetCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			requiredLevel = GetLevel(renderSize, isFilling);
			return TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
		}

		/// <summary>
		/// Looks only in the cache and never renders. If the exact level is missing it falls back
		/// to cached lower levels; on a full miss it returns false with Level100 and a null image.
		/// </summary>
		public bool TryGetCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			var requiredLevelImage = _cache.Restore(requiredLevel);
			if (requiredLevelImage != null) {
				dstLevel = requiredLevel;
				dstImage = requiredLevelImage;
				return true;
			}
			foreach (var lowerLevel in MipmapSpecifications.EnumerateLowerLevels(requiredLevel).Reverse()) {
				var lowerLevelImage = _cache.Restore(lowerLevel);
				if (lowerLevelImage != null) {
					dstLevel = lowerLevel;
					dstImage = lowerLevelImage;
					return true;
				}
			}
			dstLevel = MipmapLevel.Level100;
			dstImage = null;
			return false;
		}
	}
}
