using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
	partial class UserContext
	{
		/// <summary>
		/// Returns the cached preview for the asset, size and frame, or downloads it once into a
		/// temporary file. Throws ArgumentException when the asset has no local id, and
		/// FileNotFoundException when nothing is cached and it has no remote id.
		/// </summary>
		private async Task<StorageFile> DownloadAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
		{
			if (asset.LocalId == Guid.Empty)
				throw new ArgumentException();

			// The token is keyed by local id, size and frame, so concurrent callers for the same
			// key wait on one semaphore. The cache is checked again after the wait, so a file
			// written by the earlier holder is reused.
			using (var syncToken = _assetThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(asset.LocalId, size, frameIndex), downloadProgress))
			using (await ConcurrentRestrictor.WaitAsync(((ISemaphoreToken)syncToken).Semaphore, cancellationToken))
			{
				var thumbnailFile = await this.TryGetLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, cancellationToken);
				if (thumbnailFile != null) return thumbnailFile;

				if (asset.RemoteId == Guid.Empty)
					throw new FileNotFoundException();

				string thumbnailExtension = string.Empty;
				return await Awaitables.Using<TemporaryFile>(() => _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
					.ProcessAsync(async tempFile =>
					{
						using (var stream = await tempFile.File.OpenStreamForWriteAsync())
						{
							await this.WebClient.GetAsync(new Uri(WebClient.Endpoints.AssetFileThumbnail.Replace("{assetKey}", $"{asset.RemoteId}"))).CopyToAsync(stream);
						}
						// FailIfExists makes the rename throw if a file with this name is already
						// there.
						await tempFile.File.RenameAsync($"asset-{asset.LocalId}-{size}.{thumbnailExtension}", NameCollisionOption.FailIfExists);
						return tempFile.File;
					});
			}
		}

		/// <summary>
		/// Returns null when there is no database record. A record whose file is gone from disk is
		/// deleted, so the next lookup misses and a download follows.
		/// </summary>
		private async Task<StorageFile> TryGetLocalAssetThumbnailFileCacheAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				var assetThumbnail = await connectionHandle.Connection.FindAssetThumbnailAsync(asset.LocalId, (int)frameIndex, size);
				if (assetThumbnail == null) return null;

				var existingThumbnailFile = await _localDataRepository.TryGetAssetThumbnailFileAsync(asset, assetThumbnail.Extension, size, frameIndex, cancellationToken);
				if (existingThumbnailFile != null)
				{
					using (var transaction = await connectionHandle.BeginTransactionAsync())
					{
						// The local asset record is ensured in the same transaction that confirms
						// the cache hit.
						await this.EnsureLocalAssetAsync(connectionHandle.Connection, asset, false);
						await transaction.CommitAsync();

						return existingThumbnailFile;
					}
				}

				using (var transaction = await connectionHandle.BeginTransactionAsync())
				{
					await connectionHandle.Connection.DeleteAsync<LocalAssetThumbnail>(assetThumbnail.LocalId);
					await transaction.CommitAsync();
				}

				return default(StorageFile);
			}
		}
	}
}
