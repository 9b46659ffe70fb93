/*
 * Produces thumbnail files for assets and makes sure each asset in a set of cards has a local
 * database row. A thumbnail request first checks the per-thumbnail cache, then downloads; if the
 * server lacks a small thumbnail, one is built from the medium thumbnail, and if that also fails,
 * from the full asset file. Each read or build for a given asset, size and frame runs under a
 * semaphore keyed by that triple, and the cache is checked again after the lock is taken. The
 * asset pass writes LocalAsset rows through the SQLite connection and copies their ids back onto
 * the card assets.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using Windows.Storage;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services.Sessions
{
	using System;
	using IAsyncDisposable = DravoNia.Foundation.IAsyncDisposable;
	using System.Collections.Generic;
	using QuataTix.Exceptions;
	using QuataTix.Models.Assets;
	using QuataTix.Models.Cards;
	using QuataTix.Models.Local.Entities;
	using QuataTix.Services.Local;
	using QuataTix.Services.Remote;
	using SQLite;

	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		/// <summary>
		/// A missing thumbnail (missing-resource exception, or HTTP 404/403) leads to a fallback;
		/// any other HTTP failure propagates. For Small, a missing thumbnail goes to the medium
		/// route. For other sizes, the rethrow lands in the outer catch and goes straight to the
		/// asset route. The outer catch also takes a medium thumbnail that is missing.
		/// </summary>
		public async Task<StorageFile> GetAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// One progress wrapper is shared by the first attempt and by whichever fallback
			// download follows.
			var transferProgress = new TransferProgress(downloadProgress);

			try
			{
				try
				{
					return await this.ResolveAssetThumbnailFileAsync(asset, size, frameIndex, cancellationToken, transferProgress);
				}
				catch (ServerResourceMissingException)
				{
					if (size != ThumbnailSize.Small)
						throw;
				}
				catch (HttpAccessException ex)
				{
					if (ex.HResult != HResults.HTTP_E_STATUS_NOT_FOUND
						&& ex.HResult != HResults.HTTP_E_STATUS_FORBIDDEN)
						throw;
					if (size != ThumbnailSize.Small)
						throw;
				}

				// Only reached for ThumbnailSize.Small.
				Log.Warn("Try to recovery small thumbnail from medium thumbnail.");
				var mediumThumbnail = await this.ResolveAssetThumbnailFileAsync(asset, ThumbnailSize.Medium, frameIndex, cancellationToken, transferProgress);

				// The medium download above runs outside this lock. So a concurrent caller for the
				// same key may already have built and cached the small thumbnail, which the
				// re-check below returns.
				using (var token = this._assetThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(asset.LocalId, size, frameIndex), transferProgress))
				using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
				{
					var cachedThumbnail = await this.TryGetLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, cancellationToken);
					if (cachedThumbnail != null)
						return cachedThumbnail;

					// try to recovery
					return await Awaitables.Using(() => this.CopyToTemporaryFileAsync(mediumThumbnail, cancellationToken))
						.ProcessAsync(x => this.GenerateAssetThumbnailFileAsync(asset, x, size, frameIndex, cancellationToken));
				}
			}
			catch (ServerResourceMissingException)
			{
			}
			catch (HttpAccessException ex)
			{
				// 404 or 403 is swallowed so the full asset becomes the source. Other status codes
				// still propagate.
				if (ex.HResult != HResults.HTTP_E_STATUS_NOT_FOUND
					&& ex.HResult != HResults.HTTP_E_STATUS_FORBIDDEN)
					throw;
			}

			Log.Warn("Try to recovery thumbnail from asset.");
			var assetFile = await this.GetAssetFileAsync(asset, cancellationToken, transferProgress);

			// Same per-key lock and cache re-check as the medium route, because the asset download
			// happens before the lock is taken.
			using (var token = this._assetThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(asset.LocalId, size, frameIndex), transferProgress))
			using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
			{
				var cachedThumbnail = await this.TryGetLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, cancellationToken);
				if (cachedThumbnail != null)
					return cachedThumbnail;

				return await Awaitables.Using(() => this.CopyToTemporaryFileAsync(assetFile, cancellationToken))
					.ProcessAsync(x => this.GenerateAssetThumbnailFileAsync(asset, x, size, frameIndex, cancellationToken));
			}
		}

		/// <summary>
		/// Returns the cached thumbnail, or downloads and registers it under the per-thumbnail lock.
		/// An asset the server does not hold has no thumbnail there either.
		/// </summary>
		private async Task<StorageFile> ResolveAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// The key is LocalId, size and frame. Two frames of one asset therefore download in
			// parallel, while two requests for the same frame and size serialize.
			using (var syncToken = this._assetThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(asset.LocalId, size, frameIndex), downloadProgress))
			using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
			{
				var cachedThumbnail = await this.TryGetLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, cancellationToken);
				if (cachedThumbnail != null)
					return cachedThumbnail;
				// An asset with no RemoteId was never uploaded. Throwing the missing-resource
				// exception sends the caller into its fallback path instead of making a request.
				if (asset.RemoteId == Guid.Empty)
					throw new ServerResourceMissingException();

				// The download target is a fresh user temporary file with no extension, filled by
				// RunDownloadAssetThumbnailAsync.
				return await this.RunDownloadAsync(() => Awaitables.Using(() => this.CreateUserTemporaryFileAsync(null, cancellationToken))
					.ProcessAsync(x => this.RunDownloadAssetThumbnailAsync(asset, size, frameIndex, syncToken, x, cancellationToken)), cancellationToken);
			}
		}

		private async Task<TemporaryFile> CopyToTemporaryFileAsync(StorageFile file, CancellationToken cancellationToken)
		{
			return await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(file.FileType, cancellationToken)).ProcessAsync(async x =>
			{
				// The copy keeps the source's file type. Thumbnail generation then works on this
				// copy and not on the cached medium thumbnail or asset file.
				await file.CopyAndReplaceAsync(x.Ref).AsTask(cancellationToken);
				return new TemporaryFile(x.Detach());
			});
		}

		/// <summary>
		/// Builds the thumbnail from a copy of its source and registers it as the asset's cached
		/// thumbnail.
		/// </summary>
		private async Task<StorageFile> GenerateAssetThumbnailFileAsync(Asset asset, TemporaryFile sourceFile, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			// Registration runs before Detach. If registering fails, the thumbnail is not detached
			// from the Awaitables.Using scope.
			return await Awaitables.Using(() => this.CreateAssetThumbnailFileAsync(sourceFile.Ref, size, frameIndex, cancellationToken)).ProcessAsync(async thumbnail =>
			{
				await this.RegisterAssetThumbnailAsync(asset, size, frameIndex, thumbnail.Ref, cancellationToken);
				return thumbnail.Detach();
			});
		}

		/// <summary>
		/// Cancellation is checked before each card and each asset. Rows inserted before a
		/// cancellation stay in the table.
		/// </summary>
		private async Task EnsureLocalAssetsAsync(IEnumerable<ICard> cards, SQLiteConnection connection, CancellationToken cancellationToken)
		{
			foreach (var card in cards)
			{
				cancellationToken.ThrowIfCancellationRequested();
				// ReSharper disable once LoopCanBeConvertedToQuery
				foreach (var assetFile in card.Assets)
				{
					cancellationToken.ThrowIfCancellationRequested();

					var asset = assetFile.Asset;

					// まずサーバーから attach してるこれは RemoteId でやる

					if (asset.RemoteId != Guid.Empty)
					{
						// Remote assets are matched by RemoteId together with the signed-in
						// server's URI. The same RemoteId from another server therefore gets its
						// own row.
						var entity = await connection.FindAsync<LocalAsset>(e => e.RemoteId == asset.RemoteId && e.ServerUri == this._signedInUser.ServerInformation.UriString);
						if (entity == null)
						{
							var now = DateTime.UtcNow;
							entity = new LocalAsset()
							{
								LocalId = Guid.NewGuid(),
								Extension = asset.Extension,
								Description = asset.Description,
								CreatedAt = now,
								LastAccessedAt = now,
								RemoteId = asset.RemoteId,
								ServerUri = this._signedInUser.ServerInformation.UriString,
							};
							await connection.InsertAsync(entity);
						}

						// LocalUri comes from the row. A row inserted just above had no LocalUri
						// set, so its LocalUri is copied as the entity's default.
						asset.LocalId = entity.LocalId;
						asset.LocalUri = entity.LocalUri;
						asset.Extension = entity.Extension;

						continue;
					}
					// あのローカルインポートしてたやつ RemoteId はないや
					else if (asset.LocalId != Guid.Empty)
					{
						// Locally imported assets are looked up by LocalId. If no row exists, one
						// is recreated under that same id, keeping references to it valid.
						var entity = await connection.FindAsync<LocalAsset>(asset.LocalId);
						if (entity == null)
						{
							var now = DateTime.UtcNow;
							entity = new LocalAsset()
							{
								LocalId = asset.LocalId,
								Extension = asset.Extension,
								Description = asset.Description,
								CreatedAt = now,
								LastAccessedAt = now,
								RemoteId = asset.RemoteId,
								ServerUri = this._signedInUser.ServerInformation.UriString,
							};
							await connection.InsertAsync(entity);
						}

						// RemoteId is taken from the row. If the row was just inserted, it stays
						// the asset's own empty RemoteId.
						asset.RemoteId = entity.RemoteId;
						asset.Extension = entity.Extension;

						continue;
					}
					// ローカルアセット無し
					else
					{
						// With neither id set, every call inserts a new row with a fresh LocalId.
						// Running this twice over the same card object does not, because the first
						// run sets LocalId.
						var now = DateTime.UtcNow;
						var entity = new LocalAsset()
						{
							LocalId = Guid.NewGuid(),
							Extension = asset.Extension,
							Description = asset.Description,
							CreatedAt = now,
							LastAccessedAt = now,
							RemoteId = asset.RemoteId,
							ServerUri = this._signedInUser.ServerInformation.UriString,
						};
						await connection.InsertAsync(entity);
						asset.LocalId = entity.LocalId;
					}
				}
			}
		}
	}
}
