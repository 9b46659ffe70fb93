/*
 * Four visibility phases, with Showing and Hiding between Hidden and Shown.
 */
namespace QuataTix.UI.Transitions
{
    public enum VisibleState
    {
        Hidden,
        Showing,
        Shown,
        Hiding
    }
}
