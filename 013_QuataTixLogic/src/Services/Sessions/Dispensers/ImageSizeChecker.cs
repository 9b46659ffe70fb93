/*
 * Decides whether an image exceeds a bounding box regardless of orientation.
 */
namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    using System;

    public static class ImageSizeChecker
    {
        public static bool IsShrinkRequired(uint maxWidth, uint maxHeight, uint width, uint height)
        {
            var longerSide = Math.Max(width, height);
            var shorterSide = Math.Min(width, height);
            // With a 1280 by 960 bound, a 960x1280 portrait gives longer 1280 and shorter 960, so
            // no shrink; a side equal to its bound never triggers one.
            if (maxWidth < longerSide)
            {
                return true;
            }
            if (maxHeight < shorterSide)
            {
                return true;
            }

            return false;
        }
    }
}
