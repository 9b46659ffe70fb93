/*
 * Builds CardClipViewModel instances from a dirty-state tracker and a screen-sharing flag.
 */
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.ViewModels.Cards
{
    public interface ICardClipViewModelFactory
    {
        CardClipViewModel Create(IDirtyState dirtyState, BooleanViewModel isScreenSharing);
    }
}
