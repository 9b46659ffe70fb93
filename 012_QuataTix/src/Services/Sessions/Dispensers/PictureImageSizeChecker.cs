/*
 * Decides whether an image must be shrunk by checking its width and height against fixed limits of
 * 1280 by 960 pixels.
 */
using QuataTix.Models.Cards.Contents;
using Windows.Foundation;
using Windows.Graphics.Imaging;

namespace QuataTix.Services.Sessions.Dispensers
{
    public static class PictureImageSizeChecker
    {
        public const uint MaxImageWidth = 1280;
        public const uint MaxImageHeight = 960;

        /// <summary>
        /// 与えられた画像サイズが画像を縮小すべきかを判定します。
        /// </summary>
        public static bool IsShrinkRequiredAsync(uint width, uint height)
        {
            // The comparison rule itself lives in ImageSizeChecker; only the limits are fixed
            // here.
            return ImageSizeChecker.IsShrinkRequired(MaxImageWidth, MaxImageHeight, width, height);
        }
    }
}
