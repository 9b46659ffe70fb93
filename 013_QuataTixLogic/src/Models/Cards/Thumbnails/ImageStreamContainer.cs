/*
 * Pairs an image stream with its pixel width and height, and owns that stream: disposing the
 * container disposes the stream, so callers must not use Stream afterwards.
 */
using System;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.Models.Cards.Thumbnails
{
    public class ImageStreamContainer : IDisposable
    {
        private readonly IRandomAccessStream _stream;
        private readonly int _pixelWidth;
        private readonly int _pixelHeight;

        public ImageStreamContainer(IRandomAccessStream stream, int pixelWidth, int pixelHeight)
        {
            _stream = stream;
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
        }

        public int PixelWidth
        {
            get { return _pixelWidth; }
        }

        public int PixelHeight
        {
            get { return _pixelHeight; }
        }

        public IRandomAccessStream Stream
        {
            get { return _stream; }
        }

        /// <summary>
        /// The stream is the only resource released; the pixel sizes remain readable.
        /// </summary>
        public void Dispose()
        {
            _stream.Dispose();
        }
    }
}
