/*
 * Builds relative paths for a document's stored file, its per-page attachment layers, snapshots of
 * those layers, and several kinds of thumbnails, all rooted at Documents\{RemoteId}. Folder
 * helpers format the directory, and file helpers join it with a name through Path.Combine, so the
 * two always agree. Layer files are named by page number plus the .lnlayer extension, and
 * thumbnail names come from ThumbnailPathResolver. Snapshot paths nest under
 * Snapshots\{snapshotId}, mirroring the live layout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using DravoNia.UI;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Repositories.PathResolvers
{
    public static class DocumentPathResolver
    {
        /// <summary>
        /// Appended after the page number, so page 3 becomes "3.lnlayer".
        /// </summary>
        public const string LocalAttachmentLayerFileExtension = ".lnlayer";

        [SuppressMessage("Microsoft.Globalization",
            "CA1308:NormalizeStringsToUppercase",
            Justification = "Asset extension must be lowercase.")]
        public static string GetLocalFileName(this Document document)
        {
            // The extension is appended as is, so it must include its dot: ".pdf" gives
            // "document.pdf".
            return String.Format(
                CultureInfo.InvariantCulture, "document{0}", document.Extension);
        }

        public static string GetLocalFolderPath(long documentId)
        {
            // Keyed by the remote id, whereas assets use a local Guid; id 42 gives Documents\42.
            return String.Format(CultureInfo.InvariantCulture, @"Documents\{0}", documentId);
        }

        public static string GetLocalFolderPath(this Document document)
        {
            return GetLocalFolderPath(document.RemoteId);
        }

        public static string GetLocalFilePath(this Document document)
        {
            string localFileName = GetLocalFileName(document);
            string localFolderPath = GetLocalFolderPath(document);

            return Path.Combine(localFolderPath, localFileName);
        }

        private static string ToLocalLayerFolderName(DocumentAttachmentLayerType layerType)
        {
            // Maps each layer type to its folder name. Any other value throws, so a new layer type
            // also needs a case here.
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

        public static string GetLocalAttachmentLayerFolderPath(long documentId, DocumentAttachmentLayerType layerType)
        {
            // Example: document 42 with the annotation layer gives Documents\42\Annotations.
            return String.Format(CultureInfo.InvariantCulture, @"Documents\{0}\{1}",
                documentId, ToLocalLayerFolderName(layerType));
        }

        public static string GetLocalAttachmentLayerFileName(int page)
        {
            // The page is formatted with the invariant culture, so no locale-specific formatting
            // applies. There is no range check, so a negative page gives names like "-1.lnlayer".
            return String.Format(CultureInfo.InvariantCulture, "{0}{1}",
                page, LocalAttachmentLayerFileExtension);
        }

        public static string GetLocalAttachmentLayerFilePath(long documentId, int page, DocumentAttachmentLayerType layerType)
        {
            string localFileName = GetLocalAttachmentLayerFileName(page);
            string localFolderPath = GetLocalAttachmentLayerFolderPath(documentId, layerType);

            // Example: document 42, page 3 and the extension layer give
            // Documents\42\Extensions\3.lnlayer.
            return Path.Combine(localFolderPath, localFileName);
        }

        public static string GetLocalAttachmentLayerSnapshotFolderPath(long documentId, long snapshotId, DocumentAttachmentLayerType layerType)
        {
            // Snapshot layers live under their own Snapshots subfolder, apart from the live layer
            // folders, as in Documents\42\Snapshots\7\Annotations.
            return String.Format(CultureInfo.InvariantCulture, @"Documents\{0}\Snapshots\{1}\{2}",
                documentId, snapshotId, ToLocalLayerFolderName(layerType));
        }

        public static string GetLocalAttachmentLayerSnapshotFilePath(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType)
        {
            // Builds the same name as GetLocalAttachmentLayerFileName, but formats it inline.
            string localFileName = String.Format(CultureInfo.InvariantCulture, "{0}{1}",
                page, LocalAttachmentLayerFileExtension);
            string localFolderPath = GetLocalAttachmentLayerSnapshotFolderPath(documentId, snapshotId, layerType);

            return Path.Combine(localFolderPath, localFileName);
        }

        // Path used in app local folder.
        public static string GetLocalThumbnailFolderPath(this Document document)
        {
            // Rebuilds the Documents\{RemoteId} prefix itself rather than calling
            // GetLocalFolderPath, so both must change together if the root layout changes.
            return String.Format(CultureInfo.InvariantCulture, @"Documents\{0}\Thumbnails",
                document.RemoteId);
        }

        /// <summary>
        /// Unlike the asset thumbnail helper, frameIndex has no default here and must be passed.
        /// </summary>
        public static string GetLocalThumbnailFilePath(this Document document,
            string thumbnailExtension, ThumbnailSize size, uint frameIndex)
        {
            string localFileName = ThumbnailPathResolver.GetLocalFileName(
                size, thumbnailExtension, frameIndex);
            // Example: document 42, medium size, frame 0 and extension ".png" give
            // Documents\42\Thumbnails\0_medium.png.
            string localFolderPath = GetLocalThumbnailFolderPath(document);

            return Path.Combine(localFolderPath, localFileName);
        }

        public static string GetLocalAnnotationThumbnailFolderPath(this Document document)
        {
            // Annotation thumbnails get their own folder, so they never overwrite plain thumbnails
            // of the same frame and size.
            return String.Format(CultureInfo.InvariantCulture, @"Documents\{0}\AnnotationThumbnails",
                document.RemoteId);
        }

        public static string GetLocalAnnotationThumbnailFilePath(this Document document,
            string thumbnailExtension, ThumbnailSize size, uint frameIndex)
        {
            string localFileName = ThumbnailPathResolver.GetLocalFileName(
                size, thumbnailExtension, frameIndex);
            string localFolderPath = GetLocalAnnotationThumbnailFolderPath(document);

            return Path.Combine(localFolderPath, localFileName);
        }

        public static string GetLocalThumbnailSnapshotFolderPath(this Document document, long snapshotId)
        {
            // Snapshot thumbnails sit under Documents\{RemoteId}\Snapshots\{snapshotId}, next to
            // that snapshot's layer folders.
            return String.Format(CultureInfo.InvariantCulture, @"Documents\{0}\Snapshots\{1}\Thumbnails",
                document.RemoteId, snapshotId);
        }

        public static string GetLocalThumbnailSnapshotFilePath(this Document document, long snapshotId,
            string thumbnailExtension, ThumbnailSize size, uint frameIndex)
        {
            string localFileName = ThumbnailPathResolver.GetLocalFileName(
                size, thumbnailExtension, frameIndex);
            string localFolderPath = GetLocalThumbnailSnapshotFolderPath(document, snapshotId);

            return Path.Combine(localFolderPath, localFileName);
        }

        public static string GetLocalAnnotationThumbnailSnapshotFolderPath(this Document document, long snapshotId)
        {
            // The same snapshot folder as the one above, with AnnotationThumbnails in place of
            // Thumbnails.
            return String.Format(CultureInfo.InvariantCulture, @"Documents\{0}\Snapshots\{1}\AnnotationThumbnails",
                document.RemoteId, snapshotId);
        }

        public static string GetLocalAnnotationThumbnailSnapshotFilePath(this Document document, long snapshotId,
            string thumbnailExtension, ThumbnailSize size, uint frameIndex)
        {
            string localFileName = ThumbnailPathResolver.GetLocalFileName(
                size, thumbnailExtension, frameIndex);
            string localFolderPath = GetLocalAnnotationThumbnailSnapshotFolderPath(document, snapshotId);

            return Path.Combine(localFolderPath, localFileName);
        }
    }
}
