/*
 * A layer source for drawn content that adds only a background brush.
 */
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    public interface IDXDrawnLayerSource : IDXViewLayerSource
    {
        SolidColorBrush Background { get; }
    }
}
