/*
 * Works out the signed-in user's folder paths under the app's local folder, using a root from
 * _pathRootProvider, and manages the temporary and local copies of server documents. Path strings
 * come from the resolver classes, and folder and file lookups go through helper methods. Deletes
 * are keyed either by a local asset id or by a remote document id. Lookups return null for a
 * document whose RemoteId is 0, and moves overwrite any earlier file with the same name.
 */
using DravoNia.UI;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Repositories.PathResolvers;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Repositories
{
    public sealed partial class LocalDataRepository
    {
        /// <summary>
        /// Creates the named folder under LocalFolder, or opens it if it already exists, so
        /// repeated calls give the same folder instead of failing.
        /// </summary>
        public async Task<IStorageFolder> RoamingFolder_GetUserFolderAsync(string name, CancellationToken cancellationToken)
        {
            var path = await GetUserLocalFolderPathAsync(name);
            var folder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(path, CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
            return folder;
        }
        /// <summary>
        /// Unlike the method above, this never creates anything: TryGetItemAsync gives null when
        /// nothing is there, and the cast passes that null on to the caller.
        /// </summary>
        public async Task<IStorageFolder> RoamingFolder_TryGetUserFolderAsync(string name, CancellationToken cancellationToken)
        {
            var path = await GetUserLocalFolderPathAsync(name);
            var folder = (IStorageFolder)await ApplicationData.Current.LocalFolder.TryGetItemAsync(path).AsTask(cancellationToken);
            return folder;
        }

        #region Get Paths

        public async Task<string> GetUserLocalFolderPathRootAsync()
        {
            return await _pathRootProvider.GetUserLocalDataPathRootAsync(_signedInUser);
        }

        /// <summary>
        /// A null or empty name returns the root itself; otherwise the name is joined under it, so
        /// root "R" with name "Docs" gives "R\Docs" on Windows.
        /// </summary>
        public async Task<string> GetUserLocalFolderPathAsync(string name)
        {
            var pathRoot = await GetUserLocalFolderPathRootAsync();
            var path = String.IsNullOrEmpty(name) ? pathRoot : Path.Combine(pathRoot, name);
            return path;
        }

        #endregion

        #region Try Get Server Local Folder

        /// <summary>
        /// Static, so the caller must pass the server root explicitly. Returns true only after the
        /// folder is found and permanently deleted, skipping the recycle bin, and false when there
        /// was nothing to delete.
        /// </summary>
        public static async Task<bool> TryDeleteServerLocalDocumentAsync(Guid assetLocalId, string serverLocalDataPathRoot, CancellationToken cancellationToken)
        {
            var path = AssetPathResolver.GetLocalFolderPath(assetLocalId);
            var folder = await TryGetServerLocalFolderAsync(serverLocalDataPathRoot, path, cancellationToken);
            if (folder != null)
            {
                await folder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                return true;
            }
            return false;
        }

        #endregion

        #region Try Get Server Temporary Folder

        /// <summary>
        /// Same pattern as above, but keyed by remote document id and looked up under the temporary
        /// folder.
        /// </summary>
        public static async Task<bool> TryDeleteServerDocumentAsync(long remoteDocumentId, string serverLocalDataPathRoot, CancellationToken cancellationToken)
        {
            var path = DocumentPathResolver.GetLocalFolderPath(remoteDocumentId);
            var folder = await TryGetServerTemporaryFolderAsync(serverLocalDataPathRoot, path, cancellationToken);
            if (folder != null)
            {
                await folder.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                return true;
            }
            return false;
        }

        #endregion

        #region Save Server Temporary File

        public async Task<StorageFile> TryGetServerTemporaryDocumentFileAsync(Document document, CancellationToken cancellationToken)
        {
            // A RemoteId of 0 means no server copy is recorded, so no lookup is made.
            if (document.RemoteId == 0)
            {
                return null;
            }
            var filePath = DocumentPathResolver.GetLocalFilePath(document);
            var file = await TryGetServerTemporaryFileAsync(filePath, cancellationToken);
            return file;
        }

        public async Task CloneServerTemporaryDocumentFileToTemporaryAsync(Document document, IStorageFile file, CancellationToken cancellationToken)
        {
            var fileName = DocumentPathResolver.GetLocalFileName(document);
            var folderPath = DocumentPathResolver.GetLocalFolderPath(document);
            var folder = await GetServerTemporaryFolderAsync(folderPath, cancellationToken);
            // This is a move, not a copy, so the source file leaves its original place, and
            // ReplaceExisting overwrites an older copy.
            await file.MoveAsync(folder, fileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
        }

        #endregion

        #region Save Server Temporary Thumbnail File

        /// <summary>
        /// Returns the extension it was given, unchanged. The file name is built from size,
        /// extension and frame index, so each frame of each size gets its own file.
        /// </summary>
        public async Task<string> CloneServerTemporaryThumbnailFileToTemporaryAsync(Document document, ThumbnailSize size, string thumbnailExtension, uint frameIndex, IStorageFile file, CancellationToken cancellationToken)
        {
            var folderPath = DocumentPathResolver.GetLocalThumbnailFolderPath(document);
            var fileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            var folder = await GetServerTemporaryFolderAsync(folderPath, cancellationToken);
            await file.MoveAsync(folder, fileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
            return thumbnailExtension;
        }

        public async Task<StorageFile> TryGetServerTemporaryThumbnailDataFileAsync(Document document, ThumbnailSize size, string thumbnailExtension, uint frameIndex, CancellationToken cancellationToken)
        {
            // As with document files, a RemoteId of 0 returns null before any path is resolved.
            if (document.RemoteId == 0)
            {
                return null;
            }
            var filePath = DocumentPathResolver.GetLocalThumbnailFilePath(document, thumbnailExtension, size, frameIndex);
            var file = await TryGetServerTemporaryFileAsync(filePath, cancellationToken);
            return file;
        }

        #endregion
    }
}
