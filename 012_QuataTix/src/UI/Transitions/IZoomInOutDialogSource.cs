/*
 * Dialog source with content size and screen rect, told its visibility phase and whether it is
 * clipped.
 */
namespace QuataTix.UI.Transitions
{
    public interface IZoomInOutDialogSource : IContentViewData, IKnownScreenRect
    {
        void NotifyVisibleState(VisibleState visibleState, bool isClipped);
    }
}
