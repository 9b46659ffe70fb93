/*
 * Supplies a layer's text and its styling: font size, horizontal and vertical alignment, and the
 * foreground brush.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    public interface IDXTextSource
    {
        string Text { get; }
        double FontSize { get; }
        TextAlignment TextAlignment { get; }
        VerticalAlignment VerticalAlignment { get; }
        SolidColorBrush Foreground { get; }
    }
}
