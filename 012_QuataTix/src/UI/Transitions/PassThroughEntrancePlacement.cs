/*
 * Entry side for a pass-through transition; Left is the zero default and there is no None.
 */
namespace QuataTix.UI.Transitions
{
    public enum PassThroughEntrancePlacement
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
