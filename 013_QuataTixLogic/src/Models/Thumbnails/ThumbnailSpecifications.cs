using DravoNia.Foundation;
using DravoNia.UI;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI;

namespace QuataTix.Logic.Models.Thumbnails
{
    public static class ThumbnailSpecifications
    {
        /// <summary>
        /// Fully opaque grey with equal red, green and blue channels.
        /// </summary>
        public static readonly Color InvalidCardBackgroundColor = Color.FromArgb(0xFF, 0x55, 0x55, 0x55);

        /// <summary>
        /// Target pixel areas used by GetThumbnailArea and GetThumbnailRenderSize. Only Small and
        /// Medium are keys, so any other size makes those lookups throw KeyNotFoundException.
        /// </summary>
        private static readonly IReadOnlyDictionary<ThumbnailSize, double> ThumbnailAreaIndex = new Dictionary<ThumbnailSize, double>
        {
            { ThumbnailSize.Small,  7500.0 },
            { ThumbnailSize.Medium, 120000.0 }
        };

        /// <summary>
        /// Get the thumbnail size for canvas rendering upon the rendering size specified.
        /// </summary>
        /// <param name="contentSize">Actual size of ThumbnailableElement content</param>
        /// <param name="renderSize">Target size on canvas rendering</param>
        /// <param name="isFilling">Scaling mode</param>
        /// <returns>Smallest thumbnail scale for rendering upon given render size.</returns>
        public static ThumbnailSize GetOptimumThumbnailSize(Size contentSize, Size renderSize, bool isFilling)
        {
            double actualRenderArea;
            if (isFilling)
            {
                Rect viewRect = Math2D.CreateUniformRect(renderSize, contentSize);
                // A zero, NaN or infinite view dimension would make the scale ratios below
                // meaningless, so the smallest size is returned instead.
                if (Math2D.IsNaNOrInfinityOrZero(viewRect.Width) ||
                    Math2D.IsNaNOrInfinityOrZero(viewRect.Height))
                {
                    return ThumbnailSize.Small;
                }

                // Each axis gets its own ratio of render size to view rect. The content size is
                // then scaled by those ratios before its area is taken.
                double renderScaleX = renderSize.Width / viewRect.Width;
                double renderScaleY = renderSize.Height / viewRect.Height;
                double actualRenderWidth = contentSize.Width * renderScaleX;
                double actualRenderHeight = contentSize.Height * renderScaleY;

                actualRenderArea = actualRenderWidth * actualRenderHeight;
            }
            else
            {
                Rect viewRect = Math2D.CreateUniformRect(contentSize, renderSize);

                actualRenderArea = viewRect.Width * viewRect.Height;
            }

            // Worked example: 120 x 100 = 12000 picks Small; 150 x 100 = 15000 picks Medium. This
            // threshold is separate from the areas in ThumbnailAreaIndex.
            if (actualRenderArea < 13500) // For HD 4:3
            {
                return ThumbnailSize.Small;
            }

            return ThumbnailSize.Medium;
        }

        /// <summary>
        /// Calcurate smallest enough thumbnail size for specified size.
        /// </summary>
        /// <param name="renderSize">Rendering size.</param>
        /// <returns>Smallest thumbnail scale for rendering upon given render size.</returns>
        public static ThumbnailSize GetOptimumThumbnailSize(Size renderSize)
        {
            // Same threshold as the overload above, applied to the render size alone with no
            // content aspect. Keep the two in step.
            if (renderSize.Width * renderSize.Height < 13500) // For HD 4:3
            {
                return ThumbnailSize.Small;
            }

            return ThumbnailSize.Medium;
        }

        public static double GetThumbnailArea(ThumbnailSize size)
        {
            return ThumbnailAreaIndex[size];
        }

        public static PixelSize GetThumbnailRenderSize(ThumbnailSize size, Size originalSize)
        {
            return Math2D.ToPixelSize(
                Math2D.FitWithinArea(ThumbnailAreaIndex[size], originalSize));
        }

        /// <summary>
        /// Worked example: 70 x 79 = 5530 needs scaling up; 70 x 80 = 5600 does not, because the
        /// test is strictly less than.
        /// </summary>
        public static bool IsScaleUpRequired(uint width, uint height)
        {
            return width * height < 5600u;
        }

        /// <summary>
        /// Convert a thumbnail size into its corresponding MipmapLevel.
        /// </summary>
        /// <param name="thumbnailSize">The thumbnail size.</param>
        /// <returns>The mipmap level.</returns>
        public static MipmapLevel ToMipmapLevel(ThumbnailSize thumbnailSize)
        {
            // Every value other than Medium, including values outside the enum, maps to Small.
            if (thumbnailSize == ThumbnailSize.Medium)
            {
                return MipmapLevel.Medium;
            }

            return MipmapLevel.Small;
        }
    }
}
