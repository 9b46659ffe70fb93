/*
 * Turns a video file into a VideoCard inside one user transaction. For files not marked temporary,
 * PayoutAsync first tries to reuse an asset already registered for the file. Otherwise it
 * registers a new asset, reads the first video stream's size and duration, and renders the first
 * frame as Small and Medium JPEG thumbnails. Each thumbnail's temporary file is kept in a shared
 * list; CommitAsync detaches that list and commits, and DisposeAsync releases the list before the
 * transaction.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using System.Threading;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Thumbnails;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;

namespace QuataTix.Services.Sessions.Dispensers
{
	public sealed class VideoCardDispenser : IAsyncDisposable
	{
		/// <summary>
		/// Counts a file whose size equals the limit as over: with a limit of 100, a 100-byte file
		/// returns true.
		/// </summary>
		public static async Task<Boolean> IsOverMaxBytesAsync(StorageFile file, Int64 limitBytes)
		{
			var info = await file.GetBasicPropertiesAsync();
			return (info.Size >= (UInt64)limitBytes);
		}

		/// <summary>
		/// Serves both as the temporary file's extension and as the extension recorded in the
		/// AssetFile, so the two match.
		/// </summary>
		private const String ThumbnailExtension = ".jpg";

		private readonly IUserTransaction _userTransaction;

		/// <summary>
		/// Holds the thumbnail temporary files handed over by PrepareThumbnailFileAsync until
		/// CommitAsync detaches them or DisposeAsync releases them.
		/// </summary>
		private readonly AsyncDisposables<TemporaryFile> _temporaryFiles;

		public VideoCardDispenser(IUserTransaction userTransaction)
		{
			this._userTransaction = userTransaction;
			this._temporaryFiles = new AsyncDisposables<TemporaryFile>();
		}

		/// <summary>
		/// Renders one frame at the pixel size for thumbnailSize into a new temporary JPEG file,
		/// then moves that file into the asset's thumbnail folder.
		/// </summary>
		private async Task PrepareThumbnailFileAsync(VideoFrame frame, Asset asset, ThumbnailSize thumbnailSize, CancellationToken cancellationToken)
		{
			await Awaitables.Using(() => this._userTransaction.CreateUserTemporaryFileAsync(VideoCardDispenser.ThumbnailExtension, cancellationToken)).ProcessWithDetachableAsync(async tempFile =>
			{
				using (var stream = await tempFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
				{
					var pixelSize = ThumbnailSpecifications.GetThumbnailRenderSize(thumbnailSize, new Size(frame.Width, frame.Height));
					await frame.RenderToStreamAsync(pixelSize.Width, pixelSize.Height, DXImageContainerFormats.Jpeg, stream).AsTask(cancellationToken);
					await stream.FlushAsync();
				}

				// The move comes after the using block, so the stream is flushed and closed before
				// the file is relocated.
				await this._userTransaction.MoveToUserAssetThumbnailFolderAsync(asset, tempFile.Ref.Ref, thumbnailSize, 0x00, cancellationToken);
				// Detach takes the file out of the Using scope, so it outlives this call and is
				// settled later by CommitAsync or DisposeAsync.
				this._temporaryFiles.Add(tempFile.Detach());
			});
		}

		/// <summary>
		/// A temporary file is registered and moved into the local asset folder under "captured";
		/// any other file is registered where it is.
		/// </summary>
		private async Task<Asset> PrepareAssetAsync(StorageFile file, Boolean isTemporaryFile, CancellationToken cancellationToken)
		{
			return isTemporaryFile
				? await this._userTransaction.RegisterAndMoveToLocalAssetFolderAsync(file, "captured", cancellationToken)
				: await this._userTransaction.RegisterLocalAssetFileAsync(file, null, cancellationToken);
		}

		/// <summary>
		/// Returns null when no asset is registered for the file, which sends PayoutAsync on to
		/// build a new one; otherwise it adds only the thumbnails that already exist and renders
		/// none.
		/// </summary>
		private async Task<VideoCard> TryRecycleAsync(StorageFile file, CancellationToken cancellationToken)
		{
			var asset = await this._userTransaction.FindAssetFromLocalFileAsync(file, cancellationToken);
			if (asset != null)
			{
				var author = this._userTransaction.SignedInUser.PersonalUser.ToTag();
				using (var stream = await file.OpenReadAsync().AsTask(cancellationToken))
				{
					var reader = new MediaReader(stream, MediaStreamTypes.Video);
					var videoStreamReader = reader.OpenFirstVideoStream();
					var windowSize = new Windows.Foundation.Size(videoStreamReader.Width, videoStreamReader.Height);
					var durationSeconds = videoStreamReader.DurationSeconds;
					var assetFile = new AssetFile(asset, 0x00, true);

					var small = await this._userTransaction.TryGetAssetThumbnailExtension(asset, ThumbnailSize.Small, 0x00);
					if (small != null)
					{
						assetFile.Add(ThumbnailSize.Small, small);
					}

					var large = await this._userTransaction.TryGetAssetThumbnailExtension(asset, ThumbnailSize.Medium, 0x00);
					if (large != null)
					{
						assetFile.Add(ThumbnailSize.Medium, large);
					}

					var content = new VideoContent(windowSize, 0, durationSeconds, 1, false, assetFile);
					var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
					var titleGadget = new TitleGadget
					{
						Forecolor = Colors.White,
						HorizontalAlignment = TextAlignment.Center,
						VerticalAlignment = VerticalAlignment.Bottom
					};

					return new VideoCard
					{
						DurationSeconds = durationSeconds,
						Author = author,
						Content = content,
						TitleGadget = titleGadget,
						DrawnGadget = drawnGadget
					};
				}
			}

			return null;
		}

		public async Task<VideoCard> PayoutAsync(StorageFile file, Boolean isTemporaryFile, CancellationToken cancellationToken)
		{
			// Temporary files are never looked up, so each one gets a fresh asset and new
			// thumbnails.
			if (isTemporaryFile == false)
			{
				var result = await this.TryRecycleAsync(file, cancellationToken);
				if (result != null)
				{
					return result;
				}
			}

			// Asset情報を向こうで作る
			var asset = await this.PrepareAssetAsync(file, isTemporaryFile, cancellationToken);

			var author = this._userTransaction.SignedInUser.PersonalUser.ToTag();
			using (var stream = await file.OpenReadAsync().AsTask(cancellationToken))
			{
				var reader = new MediaReader(stream, MediaStreamTypes.Video);
				var videoStreamReader = reader.OpenFirstVideoStream();
				var windowSize = new Windows.Foundation.Size(videoStreamReader.Width, videoStreamReader.Height);
				var durationSeconds = videoStreamReader.DurationSeconds;
				var assetFile = new AssetFile(asset, 0x00, true);

				// Only the first frame is read; it is rendered twice, once per size, and each Add
				// records the extension of the file just written.
				var frame = await videoStreamReader.NextFrameAsync();
				{
					// 最初のフレームをサムネイルとして書き出す
					await this.PrepareThumbnailFileAsync(frame, asset, ThumbnailSize.Small, cancellationToken);
					assetFile.Add(ThumbnailSize.Small, VideoCardDispenser.ThumbnailExtension);

					await this.PrepareThumbnailFileAsync(frame, asset, ThumbnailSize.Medium, cancellationToken);
					assetFile.Add(ThumbnailSize.Medium, VideoCardDispenser.ThumbnailExtension);
				}

				// Built the same way as in TryRecycleAsync, so recycled and new cards differ only
				// in how their thumbnails were obtained.
				var content = new VideoContent(windowSize, 0, durationSeconds, 1, false, assetFile);
				var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(windowSize), null);
				var titleGadget = new TitleGadget
				{
					Forecolor = Colors.White,
					HorizontalAlignment = TextAlignment.Center,
					VerticalAlignment = VerticalAlignment.Bottom,
				};

				return new VideoCard
				{
					DurationSeconds = durationSeconds,
					Author = author,
					Content = content,
					TitleGadget = titleGadget,
					DrawnGadget = drawnGadget
				};
			}
		}

		/// <summary>
		/// Detaching every temporary file before the commit keeps the later DisposeAsync from
		/// undoing the committed thumbnails.
		/// </summary>
		public Task CommitAsync()
		{
			foreach (var item in this._temporaryFiles)
			{
				item.Detach();
			}

			return this._userTransaction.CommitAsync();
		}

		public async Task DisposeAsync()
		{
			// The temporary files are disposed before the transaction. Without a prior CommitAsync,
			// this is the rollback path.
			await this._temporaryFiles.DisposeAsync();
			await this._userTransaction.DisposeAsync();
		}
	}
}
