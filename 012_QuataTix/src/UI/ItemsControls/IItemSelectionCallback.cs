/*
 * Callback pair notified when an item is selected or deselected.
 */
namespace QuataTix.UI.ItemsControls
{
    public interface IItemSelectionCallback
    {
        void OnItemSelected(object item);
        void OnItemDeselected(object item);
    }
}
