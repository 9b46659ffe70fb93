/*
 * Turns an icon stored in a file into a thumbnail layer, reopening and decoding the file on every
 * CreateLayerAsync call.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNiaDX;

namespace QuataTix.Logic.Models.Cards.Thumbnails
{
    public sealed class DXIconLayerFactory : IDXLayerFactory
    {
        private readonly StorageFile _iconFile;

        public DXIconLayerFactory(StorageFile iconFile)
        {
            _iconFile = iconFile;
        }

		public async Task<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            using (var imageStream = await _iconFile.OpenReadAsync())
            {
                var imageSource = await DXImageSource.FromStreamAsync(imageStream);
                // The icon is placed at the origin at its own decoded size; contentSize and
                // renderSize play no part in the rect.
                return new DXInstantImageLayer(transit, imageSource, new Rect(new Point(0.0, 0.0), imageSource.Size));
            }
        }
    }
}
