/*
 * Layout item with a settable order and a method receiving its arranged bounds.
 */
using Windows.Foundation;

namespace QuataTix.UI.ItemsControls
{
    public interface ILayoutViewItem
    {
        int Order { get; set; }
        void SetArrangeBounds(Rect finalBounds);
    }
}
