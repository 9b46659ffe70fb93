/*
 * Cleans up a local note's temporary assets in three steps. First it takes a single snapshot of
 * asset references from the local database. Then, for each asset, it deletes the files on disk
 * before deleting the asset's database row. Finally it deletes the note's waste reference rows.
 * Every database step acquires its own lock from _localDatabaseService and releases it before the
 * next step.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// ユーザ毎のサービスインスタンス
    /// </summary>
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {

        /// <summary>
        /// ノート本体に含まれない添付ファイルを参照する LocalTemporaryAssetReference を列挙
        /// </summary>
        /// <param name="localNote"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<List<LocalTemporaryAssetReference>> ListUnreferencedAssetsAsync(LocalNote localNote, CancellationToken cancellationToken)
        {
            // The lock is held only while the query runs. The cancellation token is used to
            // acquire the lock but is not passed to the query itself.
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                return await connection.Connection.FindUploadingTemporaryAssetReferencesAsync(localNote.LocalId);
        }

        /// <summary>
        /// ノート本体に含まれない廃棄済み添付ファイルを削除
        /// </summary>
        /// <param name="localNote"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task RemoveUnreferencedTemporaryAssetsAsync(LocalNote localNote, CancellationToken cancellationToken)
        {
            // The list is fetched only once, so references created after this query are not
            // handled in this pass. An empty list skips the loop but still runs the final
            // reference cleanup.
            var targetAssets = await ListUnreferencedAssetsAsync(localNote, cancellationToken);
            // Each asset is committed separately. If one iteration throws, the assets already
            // processed stay deleted, and the remaining assets and the final cleanup are not
            // reached.
            foreach (var targetAsset in targetAssets)
            {                 
                // ディスクから先に消さないと、orphanファイルとして残る（orphanは「ディスク上に残っているg取得できない」を意味する）
                await _localDataRepository.TryDeleteLocalAssetFilesAsync(targetAsset.LocalAssetId, cancellationToken);

                // 添付ファイルの削除＆削除した添付ファイルを参照するTemporaryAssetReferenceを削除
                // これにより、 RemoveUnreferencedTemporaryAssetsAsync() でのもっとも重い DELETE FROM TemporaryAssetReference … WHERE … を省くことができる

                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var transaction = await connection.BeginTransactionAsync())
                {
                    // The row is addressed by the same LocalAssetId that was used for the file
                    // deletion just before.
                    await connection.Connection.DeleteAssetAsync(targetAsset.LocalAssetId);
                    await transaction.CommitAsync();
                }
            }

            // まず未参照一覧を取得 → ファイル削除 → 「指定のノートで不要」な参照を削除 の順に処理
            // （「指定のノートで不要」な参照とは、そのノートのファイルに記載されているものではない参照という意味）
            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var transaction = await connection.BeginTransactionAsync())
            {
                // This runs once per call, after all per-asset deletions, and is scoped to this
                // note's LocalId.
                await connection.Connection.DeleteWasteTemporaryAssetReferencesAsync(localNote.LocalId); // 特定のノートからで不要な「参照」を削除（ファイルは別管理）
                await transaction.CommitAsync();
            }
        }
    }
}
