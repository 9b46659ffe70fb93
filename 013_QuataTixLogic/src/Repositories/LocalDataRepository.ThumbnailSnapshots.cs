/*
 * Stores and looks up thumbnail image files for documents, document annotations and their
 * snapshots in a local folder tree, and measures how much space a folder uses. Each save method
 * resolves a target directory from the document (and snapshot id), builds the file name from size,
 * extension and frame index, gets that folder through GetServerTemporaryFolderAsync, and moves the
 * given file into it. Each lookup method returns null when the document's RemoteId is 0, otherwise
 * resolves the full path the matching save method would produce and hands it to
 * TryGetServerTemporaryFileAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;
using QuataTix.Logic.Repositories.PathResolvers;
using QuataTix.Logic.Models.Documents;
using System.Threading;
using DravoNia.UI;

namespace QuataTix.Logic.Repositories
{
    /// <summary>
    /// ローカルデータリポジトリクラス
    /// </summary>
    public sealed partial class LocalDataRepository
    {
        #region Save - Thumbnail

        /// <summary>
        /// Saves an annotation thumbnail for the document itself rather than for a snapshot, so the
        /// folder depends only on the document.
        /// </summary>
        public async Task<string> SaveAnnotationThumbnailAsync(Document document, StorageFile file, ThumbnailSize size, string thumbnailExtension, uint frameIndex, CancellationToken cancellationToken)
        {
            // ファイル名が異なると重複とみなされないので、必ず以下のように直下の規定ファイル名で保存しないといけない。
            string directoryPath = DocumentPathResolver.GetLocalAnnotationThumbnailFolderPath(document);
            string thumbnailFileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            IStorageFolder folder = await this.GetServerTemporaryFolderAsync(directoryPath, cancellationToken);
            // The file is moved rather than copied, so it leaves its original location, and
            // ReplaceExisting overwrites an earlier thumbnail with the same size, extension and
            // frame index.
            await file.MoveAsync(folder, thumbnailFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);

            // The extension is returned unchanged, so callers get back exactly what they passed
            // in.
            return thumbnailExtension;
        }

        /// <summary>
        /// スナップショットのサムネイルファイルを保存する（スレッドセーフではない）
        /// </summary>
        /// <param name="document"></param>
        /// <param name="file"></param>
        /// <param name="snapshotId"></param>
        /// <param name="extension">拡張子を指定する場合はピリオドから始める必要あり</param>
        /// <param name="size"></param>
        /// <param name="frameIndex"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<string> SaveThumbnailSnapshotFileAsync(Document document, IStorageFile file, long snapshotId, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // ファイル名が異なると重複とみなされないので、必ず以下のように直下の規定ファイル名で保存しないといけない。
            string directoryPath = DocumentPathResolver.GetLocalThumbnailSnapshotFolderPath(document, snapshotId);
            string thumbnailFileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            IStorageFolder folder = await this.GetServerTemporaryFolderAsync(directoryPath, cancellationToken);
            // Same move-and-replace step as the annotation save; each snapshot id gets its own
            // folder, so snapshots never overwrite each other's thumbnails.
            await file.MoveAsync(folder, thumbnailFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);

            return thumbnailExtension;
        }

        public async Task<string> SaveAnnotationThumbnailSnapshotFileAsync(Document document, StorageFile file, long snapshotId, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // ファイル名が異なると重複とみなされないので、必ず以下のように直下の規定ファイル名で保存しないといけない。
            string directoryPath = DocumentPathResolver.GetLocalAnnotationThumbnailSnapshotFolderPath(document, snapshotId);
            string thumbnailFileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            IStorageFolder folder = await this.GetServerTemporaryFolderAsync(directoryPath, cancellationToken);
            await file.MoveAsync(folder, thumbnailFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);

            return thumbnailExtension;
        }

        #endregion

        #region Load file

        public async Task<StorageFile> TryGetAnnotationThumbnailBDOSDocumentSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, string extension, uint frameIndex, CancellationToken cancellationToken)
        {
            // A document with RemoteId 0 short-circuits to null without any storage access.
            if (document.RemoteId == 0)
                return null;

            // The path must be built from the same size, extension and frame index used when
            // saving, or the lookup misses the file.
            string serverTemporaryFilePath = DocumentPathResolver.GetLocalAnnotationThumbnailSnapshotFilePath(document, snapshotId, extension, size, frameIndex);

            return await this.TryGetServerTemporaryFileAsync(serverTemporaryFilePath, cancellationToken);
        }

        public async Task<StorageFile> TryGetThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, string thumbnailExtension, uint frameIndex, CancellationToken cancellationToken)
        {
            if (document.RemoteId == 0)
                return null;

            string serverTemporaryFilePath = DocumentPathResolver.GetLocalThumbnailSnapshotFilePath(document, snapshotId, thumbnailExtension, size, frameIndex);

            return await this.TryGetServerTemporaryFileAsync(serverTemporaryFilePath, cancellationToken);
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Adds up the byte sizes of all files under the folder, recursing into subfolders; for
        /// example, a folder holding a 100-byte file and a subfolder with a 50-byte file gives 150.
        /// </summary>
        public static async Task<ulong> MeasureFolderSizeAsync(IStorageFolder root)
        {
            ulong totalSize = 0;

            IReadOnlyList<IStorageItem> items = await root.GetItemsAsync();

            foreach (IStorageItem item in items)
            {
                // Items that are neither files nor folders add nothing to the total.
                if (item.IsOfType(StorageItemTypes.File))
                {
                    BasicProperties properties = await item.GetBasicPropertiesAsync();
                    totalSize += properties.Size;
                }
                else if (item.IsOfType(StorageItemTypes.Folder))
                {
                    // Recursion depth follows how deeply the folders are nested.
                    totalSize += await MeasureFolderSizeAsync((IStorageFolder)item);
                }
            }

            return totalSize;
        }

        #endregion
    }
}
