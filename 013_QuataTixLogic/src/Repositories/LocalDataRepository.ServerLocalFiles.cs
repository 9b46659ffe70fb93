/*
 * Finds, stores and removes asset files in the server's local data area, using a temporary area
 * both for staging and for holding removed contents. A lookup by asset tries the local folder,
 * then the temporary folder under the same resolved path, then the asset's local URI. Saving
 * copies the source into a fresh temporary file and then moves that file into the asset's folder.
 * Deleting first moves a folder's whole contents into a temporary folder resolved from the same
 * path, then permanently deletes the local folder.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Repositories.PathResolvers;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Repositories
{
    /// <summary>
    /// ローカルデータの取得、保存、削除を扱います。
    /// </summary>
    public sealed partial class LocalDataRepository
    {
        #region サーバー: ローカルデータの取得、保存
        /// <summary>
        /// サーバーのテンポラリフォルダー配下から、指定した名前のフォルダーを取得します。
        /// </summary>
        /// <param name="serverLocalDataPathRoot">サーバーのローカルデータフォルダーを示すパス。</param>
        /// <param name="name">取得するフォルダーの名前。</param>
        /// <param name="cancellationToken">キャンセルのためのトークン。</param>
        /// <returns></returns>
        private static async Task<StorageFolder> TryGetServerTemporaryFolderAsync(string serverLocalDataPathRoot, string name, CancellationToken cancellationToken)
        {
            var localDataFolder = await GetServerTemporaryFolderAsync(serverLocalDataPathRoot, null, cancellationToken);
            // TryGetItemAsync yields null when nothing has that name, and the cast then returns
            // null; if a file has that name, the cast throws instead.
            var item = await ((IStorageFolder2)localDataFolder).TryGetItemAsync(name)
                .AsTask(cancellationToken);
            return (StorageFolder)item;
        }

        /// <summary>
        /// フォルダーの中身をすべて移動させます。
        /// </summary>
        /// <param name="fromFolder">移動元フォルダー。</param>
        /// <param name="toFolder">移動先フォルダー。</param>
        private async Task MoveFolderAsync(IStorageFolder fromFolder, IStorageFolder toFolder)
        {
            //フォルダー内のコンテンツを移動
            var items = await fromFolder.GetItemsAsync();
            // Works recursively and depth-first: files are moved directly, while folders are
            // recreated in the target and their contents moved into them. The emptied source
            // subfolders stay behind for the caller to delete, and no cancellation token is
            // observed here.
            foreach (var item in items)
            {
                //ファイル移動
                var fromFile = item as IStorageFile;
                if (fromFile != null)
                {
                    // Any file of the same name already in the target is overwritten.
                    await fromFile.MoveAsync(toFolder, item.Name, NameCollisionOption.ReplaceExisting);
                }

                //フォルダー移動
                var fromItem = item as IStorageFolder;
                if (fromItem != null)
                {
                    // ReplaceExisting replaces a same-named folder in the target, so that folder's
                    // earlier contents there do not survive.
                    var newFolder = await toFolder.CreateFolderAsync(
                        item.Name,
                        CreationCollisionOption.ReplaceExisting);
                    await MoveFolderAsync(fromItem, newFolder);
                }
            }
        }

        /// <summary>
        /// ファイルから、ローカルのファイルを取得します。
        /// </summary>
        /// <param name="asset">ファイルを表す<see cref="Asset"/>。</param>
        /// <param name="cancellationToken">キャンセルのためのトークン。</param>
        public async Task<StorageFile> TryGetServerLocalFileAsync(Asset asset, CancellationToken cancellationToken)
        {
            //Id指定
            if (asset.LocalId != Guid.Empty)
            {
                // An empty LocalId skips both path lookups and goes straight to the URI check.
                var localFilePath = AssetPathResolver.GetLocalFilePath(asset);

                //ローカルフォルダー配下から取ってくる
                var file = await TryGetServerLocalFileAsync(localFilePath, cancellationToken);
                if (file != null)
                    return file;

                //テンポラリから取ってくる
                file = await TryGetServerTemporaryFileAsync(localFilePath, cancellationToken);
                if (file != null)
                    return file;
            }

            //Uri指定
            if (!string.IsNullOrEmpty(asset.LocalUri))
            {
                var file = await TryGetLocalFileAsync(asset.LocalUri, cancellationToken);
                if (file != null)
                    return file;
            }

            // Reached when no source produced a file, for example when LocalId is empty and
            // LocalUri is null or empty.
            return null;
        }

        /// <summary>
        /// ファイルを、サーバーのローカルメディアフォルダーに保存します。
        /// </summary>
        /// <param name="file">ローカル保存したファイルを表す<see cref="IStorageFile"/>。</param>
        /// <param name="asset">保存するファイルを表す<see cref="Asset"/>。</param>
        /// <param name="cancellationToken">キャンセルのためのトークン。</param>
        public async Task<StorageFile> SaveServerLocalFileAsync(IStorageFile file, Asset asset, CancellationToken cancellationToken)
        {
            var assetFolderPath = AssetPathResolver.GetLocalFolderPath(asset);
            var assetFileName = AssetPathResolver.GetLocalFileName(asset);

            return await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(file.FileType, cancellationToken))
                .ProcessAsync(async tempFile =>
                {
                    //テンポラリフォルダーに保存しておいて、後で移動する
                    await file.CopyAndReplaceAsync(tempFile.Ref);
                    var folder = await GetServerLocalFolderAsync(assetFolderPath, cancellationToken);
                    // MoveAsync without a collision option fails if the folder already holds a
                    // file with that name. After the move, the temp file object refers to its new
                    // place in the asset folder, and Detach hands that object back to the caller.
                    await tempFile.Ref.MoveAsync(folder, assetFileName).AsTask(cancellationToken);

                    return tempFile.Detach();
                });
        }
        #endregion サーバー: ローカルデータの取得、保存

        #region サーバー: ローカルデータの削除
        /// <summary>
        /// サーバーのローカルデータフォルダー配下のファイルを削除します。
        /// </summary>
        /// <param name="assetId">ファイルのID。</param>
        /// <param name="cancellationToken">キャンセルのためのトークン。</param>
        public async Task DeleteServerLocalFileAsync(Guid assetId, CancellationToken cancellationToken)
        {
            //Id指定
            if (assetId != Guid.Empty)
            {
                var localFolderPath = AssetPathResolver.GetLocalFolderPath(assetId);
                // A missing folder yields null, and the method then does nothing.
                IStorageFolder localFolder = await TryGetServerLocalFolderAsync(localFolderPath, cancellationToken);

                if (localFolder != null)
                {
                    // The contents go to a temporary folder resolved from the same path rather
                    // than being discarded outright.
                    IStorageFolder tempFolder = await GetServerTemporaryFolderAsync(localFolderPath, cancellationToken);
                    await this.MoveFolderAsync(localFolder, tempFolder);

                    // Only empty subfolders remain after the move, and this call removes them
                    // along with the folder itself.
                    await localFolder.DeleteAsync(StorageDeleteOption.PermanentDelete);
                }
            }
        }
        #endregion サーバー: ローカルデータの削除
    }
}
