/*
 * Stores, finds and removes an asset's files and thumbnails in two per-asset folder trees, a
 * server-local one and a server-temporary one, with relative paths built by AssetPathResolver and
 * ThumbnailPathResolver. Each move method resolves a file name and folder path, obtains the folder
 * through GetServerLocalFolderAsync or GetServerTemporaryFolderAsync, then moves the file into it.
 * Thumbnail lookup checks the local tree before the temporary tree. Deletion removes a whole
 * per-asset folder permanently and reports or skips a folder that is not found instead of failing.
 */
namespace QuataTix.Logic.Repositories
{
    using DravoNia.Foundation.Modules.Logging;
    using DravoNia.UI;
    using QuataTix.Logic.Models.Assets;
    using QuataTix.Logic.Repositories.PathResolvers;
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Storage;
    using Windows.Storage.Streams;

    /// <summary>
    /// Represents a local-repository for quataTix data.
    /// </summary>
    public sealed partial class LocalDataRepository
    {
        public async Task MoveToServerLocalFileAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
        {
            var name = AssetPathResolver.GetLocalFileName(asset);
            var folderPath = AssetPathResolver.GetLocalFolderPath(asset);

            var folder = await GetServerLocalFolderAsync(folderPath, cancellationToken);

            // ReplaceExisting makes a repeated move for the same asset overwrite the earlier file
            // instead of failing; after the move the source no longer exists at its old path.
            await file.MoveAsync(folder, name, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
        }

        public async Task MoveToServerTemporaryFileAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
        {
            var name = AssetPathResolver.GetLocalFileName(asset);
            var folderPath = AssetPathResolver.GetLocalFolderPath(asset);

            var folder = await GetServerTemporaryFolderAsync(folderPath, cancellationToken);

            await file.MoveAsync(folder, name, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
        }

        public async Task<StorageFile> TryGetThumbnailFileAsync(Asset asset, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // An asset whose LocalId is Guid.Empty is treated as having no stored thumbnail, so no
            // path is built and nothing is looked up.
            if (asset.LocalId == Guid.Empty)
            {
                return null;
            }

            var relativePath = AssetPathResolver.GetLocalThumbnailFilePath(asset, thumbnailExtension, size, frameIndex);

            // The local tree wins: if the same thumbnail exists in both trees, the local copy is
            // returned and the temporary one is never queried.
            var serverLocalFile = await TryGetServerLocalFileAsync(relativePath, cancellationToken);

            if (serverLocalFile != null)
            {
                return serverLocalFile;
            }

            var serverTemporaryFile = await TryGetServerTemporaryFileAsync(relativePath, cancellationToken);

            if (serverTemporaryFile != null)
            {
                return serverTemporaryFile;
            }

            // Reached only when neither tree holds the file.
            return null;
        }

        public async Task<string> MoveToServerLocalThumbnailFileAsync(Asset asset, IStorageFile file, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            var folderPath = AssetPathResolver.GetLocalThumbnailFolderPath(asset);

            // The extension comes from the source file's own path and keeps its leading dot, e.g.
            // a file at "C:\tmp\x.jpg" yields ".jpg"; it is returned so the caller can later pass
            // it to TryGetThumbnailFileAsync to find this file again.
            var thumbnailExtension = Path.GetExtension(file.Path);
            var name = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);

            var folder = await GetServerLocalFolderAsync(folderPath, cancellationToken);

            await file.MoveAsync(folder, name, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);

            return thumbnailExtension;
        }

        public async Task<string> MoveToServerTemporaryThumbnailFileAsync(Asset asset, ThumbnailSize size, string thumbnailExtension, uint frameIndex, IStorageFile file, CancellationToken cancellationToken)
        {
            var folderPath = AssetPathResolver.GetLocalThumbnailFolderPath(asset);

            // Unlike the local variant, the extension is supplied by the caller rather than read
            // from the file, and is returned unchanged.
            var name = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);

            var folder = await GetServerTemporaryFolderAsync(folderPath, cancellationToken);

            await file.MoveAsync(folder, name, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);

            return thumbnailExtension;
        }

        /// <summary>
        /// Static, so the root path is passed in explicitly; returns false when no temporary folder
        /// exists for the asset, true after deleting it.
        /// </summary>
        public static async Task<bool> TryDeleteServerTemporaryFolderAsync(string serverLocalDataPathRoot, Guid assetLocalId, CancellationToken cancellationToken)
        {
            var folderPath = AssetPathResolver.GetLocalFolderPath(assetLocalId);

            var folder = await TryGetServerTemporaryFolderAsync(serverLocalDataPathRoot, folderPath, cancellationToken);

            if (folder == null)
            {
                return false;
            }

            // PermanentDelete removes the folder and everything in it without sending it to the
            // recycle bin.
            await folder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);

            return true;
        }

        /// <summary>
        /// Deletes the asset's entire server-local folder, not a single file; returns false if that
        /// folder is not found.
        /// </summary>
        public async Task<bool> TryDeleteServerLocalFileAsync(Guid assetLocalId, CancellationToken cancellationToken)
        {
            var folderPath = AssetPathResolver.GetLocalFolderPath(assetLocalId);

            var folder = await TryGetServerLocalFolderAsync(folderPath, cancellationToken);

            if (folder == null)
            {
                return false;
            }

            await folder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);

            return true;
        }

        /// <summary>
        /// Clears both trees for the asset, skipping whichever folder is not found, so it can run
        /// when only one or neither exists.
        /// </summary>
        public async Task DeleteLocalFilesAsync(Guid assetLocalId, CancellationToken cancellationToken)
        {
            var folderPath = AssetPathResolver.GetLocalFolderPath(assetLocalId);

            var localfolder = await TryGetServerLocalFolderAsync(folderPath, cancellationToken);

            if (localfolder != null)
            {
                await localfolder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
            }

            // The temporary lookup is the static overload, so the root path is fetched from
            // GetServerLocalFolderPathRootAsync first and passed in.
            var temporaryFolder = await TryGetServerTemporaryFolderAsync(await this.GetServerLocalFolderPathRootAsync(), folderPath, cancellationToken);

            if (temporaryFolder != null)
            {
                await temporaryFolder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
            }
        }
    }
}
