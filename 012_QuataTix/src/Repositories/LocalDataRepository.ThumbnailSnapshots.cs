using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Repositories.PathResolvers;

namespace QuataTix.Repositories
{
    public sealed partial class LocalDataRepository
    {
        /// <summary>
        /// 指定された Document に関連して、リモートサーバから取得したアノテーションのサムネイルを一時フォルダに格納します。
        /// </summary>
        /// <param name="document">指定された Document</param>
        /// <param name="file">保存したいファイル</param>
        /// <param name="thumbnailExtension">格納したファイルの拡張子</param>
        /// <param name="size">格納したサムネイルのサイズ</param>
        /// <param name="frameIndex">格納したサムネイルのフレーム インデックス</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <returns></returns>
        public async Task<string> OverwriteAnnotationThumbnailFileToTemporaryFileAsync(Document document, StorageFile file, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {

            // get to local folder path
            var path = DocumentPathResolver.GetLocalAnnotationThumbnailFolderPath(document);

            // allocate local folder
            var folder = await this.GetServerTemporaryFolderAsync(path, cancellationToken);
            // The file name is built from the size, extension and frame index. A second move with
            // the same values replaces the earlier file.
            var filename = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);

            // move remote file to local folder
            await file.MoveAsync(folder, filename, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);

            // The extension the caller passed in is returned as given.
            return thumbnailExtension;
        }

        /// <summary>
        /// 指定された Document のスナップショットに関連して、リモートサーバから取得した抽出済み壁紙ファイルを一時フォルダに格納します。
        /// </summary>
        /// <param name="document">指定された Document</param>
        /// <param name="snapshotId">スナップショット ID</param>
        /// <param name="file">保存したいファイル</param>
        /// <param name="thumbnailExtension">格納したファイルの拡張子</param>
        /// <param name="size">格納したサムネイルのサイズ</param>
        /// <param name="frameIndex">格納したサムネイルのフレーム インデックス</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <returns></returns>
        public async Task<string> OverwriteThumbnailFileFileToSnapshotTemporaryFileAsync(Document document, long snapshotId, IStorageFile file, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {

            // get to local folder path
            var path = DocumentPathResolver.GetLocalThumbnailSnapshotFolderPath(document, snapshotId);

            // allocate local folder
            var folder = await this.GetServerTemporaryFolderAsync(path, cancellationToken);
            // The file name is built from the size, extension and frame index. A second move with
            // the same values replaces the earlier file.
            var filename = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);

            // move remote file to local folder
            await file.MoveAsync(folder, filename, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);

            // The extension the caller passed in is returned as given.
            return thumbnailExtension;
        }

        /// <summary>
        /// 指定された Document のスナップショットに関連して、リモートサーバから取得したアノテーションのサムネイルを一時フォルダに格納します。
        /// </summary>
        /// <param name="document">指定された Document</param>
        /// <param name="snapshotId">スナップショット ID</param>
        /// <param name="file">保存したいファイル</param>
        /// <param name="thumbnailExtension">格納したファイルの拡張子</param>
        /// <param name="size">格納したサムネイルのサイズ</param>
        /// <param name="frameIndex">格納したサムネイルのフレーム インデックス</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <returns></returns>
        public async Task<string> OverwriteAnnotationThumbnailFileToSnapshotTemporaryFileAsync(Document document, long snapshotId, StorageFile file, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {

            // get to local folder path
            var path = DocumentPathResolver.GetLocalAnnotationThumbnailSnapshotFolderPath(document, snapshotId);

            // allocate local folder
            var folder = await this.GetServerTemporaryFolderAsync(path, cancellationToken);
            // The file name is built from the size, extension and frame index. A second move with
            // the same values replaces the earlier file.
            var filename = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);

            // move remote file to local folder
            await file.MoveAsync(folder, filename, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);

            // The extension the caller passed in is returned as given.
            return thumbnailExtension;
        }

        /// <summary>
        /// サーバの一時フォルダから取得した抽出済み壁紙ファイルを返します。
        /// 代わりのファイルがない場合、null を返します。
        /// </summary>
        /// <param name="document">指定された Document</param>
        /// <param name="snapshotId">スナップショット ID</param>
        /// <param name="thumbnailExtension">取得したいファイルの拡張子</param>
        /// <param name="frameIndex">取得したいサムネイルのフレーム インデックス</param>
        /// <param name="size">取得したいサムネイルのサイズ</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <returns></returns>
        public async Task<StorageFile> TryGetServerTemporaryThumbnailFileAsync(Document document, long snapshotId, string thumbnailExtension, uint frameIndex, ThumbnailSize size, CancellationToken cancellationToken)
        {
            // A document with no remote id has nothing stored from the server, so no lookup is
            // made.
            if (document.RemoteId == 0)
                return null;
            var path = DocumentPathResolver.GetLocalThumbnailSnapshotFilePath(document, snapshotId, thumbnailExtension, size, frameIndex);
            return await this.GetServerTemporaryStorageFileAsync(path, cancellationToken);
        }

                /// <summary>
        /// サーバの一時フォルダから取得した注釈の抽出済み壁紙ファイルを返します。
        /// 代わりのファイルがない場合、null を返します。
        /// </summary>
        /// <param name="document">指定された Document</param>
        /// <param name="snapshotId">スナップショット ID</param>
        /// <param name="extension">取得したいファイルの拡張子</param>
        /// <param name="size">取得したいサムネイルのサイズ</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <returns></returns>
        public async Task<StorageFile> TryGetServerTemporaryAnnotationThumbnailFileAsync(Document document, long snapshotId, string extension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // A document with no remote id has nothing stored from the server, so no lookup is
            // made.
            if (document.RemoteId == 0)
                return null;
            var path = DocumentPathResolver.GetLocalAnnotationThumbnailSnapshotFilePath(document, snapshotId, extension, size, frameIndex);
            return await this.GetServerTemporaryStorageFileAsync(path, cancellationToken);
        }

        /// <summary>
        /// Adds up the sizes of all files under root, walking into subfolders recursively. An empty
        /// folder gives 0. Any failure while reading a property ends the whole measurement.
        /// </summary>
        public static async Task<ulong> MeasureFolderSizeAsync(IStorageFolder root)
        {
            ulong size = 0;
            foreach (var item in await root.GetItemsAsync())
            {
                if (item.IsOfType(StorageItemTypes.File))
                {
                    var properties = await item.GetBasicPropertiesAsync();
                    size += properties.Size;
                }
                else if (item.IsOfType(StorageItemTypes.Folder))
                {
                    size += await MeasureFolderSizeAsync(item as IStorageFolder);
                }
            }

            return size;
        }
    }
}
