/*
 * Direction of a slide transition; None is the zero default.
 */
namespace QuataTix.UI.Transitions
{
    public enum SlideDirection
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }
}
