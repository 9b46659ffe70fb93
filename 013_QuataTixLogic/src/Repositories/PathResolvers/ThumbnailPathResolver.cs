/*
 * Names thumbnail files as the frame index, an underscore, the size word and the extension; both
 * the asset and document path resolvers use this scheme.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using DravoNia.UI;

namespace QuataTix.Logic.Repositories.PathResolvers
{
    public static class ThumbnailPathResolver
    {
        private static string ToFileNamePart(this ThumbnailSize size)
        {
            // Only Small and Medium have names. Any other size throws ArgumentOutOfRangeException,
            // which surfaces through every path helper that builds a thumbnail name.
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

        #region Local Path Resolvers

        [SuppressMessage("Microsoft.Globalization",
            "CA1308:NormalizeStringsToUppercase",
            Justification = "Thumbnail extension must be lowercase.")]
        public static string GetLocalFileName(
            this ThumbnailSize size, string thumbnailExtension, uint frameIndex = 0)
        {
            // Example: frame 2, Small and ".jpg" give "2_small.jpg".
            return String.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}",
                frameIndex, size.ToFileNamePart(), thumbnailExtension);
        }

        #endregion
    }
}
