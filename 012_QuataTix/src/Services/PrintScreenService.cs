/*
 * Captures the current window's root content as raw pixels: it renders it into a
 * RenderTargetBitmap, reads the buffer back, and wraps it in an ImageData together with its pixel
 * size and the view's logical DPI. Both overloads read Window.Current and the current view's
 * display information, so they must run on the UI thread.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Services
{
    public sealed class PrintScreenService : IPrintScreenService
    {
        public async Task<ImageData> PrintScreenAsync()
        {
            var dependencyObject = Window.Current.Content;
            var dpi = DisplayInformation.GetForCurrentView().LogicalDpi;

            var renderTargetBitmap = new RenderTargetBitmap();
            await renderTargetBitmap.RenderAsync(dependencyObject);
            var pixels = await renderTargetBitmap.GetPixelsAsync();

            // Bgra8 with premultiplied alpha matches the layout GetPixelsAsync returns, and
            // PixelWidth/PixelHeight give the bitmap's real pixel size rather than the content's
            // layout size. The same logical DPI is used for both axes.
            return new ImageData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied,
                                 (uint)renderTargetBitmap.PixelWidth, (uint)renderTargetBitmap.PixelHeight,
                                 dpi, dpi, pixels);
        }

        public async Task<ImageData> PrintScreenAsync(int longLength)
        {
            var dependencyObject = Window.Current.Content;
            var dpi = DisplayInformation.GetForCurrentView().LogicalDpi;
            var originalSize = dependencyObject.RenderSize;
            // The target size is derived by Math2D from the content's RenderSize and longLength.
            var newSize = Math2D.ToPixelSize(Math2D.Resize(originalSize.Width, originalSize.Height, longLength));

            var renderTargetBitmap = new RenderTargetBitmap();
            await renderTargetBitmap.RenderAsync(dependencyObject, (int)newSize.Width, (int)newSize.Height);
            var pixels = await renderTargetBitmap.GetPixelsAsync();

            // RenderAsync may not produce exactly the requested size, so the size is read back
            // from the bitmap.
            return new ImageData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied,
                                 (uint)renderTargetBitmap.PixelWidth, (uint)renderTargetBitmap.PixelHeight,
                                 dpi, dpi, pixels);
        }
    }
}
