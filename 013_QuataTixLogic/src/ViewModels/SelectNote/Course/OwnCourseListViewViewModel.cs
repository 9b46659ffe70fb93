/*
 * Backs a grouped list of the signed-in user's own courses, with a delete mode in which courses
 * can be selected and removed. The constructor builds an OwnCourseGroupViewModelCollection and
 * gives it the selection flag and a change event source. Changes reported through that source
 * re-evaluate whether Delete can run. DeleteAsync confirms with a dialog and asks the session to
 * delete the course. If other teachers use the course, it offers leaving the subject instead, then
 * notifies the current note, leaves delete mode and reloads the groups. DisposeAsync must run to
 * detach the event handler and dispose the groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Common;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote.Course
{
    public sealed class OwnCourseListViewViewModel : BindableBase, IOwnCourseListViewViewModel
    {
        /// <summary>
        /// Shared with the group collection; besides IsDeleting, its Changed event is the only
        /// thing that makes the delete command re-query CanDelete.
        /// </summary>
        private readonly ChangedEventSource _changedEventSource;

        private readonly ICurrentNoteProxy _currentNote;
        private readonly IAsyncCommand _deleteCommand;
        /// <summary>
        /// The same instance goes to the group collection, so toggling it here switches the items
        /// in and out of selection mode.
        /// </summary>
        private readonly BooleanViewModel _isSelecting;
        private readonly OwnCourseGroupViewModelCollection _itemGroups;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IResourceLoader _resourceLoader;
        /// <summary>
        /// Separate from the processState that guards the commands; each remote call in DeleteAsync
        /// is wrapped in its own BeginProcessing scope on this state.
        /// </summary>
        private readonly ProcessState _showProgressState;
        private readonly IUserSession _userSession;
        /// <summary>
        /// Read directly by CanDelete and the change handler; write through IsDeleting so the
        /// delete command is re-queried.
        /// </summary>
        private bool _isDeleting;

        public OwnCourseListViewViewModel(IResourceLoader resourceLoader, IMessageDialogService messageDialogService,
            ISafeCommandFactory safeCommandFactory,
            ProcessState processState, ProcessState showProgressState, IUserSession userSession, ICurrentNoteProxy currentNote,
            Func<LocalCourseView, Task> selectFunc, Func<Task> showOtherCourseFunc, Func<Task> showArchiveCourseFunc, Func<Task<bool>> addCourseFunc,
            Func<Task<bool>> joinUserGroupFunc,
            bool isCourseOnly, string title)
        {
            _resourceLoader = resourceLoader;
            _messageDialogService = messageDialogService;
            _showProgressState = showProgressState;
            _userSession = userSession;
            _currentNote = currentNote;

            Title = title;
            var emptyMessage = new StringViewModel();
            EmptyMessage = emptyMessage;

            _isSelecting = new BooleanViewModel();
            _changedEventSource = new ChangedEventSource();

            // Created here and handed to the group collection, which drives it while items load.
            LoadingState = new ProcessState();
            _itemGroups = new OwnCourseGroupViewModelCollection(resourceLoader, safeCommandFactory, LoadingState, processState,
                emptyMessage, userSession, currentNote, selectFunc, showOtherCourseFunc, showArchiveCourseFunc, addCourseFunc, joinUserGroupFunc,
                isCourseOnly, _isSelecting, _changedEventSource);

            // Detached in DisposeAsync; without that the shared source keeps this view model
            // reachable.
            _changedEventSource.Changed += _changedEventSource_Changed;

            BeginDeleteCommand = safeCommandFactory.FromSyncHandler(processState, BeginDelete);
            EndEditCommand = safeCommandFactory.FromSyncHandler(processState, EndEdit);
            // Only the delete command has a can-execute predicate; BeginDelete and EndEdit can
            // always run.
            _deleteCommand = safeCommandFactory.FromAsyncHandler(processState, DeleteAsync, () => CanDelete);
        }

        public async Task DisposeAsync()
        {
            _changedEventSource.Changed -= _changedEventSource_Changed;

            await _itemGroups.DisposeAsync();
        }

        public IBooleanViewModel IsSelecting => _isSelecting;
        public IEnumerable<IListItemGroupViewModel> ItemGroups => _itemGroups;
        public string Title { get; }
        public string Subtitle => string.Empty;
        public bool HasMessage => false;
        public string Message => string.Empty;
        public IStringViewModel EmptyMessage { get; }
        public ProcessState LoadingState { get; }
        public ICommand BeginDeleteCommand { get; }
        public ICommand EndEditCommand { get; }
        public ICommand DeleteCommand => _deleteCommand;
        /// <summary>
        /// True only in delete mode with at least one selected item in any group; for example, two
        /// groups with no selected items give false even while deleting.
        /// </summary>
        public bool CanDelete => _isDeleting && _itemGroups.Any(group => group.Items.Any(item => item.IsSelected));

        public bool IsDeleting
        {
            get { return _isDeleting; }
            private set
            {
                // SetProperty returns true only when the value actually changes, so re-querying
                // the command happens once per transition.
                if (SetProperty(ref _isDeleting, value))
                {
                    _deleteCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool HasHeaderButton => false;
        public string HeaderButtonText => string.Empty;
        public ICommand HeaderButtonClickCommand => null;

        public bool IsCourseAddingSupported
        {
            get
            {
                // Any failure reading capabilities, including a null SignedInUser, is logged and
                // reported as adding not supported.
                try
                {
                    var capabilities = _userSession.SignedInUser.GetCapabilities();
                    return capabilities.IsCourseAddingSupported;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    return false;
                }
            }
        }

        private void EndEdit()
        {
            _isSelecting.Value = false;
            IsDeleting = false;
        }

        private void BeginDelete()
        {
            _isSelecting.Value = true;
            IsDeleting = true;
        }

        private CourseViewModel GetSelected()
        {
            // Takes the first selected item of each group, keeps only CourseViewModel instances
            // and returns the first; with selections in two groups only the course from the
            // earlier group is deleted.
            return _itemGroups.Select(itemGroup => itemGroup.Items.FirstOrDefault(item => item.IsSelected))
                .OfType<CourseViewModel>()
                .FirstOrDefault();
        }

        private async Task DeleteAsync()
        {
            var item = GetSelected();
            // Null when nothing is selected or no selected item is a CourseViewModel; then nothing
            // happens.
            if (item == null)
            {
                return;
            }

            {
                var commands = new List<IDialogCommand>
                {
                    new ResourceDialogCommand
                    {
                        // The Id values are what the dialog returns, so true means the user
                        // confirmed.
                        Id = false,
                        Label = new ResourceStringResolver("Code_Cancel"),
                        CommandType = DialogCommandType.Cancel
                    },
                    new ResourceDialogCommand
                    {
                        Id = true,
                        Label = new ResourceStringResolver("Code_Delete")
                    }
                };
                var subjectName = item.Course.UserGroupName + " " + item.Course.SubjectName;
                var yes = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmDeleteCourse"),
                    new StaticStringProvider(subjectName),
                    commands);
                // The cast turns any result other than a boolean true, such as Cancel or null,
                // into an abort before anything is deleted.
                if ((yes as bool?) != true)
                {
                    return;
                }
                var shouldLeaveSubject = false;
                try
                {
                    using (_showProgressState.BeginProcessing())
                    {
                        // Only CourseUsedByOtherTeachersException is handled; any other exception
                        // from the delete leaves DeleteAsync without notifying the note or
                        // reloading.
                        await _userSession.DeleteCourseAsync(item.Course.RemoteCourseId, System.Threading.CancellationToken.None);
                    }
                }
                catch (CourseUsedByOtherTeachersException)
                {
                    shouldLeaveSubject = true;
                }

                if (shouldLeaveSubject)
                {
                    List<LocalUserGroup> users;
                    // The progress scope closes before the dialog opens, so the indicator is not
                    // shown while the user is choosing.
                    using (_showProgressState.BeginProcessing())
                    {
                        users = await _userSession.ListUserGroupsBySubjectAsync(item.Course.RemoteSubjectId, System.Threading.CancellationToken.None);
                    }

                    var cancelButton = new ResourceDialogCommand
                    {
                        Id = false,
                        Label = new ResourceStringResolver("Code_Cancel"),
                        CommandType = DialogCommandType.Cancel
                    };
                    commands = new List<IDialogCommand>
                    {
                        cancelButton,
                        new ResourceDialogCommand
                        {
                            Id = true,
                            Label = new ResourceStringResolver("Code_LeaveSubject")
                        }
                    };

                    // More than one group for the subject means the user must leave it in the
                    // other groups too; the message lists them.
                    if (users.Count > 1)
                    {
                        var contentText = new System.Text.StringBuilder();
                        contentText.AppendLine(_resourceLoader.GetString("Code_CanNotDeleteSubjectByOtherTeacherUsing"));
                        contentText.AppendLine();
                        contentText.AppendLine(_resourceLoader.GetString("Code_LeaveWithFollowingSubject"));
                        foreach (var user in users)
                        {
                            // Skips the course's own group; with groups A (own), B and C, only B
                            // and C are listed.
                            if (user.LocalId != item.Course.LocalUserGroupId)
                            {
                                contentText.Append("     ● ")
                                    .Append(user.Name)
                                    .Append(" ")
                                    .Append(item.Course.SubjectName)
                                    .AppendLine();
                            }
                        }
                        var result = await _messageDialogService.ShowAsync(contentText.ToString(), subjectName, commands);
                        if ((result as bool?) != true)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Single group: a resource message titled with the subject name, offering
                        // the same Cancel and Leave Subject buttons.
                        var result = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_CanNotDeleteSubjectByOtherTeacherUsing"),
                            new StaticStringProvider(subjectName), commands);
                        if ((result as bool?) != true)
                        {
                            return;
                        }
                    }
                    using (_showProgressState.BeginProcessing())
                    {
                        // Leaving the subject replaces the rejected delete; if this throws, the
                        // note is not notified and the list is not reloaded.
                        await _userSession.LeaveSubjectAsync(item.Course.RemoteSubjectId, System.Threading.CancellationToken.None);
                    }
                }
            }

            {
                // Reached after a successful delete or after leaving the subject; in both cases
                // the note is told the course's local id is gone.
                await _currentNote.OnNotifyCourseDeletedAsync(item.Course.LocalCourseId);

                // Clears selection and delete mode before reloading, so reloaded items do not
                // start in selection mode.
                EndEdit();
                _itemGroups.ReloadItems();
            }
        }

        private void _changedEventSource_Changed(object sender, EventArgs e)
        {
            // Outside delete mode CanDelete is always false, so re-querying the command would
            // change nothing.
            if (_isDeleting)
            {
                _deleteCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
