/*
 * Bundles a bitmap's pixel format, alpha mode, pixel dimensions, horizontal and vertical DPI, and
 * raw pixel buffer, all set once through the constructor.
 */
namespace DravoNia.Foundation
{
    using Windows.Graphics.Imaging;
    using Windows.Storage.Streams;

    public sealed class ImageData
    {
        /// <summary>
        /// Stores each argument exactly as given, with no checks, so nothing ties the length of
        /// pixels to width, height and pixelFormat, and a null buffer is kept.
        /// </summary>
        public ImageData(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, uint width, uint height, double dpiX, double dpiY, IBuffer pixels)
        {
            PixelFormat = pixelFormat;
            AlphaMode = alphaMode;
            Width = width;
            Height = height;
            DpiX = dpiX;
            DpiY = dpiY;
            Pixels = pixels;
        }

        public BitmapPixelFormat PixelFormat
        {
            get;
        }

        public BitmapAlphaMode AlphaMode
        {
            get;
        }

        public uint Width
        {
            get;
        }

        public uint Height
        {
            get;
        }

        public double DpiX
        {
            get;
        }

        public double DpiY
        {
            get;
        }

        public IBuffer Pixels
        {
            get;
        }
    }
}
