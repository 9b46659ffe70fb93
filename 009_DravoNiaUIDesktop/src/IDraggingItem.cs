/*
 * Marks a dragged item and tells whether it is the desktop itself.
 */
namespace DravoNia.UI.Desktop
{
    public interface IDraggingItem
    {
        bool IsDesktop { get; }
    }
}
