/*
 * Builds relative storage paths for an asset's data file and its thumbnails, all under an Assets
 * folder named by the asset's local GUID. It also reads a lowercased extension from a storage
 * file. Thumbnail file names come from ThumbnailPathResolver.
 */
using QuataTix.Models.Assets;
using System;
using System.Globalization;
using System.IO;
using Windows.Storage;

namespace QuataTix.Repositories.PathResolvers
{
    public static class AssetPathResolver
    {
        public static string AssetExtensionFromFile(this IStorageFile file)
        {
            // Lowercasing maps ".JPG" and ".jpg" to the same extension.
            return file.FileType.ToLowerInvariant();
        }

        /// <summary>
        /// アセットデータを保存するファイル名（＋拡張子）を取得する
        /// </summary>
        public static string GetLocalFileName(this Asset asset)
        {
            // The extension is appended as stored, so it needs its leading dot: ".png" gives
            // "asset.png".
            return string.Format(CultureInfo.InvariantCulture, "asset{0}", asset.Extension);
        }

        /// <summary>
        /// アセットデータのディレクトリを取得する
        /// </summary>
        public static string GetLocalFolderPath(Guid assetLocalId)
        {
            // Relative path; the GUID is written in its default hyphenated form.
            return string.Format(CultureInfo.InvariantCulture, @"Assets\{0}", assetLocalId);
        }

        public static string GetLocalFolderPath(this Asset asset)
        {
            return GetLocalFolderPath(asset.LocalId);
        }

        /// <summary>
        /// アセットデータのファイルパスを取得する
        /// </summary>
        public static string GetLocalFilePath(this Asset asset)
        {
            var fileName = asset.GetLocalFileName();
            var folderPath = asset.GetLocalFolderPath();
            return Path.Combine(folderPath, fileName);
        }

        /// <summary>
        /// アセットデータのサムネールのディレクトリを取得する
        /// </summary>
        public static string GetLocalThumbnailFolderPath(this Asset asset)
        {
            // Nested inside the asset's own folder, next to the data file.
            return string.Format(CultureInfo.InvariantCulture, @"Assets\{0}\Thumbnails", asset.LocalId);
        }

        /// <summary>
        /// アセットデータのサムネールのファイルパスを取得する
        /// </summary>
        public static string GetLocalThumbnailFilePath(this Asset asset, string thumbnailExtension, DravoNia.UI.ThumbnailSize size, uint frameIndex = 0)
        {
            // Medium, ".png" and frame 0 give Assets\{guid}\Thumbnails\0_medium.png.
            var fileName = ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex);
            var folderPath = asset.GetLocalThumbnailFolderPath();
            return Path.Combine(folderPath, fileName);
        }
    }
}
