/*
 * Wraps an ink data set in a thumbnail layer; the same set is handed to every new layer, and its
 * Generation value is passed through unchanged.
 */
using System.Threading.Tasks;
using Windows.Foundation;
using DravoNia.Foundation;
using DravoNiaDX;

namespace QuataTix.Logic.Models.Cards.Thumbnails
{
    public sealed class DXInkLayerFactory : IDXLayerFactory
    {
        private readonly IInkObjectDataSet _dataSet;

        public DXInkLayerFactory(IInkObjectDataSet dataSet)
        {
            _dataSet = dataSet;
        }

        public long Generation { get { return _dataSet.Generation; } }

        public Task<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            // The layer is built synchronously, so it is returned in an already completed task.
            var boundingRect = Math2D.CreateUniformRect(renderSize, contentSize);
            var layer = new DXInstantInkLayer(transit, _dataSet, boundingRect);
            return Task.FromResult<IDXLayer>(layer);
        }
    }
}
