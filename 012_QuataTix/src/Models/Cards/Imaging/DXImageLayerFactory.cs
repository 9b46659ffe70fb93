/*
 * Builds a picture layer from an image file on a background colour set at construction. The file
 * is decoded with DXImageSource at a size bounded by the render size. The clip rect comes straight
 * from the content size and the decoded size, with no rescaling step as in the icon factory.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;

namespace QuataTix.Models.Cards.Imaging
{
    public sealed class DXImageLayerFactory : IDXLayerFactory
    {
        readonly StorageFile _imageFile;

        readonly Color _backgroundColor;

        public DXImageLayerFactory(StorageFile imageFile, Color backgroundColor)
        {
            _imageFile = imageFile;
            _backgroundColor = backgroundColor;
        }

        public IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            return AsyncInfo.Run(async ct =>
                {
                    using (var image = await _imageFile.OpenReadAsync().AsTask())
                    {
                        // The decode hint is the longer render side truncated to int. A 1920×1080
                        // render size passes 1920.
                        var source = await DXImageSource.FromStreamAsync(image, (int)Math.Max(renderSize.Width, renderSize.Height));
                        var clipRect = contentSize.CreateUniformRect(source.Size);
                        return (IDXLayer)new DXInstantImageLayer(transit, source, _backgroundColor, clipRect);
                    }
                });
        }
    }
}
