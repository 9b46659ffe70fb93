/*
 * Names a side of a card for a port; Nowhere is the zero default.
 */
namespace DravoNia.UI.Desktop
{
    public enum PortLocation
    {
        Nowhere,
        Left,
        Top,
        Right,
        Bottom
    }
}
