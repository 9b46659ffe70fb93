namespace QuataTix.Services.Sessions.Dispensers
{
    /// <summary>
    /// WEBページ版「黒板ノート」の壁紙サイズをチェックします。
    /// </summary>
    public static class WebPageImageSizeChecker
    {
        /// <summary>
        /// 黒板ノートの最大壁紙幅を取得します。
        /// </summary>
        public const uint MaxImageWidth = 1280;

        /// <summary>
        /// 黒板ノートの最大壁紙高さを取得します。
        /// </summary>
        public const uint MaxImageHeight = 960;

        /// <summary>
        /// 指定されたサイズが黒板ノートの規定サイズ以上かどうかを確認します。
        /// </summary>
        /// <param name="width">壁紙画像の幅。</param>
        /// <param name="height">壁紙画像の高さ。</param>
        /// <returns>黒板ノートの規定サイズ以上の場合に<c>true</c>を返却します。
        /// それ以外の場合は<c>false</c>。</returns>
        public static bool IsShrinkRequired(uint width, uint height)
        {
            // Passes this app's limits of 1280 by 960 to the shared checker together with the
            // image size.
            return Sessions.Dispensers.ImageSizeChecker.IsShrinkRequired(
                MaxImageWidth, MaxImageHeight, width, height);
        }
    }
}
