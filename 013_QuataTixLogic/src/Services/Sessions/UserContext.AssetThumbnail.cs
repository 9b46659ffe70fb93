/*
 * Returns a thumbnail file for an asset at a given size and frame, taking it from the local cache
 * when one exists and otherwise downloading it. Calls for the same asset, size and frame share a
 * sync token and wait on its semaphore, so a later caller rechecks the cache after an earlier one
 * finishes. A download goes into a temporary file, is recorded in the local database and moved
 * into the thumbnail folder inside one transaction, then returned.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Common;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
  public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
  {
    public async Task<StorageFile> GetAssetThumbnailAsync(Asset asset, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
    {
      return await RunDownloadAsync(async () =>
      {
        // The local id is required because both the sync key and the cache lookup are built from
        // it.
        if (asset.LocalId == Guid.Empty) throw new ArgumentException();

        using (var syncToken = this._assetThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(asset.LocalId, size, frameIndex), downloadProgress, null))
        using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
        {
          var thumbnailFile = await this.TryGetLocalAssetThumbnailFileCacheAsync(asset, size, frameIndex, cancellationToken);
          if (thumbnailFile != null) return thumbnailFile;

          // With no cached file and no remote id there is nothing to download.
          if (asset.RemoteId == Guid.Empty) throw new FileNotFoundException();

          // Stays empty unless the response's Content-Disposition header yields an extension; the
          // same value is used for the database record and the moved file.
          var thumbnailExtension = string.Empty;
          return
            await Awaitables.Using(() => this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
            .ProcessAsync(async tempFile =>
            {
              using (var response = await this._remoteClientService.DownloadAssetThumbnailAsync(
                this._signedInUser,
                asset.RemoteId,
                size,
                frameIndex,
                tempFile.Ref,
                cancellationToken,
                syncToken.Progress))
              {
                string httpContentExtension;
                if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out httpContentExtension))
                {
                  thumbnailExtension = httpContentExtension;
                }

                // The database entries and the file move share one transaction.
                using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var trn = await handle.BeginTransactionAsync())
                {
                  await this.EnsureLocalAssetThumbnailAsync(handle.Connection, asset, size, frameIndex, thumbnailExtension);
                  await this.EnsureLocalAssetAsync(handle.Connection, asset, false);

                  await this._localDataRepository.MoveToTemporaryAssetThumbnailFolderAsync(
                    asset, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);

                  await trn.CommitAsync();

                  // Detach hands the temporary file to the caller and is reached only after the
                  // commit.
                  return tempFile.Detach();
                }
              }
            });
        }
      }, cancellationToken);
    }
  }
}
