/*
 * Applies the same orientation-independent 1280 by 960 bound to picture images; the check runs
 * synchronously and returns a bool directly.
 */
namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    public static class PictureImageSizeChecker
    {
        public const uint MaxImageWidth = 1280;
        public const uint MaxImageHeight = 960;

        public static bool IsShrinkRequiredAsync(uint width, uint height)
        {
            return ImageSizeChecker.IsShrinkRequired(MaxImageWidth, MaxImageHeight, width, height);
        }
    }
}
