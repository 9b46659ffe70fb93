/*
 * Builds a thumbnail layer filled with one color fixed at construction; each call returns a new
 * layer inside an already completed task.
 */
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;
using DravoNia.Foundation;
using DravoNiaDX;

namespace QuataTix.Logic.Models.Cards.Thumbnails
{
    public sealed class DXColorLayerFactory : IDXLayerFactory
    {
        private readonly Color _backcolor;

        public DXColorLayerFactory(Color backcolor)
        {
            _backcolor = backcolor;
        }

        public Task<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            // No I/O is needed here, so Task.FromResult wraps the layer; its rect is derived from
            // renderSize and contentSize.
            return Task.FromResult<IDXLayer>(
                new DXInstantColorLayer(transit, contentSize, _backcolor, Math2D.CreateUniformRect(renderSize, contentSize)));
        }
    }
}
