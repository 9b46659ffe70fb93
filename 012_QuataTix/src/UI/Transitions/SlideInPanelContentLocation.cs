/*
 * Horizontal placement of slide-in panel content; Center is the zero default.
 */
namespace QuataTix.UI.Transitions
{
    public enum SlideInPanelContentLocation
    {
        Center,
        Left,
        Right
    }
}
