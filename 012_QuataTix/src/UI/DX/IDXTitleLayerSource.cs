/*
 * Title layer source that adds a background brush to the base layer source.
 */
using Windows.UI.Xaml.Media;

namespace QuataTix.UI.DX
{
    public interface IDXTitleLayerSource : IDXViewLayerSource
    {
        SolidColorBrush Background { get; }
    }
}
