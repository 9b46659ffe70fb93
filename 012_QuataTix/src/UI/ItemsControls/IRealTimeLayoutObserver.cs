/*
 * Observer that receives a GridLayout through a layout-changed notification.
 */
namespace QuataTix.UI.ItemsControls
{
    public interface IRealTimeLayoutObserver
    {
        void NotifyLayoutChanged(GridLayout layout);
    }
}
