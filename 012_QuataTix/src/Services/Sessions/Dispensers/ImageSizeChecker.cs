/*
 * Decides whether an image exceeds a size limit in either orientation, by checking its longer side
 * against the width limit and its shorter side against the height limit.
 */
namespace QuataTix.Services.Sessions.Dispensers
{
    public static class ImageSizeChecker
    {
        public static bool IsShrinkRequired(uint maxWidth, uint maxHeight, uint width, uint height)
        {
            uint sourceLongSide = System.Math.Max(width, height);
            uint sourceShortSide = System.Math.Min(width, height);

            // Example: with limits 1280 and 960, a 960x1280 portrait gives long side 1280 and
            // short side 960, and neither test fires.
            if (maxWidth < sourceLongSide)
            {
                return true;
            }

            if (maxHeight < sourceShortSide)
            {
                return true;
            }

            return false;
        }
        public static uint ShrinkRequiredFileSize = 2000000;
    }
}
