/*
 * Re-uploads assets that are reported missing on the server, and picks the next local note waiting
 * for upload. Each missing remote id is first resolved to a local asset for the signed-in user's
 * server under the database lock. The file is then uploaded again while holding that asset's
 * upload semaphore. Any asset that cannot be resolved or read is logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Responses;
using QuataTix.Logic.Models.Text;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Text;
using DravoNia.Foundation;
using Windows.Storage;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Notes;
using DravoNia.Logging;
using QuataTix.Logic.Services.Local;
using ImageStore = QuataTix.Logic.Services.Remote.IResourceStore;
using Microsoft.Practices.Prism.PubSubEvents;
using QuataTix.Logic.Diagnostics;
using QuataTix.Logic.Models.Publishes;
using Windows.Storage.Streams;
using QuataTix.Logic.Models.Sessions;
using Windows.System.UserProfile;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// WindowsPrismによるDIコンテナから直接取得できないが
    /// アプリケーションのサービスおよびリポジトリへの
    /// ゲートウェイ的な機能を有するクラス
    /// </summary>
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, Text.IResourceResolver, Text.IAssetResolver, Text.IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Works through the ids one at a time. Only cancellation and SignedOutException stop the
        /// loop; any other upload failure is logged and the next id is tried.
        /// </summary>
        async Task UploadMissingAssetsAsync(List<Guid> missingAssets, CancellationToken cancellationToken)
        {
            foreach (var remoteId in missingAssets)
            {
                // 削除された存在しえないAssetが指定されている可能性も否定できないので
                // 回復できないものとして握りつぶす
                Asset asset = null;
                // The connection lock covers only the lookup and is released before the slower
                // file read and upload begin.
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    // Matching ServerUri as well as RemoteId keeps a record with the same remote
                    // id from a different server from being used.
                    var localAsset = await connection.Connection.FindAsync<LocalAsset>(entity =>
                        entity.RemoteId == remoteId &&
                        entity.ServerUri == _signedInUser.ServerInformation.UriString
                        );
                    if (localAsset == null)
                    {
                        Log.Warn(string.Format("Can not recover missing assets. id={0}", remoteId));
                        // このAssetは存在しないので回復できない
                        continue;
                    }
                    // Assigned inside the using block so that the asset outlives the connection,
                    // which is released when the block ends.
                    asset = localAsset.ToAsset();
                }

                // The token is keyed by the asset's LocalId. Waiting on its semaphore serialises
                // this re-upload with other work holding the same token. Neither progress reporter
                // is observed here.
                using (var token = _assetUploadSyncContext.GetToken(asset.LocalId, new Progress<UploadProgressInfo>(), null))
                using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
                {
                    var assetFile = await _localDataRepository.TryGetAssetFileAsync(asset, cancellationToken);
                    // Continuing from inside the using blocks still disposes the semaphore wait
                    // and the token before the next id.
                    if (assetFile == null)
                    {
                        Log.Warn(string.Format("Can not recover missing assets. id={0}", remoteId));
                        // このAssetは存在しないので回復できない
                        continue;
                    }
                    var assetThumbnails = await GetAssetThumbnailsAsync(asset, assetFile, cancellationToken);
                    // ReUploadTargetId carries the asset's existing remote id along with the
                    // content and thumbnails.
                    var package = new AssetUploadPackage()
                    {
                        Content = assetFile,
                        Thumbnails = assetThumbnails,
                        ReUploadTargetId = asset.RemoteId,
                    };

                    // A failed upload is not retried within this call.
                    try
                    {
                        await _remoteClientService.UploadAssetPackageAsync(_signedInUser, package, cancellationToken, new Progress<AmountOfDataTransferred>());
                        Log.Warn(string.Format("Missing assets recovered. id={0}", remoteId));
                    }
                    catch (OperationCanceledException) { throw; }
                    catch (SignedOutException) { throw; }
                    catch (Exception e)
                    {
                        Log.Warn(e);
                        // アップロードは失敗したが次回試行に望みを託す
                    }
                }
            }
        }

        /// <summary>
        /// Holds the database lock only while the connection's query selects the note for the
        /// signed-in user, passing NoteUploadDelaySeconds. It may return null if the query finds
        /// nothing.
        /// </summary>
        async Task<LocalNote> PeekUploadTargetNoteAsync(CancellationToken cancellationToken)
        {
            using ( var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken) )
                return await connection.Connection.PeekUploadTargetNoteAsync(_signedInUser, NoteUploadDelaySeconds );
        }
    }
}
