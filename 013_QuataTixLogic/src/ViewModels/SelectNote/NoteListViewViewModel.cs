/*
 * Manages the list of notes for one course: it exposes a title and subtitle taken from the course,
 * a NoteCollection of note view models, and commands to create, rename, delete and copy notes.
 * Deleting and copying work in two steps. A Begin command turns on selection plus a mode flag, the
 * user picks notes, and then the execute command acts on the selected entries and calls
 * EndEditNote to clear every mode. The NoteCollection shares the ChangedEventSource with this
 * class, and each Changed event re-evaluates whether the delete or copy command can run while its
 * mode is active. Dispose detaches that handler and disposes the collection.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Commands;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.SelectNote.Note;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Core;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public sealed class NoteListViewViewModel : BindableBase, INoteListViewViewModel, IDisposable
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IUserSession _userSession;
        private readonly LocalCourseView _courseView;
        private readonly ICurrentNoteProxy _currentNoteProxy;
        private readonly Func<Guid, Task> _createNoteFunc;
        private readonly Func<Task<DialogResult<LocalCourseView>>> _queryCopyTargetAsync;
        private readonly CancellationToken _cancellationToken;
        private readonly string _title;
        private readonly string _subtitle;
        private readonly NoteCollection _notes;
        private readonly BooleanViewModel _isSelecting;
        private readonly BooleanViewModel _isRenaming;
        private readonly ProcessState _loadingState;
        private readonly ChangedEventSource _changedEventSource;
        private bool _isDeleting;
        private bool _isCopying;

        public NoteListViewViewModel(CoreDispatcher coreDispatcher, IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, ProcessState processState, IUserSession userSession, LocalCourseView courseView, ICurrentNoteProxy currentNoteProxy, Action<Guid> openAction, Func<Guid, Task> createNoteFunc, Func<LocalNote, Task<DialogResult<LocalNote>>> renameNoteAsync, Func<Task<DialogResult<LocalCourseView>>> queryCopyTargetAsync, CancellationToken cancellationToken)
        {
            _resourceLoader = resourceLoader;
            _messageDialogService = messageDialogService;
            _userSession = userSession;
            _courseView = courseView;
            _currentNoteProxy = currentNoteProxy;
            _createNoteFunc = createNoteFunc;
            _queryCopyTargetAsync = queryCopyTargetAsync;
            _cancellationToken = cancellationToken;
            _isSelecting = new BooleanViewModel();
            _isRenaming = new BooleanViewModel();
            _loadingState = new ProcessState();

            // The same source is handed to the NoteCollection below, and its Changed event drives
            // CanExecute re-evaluation in _changedEventSource_Changed.
            _changedEventSource = new ChangedEventSource(coreDispatcher);
            _changedEventSource.Changed += _changedEventSource_Changed;

            // A course with an empty subject id is titled with the localized free-course string
            // instead of a subject name, and a course with an empty user group id gets an empty
            // subtitle.
            _title = courseView.LocalSubjectId == Guid.Empty ? resourceLoader.GetString("Code_FreeCourse") : courseView.SubjectName;
            _subtitle = courseView.LocalUserGroupId == Guid.Empty ? "" : courseView.UserGroupName;
            // The collection gets its own LoadingState and the shared processState, together with
            // the same selecting and renaming flags this class exposes, so both sides see one edit
            // state.
            _notes = new NoteCollection(safeCommandFactory, _changedEventSource, LoadingState, processState, userSession, courseView.LocalCourseId, _isSelecting, _isRenaming, _currentNoteProxy, openAction, renameNoteAsync);

            CreateNoteCommand = safeCommandFactory.FromAsyncHandler(processState, CreateNoteAsync);
            BeginDeleteNoteCommand = safeCommandFactory.FromSyncHandler(processState, BeginDeleteNote);
            // Delete and copy carry a CanExecute predicate, while the other commands built here
            // have none passed.
            DeleteNotesCommand = safeCommandFactory.FromAsyncHandler(processState, DeleteSelectionNotesAsync, () => CanDelete);
            BeginCopyNoteCommand = safeCommandFactory.FromSyncHandler(processState, BeginCopyNote);
            CopyNotesCommand = safeCommandFactory.FromAsyncHandler(processState, CopySelectionNotesAsync, () => CanCopy);
            BeginRenameNoteCommand = safeCommandFactory.FromSyncHandler(processState, BeginRenameNote);
            EndEditNoteCommand = safeCommandFactory.FromSyncHandler(processState, EndEditNote);
        }

        /// <summary>
        /// Only the command whose mode is on is told to re-check CanExecute, so a change during
        /// delete mode refreshes the delete command and leaves copy alone.
        /// </summary>
        private void _changedEventSource_Changed(object sender, EventArgs e)
        {
            if (_isDeleting)
            {
                DeleteNotesCommand.RaiseCanExecuteChanged();
            }
            if (_isCopying)
            {
                CopyNotesCommand.RaiseCanExecuteChanged();
            }
        }

        private Task CreateNoteAsync()
        {
            return _createNoteFunc(_courseView.LocalCourseId);
        }

        public BooleanViewModel IsSelecting => _isSelecting;

        public BooleanViewModel IsRenaming => _isRenaming;

        public bool IsDeleting
        {
            get { return _isDeleting; }
            private set
            {
                // SetProperty returns true only when the value really changes, and only then is
                // the command told to re-read CanDelete, which depends on _isDeleting.
                if (SetProperty(ref _isDeleting, value))
                {
                    DeleteNotesCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool IsCopying
        {
            get { return _isCopying; }
            private set
            {
                if (SetProperty(ref _isCopying, value))
                {
                    CopyNotesCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string Title => _title;

        public string Subtitle => _subtitle;

        public ObservableCollection<INoteViewModel> Notes => _notes;

        private async Task DeleteNoteAsync(INoteViewModel noteViewModel)
        {
            // The session delete runs before the entry is removed, so if it throws, the note stays
            // in the list.
            await _userSession.DeleteNoteAsync(noteViewModel.Id, _cancellationToken);
            _notes.Remove(noteViewModel);
        }

        private async Task DeleteSelectionNotesAsync()
        {
            // The Cancel button carries Id false and the Delete button carries Id true, and the
            // dialog result is the Id of the chosen button.
            var result = await _messageDialogService.ShowResourceAsync(
                new ResourceIdParameters("Code_ConfirmDeleteNote"),
                new List<ResourceDialogCommand>
                {
                    new ResourceDialogCommand
                    {
                        Id = false,
                        LabelIdParameters = new ResourceIdParameters("Code_Cancel"),
                        CommandType = DialogCommandType.Cancel,
                    },
                    new ResourceDialogCommand
                    {
                        Id = true,
                        LabelIdParameters = new ResourceIdParameters("Code_Delete"),
                    },
                });
            // Any result other than a boxed true, for example a cancel, leaves the selection and
            // delete mode as they were.
            if (result is bool && (bool)result)
            {
                // The selection is copied to a list first because DeleteNoteAsync removes items
                // from _notes, and enumerating the live collection while removing would fail.
                var deleteNotes = _notes.Where(entry => entry.IsSelected).ToList();
                foreach (var noteViewModel in deleteNotes)
                {
                    // Notes are handled one at a time, and the proxy hears of each deletion before
                    // it happens. If one delete throws, the loop stops and EndEditNote is not
                    // reached.
                    _currentNoteProxy.OnNotifyDeleted(noteViewModel.Id);
                    await DeleteNoteAsync(noteViewModel);
                }
                EndEditNote();
            }
        }

        private async Task CopySelectionNotesAsync()
        {
            var noteIds = _notes.Where(entry => entry.IsSelected).Select(entry => entry.Id).ToList();
            // With nothing selected, nothing happens and copy mode stays on.
            if (0 < noteIds.Count)
            {
                // A DialogAbortedException from any awaited step below is swallowed, so the notes
                // stay selected and copy mode stays on.
                try
                {
                    var result = await _queryCopyTargetAsync();
                    if (!result.IsCancelled)
                    {
                        await _currentNoteProxy.PrepareCopyAsync(noteIds);
                        // The duplicate suffix is used only when the target is this same course.
                        // For example, copying within this course passes the localized suffix, and
                        // copying to another course passes null. The progress object is never
                        // observed.
                        await _userSession.CopyNotesAsync(noteIds, result.Data.LocalCourseId, _courseView.LocalCourseId == result.Data.LocalCourseId ? _resourceLoader.GetString("Code_DuplicatedNoteSuffix") : null, _cancellationToken, new Progress<double>());
                        EndEditNote();
                        // RefreshAsync reloads only when the target is this course, so copies made
                        // into another course leave this list unchanged.
                        await RefreshAsync(result.Data.LocalCourseId);
                    }
                }
                catch (DialogAbortedException)
                {
                }
            }
        }

        /// <summary>
        /// Ids of other courses are ignored, which lets callers pass any course id after a change.
        /// </summary>
        public async Task RefreshAsync(Guid courseId)
        {
            if (_courseView.LocalCourseId == courseId)
            {
                await _notes.RefreshAsync();
            }
        }

        private void BeginCopyNote()
        {
            IsSelecting.Value = true;
            IsCopying = true;
        }

        /// <summary>
        /// Renaming turns on neither selection nor a delete or copy mode.
        /// </summary>
        private void BeginRenameNote()
        {
            IsRenaming.Value = true;
        }

        private void BeginDeleteNote()
        {
            IsSelecting.Value = true;
            IsDeleting = true;
        }

        /// <summary>
        /// All four flags are reset, and the IsDeleting and IsCopying setters raise
        /// CanExecuteChanged when those values change.
        /// </summary>
        public void EndEditNote()
        {
            IsSelecting.Value = false;
            IsRenaming.Value = false;
            IsDeleting = false;
            IsCopying = false;
        }

        public ICommand CreateNoteCommand { get; private set; }

        public ICommand BeginRenameNoteCommand { get; private set; }

        public ICommand BeginDeleteNoteCommand { get; private set; }

        public ICommand BeginCopyNoteCommand { get; private set; }

        public ICommand EndEditNoteCommand { get; private set; }

        public IAsyncCommand DeleteNotesCommand { get; private set; }

        public IAsyncCommand CopyNotesCommand { get; private set; }

        public ProcessState LoadingState => _loadingState;

        /// <summary>
        /// Outside delete mode this is false, and inside it at least one note must be selected, so
        /// an empty selection keeps the delete command disabled.
        /// </summary>
        private bool CanDelete
        {
            get
            {
                if (_isDeleting == false)
                {
                    return false;
                }

                return _notes.Any(entry => entry.IsSelected);
            }
        }

        /// <summary>
        /// This mirrors CanDelete, but is gated on copy mode.
        /// </summary>
        private bool CanCopy
        {
            get
            {
                if (_isCopying == false)
                {
                    return false;
                }

                return _notes.Any(entry => entry.IsSelected);
            }
        }

        /// <summary>
        /// Detaching from the event source stops further CanExecute updates from this instance
        /// before the collection is disposed.
        /// </summary>
        public void Dispose()
        {
            _changedEventSource.Changed -= _changedEventSource_Changed;
            _notes.Dispose();
        }
    }
}
