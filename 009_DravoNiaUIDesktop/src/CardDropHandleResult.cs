/*
 * Outcomes of handling a card drop; Unhandled is the zero default value.
 */
namespace DravoNia.UI.Desktop
{
    public enum CardDropHandleResult
    {
        Unhandled,
        Cancelled,
        Handled,
        Removed
    }
}
