/*
 * Edge through which content enters or leaves; None is the zero default.
 */
namespace QuataTix.UI.Transitions
{
    public enum EdgeInOutPlacement
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }
}
