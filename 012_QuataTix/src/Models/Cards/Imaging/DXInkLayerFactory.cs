/*
 * Produces an ink layer from an ink data set held by reference. The clip rect is computed from the
 * content size and the data set's size when the operation body runs. No I/O is involved, so a
 * completed task is returned.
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
    public sealed class DXInkLayerFactory : IDXLayerFactory
    {
        readonly IInkObjectDataSet _dataSet;

        public DXInkLayerFactory(IInkObjectDataSet dataSet)
        {
            _dataSet = dataSet;
        }

        public IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            return AsyncInfo.Run(ct =>
                {
                    var clip = contentSize.CreateUniformRect(_dataSet.Size);
                    return Task.FromResult((IDXLayer)new DXInstantInkLayer(transit, _dataSet, clip));
                });
        }

        /// <summary>
        /// Read live from the data set on every access rather than cached, so it reflects the set's
        /// current value.
        /// </summary>
        public long Generation
        {
            get { return _dataSet.Generation; }
        }
    }
}
