/*
 * Wraps a RemoteUser as a list entry that can always be selected, with IsSelecting fixed to
 * BooleanViewModel.TrueValue. A change to IsSelected notifies the optional parent change source
 * when one was given.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Remote;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class UserViewModel : Microsoft.Practices.Prism.Mvvm.BindableBase, ISelectableViewModel, IClickableViewModel
    {
        private readonly RemoteUser _user;

        private readonly ChangedEventSource _changedEventSource; // 親 Collection (null で無動作)

        private bool _isSelected;

        public UserViewModel(RemoteUser user, ChangedEventSource changedEventSource = null)
        {
            _user = user;
            _changedEventSource = changedEventSource;
            IsSelecting = BooleanViewModel.TrueValue;
        }

        public IBooleanViewModel IsSelecting { get; private set; } // 選択状態の制御。

        public bool CanSelecting { get { return true; } } // 選択可能かどうか。

        /// <summary>
        /// The null check lets a user view model exist without a parent collection, and the parent
        /// is notified only when the selection value actually changes.
        /// </summary>
        public bool IsSelected { get { return _isSelected; } set { if (SetProperty(ref _isSelected, value)) if (_changedEventSource != null) _changedEventSource.NotifyChanged(); } } // チェックマークが付いているかどうか。

        public ICommand ClickCommand { get; private set; } // 項目選択したときのコマンド。

        public RemoteUser User
        {
            get { return _user; }
        }
    }
}
