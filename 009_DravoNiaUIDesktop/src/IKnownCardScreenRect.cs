/*
 * Computes a card's screen rectangle from X and Y scale factors around a pivot point, with a flag
 * for adjusting layout.
 */
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
    public interface IKnownCardScreenRect
    {
        Rect GetScreenRect(ICardViewModel viewModel, double scaleX, double scaleY,
                           Point pivot, bool adjustLayout);
    }
}
