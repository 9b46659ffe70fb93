/*
 * Turns a thumbnail size, extension and frame index into a file name of the form frame_size plus
 * extension, accepting only Small and Medium.
 */
using DravoNia.UI;
using System;
using System.Globalization;

namespace QuataTix.Repositories.PathResolvers
{
    public static class ThumbnailPathResolver
    {
        private static string ToFileNamePart(this ThumbnailSize size)
        {
            switch (size)
            {
                case ThumbnailSize.Small:
                    return "small";
                case ThumbnailSize.Medium:
                    return "medium";
                default:
                    throw new ArgumentOutOfRangeException("size");
            }
        }

        /// <summary>
        /// サムネールファイル名（＋拡張子）を取得する
        /// </summary>
        public static string GetLocalFileName(this ThumbnailSize size, string thumbnailExtension, uint frameIndex = 0)
        {
            // Frame 2, Small and ".png" give "2_small.png"; any other size throws
            // ArgumentOutOfRangeException before formatting.
            return string.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}", frameIndex, size.ToFileNamePart(), thumbnailExtension);
        }
    }
}
