using DravoNiaDX;
using Windows.Foundation;

namespace QuataTix.Models.Cards.Imaging
{
    /// <summary>
    /// Layer generation method for DXPrimitives.
    /// </summary>
    /// <remarks>
    /// If this method causes a exception, direct drawing to <paramref name="transit"/> is canceled.
    /// </remarks>
    /// <param name="transit">Render context proxy.</param>
    /// <param name="contentSize">Size of layer to be placed it's content fit on.</param>
    /// <param name="renderSize">Original layout size and it's would be larger than <paramref name="contentSize"/>.</param>
    /// <returns>Async operation task.</returns>
    public interface IDXLayerFactory
    {
        /// <summary>
        /// An exception thrown here cancels direct drawing to transit. renderSize can be larger
        /// than contentSize, so the layer's content should fit contentSize.
        /// </summary>
        IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize);
    }
}
