namespace QuataTix.Services.Sessions.Dispensers
{
    /// <summary>
    /// Applies the shared orientation-independent check with a 1280 by 960 limit to map images.
    /// </summary>
    public static class MapImageSizeChecker
    {
        public const uint MaxImageWidth = 1280;
        public const uint MaxImageHeight = 960;

        public static bool IsShrinkRequired(uint width, uint height)
        {
            return ImageSizeChecker.IsShrinkRequired(MaxImageWidth, MaxImageHeight, width, height);
        }
    }
}
