/*
 * Joins a view source with an audio layer and adds settable volume and mute state.
 */
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.DX
{
    public interface IDXAudioSource : IDXViewSource, IDXViewLayerSource, IDXAudioLayerSource
    {
        double Volume { get; set; }
        bool IsMuted { get; set; }
    }
}
