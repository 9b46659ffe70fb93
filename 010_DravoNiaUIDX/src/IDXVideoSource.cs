/*
 * Joins a view source with a video layer and adds settable volume and mute state.
 */
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.DX
{
    public interface IDXVideoSource : IDXViewSource, IDXViewLayerSource, IDXVideoLayerSource
    {
        double Volume { get; set; }
        bool IsMuted { get; set; }
    }
}
