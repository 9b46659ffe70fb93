/*
 * Builds an image layer from an icon file. It opens the file and decodes it with DXImageSource. It
 * then maps a clip rect from content coordinates back into the image's own size and wraps it in a
 * DXInstantImageLayer with a transparent background. The read stream is disposed when the using
 * block exits.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;

namespace QuataTix.Models.Cards.Imaging
{
    public sealed class DXIconLayerFactory : IDXLayerFactory
    {
        readonly StorageFile _iconFile;

        public DXIconLayerFactory(StorageFile iconFile)
        {
            _iconFile = iconFile;
        }

        public IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            return AsyncInfo.Run(async ct =>
                {
                    using (var icon = await _iconFile.OpenReadAsync().AsTask())
                    {
                        var source = await DXImageSource.FromStreamAsync(icon);
                        var clipRect = source.Size.CreateUniformRect(contentSize);

                        // 拡大率
                        var hMag = source.Size.Width / contentSize.Width;
                        var vMag = source.Size.Height / contentSize.Height;

                        // Scales the clip rect from content units into source units. With hMag 2,
                        // a clip X of 10 becomes 20 and a width of 64 becomes 128.
                        var drawRect = new Rect(
                            clipRect.X * hMag,
                            clipRect.Y * vMag,
                            clipRect.Width * hMag,
                            clipRect.Height * vMag);
                        return (IDXLayer)new DXInstantImageLayer(transit, source, Colors.Transparent, drawRect);
                    }
                });
        }
    }
}
