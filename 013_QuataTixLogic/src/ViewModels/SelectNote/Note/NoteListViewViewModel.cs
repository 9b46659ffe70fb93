/*
 * Backs the note list of one course: it takes its title and subtitle from the course view, keeps
 * the notes in a collection of note view models and runs an edit mode (rename, delete or copy)
 * over them. Each Begin command turns one mode on, copy and delete also turn on selection, and the
 * Delete and Copy commands act on the selected entries. Once a delete or copy finishes,
 * EndEditNote clears every flag. The collection gets the shared selection and rename flags and a
 * ChangedEventSource whose Changed event makes the active command check again whether it can run.
 * DisposeAsync unhooks that handler and then disposes the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.School;
using DravoNia.Foundation;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.ViewModels.SelectNote.Note
{
    public sealed class NoteListViewViewModel : BindableBase, INoteListViewViewModel, IAsyncDisposable {
        private readonly IResourceLoader _resourceLoader;
        private readonly IMessageDialogService _messageDialogService;
        private readonly ProcessState _showProgressState;
        private readonly IUserSession _userSession;
        private readonly ICurrentNoteProxy _currentNoteProxy;
        /// <summary>
        /// Called with CourseView.LocalCourseId each time CreateNoteCommand runs.
        /// </summary>
        private readonly Func<Guid, Task> _createNoteFunc;
        /// <summary>
        /// Asks the user for a destination course; a cancelled result stops the copy before
        /// anything is changed.
        /// </summary>
        private readonly Func<Task<DialogResult<LocalCourseView>>> _queryCopyTargetAsync;
        private readonly NoteViewModelCollection _noteViewModels;
        /// <summary>
        /// This flag and the rename flag are handed to the collection, so the note entries and this
        /// view model share the same instances.
        /// </summary>
        private readonly BooleanViewModel _isSelecting = new BooleanViewModel();
        private readonly BooleanViewModel _isRenaming = new BooleanViewModel();
        /// <summary>
        /// Handed to the collection; when it raises Changed, the handler below re-queries the
        /// delete or copy command.
        /// </summary>
        private readonly ChangedEventSource _changedEventSource;
        /// <summary>
        /// These backing fields are read directly by CanDelete, CanCopy and the Changed handler.
        /// </summary>
        private bool _isDeleting;
        private bool _isCopying;

        public NoteListViewViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory,
            IMessageDialogService messageDialogService,
            ProcessState processState, ProcessState showProgressState, IUserSession userSession,
            LocalCourseView courseView, ICurrentNoteProxy currentNoteProxy,
            Action<Guid> openAction, Func<Guid, Task> createNoteFunc,
            Func<LocalNote, Task<DialogResult<LocalNote>>> renameNoteAsync,
            Func<Task<DialogResult<LocalCourseView>>> queryCopyTargetAsync) {
            _resourceLoader = resourceLoader;
            _messageDialogService = messageDialogService;
            _showProgressState = showProgressState;
            _userSession = userSession;
            CourseView = courseView;
            _currentNoteProxy = currentNoteProxy;
            _createNoteFunc = createNoteFunc;
            _queryCopyTargetAsync = queryCopyTargetAsync;

            // Made here rather than injected; the collection gets it and it is also exposed as
            // LoadingState.
            LoadingState = new ProcessState();

            _changedEventSource = new ChangedEventSource();
            _changedEventSource.Changed += _changedEventSource_Changed;

            // An empty subject id marks a free course: with LocalSubjectId == Guid.Empty the title
            // is the localized "Code_FreeCourse" string, not SubjectName.
            Title = courseView.LocalSubjectId==Guid.Empty ? resourceLoader.GetString("Code_FreeCourse") : courseView.SubjectName;
            // With no user group, the subtitle is an empty string rather than a group name.
            Subtitle = courseView.LocalUserGroupId == Guid.Empty ? "" : courseView.UserGroupName;

            _noteViewModels = new NoteViewModelCollection(safeCommandFactory, _changedEventSource,
                LoadingState, processState, userSession, courseView.LocalCourseId, _isSelecting, _isRenaming,
                _currentNoteProxy, openAction, renameNoteAsync);

            CreateNoteCommand = safeCommandFactory.FromAsyncHandler(
                processState, CreateNoteAsync);
            
            // The Begin and EndEdit commands only switch modes; only Delete and Copy have
            // can-execute predicates.
            BeginDeleteNoteCommand = safeCommandFactory.FromSyncHandler(processState, BeginDeleteNote);
            
            // Runs only in delete mode with at least one note selected (see CanDelete).
            DeleteNotesCommand = safeCommandFactory.FromAsyncHandler(processState,
                DeleteSelectionNotesAsync, () => CanDelete);

            BeginCopyNoteCommand = safeCommandFactory.FromSyncHandler(processState, BeginCopyNote);
            
            CopyNotesCommand = safeCommandFactory.FromAsyncHandler(processState,
                CopySelectionNotesAsync, () => CanCopy);

            BeginRenameNoteCommand = safeCommandFactory.FromSyncHandler(processState, BeginRenameNote);

            EndEditNoteCommand = safeCommandFactory.FromSyncHandler(processState, EndEditNote);
        }
        /// <summary>
        /// Only the command for the active mode is re-queried, so a Changed event outside delete or
        /// copy mode raises nothing.
        /// </summary>
        private void _changedEventSource_Changed(object sender, EventArgs e) {
            if (_isDeleting) DeleteNotesCommand.RaiseCanExecuteChanged();
            if (_isCopying) CopyNotesCommand.RaiseCanExecuteChanged();
        }
        private Task CreateNoteAsync() {
            return _createNoteFunc(CourseView.LocalCourseId);
        }
        public BooleanViewModel IsSelecting {
            get { return _isSelecting; }
        }

        /// <summary>
        /// The value lives in the shared BooleanViewModel, not a field; because IsEditing is
        /// derived, it is announced as well.
        /// </summary>
        public bool IsRenaming {
            get { return _isRenaming.Value; }
            private set {
                if (_isRenaming.Value != value) {
                    _isRenaming.Value = value;
                    OnPropertyChanged(nameof(IsRenaming));
                    OnPropertyChanged(nameof(IsEditing));
                }
            }
        }

        public bool IsDeleting {
            get { return _isDeleting; }
            private set {
                // SetProperty returns true only when the value actually changed, so IsEditing is
                // announced and the command re-queried only on a real change.
                if (SetProperty(ref _isDeleting, value)) {
                    OnPropertyChanged(nameof(IsEditing));
                    DeleteNotesCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsCopying {
            get { return _isCopying; }
            private set {
                if (SetProperty(ref _isCopying, value)) {
                    OnPropertyChanged(nameof(IsEditing));
                    CopyNotesCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// True while any of the three modes is on; IsSelecting is not part of it.
        /// </summary>
        public bool IsEditing {
            get { return IsCopying || IsRenaming || IsDeleting; }
        }

        public string Title {
            get;
        }

        public string Subtitle {
            get;
        }

        public System.Collections.ObjectModel.ObservableCollection<INoteViewModel> Notes {
            get { return _noteViewModels; }
        }

        /// <summary>
        /// The entry leaves the collection only after the session delete has completed; if that
        /// call throws, the entry stays.
        /// </summary>
        private async Task DeleteNoteAsync(INoteViewModel noteViewModel) {
            await _userSession.DeleteNoteAsync(noteViewModel.Id, CancellationToken.None);
            _noteViewModels.Remove(noteViewModel);
        }
        private async Task DeleteSelectionNotesAsync() {
            // The dialog result carries the Id of the button pressed: false for Cancel, true for
            // Delete. A null result is treated as no.
            var result = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmDeleteNote"),
                new List<ResourceDialogCommand> {
                    new ResourceDialogCommand {
                        Id = false,
                        Label = new ResourceStringResolver("Code_Cancel"),
                        CommandType = DialogCommandType.Cancel
                    },
                    new ResourceDialogCommand {
                        Id = true,
                        Label = new ResourceStringResolver("Code_Delete")
                    }
                });
            if (result != null && (bool)result)
            {
                // ToList takes a snapshot because DeleteNoteAsync removes items from the
                // collection that is being filtered.
                var entries = _noteViewModels.Where(entry => entry.IsSelected).ToList();
                // One progress scope covers the whole batch, and disposing it ends the scope even
                // if a delete throws.
                using (_showProgressState.BeginProcessing()) {
                    foreach (var notes in entries) {
                        // The proxy is told about each note before that note is deleted from the
                        // session.
                        await _currentNoteProxy.OnNotifyNoteDeletedAsync(notes.Id);
                        await DeleteNoteAsync(notes);
                    }
                }
                // Reached only after a confirmed, completed batch; cancelling the dialog leaves
                // delete mode and the selection as they were.
                EndEditNote();
            }
        }

        private async Task CopySelectionNotesAsync() {
            // With nothing selected, no dialog opens and the mode stays active.
            var guids = _noteViewModels.Where(entry => entry.IsSelected).Select(entry => entry.Id).ToList();
            if (guids.Count > 0) {
                var destCourseResult = await _queryCopyTargetAsync();
                if (!destCourseResult.IsCancelled) {
                    using (_showProgressState.BeginProcessing()) {
                        await _currentNoteProxy.PrepareCopyAsync(guids);

                        // The suffix is passed only when the copy goes into the same course. For
                        // example, copying within this course passes the
                        // "Code_DuplicatedNoteSuffix" string, while copying into another course
                        // passes null. The Progress<double> has no handler, so progress is not
                        // observed here.
                        await _userSession.CopyNotesAsync(guids, destCourseResult.Data.LocalCourseId,
                            CourseView.LocalCourseId == destCourseResult.Data.LocalCourseId
                                ? _resourceLoader.GetString("Code_DuplicatedNoteSuffix") : null,
                            CancellationToken.None, new Progress<double>());
                    }
                    EndEditNote();
                    // This only reloads the list when the destination is this course; see
                    // RefreshAsync.
                    await RefreshAsync(destCourseResult.Data.LocalCourseId);
                }
            }
        }

        /// <summary>
        /// Reloads only when courseId matches this list's course; any other id is ignored.
        /// </summary>
        public async Task RefreshAsync(Guid courseId) {
            if (this.CourseView.LocalCourseId == courseId) await _noteViewModels.RefreshAsync();
        }
        /// <summary>
        /// Copy and delete turn on selection, but rename does not.
        /// </summary>
        private void BeginCopyNote() {
            IsSelecting.Value = true;
            IsCopying = true;
        }

        private void BeginRenameNote() {
            IsRenaming = true;
        }

        private void BeginDeleteNote() {
            IsSelecting.Value = true;
            IsDeleting = true;
        }

        /// <summary>
        /// Clears every mode; each setter raises notifications only for flags that were actually
        /// set.
        /// </summary>
        public void EndEditNote() {
            IsSelecting.Value = false;
            IsRenaming = false;
            IsDeleting = false;
            IsCopying = false;
        }

        public ICommand CreateNoteCommand {
            get;
        } 

        public ICommand BeginRenameNoteCommand {
            get;
        }

        public ICommand BeginDeleteNoteCommand {
            get;
        }

        public ICommand BeginCopyNoteCommand {
            get;
        }

        public ICommand EndEditNoteCommand {
            get;
        }

        public IAsyncCommand DeleteNotesCommand {
            get;
        }

        public IAsyncCommand CopyNotesCommand {
            get;
        }

        public ProcessState LoadingState {
            get;
        }

        /// <summary>
        /// Reads the field directly, so this holds only while delete mode is on, and it scans the
        /// whole collection each time it is evaluated.
        /// </summary>
        private bool CanDelete {
            get {
                return _isDeleting && _noteViewModels.Any(entry => entry.IsSelected);
            }
        }

        private bool CanCopy {
            get {
                return _isCopying && _noteViewModels.Any(entry => entry.IsSelected);
            }
        }
        
        public LocalCourseView CourseView { get; }

        /// <summary>
        /// Unhooks this view model from the shared event source, then awaits the collection's own
        /// disposal.
        /// </summary>
        public async Task DisposeAsync() {
            _changedEventSource.Changed -= _changedEventSource_Changed;
            await _noteViewModels.DisposeAsync();
        }
    }
}
