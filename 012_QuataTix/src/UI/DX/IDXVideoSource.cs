/*
 * Combines view source and video layer source, adding settable volume and mute.
 */
namespace QuataTix.UI.DX
{
    public interface IDXVideoSource : IDXViewSource, IDXViewLayerSource, IDXVideoLayerSource
    {
        double Volume { get; set; }
        bool IsMuted { get; set; }
    }
}
