using DravoNiaDX;
using Windows.Foundation;

namespace QuataTix.Logic.Models.Cards.Imaging
{
  /// <summary>
  /// Represents a IAsyncOperation creator of IDXLayer.
  /// </summary>
  public interface IDXLayerFactory
  {
    /// <summary>
    /// Creates asynchronous operation to create DXLayer.
    /// </summary>
    /// <param name="transit">
    /// Transit for DX library communication.
    /// </param>
    /// <param name="contentSize">
    /// The size of the target Card content containing on the layer which to be creates by returned IAsyncOperation.
    /// </param>
    /// <param name="renderSize">
    /// The render size (on the UI element) of the target Card content containing on the layer which to be creates returned IAsyncOperation.
    /// To be specific, this size will be the size of the entire page that DravoNia Note Desktop renders.
    /// </param>
    /// <returns>
    /// An asynchronous operation to create DXLayer.
    /// </returns>
    IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize);
  }
}
