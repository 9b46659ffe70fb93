/*
 * Registers card assets in the local SQLite store and resolves asset thumbnails through a chain of
 * fallbacks. CreateLocalArchivesAsync walks every asset of every card, finds or inserts a matching
 * LocalAsset row, and copies ids and extension between the row and the asset.
 * CreateTransactionalArchiveAsync runs that walk inside one transaction, so a failure undoes all
 * inserts. GetAssetThumbnailFileAsync tries the requested thumbnail first, then (for small size
 * only) derives it from the medium thumbnail, and finally from the full asset file, rechecking the
 * cache under a per-key lock before each derivation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Books;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Pages;
using QuataTix.Logic.Models.Permissions;
using QuataTix.Logic.Models.Publishing;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Archiving;
using QuataTix.Logic.Models.Rights;
using QuataTix.Logic.Models.Shares;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Remote.Apis.Sessions;
using QuataTix.Logic.Services.Remote.Downloads;
using SQLite;
using Windows.ApplicationModel;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.UI;
using QuataTix.Logic.Resources;
using DravoNiaPdf;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{

		
		/// <summary>
		/// The asset's ids choose one of three cases: a remote id (looked up by remote id and
		/// current server URI), only a local id (looked up by primary key), or neither (a new row
		/// is inserted). The connection is used as given, so any transaction belongs to the caller.
		/// </summary>
		public async Task CreateLocalArchivesAsync(SQLiteConnection connection, IEnumerable<ICard> cards, CancellationToken cancellationToken)
		{
			foreach (var card in cards)
			{
				cancellationToken.ThrowIfCancellationRequested();

				foreach (var assetFile in card.Assets)
				{
					var asset = assetFile.Asset;
					cancellationToken.ThrowIfCancellationRequested();

					// A remote id takes precedence, so an asset carrying both ids gets its local
					// id replaced by the one on the matching remote row.
					if (asset.RemoteId != Guid.Empty)
					{
						// Matching on server URI as well means the same remote id on two servers
						// yields two separate rows.
						var localAsset = await connection.FindAsync<LocalAsset>(
							entity =>
								entity.RemoteId == asset.RemoteId &&
								entity.ServerUri == _signedInUser.ServerInformation.UriString);
						if (localAsset == null)
						{
							var utcNow = DateTime.UtcNow;

							localAsset = new LocalAsset
							{
								LocalId = Guid.NewGuid(),
								Extension = asset.Extension,
								Description = asset.Description,
								CreatedAt = utcNow,
								LastAccessedAt = utcNow,
								RemoteId = asset.RemoteId,
								ServerUri = _signedInUser.ServerInformation.UriString
							};
							await connection.InsertAsync(localAsset);
						}
						// The stored row wins: its LocalUri and Extension overwrite the asset's
						// values, so an existing cached file location is reused.
						asset.LocalId = localAsset.LocalId;
						asset.LocalUri = localAsset.LocalUri;
						asset.Extension = localAsset.Extension;
					}
					else if (asset.LocalId != Guid.Empty)
					{
						var localAsset = await connection.FindAsync<LocalAsset>(asset.LocalId);
						if (localAsset == null)
						{
							var utcNow = DateTime.UtcNow;

							// Keeps the asset's existing local id as the key instead of generating
							// a new one.
							localAsset = new LocalAsset
							{
								LocalId = asset.LocalId,
								Extension = asset.Extension,
								Description = asset.Description,
								CreatedAt = utcNow,
								LastAccessedAt = utcNow,
								RemoteId = asset.RemoteId,
								ServerUri = _signedInUser.ServerInformation.UriString
							};
							await connection.InsertAsync(localAsset);
						}
						// On a fresh insert this copies back Guid.Empty, since this branch runs
						// only when the asset has no remote id; an existing row may supply one.
						asset.RemoteId = localAsset.RemoteId;
						asset.Extension = localAsset.Extension;
					}
					else
					{
						var utcNow = DateTime.UtcNow;

						var localAsset = new LocalAsset
						{
							LocalId = Guid.NewGuid(),
							Extension = asset.Extension,
							Description = asset.Description,
							CreatedAt = utcNow,
							LastAccessedAt = utcNow,
							RemoteId = asset.RemoteId,
							ServerUri = _signedInUser.ServerInformation.UriString
						};
						// The new LocalId is written back to the asset.
						await connection.InsertAsync(localAsset);
						asset.LocalId = localAsset.LocalId;
					}
				}
			}
		}
		/// <summary>
		/// Cancellation or any failure mid-walk rolls back every row inserted so far and rethrows;
		/// asset objects already updated in memory keep the ids written before the failure.
		/// </summary>
		public async Task CreateTransactionalArchiveAsync(CardClip cardClip, CancellationToken cancellationToken)
		{
			using (var connection = await _connection.GetHandleAsync())
			{
				using (var transaction = await connection.BeginTransactionAsync())
				{
					try
					{
						await CreateLocalArchivesAsync(connection.Connection, cardClip.Cards, cancellationToken);

						transaction.Commit();
					}
					catch
					{
						transaction.Rollback();
						throw;
					}
				}
			}
		}
		private async Task<StorageFile> GetAssetThumbnailFileAsync(
			Asset asset,
			ThumbnailSize size,
			uint frameIndex,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// One progress wrapper is shared by every download attempt below.
			var progress = new TransferProgress(downloadProgress);

			try
			{
				try
				{
					// まずはリモートのファイル名からキャッシュファイルを作る
					return await ResolveAssetThumbnailFileAsync(asset, size, frameIndex, cancellationToken, progress);
				}
				catch (ServerResourceMissingException)
				{
					// Only small thumbnails fall back to medium; a missing medium or large
					// thumbnail goes straight to the outer handler.
					if (size != ThumbnailSize.Small) throw;
					// こけた場合は中サイズから回収しにいく
				}
				catch (HttpAccessException failure)
				{
					// Only 404 and 403 count as missing; other HTTP errors propagate to the
					// caller.
					if (failure.HResult != HResults.HTTP_E_STATUS_NOT_FOUND &&
						failure.HResult != HResults.HTTP_E_STATUS_FORBIDDEN)
					{
						throw;
					}
					if (size != ThumbnailSize.Small) throw;
				}

				Log.Warn("Try to recovery small thumbnail from medium thumbnail.");
				// １つ大きいサイズのファイル名からキャッシュファイルを作る
				var mediumThumbnail = await ResolveAssetThumbnailFileAsync(asset, ThumbnailSize.Medium, frameIndex, cancellationToken, progress);

				// The lock key uses the requested size, so concurrent requests for the same small
				// thumbnail serialize and later ones find the first one's cache.
				using (var token = _assetThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(asset.LocalId, size, frameIndex), progress))
				{
					using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
					{
						// Rechecked after taking the lock because another caller may have saved
						// the thumbnail while this one waited.
						var cache = await TryGetLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, cancellationToken);
						if (cache != null) return cache;

						return await Awaitables.Using(() => CreateThumbnailTemporaryFileAsync(mediumThumbnail, size, frameIndex, cancellationToken))
							.ProcessAsync(temporalFile => SaveLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, temporalFile));
					}
				}
			}
			catch (ServerResourceMissingException)
			{
			}
			catch (HttpAccessException failure)
			{
				// Missing or forbidden results from the first two stages, including the medium
				// fallback, fall through to the full-asset path below.
				if (failure.HResult != HResults.HTTP_E_STATUS_NOT_FOUND &&
					failure.HResult != HResults.HTTP_E_STATUS_FORBIDDEN)
				{
					throw;
				}
			}

			// Last resort for any size. Example: a small thumbnail whose small and medium
			// downloads both return 404 ends up here and is rendered from the downloaded asset
			// itself.
			Log.Warn("Try to recovery thumbnail from asset.");
			var assetFile = await GetAssetFileAsync(asset, cancellationToken, progress);

			using (var token = _assetThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(asset.LocalId, size, frameIndex), progress))
			{
				using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
				{
					var cache = await TryGetLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, cancellationToken);
					if (cache != null) return cache;

					return await Awaitables.Using(() => CreateThumbnailTemporaryFileAsync(assetFile, size, frameIndex, cancellationToken))
						.ProcessAsync(temporalFile => SaveLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, temporalFile));
				}
			}
		}
	}
}
