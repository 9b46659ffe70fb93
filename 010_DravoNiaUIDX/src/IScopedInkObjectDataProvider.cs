using System;
using DravoNiaDX;
using Windows.Foundation;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// The ink data of one card layer, owned by the layer provider that disposes it; FlushAsync
    /// completes once the strokes drawn so far have been handed on.
    /// </summary>
    public interface IScopedInkObjectDataProvider : IInkObjectDataProvider, IDisposable
    {
        IAsyncAction FlushAsync();
    }
}
