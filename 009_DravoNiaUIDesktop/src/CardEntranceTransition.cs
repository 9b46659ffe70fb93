/*
 * Selects how a card appears on entry; None is the zero default.
 */
namespace DravoNia.UI.Desktop
{
    public enum CardEntranceTransition
    {
        None,
        Tradisional,
        Receive,
        CopyEffect
    }
}
