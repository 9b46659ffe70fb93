/*
 * Selects the current ink tool; None is the zero default.
 */
namespace QuataTix.UI.DX
{
    public enum DrawingTool
    {
        None,
        Eraser,
        Pencil,
        Highlighter,
        Pen,
        Brush
    }
}
