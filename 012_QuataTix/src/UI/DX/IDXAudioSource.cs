/*
 * Combines view source and audio layer source, adding settable volume and mute.
 */
namespace QuataTix.UI.DX
{
    public interface IDXAudioSource : IDXViewSource, IDXViewLayerSource, IDXAudioLayerSource
    {
        double Volume { get; set; }
        bool IsMuted { get; set; }
    }
}
