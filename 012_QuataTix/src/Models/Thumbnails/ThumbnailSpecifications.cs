using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;

namespace QuataTix.Models.Thumbnails
{
    /// <summary>
    /// This class offers a convenient set of functions, which will help generate thumbnails.
    /// 
    /// Thumbnail sizes are represented by the enum, DravoNia.UI.ThumbnailSize.
    /// Actual thumbnail sizes are in units of square pixels.
    /// </summary>
    public static class ThumbnailSpecifications
    {
        public static readonly Color InvalidCardBackgroundColor = Color.FromArgb(255, 85, 85, 85);

        /// <summary>
        /// Target areas in square pixels per thumbnail size; a size missing here throws
        /// KeyNotFoundException in GetThumbnailArea and GetThumbnailRenderSize.
        /// </summary>
        private static readonly IReadOnlyDictionary<ThumbnailSize, double> ThumbnailAreaIndex = new Dictionary<ThumbnailSize, double>
        {
            { ThumbnailSize.Small, 7500 },
            { ThumbnailSize.Medium, 120000}
        };

        /// <summary>
        /// Returns the most suitable size of a thumbnail to be generated from a source image.
        /// </summary>
        /// <param name="contentSize">Size of the source image.</param>
        /// <param name="renderSize">Specific size of the render target.</param>
        /// <param name="isFilling">True if the source image has to be rendered in a filling format, in which case areas of the source image outside of the render target specifications will not be rendered.</param>
        /// <returns>Thumbnail size.</returns>
        public static ThumbnailSize GetOptimumThumbnailSize(Size contentSize, Size renderSize, bool isFilling)
        {
            double area;

            if (isFilling)
            {
                // In filling mode the content covers the render target, so the visible view is
                // scaled up by the ratio of render size to the uniform fit.
                var actualRect = Math2D.CreateUniformRect(renderSize, contentSize);
                // A zero, NaN or infinite fitted width or height would make the divisions below
                // meaningless, so Small is returned early.
                if (Math2D.IsNaNOrInfinityOrZero(actualRect.Width) || Math2D.IsNaNOrInfinityOrZero(actualRect.Height))
                {
                    return ThumbnailSize.Small;
                }

                var xFactor = renderSize.Width / actualRect.Width;
                var yFactor = renderSize.Height / actualRect.Height;
                var viewWidth = contentSize.Width * xFactor;
                var viewHeight = contentSize.Height * yFactor;

                area = viewWidth * viewHeight;
            }
            else
            {
                // Without filling, the content is fitted inside the render target and only that
                // fitted area counts.
                var actualRect = Math2D.CreateUniformRect(contentSize, renderSize);
                area = actualRect.Width * actualRect.Height;
            }

            // Areas below 13500 square pixels map to Small; this cut-off sits between the Small
            // (7500) and Medium (120000) areas in the index.
            if (area < 13500)
            {
                return ThumbnailSize.Small;
            }

            return ThumbnailSize.Medium;
        }

        /// <summary>
        /// Uses the render target area alone, with the same 13500 cut-off; for example 100 x 100 =
        /// 10000 gives Small, 120 x 120 = 14400 gives Medium.
        /// </summary>
        public static ThumbnailSize GetOptimumThumbnailSize(Size renderSize)
        {
            var area = renderSize.Width * renderSize.Height;
            if (area < 13500)
            {
                return ThumbnailSize.Small;
            }

            return ThumbnailSize.Medium;
        }

        /// <summary>
        /// Returns the total area, in units of square pixels, of specified type of thumbnail.
        /// </summary>
        /// <param name="size">A type of thumbnail.</param>
        /// <returns>The total area of a thumbnail of the specified size.</returns>
        public static double GetThumbnailArea(ThumbnailSize size)
        {
            var area = ThumbnailAreaIndex[size];
            return area;
        }

        /// <summary>
        /// Returns the render size of a thumbnail, given an original rectangle and the type of the thumbnail.
        /// </summary>
        /// <param name="size">Type of thumbnail to generate.</param>
        /// <param name="originalSize">Size of the original rectangle to generate the thumbnail from.</param>
        /// <returns >Size of the final render target.</returns>
        public static PixelSize GetThumbnailRenderSize(ThumbnailSize size, Size originalSize)
        {
            // Scales the original size so its area fits the target area of the chosen thumbnail
            // size.
            var actualSize = Math2D.FitWithinArea(ThumbnailAreaIndex[size], originalSize);

            return actualSize.ToPixelSize();
        }


        public static bool IsScaleUpRequired(uint width, uint height)
        {
            // The product is computed in uint, so very large dimensions wrap around and can yield
            // a small product.
            return (width * height < 5600);
        }

        public static MipmapLevel ToMipmapLevel(ThumbnailSize thumbnailSize)
        {
            // Any size other than Medium maps to Level100.
            return (thumbnailSize == ThumbnailSize.Medium ? MipmapLevel.Level400 : MipmapLevel.Level100);
        }
    }
}
