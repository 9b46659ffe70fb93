/*
 * Builds relative paths for an asset's stored file and its thumbnails, all under Assets\{LocalId},
 * with the file name taken from the asset's extension. Thumbnail names come from
 * ThumbnailPathResolver, so assets and documents share one naming scheme.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using Windows.Storage;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;

namespace QuataTix.Logic.Repositories.PathResolvers
{
    public static class AssetPathResolver
    {
        public static string AssetExtensionFromFile(this IStorageFile file)
        {
            // FileType is lowercased with the invariant culture, so an extension comes out the
            // same whatever the user's locale.
            return file.FileType.ToLowerInvariant();
        }

        [SuppressMessage("Microsoft.Globalization",
             "CA1308:NormalizeStringsToUppercase",
             Justification = "Asset extension must be lowercase.")]
        public static string GetLocalFileName(this Asset asset)
        {
            // The extension is appended directly, so it must carry its own leading dot: ".png"
            // gives "asset.png".
            return String.Format(
                CultureInfo.InvariantCulture, "asset{0}", asset.Extension);
        }

        // Path used in app local folder.
        public static string GetLocalFolderPath(Guid assetLocalId)
        {
            // The Guid is formatted in its default hyphenated 36-character form after "Assets\".
            return String.Format(CultureInfo.InvariantCulture, @"Assets\{0}",
                assetLocalId);
        }

        public static string GetLocalFolderPath(this Asset asset)
        {
            return GetLocalFolderPath(asset.LocalId);
        }

        public static string GetLocalFilePath(this Asset asset)
        {
            string localFileName = GetLocalFileName(asset);
            string localFolderPath = GetLocalFolderPath(asset);

            return Path.Combine(localFolderPath, localFileName);
        }

        public static string GetLocalThumbnailFolderPath(this Asset asset)
        {
            return String.Format(CultureInfo.InvariantCulture,
                @"Assets\{0}\Thumbnails", asset.LocalId);
        }
        
        public static string GetLocalThumbnailFilePath(this Asset asset,
            string thumbnailExtension, ThumbnailSize size, uint frameIndex = 0)
        {
            string localFileName = ThumbnailPathResolver.GetLocalFileName(
                size, thumbnailExtension, frameIndex);
            // Thumbnails sit one level below the asset folder, next to the asset file itself.
            string localFolderPath = GetLocalThumbnailFolderPath(asset);

            return Path.Combine(localFolderPath, localFileName);
        }
    }
}
