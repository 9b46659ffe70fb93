/*
 * Adds a settable Tag of any type to the list row, so callers can attach their own data to each
 * item.
 */
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.Logic.ViewModels.Common
{
    public sealed class ListItemViewModel<TTag> : ListItemViewModel, IListItemViewModel<TTag>
    {
        public ListItemViewModel(IBooleanViewModel isSelecting, IChangedEventSource changedEventSource)
            : base(isSelecting, changedEventSource)
        {
        }

        public ListItemViewModel()
        {
        }

        public TTag Tag { get; set; }
    }
}
