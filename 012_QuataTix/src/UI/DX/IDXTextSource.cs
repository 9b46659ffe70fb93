/*
 * Supplies text with its styling: font size, horizontal and vertical alignment, and a foreground
 * brush.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;

namespace QuataTix.UI.DX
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
