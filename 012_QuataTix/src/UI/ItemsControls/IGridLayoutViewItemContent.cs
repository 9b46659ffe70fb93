/*
 * Receives visibility and the view size when layout is fixed.
 */
using Windows.Foundation;

namespace QuataTix.UI.ItemsControls
{
    public interface IGridLayoutViewItemContent
    {
        void OnLayoutFixed(bool isVisible, Size viewSize);
    }
}
