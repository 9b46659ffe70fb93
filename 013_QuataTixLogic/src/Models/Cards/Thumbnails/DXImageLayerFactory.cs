/*
 * Decodes a stored picture into a thumbnail layer, decoded with a size hint from the render size
 * and placed by fitting twice, into the content size and then the render size.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNiaDX;

namespace QuataTix.Logic.Models.Cards.Thumbnails
{
    public sealed class DXImageLayerFactory : IDXLayerFactory
    {
        private readonly StorageFile _imageFile;

        public DXImageLayerFactory(StorageFile imageFile)
        {
            _imageFile = imageFile;
        }

        public async Task<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            using (var imageStream = await _imageFile.OpenReadAsync())
            {
                // The size hint is the larger render dimension truncated to int: a 300x200 render
                // size gives 300.
                var imageSource = await DXImageSource.FromStreamAsync(imageStream, (int)Math.Max(renderSize.Width, renderSize.Height));
                var imageSize = imageSource.Size;
                var imageRect = Math2D.CreateUniformRect(contentSize, imageSize);
				// This fit starts from the first result, so the final rect depends on both content
				// and render sizes.
				imageRect = Math2D.CreateUniformRect(renderSize, imageRect);
                return new DXInstantImageLayer(transit, imageSource, imageRect);
            }
        }
    }
}
