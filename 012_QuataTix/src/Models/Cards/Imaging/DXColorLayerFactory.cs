/*
 * Builds a solid-colour layer. The size and colour are fixed at construction. Each
 * CreateLayerAsync call returns an already-completed operation wrapping a new DXInstantColorLayer,
 * because nothing has to be read.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;

namespace QuataTix.Models.Cards.Imaging
{
    public sealed class DXColorLayerFactory : IDXLayerFactory
    {
        readonly Size _size;

        readonly Color _backcolor;

        public DXColorLayerFactory(Size size, Color backcolor)
        {
            _size = size;
            _backcolor = backcolor;
        }

        public IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            // The clip rect is computed from the content size and the stored size before
            // AsyncInfo.Run, so an exception here is thrown by CreateLayerAsync itself.
            var clipRect = contentSize.CreateUniformRect(_size);
            return AsyncInfo.Run(ct =>
            {
                return Task.FromResult((IDXLayer)new DXInstantColorLayer(transit, _size, _backcolor, clipRect));
            });
        }
    }
}
