/*
 * Provides the add-course dialog page that lists the user's groups, lets the user open one, create
 * a new one, or delete one after confirming. The page view model builds its commands from the
 * shared command factory and process state, and owns an item collection that fetches groups
 * through the user session on a serial task queue. That collection fills itself with one group of
 * clickable items, each of which calls the supplied showSubjectList delegate with its group. Edit
 * mode switches the list view mode, which in turn enables or disables the create-group header
 * button. The nested CourseEntry holder and the buffer-index and go-back helpers belong to the
 * surrounding dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuataTix.ViewModels.Common;
using Prism.Mvvm;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.Compat;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using Windows.UI.Xaml.Controls;
using System.Text.RegularExpressions;

namespace QuataTix.ViewModels.SelectNote
{
    public sealed partial class AddCourseDialogViewModel
        : DialogSource<LocalCourseView>, IAddCourseDialogViewModel, IListPageNavigationDialogViewModel
    {
        /// <summary>
        /// Page model for choosing a group. It exposes static texts from resources and the group
        /// list, and switches between click mode and single-select delete mode.
        /// </summary>
        private sealed class SelectUserGroupPageViewModel
            : BindableBase, ISelectUserGroupPageViewModel
        {
            private readonly DravoNia.UI.IAsyncCommand<CompatListViewItem> _deleteCommand;

            private readonly DravoNia.UI.IAsyncCommand _headerButtonClickCommand;

            private readonly ItemGroupCollection _itemGroups;

            private readonly IMessageDialogService _messageDialogService;

            private readonly Prism.Windows.AppModel.IResourceLoader _resourceLoader;

            /// <summary>
            /// Kept apart from the command process state and used only while the remote delete
            /// runs.
            /// </summary>
            private readonly DravoNia.Foundation.IProcessState _showProgressState;

            private readonly IUserSession _userSession;

            private bool _isEditing;

            public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

            public SelectUserGroupPageViewModel(
                ISafeCommandFactory safeCommandFactory,
                IMessageDialogService messageDialogService,
                Prism.Windows.AppModel.IResourceLoader resourceLoader,
                IUserSession userSession,
                IProcessState processState,
                IProcessState showProgressState,
                TaskQueue serialExecutor,
                Func<RemoteUserGroup, Task> showSubjectList,
                Func<Task> createNewUserGroup)
            {
                this._messageDialogService = messageDialogService;
                this._resourceLoader = resourceLoader;
                this._userSession = userSession;
                this._showProgressState = showProgressState;
                // Created here and handed to the item collection, so every group load reports its
                // busy state through this page property.
                this.LoadingState = new ProcessState();
#pragma warning disable SA1107 // Code must not contain multiple statements on one line
                // The writable StringViewModel is handed to the item collection, which sets it,
                // while the page exposes it only through the read-only interface.
                var emptyMessage = new StringViewModel(); this.EmptyMessage = emptyMessage;
#pragma warning restore SA1107 // Code must not contain multiple statements on one line
                // The collection starts loading in its own constructor, so LoadingState and the
                // empty message must already exist at this point.
                this._itemGroups = new ItemGroupCollection(
                    safeCommandFactory, userSession, processState, this.LoadingState, emptyMessage, serialExecutor, showSubjectList, ChangedEventSources.Empty);
                this.BeginDeleteCommand = safeCommandFactory.FromSyncHandler(
                    processState, this.BeginDelete);
                this.EndEditCommand = safeCommandFactory.FromSyncHandler(
                    processState, this.EndEdit);
                this._deleteCommand = safeCommandFactory.FromAsyncHandler<CompatListViewItem>(
                    processState, this.DeleteAsync);
                // The header button can run only while the list is in single selection mode.
                // BeginDelete and EndEdit change that mode, so they raise CanExecuteChanged to
                // make the bound button query this predicate again.
                this._headerButtonClickCommand = safeCommandFactory.FromAsyncHandler(
                    processState,
                    createNewUserGroup,
                    () => this.ViewMode.Mode.SelectionMode == CompatListViewSelectionMode.Single);
            }

            public IEnumerable<IListItemGroupViewModel> ItemGroups => this._itemGroups;

            public ProcessState LoadingState { get; }

            public string Title => this._resourceLoader.GetString("Code_AddCourseTitle");

            public string Subtitle => string.Empty;

            public bool HasMessage => true;

            public string Message => this._resourceLoader.GetString("Code_SelectGroupToAddCourse");

            public IStringViewModel EmptyMessage { get; }

            public bool HasHeaderButton => true;

            public string HeaderButtonText => this._resourceLoader.GetString("Code_CreateNewGroup");

            public ICommand HeaderButtonClickCommand => this._headerButtonClickCommand;

            public bool IsEditing
            {
                get => this._isEditing;

                private set => this.SetProperty(ref this._isEditing, value);
            }

            public ICommand BeginDeleteCommand { get; }

            public ICommand EndEditCommand { get; }

            public ICommand ItemDeleteCommand => this._deleteCommand;

            /// <summary>
            /// Enters delete mode. The order matters little, but the CanExecuteChanged call must
            /// follow the mode change so the predicate sees the new selection mode.
            /// </summary>
            private void BeginDelete()
            {
                this.ViewMode.Mode = CompatListViewMode.SingleSelectDelete;
                this.IsEditing = true;
                this._headerButtonClickCommand.RaiseCanExecuteChanged();
            }

            /// <summary>
            /// Leaves delete mode and goes back to plain item clicks, which re-enables the header
            /// button once the predicate is queried again.
            /// </summary>
            private void EndEdit()
            {
                this.ViewMode.Mode = CompatListViewMode.ItemClick;
                this.IsEditing = false;
                this._headerButtonClickCommand.RaiseCanExecuteChanged();
            }

            /// <summary>
            /// Confirms with the user, deletes the chosen group remotely, then reloads the list.
            /// The item's selection is cleared on every path past the type check.
            /// </summary>
            private async Task DeleteAsync(CompatListViewItem viewItem)
            {
                // Items that do not carry a group are ignored: no dialog is shown and their
                // selection is left as it is.
                if (!(viewItem.Content is ListItemViewModel<RemoteUserGroup> item))
                {
                    return;
                }

                try
                {
                    // The Cancel button yields false and the Delete button yields true. The group
                    // name fills the message.
                    var result = await this._messageDialogService.ShowResourceAsync(
                        new ResourceStringResolver("Code_ConfirmDeleteUserGroup"),
                        new StaticStringProvider(item.Tag.GroupName),
                        new List<ResourceDialogCommand>
                        {
                            new ResourceDialogCommand { Id = false, Label = new ResourceStringResolver("Code_Cancel"), CommandType = DialogCommandType.Cancel },
                            new ResourceDialogCommand { Id = true, Label = new ResourceStringResolver("Code_Delete") },
                        });

                    // Any result other than boolean true, such as false or a null from dismissing
                    // the dialog, aborts without deleting.
                    if (!(result is true))
                    {
                        return;
                    }

                    // Disposing the scope ends the progress state even when the delete throws. The
                    // exception then still passes through the finally block.
                    using (this._showProgressState.BeginProcessing())
                    {
                        await this._userSession.DeleteUserGroupAsync(item.Tag.GroupId, CancellationToken.None);
                    }

                    // The reload is not awaited. It only posts work to the serial queue, so this
                    // method returns before the new list arrives.
                    this._itemGroups.LoadItems();
                }
                finally
                {
                    // Runs after cancel, failure or success alike, so the row does not stay
                    // selected in delete mode.
                    item.IsSelected = false;
                }
            }

            /// <summary>
            /// Holds at most one group of items. The group is rebuilt from scratch on every load.
            /// </summary>
            private sealed class ItemGroupCollection
                : ObservableCollection<IListItemGroupViewModel>, IListItemGroupViewModelCollection
            {
                private readonly IChangedEventSource _changedEventSource;

                private readonly StringViewModel _emptyMessage;

                private readonly IProcessState _loadingState;

                private readonly IProcessState _processState;

                private readonly ISafeCommandFactory _safeCommandFactory;

                private readonly Func<RemoteUserGroup, Task> _showSubjectList;

                private readonly IUserSession _userSession;
                private readonly TaskQueue _serialExecutor;

                public ItemGroupCollection(
                    ISafeCommandFactory safeCommandFactory,
                    IUserSession userSession,
                    IProcessState processState,
                    IProcessState loadingState,
                    StringViewModel emptyMessage,
                    TaskQueue serialExecutor,
                    Func<RemoteUserGroup, Task> showSubjectList,
                    IChangedEventSource changedEventSource)
                {
                    this._loadingState = loadingState;
                    this._emptyMessage = emptyMessage;
                    this._processState = processState;
                    this._safeCommandFactory = safeCommandFactory;
                    this._userSession = userSession;
                    this._showSubjectList = showSubjectList;
                    this._changedEventSource = changedEventSource;
                    this._serialExecutor = serialExecutor;
                    // Loads as soon as the collection exists, so the page shows data without an
                    // explicit refresh.
                    this.LoadItems();
                }

                /// <summary>
                /// Each command captures its own group, so clicking a row passes that row's group
                /// to the page delegate.
                /// </summary>
                private ICommand CreateClickCommand(RemoteUserGroup userGroup)
                {
                    return this._safeCommandFactory.FromAsyncHandler(
                        this._processState,
                        () => this._showSubjectList(userGroup));
                }

                /// <summary>
                /// Cancels any queued or running load before posting a new one, so a reload after a
                /// delete supersedes an older fetch instead of racing it.
                /// </summary>
                public void LoadItems()
                {
                    this._serialExecutor.CancelAll();
                    this._serialExecutor.Post(async ct =>
                    {
                        using (this._loadingState.BeginProcessing())
                        {
                            // Clears an earlier error text before fetching, so a retry does not
                            // keep showing a stale message.
                            this._emptyMessage.Clear();
                            var list = await this._userSession.ListUserGroupAsync(ct);
                            // The old items are cleared only after the fetch returns. The previous
                            // list therefore stays visible while the request is in flight.
                            this.Clear();
                            // An empty result leaves the collection with no group at all.
                            if (list.Count <= 0)
                            {
                                return;
                            }
                            // Computed once and shared by every item. Each row gets both the
                            // primary action and the delete action.
                            var caps = default(CompatListViewItemCaps)
                                .AddCaps(CompatListViewItemCaps.Primary)
                                .AddCaps(CompatListViewItemCaps.Delete);
                            // ToList materializes the projection once, so each item and its click
                            // command is created a single time rather than on every enumeration.
                            this.Add(
                                ListItemGroupViewModel.Create(list.Select<RemoteUserGroup, IListItemViewModel>(entry =>
                                    new ListItemViewModel<RemoteUserGroup>(
                                            this._changedEventSource)
                                    {
                                        HasNext = true,
                                        ItemText = entry.GroupName,
                                        ClickCommand = this.CreateClickCommand(entry),
                                        ItemCaps = caps,
                                        Tag = entry,
                                    }).ToList()));
                        }
                    },
                    args =>
                    {
                        // Completion callback. A failed load is logged, and its exception message
                        // replaces the empty-list text.
                        if (!(args.Exception is null))
                        {
                            Log.Warn(args.Exception);
                            this._emptyMessage.Value = args.Exception.Message;
                        }
                    });
                }
            }
        }

        private sealed partial class SelectSubjectPageViewModel
            : IListPageContentViewModel, IGoBackSupport
        {
            private readonly Action _goBack;

            private readonly IProcessState _processState;

            private readonly Prism.Windows.AppModel.IResourceLoader _resourceLoader;

            private readonly ISafeCommandFactory _safeCommandFactory;

            /// <summary>
            /// Called with the course entry built on the subject page.
            /// </summary>
            private readonly Func<CourseEntry, Task> _showConfirm;

            private readonly RemoteUserGroup _userGroup;

            private readonly string _userGroupCode;
        }

        /// <summary>
        /// Immutable bundle of the entry type, group, group code and subject. All values are fixed
        /// in the constructor.
        /// </summary>
        private sealed class CourseEntry
        {
            public CourseEntry(CourseEntryType entryType, RemoteUserGroup userGroup, string userGroupCode, RemoteSubject subject)
            {
                this.EntryType = entryType;
                this.UserGroup = userGroup;
                this.UserGroupCode = userGroupCode;
                this.Subject = subject;
            }

            public RemoteUserGroup UserGroup { get; }

            public RemoteSubject Subject { get; }

            public CourseEntryType EntryType { get; }

            public string UserGroupCode { get; }
        }

        /// <summary>
        /// Alternates between two buffers as the stack depth changes. Depth 0 gives 1, depth 1
        /// gives 0 and depth 2 gives 1, so adjacent depths never share a buffer for non-negative
        /// depths.
        /// </summary>
        private int GetBufferIndex(int stackDepth)
        {
            return (stackDepth + 1) % 2;
        }

        /// <summary>
        /// Reads CanGoBack at call time, so each call reflects the current value.
        /// </summary>
        private bool GetCanGoBack() => this.CanGoBack;
    }
}
