/*
 * Reports the screen size in view pixels, with the larger side as width. It first asks DXOutput
 * for bounds and divides them by the DPI scale; on any exception it logs a warning and falls back
 * to Window.Current.Bounds.
 */
namespace QuataTix.Services
{
    using System;
    using DravoNia.Logging;
    using DravoNiaDX;
    using Prism.Windows.AppModel;
    using Windows.Foundation;
    using Windows.Graphics.Display;
    using Windows.UI.Xaml;
    using Windows.UI.ViewManagement;

    // ウィンドウ情報サービスを表します。
    public sealed class WindowInformationService : IWindowInformationService
    {
        /// <summary>
        /// 前面に表示されているウィンドウのサイズを取得します。
        /// </summary>
        public Size GetCurrentWindowSize()
        {
            try
            {
                var bounds = DXOutput.GetBounds();

                var dpi = DisplayInformation.GetForCurrentView().LogicalDpi;
                // A logical DPI of 96 means scale 1; for example 144 DPI gives 1.5, so bounds of
                // 2880 by 1620 become 1920 by 1080.
                var scale = dpi / 96.0f;
                var displayWidth = bounds.Width / scale;
                var displayHeight = bounds.Height / scale;

                return new Size(Math.Max(displayWidth, displayHeight), Math.Min(displayWidth, displayHeight));
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }

            var windowBounds = Window.Current.Bounds;
            return new Size(Math.Max(windowBounds.Width, windowBounds.Height), Math.Min(windowBounds.Width, windowBounds.Height));
        }
    }
}
