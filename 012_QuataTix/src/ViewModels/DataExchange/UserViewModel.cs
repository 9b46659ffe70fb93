/*
 * Wraps a RemoteUser as a selectable list item that reports selection changes to an optional
 * change source.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using QuataTix.Models.Remote;
using Prism.Mvvm;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class UserViewModel : BindableBase, ICompatListItem
    {
        private readonly ChangedEventSource _changedEventSource;
        private bool _isSelected;

        public UserViewModel(RemoteUser user, ChangedEventSource changedEventSource = null)
        {
            User = user;
            _changedEventSource = changedEventSource;
        }

        public bool IsEnabled(CompatListViewMode mode)
        {
            // The item is enabled only when the list's selection mode allows multiple selection.
            return CompatListViewItemCaps.MultipleSelection.IsEnabled(mode.SelectionMode);
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Notifies only on an actual change; setting the same value, or having no change
                // source, raises nothing.
                if (SetProperty(ref _isSelected, value))
                {
                    _changedEventSource?.NotifyChanged();
                }
            }
        }

        public RemoteUser User { get; }
    }
}
