/*
 * Reports the current window size in logical units, always with the larger side as width and the
 * smaller as height, like landscape.
 */
using System;
using DravoNia.Logging;
using DravoNiaDX;
using Windows.Foundation;
using Windows.Graphics.Display;
using Window = Windows.UI.Xaml.Window;

namespace QuataTix.Logic.Services
{
    public sealed class WindowInformationService : IWindowInformationService
    {
        public Size GetCurrentWindowSize()
        {
            try
            {
                var bounds = DXOutput.GetBounds();
                // DXSceneRenderer は potrait モードの時に width/height が逆に評価されているので計算しなおす
                // @see: http://stackoverflow.com/questions/28454487/create-flat-virtualrealitycontainer-which-landscape-dimens
                var dpi = DisplayInformation.GetForCurrentView().LogicalDpi / 96f;
                // Example: a width of 2560 pixels with LogicalDpi 192 gives a scale of 2, so a
                // logical width of 1280.
                var width = bounds.Width / dpi;
                var height = bounds.Height / dpi;
                return new Size(Math.Max(width, height), Math.Min(width, height));
            }
            catch (Exception ex)
            {
                // If the DirectX bounds cannot be read, the XAML window bounds are used, ordered
                // the same way but not divided by the DPI scale.
                Log.Warn(ex);
                var bounds = Window.Current.Bounds;
                return new Size(Math.Max(bounds.Width, bounds.Height), Math.Min(bounds.Width, bounds.Height));
            }
        }
    }
}
