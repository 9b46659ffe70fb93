/*
 * Finds, places and deletes locally stored files and folders for server documents and assets, and
 * builds per-user local folder paths. Document and thumbnail lookups turn a resolved relative path
 * into a file under the server temporary folder, and a RemoteId of zero returns null before any
 * storage access. The copy methods move the given file into a folder obtained from
 * GetServerTemporaryFolderAsync and replace any file already there with the same name. User folder
 * paths start from a root that _pathRootProvider gives for _signedInUser, with an optional
 * subfolder name added.
 */
using System;
using System.Threading.Tasks;
using QuataTix.Repositories.PathResolvers;
using Windows.Storage;
using System.Threading;
using QuataTix.Models.Documents;
using System.IO;
using DravoNia.UI;

namespace QuataTix.Repositories
{
    public sealed partial class LocalDataRepository
    {

        /// <summary>
        /// Resolves the asset's relative folder path and, if that folder exists under the given
        /// root, deletes it with PermanentDelete so it skips the recycle bin. Returns true after
        /// deletion and false when no folder is found.
        /// </summary>
        static async Task<bool> TryDeleteServerFileAsync(string serverLocalDataPathRoot, Guid assetLocalId, CancellationToken cancellationToken)
        {
            var assetPath = AssetPathResolver.GetLocalFolderPath(assetLocalId);
            var folder = await TryGetServerLocalFolderAsync(serverLocalDataPathRoot, assetPath, cancellationToken);
            if (folder != null)
            {
                await folder.DeleteAsync(StorageDeleteOption.PermanentDelete)
                    .AsTask(cancellationToken);
                return true;
            }
            return false;
        }

        public async Task<StorageFile?> TryGetServerTemporaryFileAsync(Document document, CancellationToken cancellationToken)
        {
            // A zero RemoteId returns null at once, so no path is resolved and no storage is
            // queried.
            if (document.RemoteId == 0L)
            {
                return null;
            }
            // Document.RemoteIdから、ファイルの深さを求める
            var filePath = DocumentPathResolver.GetLocalFilePath(document);
            return await TryGetServerTemporaryFileAsync(filePath, cancellationToken);
        }

        public async Task CopyServerFileAsync(Document document, IStorageFile file, CancellationToken cancellationToken)
        {
            // Document.RemoteIdから、ファイルの深さを求める
            var name = DocumentPathResolver.GetLocalFileName(document);
            var documentPathRoot = DocumentPathResolver.GetLocalFolderPath(document);
            var rootFolder = await GetServerTemporaryFolderAsync(documentPathRoot, cancellationToken);
            // MoveAsync moves the source file rather than copying it, so the caller's file leaves
            // its original location. ReplaceExisting overwrites an earlier file with the same
            // resolved name.
            await file.MoveAsync(rootFolder, name, NameCollisionOption.ReplaceExisting)
                .AsTask(cancellationToken);
        }

        public async Task<IStorageFolder?> GetUserLocalFolderAsync(string? name, CancellationToken cancellationToken)
        {
            var folderPath = await GetUserLocalFolderPathAsync(name);
            var item = await ApplicationData.Current.LocalFolder.TryGetItemAsync(folderPath)
                .AsTask(cancellationToken);
            // TryGetItemAsync yields null for a missing item, which passes through the cast as
            // null. If the item is a file rather than a folder, the cast throws
            // InvalidCastException.
            return (IStorageFolder?)item;
        }

        public async Task<IStorageFolder?> CreateUserLocalFolderAsync(string? name, CancellationToken cancellationToken)
        {
            var folderPath = await GetUserLocalFolderPathAsync(name);
            // OpenIfExists returns an existing folder instead of failing, so repeated calls give
            // the same folder.
            return await ApplicationData.Current.LocalFolder.CreateFolderAsync(folderPath, CreationCollisionOption.OpenIfExists)
                .AsTask(cancellationToken);
        }

        public async Task<string> GetUserLocalFolderPathRootAsync()
        {
            return await _pathRootProvider.GetUserLocalDataPathRootAsync(_signedInUser);
        }

        public async Task<string> GetUserLocalFolderPathAsync(string? name)
        {
            var folderRoot = await GetUserLocalFolderPathRootAsync();
            var path = default(string);
            // A null or empty name gives the root itself. Otherwise, with root "u1" and name
            // "docs", Path.Combine gives "u1\docs" on Windows.
            if (string.IsNullOrEmpty(name))
            {
                path = folderRoot;
            }
            else
            {
                path = Path.Combine(folderRoot, name);
            }
            return path;
        }

        public async Task<Windows.Storage.StorageFile?> TryGetServerTemporaryFileAsync(Document document, ThumbnailSize size, string thumbnailExtension, uint frameIndex, CancellationToken cancellationToken)
        {
            // This uses the same zero RemoteId check as the document overload, so a thumbnail
            // lookup for such a document returns null.
            if (document.RemoteId == 0L)
            {
                return null;
            }
            // Document.RemoteIdとfilenameでファイルの深さを求める
            var filePath = DocumentPathResolver.GetLocalThumbnailFilePath(document, thumbnailExtension, size, frameIndex);
            return await TryGetServerTemporaryFileAsync(filePath, cancellationToken);
        }

        public async Task<string> CopyServerFileAsync(Document document, IStorageFile file, ThumbnailSize size, string thumbnailExtension, uint frameIndex, CancellationToken cancellationToken)
        {
            // Document.RemoteIdとfilenameでファイルの深さを求める
            var name = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            var baseFolderPath = DocumentPathResolver.GetLocalThumbnailFolderPath(document);
            var rootFolder = await GetServerTemporaryFolderAsync(baseFolderPath, cancellationToken);
            await file.MoveAsync(rootFolder, name, NameCollisionOption.ReplaceExisting)
                .AsTask(cancellationToken);
            // Returns the thumbnailExtension argument unchanged and computes nothing new.
            return thumbnailExtension;
        }

        /// <summary>
        /// Works like TryDeleteServerFileAsync, but it is keyed by the remote document id and looks
        /// under the server temporary folder. It removes the whole document folder, not a single
        /// file.
        /// </summary>
        static async Task<bool> TryDeleteServerTemporaryFilenameDocumentAsync(string serverLocalDataPathRoot, long remoteDocumentId, CancellationToken cancellationToken)
        {
            var docPath = DocumentPathResolver.GetLocalFolderPath(remoteDocumentId);
            var folder = await TryGetServerTemporaryFolderAsync(serverLocalDataPathRoot, docPath, cancellationToken);
            if (folder != null)
            {
                await folder.DeleteAsync(StorageDeleteOption.PermanentDelete)
                    .AsTask(cancellationToken);
                return true;
            }
            return false;
        }
    }
}
