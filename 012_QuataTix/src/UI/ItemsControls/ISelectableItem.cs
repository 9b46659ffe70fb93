/*
 * Selectable item exposing a selecting flag view model, eligibility and settable selection.
 */
using DravoNia.UI;

namespace QuataTix.UI.ItemsControls
{
    public interface ISelectableItem
    {
        IBooleanViewModel IsSelecting { get; }

        bool CanSelecting { get; }
        bool IsSelected { get; set; }
    }
}
