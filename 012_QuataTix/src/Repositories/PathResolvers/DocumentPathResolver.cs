/*
 * Builds relative paths for one document's stored data, all under Documents\{id}: the document
 * file, per-page attachment layer files split into Extensions and Annotations folders, plain and
 * annotation thumbnails, and copies of layers and thumbnails kept under Snapshots\{snapshotId}.
 * Methods taking a Document use its RemoteId as the id, so they agree with the overloads taking a
 * raw Int64. Layer file names come from the page number and thumbnail names from
 * ThumbnailPathResolver. Only two layer types map to folders.
 */
using QuataTix.Models.Documents;
using System;
using System.Globalization;
using System.IO;
using Windows.Storage;

namespace QuataTix.Repositories.PathResolvers
{
    /// <summary>
    /// ドキュメントストレージのパスリゾルバ
    /// </summary>
    public static class DocumentPathResolver
    {
        /// <summary>
        /// ローカルストレージでのアタッチメントレイヤのファイル拡張子
        /// </summary>
        public const string LocalAttachmentLayerFileExtension = ".lnlayer";

        /// <summary>
        /// ドキュメントデータを保存するファイル名（＋拡張子）を取得する
        /// </summary>
        public static string GetLocalFileName(this Document document)
        {
            // The extension is appended as stored: ".ext" gives "document.ext".
            return string.Format(CultureInfo.InvariantCulture, "document{0}", document.Extension);
        }

        /// <summary>
        /// ドキュメント識別子からドキュメントデータを保存するディレクトリを取得する
        /// </summary>
        public static string GetLocalFolderPath(Int64 documentId)
        {
            // Invariant culture keeps group separators out of the number: id 42 gives
            // Documents\42.
            return string.Format(CultureInfo.InvariantCulture, @"Documents\{0}", documentId);
        }

        /// <summary>
        /// ドキュメントデータを保存するディレクトリを取得する
        /// </summary>
        public static string GetLocalFolderPath(this Document document)
        {
            // Keyed by RemoteId, which matches the Int64 overloads used for layer paths.
            return GetLocalFolderPath(document.RemoteId);
        }

        /// <summary>
        /// ドキュメントデータを保存するファイルパスを取得する
        /// </summary>
        public static string GetLocalFilePath(this Document document)
        {
            var fileName = document.GetLocalFileName();
            var folderPath = document.GetLocalFolderPath();
            return Path.Combine(folderPath, fileName);
        }

        private static string ToLocalLayerFolderName(DocumentAttachmentLayerType layerType)
        {
            // Any other layer type throws ArgumentOutOfRangeException, and each layer-path method
            // passes it on.
            switch (layerType)
            {
                case DocumentAttachmentLayerType.ExtensionLayer:
                    return "Extensions";
                case DocumentAttachmentLayerType.AnnotationLayer:
                    return "Annotations";
                default:
                    throw new ArgumentOutOfRangeException("layerType");
            }
        }

        /// <summary>
        /// アタッチメントレイヤを格納するディレクトリを取得する
        /// </summary>
        public static string GetLocalAttachmentLayerFolderPath(Int64 documentId, DocumentAttachmentLayerType layerType)
        {
            return string.Format(CultureInfo.InvariantCulture, @"Documents\{0}\{1}", documentId, ToLocalLayerFolderName(layerType));
        }

        /// <summary>
        /// 拡張アタッチメントを格納するファイル名（＋拡張子）を取得する
        /// </summary>
        public static string GetLocalAttachmentLayerFileName(int page)
        {
            // Page 3 gives "3.lnlayer"; no range check is made on page.
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}", page, LocalAttachmentLayerFileExtension);
        }

        /// <summary>
        /// ドキュメントデータの拡張アタッチメントを格納するファイルパスを取得
        /// </summary>
        public static string GetLocalAttachmentLayerFilePath(Int64 documentId, int page, DocumentAttachmentLayerType layerType)
        {
            // Document 42, page 3 and AnnotationLayer give Documents\42\Annotations\3.lnlayer.
            var fileName = GetLocalAttachmentLayerFileName(page);
            var folderPath = GetLocalAttachmentLayerFolderPath(documentId, layerType);
            return Path.Combine(folderPath, fileName);
        }

        /// <summary>
        /// アタッチメントレイヤのスナップショットを格納するディレクトリを取得する
        /// </summary>
        public static string GetLocalAttachmentLayerSnapshotFolderPath(Int64 documentId, Int64 snapshotId, DocumentAttachmentLayerType layerType)
        {
            // Each snapshot gets its own folder per layer type, so the same page name maps to a
            // separate file: Documents\42\Snapshots\7\Extensions.
            return string.Format(CultureInfo.InvariantCulture, @"Documents\{0}\Snapshots\{1}\{2}", documentId, snapshotId, ToLocalLayerFolderName(layerType));
        }

        /// <summary>
        /// アタッチメントレイヤのスナップショットを格納するファイルパスを取得する
        /// </summary>
        public static string GetLocalAttachmentLayerSnapshotFilePath(Int64 documentId, Int64 snapshotId, int page, DocumentAttachmentLayerType layerType)
        {
            // Builds the same page file name as GetLocalAttachmentLayerFileName, so a live layer
            // file and its snapshot copy share a name.
            var fileName = string.Format(CultureInfo.InvariantCulture, "{0}{1}", page, LocalAttachmentLayerFileExtension);
            var folderPath = GetLocalAttachmentLayerSnapshotFolderPath(documentId, snapshotId, layerType);
            return Path.Combine(folderPath, fileName);
        }

        /// <summary>
        /// ドキュメントデータのサムネールのディレクトリを取得する
        /// </summary>
        public static string GetLocalThumbnailFolderPath(this Document document)
        {
            // Files here are named by frame index and size, such as 0_small plus the extension.
            return string.Format(CultureInfo.InvariantCulture, @"Documents\{0}\Thumbnails", document.RemoteId);
        }

        /// <summary>
        /// ドキュメントデータのサムネールのファイルパスを取得する
        /// </summary>
        public static string GetLocalThumbnailFilePath(this Document document, string thumbnailExtension, DravoNia.UI.ThumbnailSize size, uint frameIndex)
        {
            var fileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            var folderPath = document.GetLocalThumbnailFolderPath();
            return Path.Combine(folderPath, fileName);
        }

        /// <summary>
        /// ドキュメントデータのサムネールのディレクトリを取得する
        /// </summary>
        public static string GetLocalAnnotationThumbnailFolderPath(this Document document)
        {
            // Kept apart from the plain thumbnail folder, so both kinds can exist for the same
            // frame and size.
            return string.Format(CultureInfo.InvariantCulture, @"Documents\{0}\AnnotationThumbnails", document.RemoteId);
        }

        /// <summary>
        /// ドキュメントデータのサムネールのファイルパスを取得する
        /// </summary>
        public static string GetLocalAnnotationThumbnailFilePath(this Document document, string thumbnailExtension, DravoNia.UI.ThumbnailSize size, uint frameIndex)
        {
            var fileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            var folderPath = document.GetLocalAnnotationThumbnailFolderPath();
            return Path.Combine(folderPath, fileName);
        }

        public static string GetLocalThumbnailSnapshotFolderPath(this Document document, Int64 snapshotId)
        {
            // Id 42 and snapshot 7 give Documents\42\Snapshots\7\Thumbnails.
            return string.Format(CultureInfo.InvariantCulture, @"Documents\{0}\Snapshots\{1}\Thumbnails", document.RemoteId, snapshotId);
        }

        public static string GetLocalThumbnailSnapshotFilePath(this Document document, Int64 snapshotId, string thumbnailExtension, DravoNia.UI.ThumbnailSize size, uint frameIndex)
        {
            var fileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            var folderPath = document.GetLocalThumbnailSnapshotFolderPath(snapshotId);
            return Path.Combine(folderPath, fileName);
        }

        public static string GetLocalAnnotationThumbnailSnapshotFolderPath(this Document document, Int64 snapshotId)
        {
            // The same snapshot folder as above, with AnnotationThumbnails in place of Thumbnails.
            return string.Format(CultureInfo.InvariantCulture, @"Documents\{0}\Snapshots\{1}\AnnotationThumbnails", document.RemoteId, snapshotId);
        }

        public static string GetLocalAnnotationThumbnailSnapshotFilePath(this Document document, Int64 snapshotId, string thumbnailExtension, DravoNia.UI.ThumbnailSize size, uint frameIndex)
        {
            var fileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            var folderPath = document.GetLocalAnnotationThumbnailSnapshotFolderPath(snapshotId);
            return Path.Combine(folderPath, fileName);
        }
    }
}
