/*
 * Lists the inking tools. None is zero, and the rest count up implicitly, so Eraser is 1 and Brush
 * is 5.
 */
using Windows.UI.Xaml.Data;

namespace DravoNia.UI.DX
{
    public enum DrawingTool
    {
        None = 0,
        Eraser,
        Pencil,
        Highlighter,
        Pen,
        Brush,
    }
}
