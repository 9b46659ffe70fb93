/*
 * Identifies the kind of item a pointer is over; None is the zero default.
 */
namespace DravoNia.UI.Desktop
{
    public enum DesktopPointingItem
    {
        None,
        Desktop,
        Card,
        GroupGrip,
        Connector,
    }
}
