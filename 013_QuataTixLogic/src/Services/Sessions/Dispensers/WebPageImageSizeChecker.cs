namespace QuataTix.Logic.Services.Sessions.Dispensers
{
    /// <summary>
    /// WEB ページ画像の大きさをチェックして規定サイズに縮小かどうか調べます
    /// </summary>
    public static class WebPageImageSizeChecker
    {
        /// <summary>
        /// 画像の最大の幅を取得します
        /// </summary>
        public const uint MaxImageWidth = 1280;

        /// <summary>
        /// 画像の最大の高さを取得します
        /// </summary>
        public const uint MaxImageHeight = 960;

        /// <summary>
        /// 画像を縮小する必要があるかどうか判定します
        /// </summary>
        /// <param name="width">画像の幅</param>
        /// <param name="height">画像の高さ</param>
        public static bool IsShrinkRequired(uint width, uint height)
        {
            // Applies this class's 1280 × 960 limit; the comparison itself is done by
            // ImageSizeChecker, so whether exactly 1280 wide counts as too large depends on that
            // method.
            return ImageSizeChecker.IsShrinkRequired(MaxImageWidth, MaxImageHeight, width, height);
        }
    }
}
