/*
 * Supplies a screen rectangle for transition placement.
 */
using Windows.Foundation;

namespace QuataTix.UI.Transitions
{
    public interface IKnownScreenRect
    {
        Rect GetScreenRect();
    }
}
