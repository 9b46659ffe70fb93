/*
 * Stores, moves, finds and deletes an asset's files and thumbnails under two server-side roots: a
 * local folder and a temporary folder. Relative paths and file names come from AssetPathResolver
 * and ThumbnailPathResolver, so the same relative path works under either root. The folder comes
 * from one of the Get/TryGet helpers, and the file is then moved there, replacing any existing
 * file of the same name. Lookups try the local root before the temporary one. Deletions remove the
 * whole folder resolved from the asset id, with no recycle bin.
 */
using DravoNia.Logging;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Repositories.PathResolvers;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Graphics.Imaging;
using Windows.Storage;
using DravoNia.UI;

namespace QuataTix.Repositories
{
    public sealed partial class LocalDataRepository
    {

        #region ファイル取得 (ファイル受け渡し用)
        /// <summary>
        /// サムネイルファイルを取得します。
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="thumbnailExtension"></param>
        /// <param name="size"></param>
        /// <param name="frameIndex"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>取得できない場合は null</returns>
        public async Task<StorageFile> GetThumbnailFileAsync(Asset asset, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // An asset whose LocalId is Guid.Empty gets null at once, and no folder or path is
            // resolved for it.
            if (asset.LocalId == Guid.Empty)
            {
                return null;
            }
            // One relative path is built, and both roots are searched with it. The extension and
            // frame index must match what was used when the thumbnail was saved or moved, or the
            // lookup misses.
            var thumbnailFilePath = AssetPathResolver.GetLocalThumbnailFilePath(asset, thumbnailExtension, size, frameIndex);
            // サーバーのローカルフォルダにあるサムネイルを取得
            var serverLocalFile = await TryGetServerLocalFileAsync(thumbnailFilePath, cancellationToken);
            // The local root is checked first, so a thumbnail in both places is returned from the
            // local folder. The temporary copy is only reached when the local lookup yields null.
            if (serverLocalFile != null)
            {
                return serverLocalFile;
            }
            // サーバーの一時フォルダにあるサムネイルを取得
            var serverTemporaryFile = await TryGetServerTemporaryFileAsync(thumbnailFilePath, cancellationToken);
            // A null result here means neither root had the file, so the caller gets null rather
            // than an exception.
            if (serverTemporaryFile != null)
            {
                return serverTemporaryFile;
            }
            // サムネイルを取得できませんでした。
            return null;
        }
        #endregion
        #region アセットを保存
        /// <summary>
        /// アセットをメタ情報をもとにローカルに保存します。
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="file">アセットファイル</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task SaveAssetAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
        {
            // 配置ファイル名
            var destinationFileName = AssetPathResolver.GetLocalFileName(asset);

            // MoveAsync moves the file rather than copying it, so the caller's file is no longer
            // at its old path afterwards. ReplaceExisting overwrites an asset already stored under
            // the same name, and the token is passed through AsTask to cancel the move.
            var assetLocalFolderPath = AssetPathResolver.GetLocalFolderPath(asset);
            // サーバーのローカルフォルダを取得
            var destinationFolder = await GetServerLocalFolderAsync(assetLocalFolderPath, cancellationToken);
            // ファイルを配置フォルダに移動
            await file.MoveAsync(destinationFolder, destinationFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
        }
        /// <summary>
        /// サムネイルをメタ情報をもとにローカルに保存します。
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="size"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<string> SaveThumbnailAsync(Asset asset, IStorageFile file, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // The thumbnail folder path is resolved separately from the asset folder path used by
            // SaveAssetAsync.
            var assetLocalThumbnailFolderPath = AssetPathResolver.GetLocalThumbnailFolderPath(asset);
            // エクステンションをファイルパスから判別
            var extension = Path.GetExtension(file.Path);
            var thumbnailExtension = extension;
            // ローカルファイル名を生成
            var thumbnailFileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            // ローカルフォルダーを取得
            var folder = await this.GetServerLocalFolderAsync(assetLocalThumbnailFolderPath, cancellationToken);
            // サムネイルファイルをローカルフォルダーに保存
            await file.MoveAsync(folder, thumbnailFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
            // The extension is returned so the caller can keep it. The same value must be passed
            // later to GetThumbnailFileAsync to rebuild this file name.
            return thumbnailExtension;
        }
        #endregion
        #region アセットを移動
        /// <summary>
        /// サーバーの一時フォルダにアセットを移動します。
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="file">アセットファイル</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task MoveServerAssetToLocalAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
        {
            // 配置ファイル名
            var destinationFileName = AssetPathResolver.GetLocalFileName(asset);

            // The folder path is the same one SaveAssetAsync uses, but it is resolved under the
            // temporary root, so the file can later be found by the second lookup in
            // GetThumbnailFileAsync.
            var assetLocalFolderPath = AssetPathResolver.GetLocalFolderPath(asset);
            // サーバーの一時フォルダを取得
            var destinationFolder = await GetServerTemporaryFolderAsync(assetLocalFolderPath, cancellationToken);
            // ファイルを配置フォルダに移動
            await file.MoveAsync(destinationFolder, destinationFileName, NameCollisionOption.ReplaceExisting)
                .AsTask(cancellationToken);
        }
        /// <summary>
        /// サーバーの一時フォルダにサムネイルを移動します。
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="file">サムネイルファイル</param>
        /// <param name="size"></param>
        /// <param name="thumbnailExtension"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<string> MoveServerThumbnailToLocalAsync(Asset asset, IStorageFile file, ThumbnailSize size, string thumbnailExtension, uint frameIndex, CancellationToken cancellationToken)
        {
            // Unlike SaveThumbnailAsync, the extension comes from the caller and is not read from
            // the file's path. The file is therefore named with that value even if its own
            // extension differs.
            var assetLocalThumbnailFolderPath = AssetPathResolver.GetLocalThumbnailFolderPath(asset);
            // ローカルファイル名を生成
            var thumbnailFileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            // サーバーの一時フォルダーを取得
            var folder = await this.GetServerTemporaryFolderAsync(assetLocalThumbnailFolderPath, cancellationToken);
            // サムネイルファイルを一時フォルダーに保存
            await file.MoveAsync(folder, thumbnailFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
            // The caller's extension is returned unchanged.
            return thumbnailExtension;
        }
        #endregion
        #region アセットを削除
        /// <summary>
        /// サーバーのローカルフォルダにあるアセット及びサムネイルを削除
        /// </summary>
        /// <param name="assetLocalId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<bool> DeleteServerAssetAndThumbnailAsync(Guid assetLocalId, CancellationToken cancellationToken)
        {
            // The folder is resolved from the id alone, so no Asset object is needed to delete.
            var assetLocalFolderPath = AssetPathResolver.GetLocalFolderPath(assetLocalId);
            // サーバーのローカルフォルダを取得
            var destinationFolder = await TryGetServerLocalFolderAsync(assetLocalFolderPath, cancellationToken);
            // フォルダがあれば 削除
            if (destinationFolder != null)
            {
                // PermanentDelete removes the folder and everything in it without the recycle bin.
                // An error during deletion is thrown to the caller, not turned into false.
                await destinationFolder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                return true;
            }
            else
            {
                // False means no folder was found under the local root for this id. Nothing is
                // deleted in that case.
                return false;
            }
        }
        /// <summary>
        /// サーバーの一時フォルダにあるアセット及びサムネイルを削除
        /// </summary>
        /// <param name="assetLocalId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task<bool> DeleteServerAssetAndThumbnailAsync(string serverLocalDataPathRoot, Guid assetLocalId, CancellationToken cancellationToken)
        {
            // This static overload takes the root path explicitly, so it can run without a
            // repository instance. It works only on the temporary root.
            var assetLocalFolderPath = AssetPathResolver.GetLocalFolderPath(assetLocalId);
            // サーバーの一時フォルダを取得
            var destinationFolder = await TryGetServerTemporaryFolderAsync(serverLocalDataPathRoot, assetLocalFolderPath, cancellationToken);
            // フォルダがあれば 削除
            if (destinationFolder != null)
            {
                // The whole temporary folder for the id is deleted permanently, and true reports
                // that it existed.
                await destinationFolder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// サーバーの一時フォルダにあるアセットを削除
        /// </summary>
        /// <param name="assetLocalId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public static async Task<bool> DeleteServerAssetAsync(string serverLocalDataPathRoot, Guid assetLocalId, CancellationToken cancellationToken)
        {
            // The folder path is resolved from the id in the same way as the static overload above
            // it, so the same folder is found and deleted whole.
            var assetLocalFolderPath = AssetPathResolver.GetLocalFolderPath(assetLocalId);
            // サーバーの一時フォルダを取得
            var destinationFolder = await TryGetServerTemporaryFolderAsync(serverLocalDataPathRoot, assetLocalFolderPath, cancellationToken);
            // フォルダがあれば 削除
            if (destinationFolder != null)
            {
                // True only when a temporary folder existed and its deletion finished without
                // throwing.
                await destinationFolder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// サーバーのローカルフォルダにあるアセット及びサムネイルと、一時ファイルを削除
        /// </summary>
        /// <param name="assetLocalId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task DeleteLocalAssetAndThumbnailAsync(Guid assetLocalId, CancellationToken cancellationToken)
        {
            // One relative path is used for both roots, so this clears the id's folder in the
            // local area and then in the temporary area.
            var assetLocalFolderPath = AssetPathResolver.GetLocalFolderPath(assetLocalId);
            // サーバーのローカルフォルダを取得
            var destinationFolder = await TryGetServerLocalFolderAsync(assetLocalFolderPath, cancellationToken);
            // フォルダがあれば 削除
            if (destinationFolder != null)
            {
                // The local folder is deleted before the temporary one. An exception here stops
                // the method before the temporary folder is looked up.
                await destinationFolder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
            }
            // 一時フォルダを取得
            var temporaryFolder = await GetServerTemporaryFolderAsync(assetLocalFolderPath, cancellationToken);
            // フォルダがあれば 削除
            if (temporaryFolder != null)
            {
                // The temporary folder is deleted permanently as well. Unlike the methods above,
                // nothing reports whether either folder existed.
                await temporaryFolder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
            }
        }
        #endregion




    }
}
