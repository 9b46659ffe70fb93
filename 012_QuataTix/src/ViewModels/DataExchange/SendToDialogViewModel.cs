/*
 * Drives a dialog that lets the user pick recipients from up to two groups, teachers then
 * students, and hands back the picked users when the dialog is submitted. ShowDialogAsync builds a
 * SendToViewModel for each non-empty group, feeds them to a grouped CollectionViewSource and
 * subscribes to a shared ChangedEventSource. The view's UserViewModel items are then the single
 * source for the select-all toggle, the counts and whether sending is allowed. On release the
 * selected users are read out, the handler is removed and the source is cleared, and
 * ShowDialogAsync returns those users for a submit or a cancel result otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;
using Prism.Windows.AppModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class SendToDialogViewModel
        : DialogSource, ISendToDialogViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ISyncCommand _sendCommand;
        /// <summary>
        /// Grouped source: each SendToViewModel is a group and its Users property, named by
        /// ItemsPath, supplies the items, so View enumerates UserViewModel instances across all
        /// groups.
        /// </summary>
        private readonly CollectionViewSource _sendToViewSource;
        /// <summary>
        /// Shared by every UserViewModel built for the dialog; its Changed event is the one signal
        /// used to refresh the derived selection properties and the send command.
        /// </summary>
        private readonly ChangedEventSource _changedEventSource;
        /// <summary>
        /// Filled in OnReleaseDialogAsync and returned by ShowDialogAsync on submit; stays null if
        /// no view existed at release.
        /// </summary>
        private List<RemoteUser> _checkedUsers;

        public SendToDialogViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory)
        {
            _resourceLoader = resourceLoader;
            ProcessState = new ProcessState();
            _sendToViewSource = new CollectionViewSource
            {
                IsSourceGrouped = true,
                ItemsPath = new PropertyPath("Users"),
            };
            // CanSend gates submission, so at least one user must be selected; it is asked again
            // whenever changedEventSource_Changed raises CanExecuteChanged.
            _sendCommand = safeCommandFactory.FromSyncHandler(
                ProcessState,
                Submit,
                CanSend);
            CancelCommand = safeCommandFactory.FromSyncHandler(
                ProcessState,
                Cancel);
            ToggleCheckCommand = safeCommandFactory.FromSyncHandler(
                ProcessState,
                ToggleCheck);
            _changedEventSource = new ChangedEventSource();
        }

        private bool CanSend()
        {
            if (_sendToViewSource.View == null)
            {
                return false;
            }
            return _sendToViewSource.View.Cast<UserViewModel>()
                .Any(entry => entry.IsSelected);
        }

        /// <summary>
        /// Clears everything only when every user is selected; otherwise it selects all, so with 2
        /// of 3 selected the toggle selects the third rather than clearing the two.
        /// </summary>
        private void ToggleCheck()
        {
            if (IsCheckedAll)
            {
                UncheckAll();
            }
            else
            {
                CheckAll();
            }
        }

        private void UncheckAll()
        {
            if (_sendToViewSource.View == null)
            {
                return;
            }
            foreach (var user in _sendToViewSource.View.Cast<UserViewModel>())
            {
                user.IsSelected = false;
            }
        }

        private void CheckAll()
        {
            if (_sendToViewSource.View == null)
            {
                return;
            }
            foreach (var user in _sendToViewSource.View.Cast<UserViewModel>())
            {
                user.IsSelected = true;
            }
        }

        public ProcessState ProcessState { get; }

        public ICommand SendCommand => _sendCommand;

        public ICommand CancelCommand { get; }

        public ICommand ToggleCheckCommand { get; }

        public ICollectionView SendToView => _sendToViewSource.View;

        /// <summary>
        /// Computed on each read rather than stored, so bindings see a new value only when
        /// changedEventSource_Changed announces it.
        /// </summary>
        public int CheckedCount
        {
            get
            {
                if (_sendToViewSource.View == null)
                {
                    return 0;
                }
                return _sendToViewSource.View.Cast<UserViewModel>().Count(entry => entry.IsSelected);
            }
        }

        /// <summary>
        /// All returns true on an empty sequence, so a view with no users counts as fully checked
        /// and the toggle then calls UncheckAll, which changes nothing.
        /// </summary>
        public bool IsCheckedAll
        {
            get
            {
                if (_sendToViewSource.View == null)
                {
                    return false;
                }
                return _sendToViewSource.View.Cast<UserViewModel>().All(entry => entry.IsSelected);
            }
        }

        public bool IsCheckedAny
        {
            get
            {
                if (_sendToViewSource.View == null)
                {
                    return false;
                }
                return _sendToViewSource.View.Cast<UserViewModel>().Any(entry => entry.IsSelected);
            }
        }

        public async Task<DialogResult<List<RemoteUser>>> ShowDialogAsync(
            RemoteUser me,
            List<RemoteUser> teachers,
            List<RemoteUser> students,
            IEnumerable<long> savedSendTo)
        {
            var result = await ShowDialogAsync(
                () =>
                {
                    var sendToList = new List<SendToViewModel>();
                    // Reuses the sequence when it is already a list, otherwise enumerates it once,
                    // so both groups check against the same ids.
                    var savedList = savedSendTo as IList<long> ?? savedSendTo.ToList();
                    // Empty groups are left out, so the dialog can show one group or none; when
                    // both exist, teachers come first.
                    if (teachers.Count > 0)
                    {
                        var sendToHeader = _resourceLoader.GetString("Code_Teachers");
                        sendToList.Add(
                            new SendToViewModel(
                                sendToHeader,
                                teachers,
                                _changedEventSource,
                                savedList));
                    }
                    if (students.Count > 0)
                    {
                        var sendToHeader = _resourceLoader.GetString("Code_Students");
                        sendToList.Add(
                            new SendToViewModel(
                                sendToHeader,
                                students,
                                _changedEventSource,
                                savedList));
                    }
                    _sendToViewSource.Source = sendToList;
                    // Subscribed only after the view is populated and removed in
                    // OnReleaseDialogAsync, so each showing must pass through release or the
                    // handler would be attached twice.
                    _changedEventSource.Changed += changedEventSource_Changed;
                    // SendToView reads straight through to the view source, so bindings must be
                    // told after Source changes.
                    OnPropertyChanged(nameof(SendToView));
                });
            // A true result takes the submit path; _checkedUsers was already set during release.
            if (result)
            {
                return DialogResults.Submit(_checkedUsers);
            }
            return DialogResults.Cancel<List<RemoteUser>>();
        }

        protected override Task OnReleaseDialogAsync()
        {
            _changedEventSource.Changed -= changedEventSource_Changed;
            // The dialog is released before ShowDialogAsync returns, so the checked users are
            // taken here, while the view still holds them.
            _checkedUsers = _sendToViewSource.View?.Cast<UserViewModel>().Where(
                entry => entry.IsSelected).Select(entry => entry.User).ToList();
            // Clearing the source drops this showing's group and user view models, so the next
            // showing builds fresh ones.
            _sendToViewSource.Source = null;
            OnPropertyChanged(nameof(SendToView));
            return Task.FromResult(0);
        }

        /// <summary>
        /// Runs for a selection change in any group; re-announces the three derived properties and
        /// makes the send command evaluate CanSend again.
        /// </summary>
        private void changedEventSource_Changed(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(CheckedCount));
            OnPropertyChanged(nameof(IsCheckedAll));
            OnPropertyChanged(nameof(IsCheckedAny));
            _sendCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// One group in the dialog: a header plus the users it lists, each user's starting selection
    /// taken from the saved recipient ids.
    /// </summary>
    public sealed class SendToViewModel
    {
        private readonly string _header;

        public SendToViewModel(
            string header,
            IEnumerable<RemoteUser> users,
            ChangedEventSource changedEventSource = null,
            IEnumerable<long> savedSendTo = null)
        {
            // A null savedSendTo gives an empty list, so every user starts unselected; saved ids
            // {5, 9} with users 5, 7 and 9 preselect 5 and 9.
            var selectingList = savedSendTo == null ? new List<long>() : savedSendTo.ToList();
            _header = header;
            // ToList builds the view models once, so the same instances keep their IsSelected
            // state while the dialog is open.
            Users = new ReadOnlyCollection<UserViewModel>(
                users.Select(entry => new UserViewModel(entry, changedEventSource)
                                      {
                                          IsSelected = selectingList.Contains(entry.Id),
                                      }).ToList());
        }

        public string Header => _header;

        public IReadOnlyCollection<UserViewModel> Users { get; private set; }
    }
}
