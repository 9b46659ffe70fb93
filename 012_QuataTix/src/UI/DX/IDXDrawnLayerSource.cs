/*
 * Layer source for drawn content that also supplies a background brush.
 */
using Windows.UI.Xaml.Media;

namespace QuataTix.UI.DX
{
    public interface IDXDrawnLayerSource : IDXViewLayerSource
    {
        SolidColorBrush Background { get; }
    }
}
