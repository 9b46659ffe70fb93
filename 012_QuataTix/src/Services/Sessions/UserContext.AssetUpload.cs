/*
 * Uploads asset files to the cloud one group at a time, where each group holds the files that
 * share one local asset ID, in list order. For each group it takes a semaphore token keyed by that
 * ID and waits on it, then checks the local database. If the asset already has a remote ID, that
 * ID is copied to the group's files and the upload is skipped. Otherwise the stored file and its
 * thumbnails are uploaded as one package. The returned remote ID is then written in a transaction
 * that also clears the temporary reference and moves the asset folder. The database connection is
 * locked only for the check and the final write, not while the upload runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI.Xaml.Controls;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Assets;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Microsoft.Graphics.Canvas;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    ///     クラウドアカウントに紐付けられた操作メソッドを提供します。
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        ///     すべてのアセットをクラウドへアップロードします。
        /// </summary>
        /// <param name="uploadingAssetGroup">
        ///     アップロード対象の<see cref="AssetFile" />をローカルIDごとにまとめたリスト。
        /// </param>
        /// <param name="progress">
        ///     <see cref="AssetFile" />ごとのアップロード進捗状況を受け取る、<see cref="IProgress{T}" />インスタンス。
        /// </param>
        /// <param name="cancellationToken">
        ///     非同期操作を取り消すための通知。
        /// </param>
        /// <returns>
        ///     非同期操作を表すタスク。
        /// </returns>
        /// <exception cref="OperationCanceledException">
        ///     非同期操作が取り消された場合。
        /// </exception>
        public async Task UploadAssetsAsync(List<IGrouping<Guid, AssetFile>> uploadingAssetGroup, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            // Groups run one after another; a group that is skipped or has no file leaves the loop
            // free to continue with the next one.
            for (int groupIndex = 0; groupIndex < uploadingAssetGroup.Count; groupIndex++)
            {
                IGrouping<Guid, AssetFile> uploadingAssets = uploadingAssetGroup[groupIndex];
                // The token is keyed by the group's local ID, and its Progress, not the raw
                // progress argument, receives this group's reports.
                using (IProgressSemaphoreToken<UploadProgressInfo> syncToken = _assetUploadSyncContext.GetToken(uploadingAssets.Key, progress))
                {
                    // The semaphore is held until the end of this block, so the check, upload and
                    // database write for one local ID form a single guarded step.
                    using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                    {
                        using (SQLiteConnectionHandle handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        {
                            LocalAsset asset = await handle.Connection.FindAsync<LocalAsset>(uploadingAssets.Key);
                            // A missing row or an empty remote ID both mean the asset still needs
                            // uploading; only a stored non-empty ID skips it.
                            if ((asset != null) && (asset.RemoteId != Guid.Empty))
                            {
                                foreach (AssetFile item in uploadingAssets)
                                {
                                    item.Asset.RemoteId = asset.RemoteId;
                                }
                                // Leaving by continue disposes the connection handle, the
                                // semaphore wait and the token before the next group starts.
                                continue;
                            }
                        }
                        // The first file's Asset supplies the stored-file lookup and the log
                        // details for the whole group.
                        Asset groupAsset = uploadingAssets.First().Asset;
                        StorageFile storageFile = await _localDataRepository.TryGetAssetFileAsync(groupAsset, cancellationToken);
                        // With no stored file, nothing is uploaded or written and the group's
                        // files keep their current remote IDs.
                        if (storageFile == null)
                        {
                            Log.WarnFormat(Log.Current(), "Asset File Missing {0}({1} / {2})", groupAsset.Description, groupAsset.LocalId, groupAsset.RemoteId);
                            continue;
                        }
                        Log.DebugFormat(Log.Current(), "Uploading Asset {0}({1} / {2})", groupAsset.Description, groupAsset.LocalId, groupAsset.RemoteId);
                        IEnumerable<StorageFile> thumbnails = await GetAssetThumbnailsAsync(uploadingAssets, storageFile, cancellationToken);
                        AssetUploadPackage package = new AssetUploadPackage
                        {
                            Content = storageFile,
                            Thumbnails = thumbnails
                        };
                        // The modification time is read before the upload and converted to UTC so
                        // it can be stored with the new remote ID.
                        BasicProperties basicProperties = await storageFile.GetBasicPropertiesAsync();
                        DateTime dateModified = basicProperties.DateModified.UtcDateTime;
                        int assetIndex = groupIndex;
                        // The upload callback reports the group's position in uploadingAssetGroup,
                        // captured as a local so every report for this group carries the same
                        // index, with the group count and the transfer percentage, e.g. 3 MB of 12 MB gives 25.
                        Guid remoteId = await _remoteClientService.UploadAssetPackageAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>(delegate(AmountOfDataTransferred a)
                        {
                            syncToken.Progress.Report(new UploadProgressInfo(uploadingAssetGroup.Count, assetIndex, a.Percentage) { Total = a });
                        }));
                        Log.DebugFormat(Log.Current(), "Uploaded Asset {0}({1} / {2})", groupAsset.Description, groupAsset.LocalId, remoteId);
                        // A fresh connection lock is taken here because the first one was released
                        // before the upload began.
                        using (SQLiteConnectionHandle handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        {
                            using (SQLiteTransaction transaction = await handle.BeginTransactionAsync())
                            {
                                // The remote ID and modification time are saved under the group's
                                // local ID inside the same transaction as the cleanup below.
                                await handle.Connection.SetRemoteAssetIdAsync(uploadingAssets.Key, remoteId, dateModified);
                                foreach (AssetFile assetFile in uploadingAssets)
                                {
                                    assetFile.Asset.RemoteId = remoteId;
                                }
                                await handle.Connection.DeleteAsync<LocalTemporaryAssetReference>(uploadingAssets.Key);
                                // The folder move runs before the commit, so if it throws, the
                                // transaction is disposed without being committed, although the
                                // in-memory remote IDs above are already set.
                                await _localDataRepository.MoveAssetFolderToTemporaryAsync(uploadingAssets.Key, cancellationToken);
                                await transaction.CommitAsync();
                            }
                        }
                    }
                }
            }
        }
    }
}
