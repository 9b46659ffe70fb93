/*
 * Re-uploads assets that are listed as missing by remote id, and reads the next note due for
 * upload, with each local database read done under the connection lock. For each missing id, the
 * local asset record is read and the lock is released before any file or network work. The upload
 * then runs while holding the semaphore from that asset's upload token, which is keyed by its
 * local id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Assets;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Publishes;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IUserContext
    {
        #region RemoteFileSynchronization

        /// <summary>
        /// Ids are handled one at a time. An id with no local record, no local file or a failed
        /// upload is logged and skipped, while cancellation or sign-out ends the whole loop.
        /// </summary>
        private async Task UploadMissingAssetsAsync(List<Guid> missingAssets, CancellationToken cancellationToken)
        {
            foreach (var remoteId in missingAssets) {
                Asset asset;
                using (var dbHandle = await this._localDatabaseService.LockConnectionAsync(cancellationToken)) {
                    // Matching on the server URI as well keeps records that share a remote id but
                    // belong to another server from being used.
                    var entity = await dbHandle.Connection.FindAsync<LocalAsset>(a => a.RemoteId == remoteId && a.ServerUri == this._signedInUser.ServerInformation.UriString);
                    if (null == entity) {
                        Log.Warn($"Can not recover missing assets. id={remoteId}");
                        continue;
                    }
                    // Copying the record into an Asset lets the lock be released when this block
                    // ends.
                    asset = entity.ToAsset();
                }

                using (var progress = this._assetUploadSyncContext.GetToken(asset.LocalId, new Progress<UploadProgressInfo>())) {
                    // A `continue` inside these using blocks still disposes the wait and the token
                    // before the next id.
                    using (await ConcurrentRestrictor.WaitAsync(progress.Semaphore, cancellationToken)) {
                        var file = await this._localDataRepository.TryGetAssetFileAsync(asset, cancellationToken);
                        if (null == file) {
                            Log.Warn($"Can not recover missing assets. id={remoteId}");
                            continue;
                        }

                        var thumbnails = await GetAssetThumbnailsAsync(asset, file, cancellationToken);

                        var package = new AssetUploadPackage() {
                            Content = file,
                            Thumbnails = thumbnails,
                            ReUploadTargetId = asset.RemoteId
                        };
                        try {
                            await this._remoteClientService.UploadAssetPackageAsync(this._signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>());
                            Log.Warn($"Missing assets recovered. id={remoteId}");
                        } catch (OperationCanceledException) {
                            throw;
                        } catch (SignedOutException) {
                            throw;
                        } catch (Exception ex) {
                            Log.Warn(ex);
                            continue;
                        }
                    }
                }
            }
        }
        #endregion

        #region NoteUpload

        private async Task<LocalNote> PeekUploadTargetNoteAsync(CancellationToken cancellationToken)
        {
            using (var dbHandle = await this._localDatabaseService.LockConnectionAsync(cancellationToken)) {
                // The delay constant is passed along with the signed-in user to choose which note
                // is returned.
                return await dbHandle.Connection.GetNoteForUploadRequestAsync(this._signedInUser, NoteUploadDelaySeconds);
            }
        }

        #endregion
    }
}
