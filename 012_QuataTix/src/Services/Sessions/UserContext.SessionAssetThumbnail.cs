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
