/*
 * Backs a list of the notes in one course, with a title, a subtitle and commands to create,
 * rename, delete and copy notes. Each Begin command switches the list view mode and sets one
 * editing flag, and EndEditNote returns the list to item-click mode and clears every flag.
 * Deleting asks for confirmation, then calls the current-note proxy, the user session and the note
 * collection in that order. Copying takes the selected notes, asks for a target course, copies
 * them through the session and refreshes the list if the target is this course. The copy command's
 * CanExecute is rechecked when a copy flag or the shared change source changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using Unity;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using Windows.UI.Popups;

namespace QuataTix.ViewModels.SelectNote.Note
{
    /// <summary>
    /// Also exposes the note collection as Notes and releases it in DisposeAsync.
    /// </summary>
    public sealed class NoteListViewViewModel : BindableBase, INoteListViewViewModel, IAsyncDisposable
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly IMessageDialogService _messageDialogService;
        /// <summary>
        /// Separate from the processState the commands run under; only the delete and copy work is
        /// wrapped in a BeginProcessing scope on this state.
        /// </summary>
        private readonly ProcessState _showProgressState;
        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNoteProxy;
        /// <summary>
        /// Delegates supplied by the creator: one creates a note in a course id, the other asks the
        /// user for a copy target course.
        /// </summary>
        private readonly Func<Guid, Task> _createNoteFunc;
        private readonly Func<Task<DialogResult<LocalCourseView>>> _queryCopyTargetAsync;
        /// <summary>
        /// Owns the note view models; Notes returns this same instance, so removals and refreshes
        /// here are what the bound list shows.
        /// </summary>
        private readonly NoteViewModelCollection _noteViewModels;
        private readonly BooleanViewModel _isRenaming;
        /// <summary>
        /// Shared with the note collection; its Changed event is used to recheck whether copying
        /// can run.
        /// </summary>
        private readonly ChangedEventSource _changedEventSource;
        private bool _isDeleting;
        private bool _isCopying;
        /// <summary>
        /// Kept as IAsyncCommand rather than ICommand so RaiseCanExecuteChanged can be called on
        /// it.
        /// </summary>
        private readonly IAsyncCommand _copyNotesCommand;

        /// <summary>
        /// Set by the Begin methods and by EndEditNote to match the current editing mode.
        /// </summary>
        public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();

        public NoteListViewViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            IMessageDialogService messageDialogService,
            ProcessState processState,
            ProcessState showProgressState,
            IUserSession userSession,
            LocalCourseView courseView,
            ICurrentNoteProxy currentNoteProxy,
            Action<Guid> openAction,
            Func<Guid, Task> createNoteFunc,
            Func<LocalNote, Task<DialogResult<LocalNote>>> renameNoteAsync,
            Func<Task<DialogResult<LocalCourseView>>> queryCopyTargetAsync)
        {
            _resourceLoader = resourceLoader;
            _messageDialogService = messageDialogService;
            _showProgressState = showProgressState;
            _userSession = userSession;
            this.CourseView = courseView;
            this._currentNoteProxy = currentNoteProxy;
            this._createNoteFunc = createNoteFunc;
            this._queryCopyTargetAsync = queryCopyTargetAsync;
            this._isRenaming = new BooleanViewModel();
            this.LoadingState = new ProcessState();
            this._changedEventSource = new ChangedEventSource();
            // Subscribed here and unsubscribed in DisposeAsync.
            this._changedEventSource.Changed += _changedEventSource_Changed;

            // An empty subject id means the course has no subject, so a localized free-course
            // label is shown instead of a subject name.
            this.Title = courseView.LocalSubjectId == Guid.Empty
                ? resourceLoader.GetString("Code_FreeCourse")
                : courseView.SubjectName;

            // With no user group the subtitle is an empty string, not null.
            this.Subtitle = courseView.LocalUserGroupId == Guid.Empty
                ? ""
                : courseView.UserGroupName;

            // The collection receives the shared renaming flag, the change source, both process
            // states and the open and rename delegates, so it can act on these itself.
            this._noteViewModels = new NoteViewModelCollection(
                safeCommandFactory,
                this._changedEventSource,
                this.LoadingState,
                processState,
                userSession,
                courseView.LocalCourseId,
                _isRenaming,
                _currentNoteProxy,
                openAction,
                renameNoteAsync);

            // Every command is created with the same processState.
            this.CreateNoteCommand = safeCommandFactory.FromAsyncHandler(
                processState,
                this.CreateNoteAsync);

            this.BeginDeleteNoteCommand = safeCommandFactory.FromSyncHandler(
                processState,
                this.BeginDeleteNote);

            this.DeleteNoteCommand = safeCommandFactory.FromAsyncHandler<CompatListViewItem>(
                processState,
                this.DeleteNoteAsync);

            this.BeginCopyNoteCommand = safeCommandFactory.FromSyncHandler(
                processState,
                this.BeginCopyNote);

            // The only command with a CanExecute condition; it evaluates CanCopy.
            this._copyNotesCommand = safeCommandFactory.FromAsyncHandler(
                processState,
                this.CopySelectionNotesAsync,
                () => this.CanCopy);

            this.BeginRenameNoteCommand = safeCommandFactory.FromSyncHandler(
                processState,
                this.BeginRenameNote);

            this.EndEditNoteCommand = safeCommandFactory.FromSyncHandler(
                processState,
                this.EndEditNote);
        }

        /// <summary>
        /// Changes reported outside copy mode are ignored, because CanCopy is false then whatever
        /// the selection is.
        /// </summary>
        void _changedEventSource_Changed(object sender, EventArgs e)
        {
            if (_isCopying)
            {
                _copyNotesCommand.RaiseCanExecuteChanged();
            }
        }

        private Task CreateNoteAsync()
        {
            return this._createNoteFunc(this.CourseView.LocalCourseId);
        }

        public bool IsRenaming
        {
            get
            {
                return this._isRenaming.Value;
            }
            private set
            {
                if (this._isRenaming.Value == value)
                {
                    return;
                }

                // The renaming flag is a shared BooleanViewModel that the note collection also
                // receives. Change notifications are raised here only when the value differs, and
                // IsEditing is raised together with it.
                this._isRenaming.Value = value;
                this.OnPropertyChanged("IsRenaming");
                this.OnPropertyChanged("IsEditing");
            }
        }

        public bool IsDeleting
        {
            get
            {
                return this._isDeleting;
            }
            private set
            {
                // SetProperty returns false when the value does not change, so IsEditing is then
                // not raised again.
                if (!this.SetProperty(ref this._isDeleting, value))
                {
                    return;
                }

                this.OnPropertyChanged("IsEditing");
            }
        }

        public bool IsCopying
        {
            get
            {
                return this._isCopying;
            }
            private set
            {
                if (!this.SetProperty(ref this._isCopying, value))
                {
                    return;
                }

                this.OnPropertyChanged("IsEditing");
                // CanCopy reads _isCopying, so the copy command must be rechecked each time this
                // flag changes.
                this._copyNotesCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsEditing
        {
            get
            {
                // Has no backing field; the setters of its three parts raise its change
                // notification.
                return this.IsCopying || this.IsRenaming || this.IsDeleting;
            }
        }

        public string Title { get; }

        public string Subtitle { get; }

        public ObservableCollection<INoteViewModel> Notes
        {
            get
            {
                return this._noteViewModels;
            }
        }

        private async Task DeleteNoteAsync(
            CompatListViewItem viewItem)
        {
            // Content that is not a note view model ends the method before the try block, so that
            // item's selection is left as it is.
            var noteEntry = viewItem.Content as INoteViewModel;

            if (noteEntry == null)
            {
                return;
            }

            try
            {
                var noteButtons = new List<ResourceDialogCommand>();

                noteButtons.Add(new ResourceDialogCommand
                {
                    Id = false,
                    Label = new ResourceStringResolver("Code_Cancel"),
                    CommandType = DialogCommandType.Cancel
                });

                noteButtons.Add(new ResourceDialogCommand
                {
                    Id = true,
                    Label = new ResourceStringResolver("Code_Delete")
                });

                var dialogResult = await this._messageDialogService
                    .ShowResourceAsync(
                        new ResourceStringResolver("Code_ConfirmDeleteNote"),
                        noteButtons);

                // A null result, such as a dialog closed without a button, counts as false; only
                // the Delete button carries Id true.
                if (!(bool)(dialogResult ?? false))
                {
                    return;
                }

                // The proxy is told before the session deletes the note, and the entry leaves the
                // collection only after both calls succeed.
                using (this._showProgressState.BeginProcessing())
                {
                    await this._currentNoteProxy.OnNotifyNoteDeletedAsync(noteEntry.Id);

                    await this._userSession.DeleteNoteAsync(
                        noteEntry.Id,
                        CancellationToken.None);

                    this._noteViewModels.Remove(noteEntry);
                }
            }
            finally
            {
                // Runs after cancel, success or an exception, so the entry is never left selected.
                noteEntry.IsSelected = false;
            }
        }

        private async Task CopySelectionNotesAsync()
        {
            // Holds the ids of the selected notes, not of courses.
            var courseIdList = this._noteViewModels.Where(entry => entry.IsSelected).Select(entry => entry.Id).ToList();

            // With nothing selected the target dialog is not shown and copy mode stays on.
            if (courseIdList.Count <= 0)
            {
                return;
            }

            var courseTargetResult = await this._queryCopyTargetAsync();

            // On cancel, copy mode and the selection stay as they are so the user can try again.
            if (courseTargetResult.IsCancelled)
            {
                return;
            }

            using (_showProgressState.BeginProcessing())
            {
                // The proxy is prepared with the note ids before the session copies them.
                await this._currentNoteProxy.PrepareCopyAsync(courseIdList);

                // When the target is the current course a localized suffix is passed, so copies
                // can be told apart from their originals; for another course the suffix is null.
                await this._userSession.CopyNotesAsync(
                    courseIdList,
                    courseTargetResult.Data.LocalCourseId,
                    this.CourseView.LocalCourseId == courseTargetResult.Data.LocalCourseId ? _resourceLoader.GetString("Code_DuplicatedNoteSuffix") : null,
                    CancellationToken.None,
                    new Progress<double>());
            }

            // Editing ends before the refresh; the refresh has an effect only when the target is
            // this course, because RefreshAsync checks the id.
            this.EndEditNote();
            await this.RefreshAsync(courseTargetResult.Data.LocalCourseId);
        }

        public async Task RefreshAsync(Guid courseId)
        {
            // Refresh requests for any other course id are ignored, so callers can pass any course
            // that changed.
            if (this.CourseView.LocalCourseId != courseId)
            {
                return;
            }

            await this._noteViewModels.RefreshAsync();
        }

        private void BeginCopyNote()
        {
            // Multi-select checkboxes let several notes be picked as copy sources.
            this.ViewMode.Mode = CompatListViewMode.MultiSelectCheckLeft;
            this.IsCopying = true;
        }

        private void BeginRenameNote()
        {
            this.IsRenaming = true;
        }

        private void BeginDeleteNote()
        {
            // Each item gets its own delete action, which runs DeleteNoteCommand for one item.
            this.ViewMode.Mode = CompatListViewMode.SingleSelectDelete;
            this.IsDeleting = true;
        }

        public void EndEditNote()
        {
            // Clears all three flags; each setter raises notifications only if its flag was set.
            this.ViewMode.Mode = CompatListViewMode.ItemClick;
            this.IsRenaming = false;
            this.IsDeleting = false;
            this.IsCopying = false;
        }

        public ICommand CreateNoteCommand { get; }
        public ICommand BeginRenameNoteCommand { get; }
        public ICommand BeginCopyNoteCommand { get; }
        public ICommand CopyNotesCommand
        {
            get
            {
                return this._copyNotesCommand;
            }
        }
        public ICommand BeginDeleteNoteCommand { get; }
        public ICommand DeleteNoteCommand { get; }
        public ICommand EndEditNoteCommand { get; }

        public ProcessState LoadingState { get; }

        private bool CanCopy
        {
            get
            {
                // Outside copy mode this stays false even when notes are selected.
                if (!_isCopying)
                {
                    return false;
                }

                return this._noteViewModels.Any(entry => entry.IsSelected);
            }
        }

        public LocalCourseView CourseView { get; }

        public async Task DisposeAsync()
        {
            // Unsubscribed before the collection is disposed, so no copy-command recheck runs
            // during disposal.
            this._changedEventSource.Changed -= _changedEventSource_Changed;

            await this._noteViewModels.DisposeAsync();
        }
    }
}
