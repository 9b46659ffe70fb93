/*
 * Runs a dialog in which the user browses current and archived courses and their notes, and
 * returns the Guid of the note to open. Each Show...Async method builds a page view model, places
 * it into one of two slots with SetContentAsync, adopts the page's LoadingState, and then sets
 * Index, whose setter raises the notifications computed from it. The pages receive callbacks such
 * as ShowOwnCourseNotesAsync, OpenNote and CreateNoteAsync, so navigation and note actions flow
 * back into this class. Going back does not pop a stack: GoBackAsync builds a fresh parent page,
 * reading a year from the page in front when the parent needs one. Four child dialogs, for text
 * input, course selection, course adding and group joining, are owned here and aborted along with
 * this dialog.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services;
using QuataTix.Services.Remote;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.SelectNote.Course;
using QuataTix.ViewModels.SelectNote.Note;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;

namespace QuataTix.ViewModels.SelectNote
{
    /// <summary>
    /// The Guid result is the note id passed to Submit by OpenNote.
    /// </summary>
    public sealed class SelectNoteDialogViewModel : DialogSource<Guid>, ISelectNoteDialogViewModel
    {
        /// <summary>
        /// The pages form a tree. The own course list is the root at depth 1. Below it sit own
        /// course notes, the other course list and the archive year list. The archive branch runs
        /// from the year list to archived own courses, and then to either their notes or to
        /// archived other courses and their notes.
        /// </summary>
        private enum PageIndex
        {
            OwnCourseList,
            OwnCourseNoteList,
            OtherCourseList,
            OtherCourseNoteList,
            ArchiveYearList,
            ArchiveOwnCourseList,
            ArchiveOwnCourseNoteList,
            ArchiveOtherCourseList,
            ArchiveOtherCourseNoteList
        }

        private readonly AddCourseDialogViewModel _addCourseDialogViewModel;
        /// <summary>
        /// Slot 0 (Content1) holds the page of odd depth and slot 1 (Content2) holds the page of
        /// even depth, so the page being left stays in the other slot while the new one is placed.
        /// </summary>
        private readonly object[] _doubleBufferedContents;
        private readonly JoinUserGroupDialogViewModel _joinUserGroupDialogViewModel;
        private readonly IMessageDialogService _messageDialogService;
        private readonly QueryTextDialogViewModel _queryTextDialogViewModel;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly SelectCourseDialogViewModel _selectCourseDialogViewModel;
        private readonly IViewSwitch _viewSwitch;
        /// <summary>
        /// The setter moves the Closed subscription from the old proxy to the new one.
        /// </summary>
        private ICurrentNoteProxy _currentNote;
        /// <summary>
        /// Its default value is OwnCourseList, the root page, so CanGoBack starts out false.
        /// </summary>
        private PageIndex _index;
        private ProcessState _loadingState;
        /// <summary>
        /// Assigned at the start of each ShowDialog... call and cleared on release; the page
        /// builders and note actions read it and assume it is set.
        /// </summary>
        private IUserSession _userSession;

        public SelectNoteDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory,
            IMessageDialogService messageDialogService, INetworkStatusMonitor networkStatusMonitor,
            IViewSwitch viewSwitch, DialogViewModel howToAddUserGroupMemberDialogViewModel,
            BooleanViewModel appealAttendanceListButton)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _messageDialogService = messageDialogService;
            _viewSwitch = viewSwitch;
            // The child dialogs are built here from the injected services, so they share them with
            // this dialog; the last two constructor parameters are used only by the add-course
            // dialog.
            _queryTextDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory);
            _selectCourseDialogViewModel = new SelectCourseDialogViewModel(resourceLoader, safeCommandFactory,
                messageDialogService, viewSwitch);
            _addCourseDialogViewModel = new AddCourseDialogViewModel(resourceLoader, safeCommandFactory,
                messageDialogService, networkStatusMonitor,
                howToAddUserGroupMemberDialogViewModel, appealAttendanceListButton);
            _joinUserGroupDialogViewModel = new JoinUserGroupDialogViewModel(safeCommandFactory, messageDialogService,
                resourceLoader);
            // This one ProcessState is handed to every page and to both commands, so they share a
            // single processing state.
            ProcessState = new ProcessState();
            LoadingState = new ProcessState();
            _doubleBufferedContents = new object[2];

            // The can-execute predicates are re-queried through RaiseCanExecuteChanged, from the
            // Index setter for GoBack and from _currentNote_Closed for Cancel.
            GoBackCommand = safeCommandFactory.FromAsyncHandler(ProcessState, GoBackAsync, () => CanGoBack);
            CancelCommand = safeCommandFactory.FromSyncHandler(ProcessState, Cancel, () => CanCancel);
        }

        private PageIndex Index
        {
            get { return _index; }
            set
            {
                // Setting the same page again raises nothing here; content changes are still
                // announced by SetContentAsync.
                if (_index == value)
                    return;

                _index = value;
                // StackDepth, CanEdit and CanGoBack are all computed from Index, so each is
                // announced when it changes.
                OnPropertyChanged("StackDepth");
                OnPropertyChanged("CanEdit");
                OnPropertyChanged("CanGoBack");
                GoBackCommand.RaiseCanExecuteChanged();
            }
        }

        private object FrontContent
        {
            get
            {
                // Picks the slot for the current Index depth, for example depth 3 gives slot 0.
                // Between SetContentAsync and the Index update, it still returns the page being
                // left when the two depths differ in parity.
                var bufferIndex = GetBufferIndex(StackDepth);
                return _doubleBufferedContents[bufferIndex];
            }
        }

        private ICurrentNoteProxy CurrentNote
        {
            get { return _currentNote; }
            set
            {
                // The old value is kept so its Closed handler can be removed after SetProperty
                // overwrites the field.
                var oldValue = _currentNote;
                if (SetProperty(ref _currentNote, value))
                {
                    if (oldValue != null)
                        oldValue.Closed -= _currentNote_Closed;
                    if (_currentNote != null)
                        _currentNote.Closed += _currentNote_Closed;
                    // CanCancel reads CurrentNote, so it is announced whenever the proxy is
                    // replaced.
                    OnPropertyChanged("CanCancel");
                }
            }
        }

        public ProcessState LoadingState
        {
            get { return _loadingState; }
            // Each navigation replaces this with the shown page's own LoadingState, and release
            // resets it to a fresh ProcessState.
            private set { SetProperty(ref _loadingState, value); }
        }

        public ProcessState ProcessState { get; }

        public int StackDepth
        {
            // Ranges from 1 for the own course list to 5 for archived other course notes.
            get { return PageIndexToStackDepth(Index); }
        }

        public object Content1
        {
            get { return _doubleBufferedContents[0]; }
        }

        public object Content2
        {
            get { return _doubleBufferedContents[1]; }
        }

        public bool CanGoBack
        {
            // Only the root page has no parent, and GoBackAsync has no case for it.
            get { return Index != PageIndex.OwnCourseList; }
        }

        public IAsyncCommand GoBackCommand { get; }

        public bool CanCancel
        {
            // False after release, because CurrentNote is then null.
            get { return CurrentNote != null && CurrentNote.IsOpened; }
        }

        public ISyncCommand CancelCommand { get; }

        public bool CanEdit
        {
            get
            {
                try
                {
                    // Because of short-circuit evaluation, the user's role is read only on the own
                    // course list, and only a Teacher may edit there. All four note list pages
                    // allow editing regardless of role.
                    return (Index == PageIndex.OwnCourseList &&
                            _userSession.SignedInUser.PersonalUser.Role == QuataTix.Models.Remote.Role.Teacher) ||
                           Index == PageIndex.OwnCourseNoteList ||
                           Index == PageIndex.OtherCourseNoteList || Index == PageIndex.ArchiveOwnCourseNoteList ||
                           Index == PageIndex.ArchiveOtherCourseNoteList;
                }
                catch (Exception ex)
                {
                    // For example, when _userSession is null after release, reading SignedInUser
                    // throws; the error is logged and editing is reported as unavailable.
                    Log.Error(ex);
                    return false;
                }
            }
        }

        public IQueryTextDialogViewModel QueryTextDialogViewModel
        {
            get { return _queryTextDialogViewModel; }
        }

        public IListPageNavigationDialogViewModel SelectCourseDialogViewModel
        {
            get { return _selectCourseDialogViewModel; }
        }

        public IListPageNavigationDialogViewModel AddCourseDialogViewModel
        {
            get { return _addCourseDialogViewModel; }
        }

        public IQueryTextDialogViewModel JoinUserGroupDialogViewModel
        {
            get { return _joinUserGroupDialogViewModel; }
        }

        /// <summary>
        /// ArchiveOtherCourseList is at depth 4 because it opens from ArchiveOwnCourseList at depth
        /// 3. Any unknown value falls back to the root depth of 1.
        /// </summary>
        private static int PageIndexToStackDepth(PageIndex pageIndex)
        {
            switch (pageIndex)
            {
                case PageIndex.OwnCourseList:
                    return 1;
                case PageIndex.OwnCourseNoteList:
                    return 2;
                case PageIndex.OtherCourseList:
                    return 2;
                case PageIndex.OtherCourseNoteList:
                    return 3;
                case PageIndex.ArchiveYearList:
                    return 2;
                case PageIndex.ArchiveOwnCourseList:
                    return 3;
                case PageIndex.ArchiveOwnCourseNoteList:
                    return 4;
                case PageIndex.ArchiveOtherCourseList:
                    return 4;
                case PageIndex.ArchiveOtherCourseNoteList:
                    return 5;
                default:
                    return 1;
            }
        }

        protected override async Task OnReleaseDialogAsync()
        {
            // Dropping the last page's LoadingState keeps the view from binding to a page that is
            // about to be disposed.
            LoadingState = new ProcessState();
            for (var i = 0; i < _doubleBufferedContents.Length; ++i)
            {
                var content = _doubleBufferedContents[i];
                // IAsyncDisposable is checked first, so an object that implements both interfaces
                // is disposed only asynchronously.
                var asyncDisposable = content as IAsyncDisposable;
                if (asyncDisposable != null)
                    await asyncDisposable.DisposeAsync();
                else
                    (content as IDisposable)?.Dispose();
                // Clearing the slot lets a later SetContentAsync find nothing to dispose.
                _doubleBufferedContents[i] = null;
            }
            // Setting CurrentNote to null also unsubscribes the Closed handler from the previous
            // proxy.
            CurrentNote = null;
            _userSession = null;
        }

        protected override async Task OnAbortDialogAsync()
        {
            // Each child is aborted in turn, and each abort finishes before the next one starts.
            await _queryTextDialogViewModel.AbortDialogAsync();
            await _selectCourseDialogViewModel.AbortDialogAsync();
            await _addCourseDialogViewModel.AbortDialogAsync();
            await _joinUserGroupDialogViewModel.AbortDialogAsync();
        }

        public async Task<DialogResult<Guid>> ShowDialogWithCoursesAsync(IUserSession userSession)
        {
            return
                await
                    ShowDialogAsync(async cancelToken =>
                    {
                        // The session and the proxy must be set before any page is built, because
                        // the page constructors take _userSession and _currentNote.
                        _userSession = userSession;
                        // The NotOpened proxy keeps CanCancel false, and it lets OpenNote call
                        // IsCurrentNote without a null check.
                        CurrentNote = CurrentNoteProxy.NotOpened;
                        await ShowOwnCoursesAsync();
                    });
        }

        public async Task<DialogResult<Guid>> ShowDialogWithNotesAsync(IUserSession userSession, Guid localNoteId)
        {
            return
                await
                    ShowDialogAsync(async cancellationToken =>
                    {
                        _userSession = userSession;
                        CurrentNote = CurrentNoteProxy.NotOpened;
                        // Looks up the note by its local id and jumps straight to its course's
                        // note list; GoBackAsync later rebuilds the parent pages that were
                        // skipped.
                        var view = await userSession.GetCourseNoteAsync(localNoteId, cancellationToken);
                        await ShowCourseNotesAsync(view);
                    });
        }

        public async Task<DialogResult<Guid>> ShowDialogWithNotesAsync(IUserSession userSession,
            ICurrentNoteProxy currentNoteProxy)
        {
            return
                await
                    ShowDialogAsync(async cancellationToken =>
                    {
                        _userSession = userSession;
                        CurrentNote = currentNoteProxy;
                        // When no note is open there is nothing to locate, so the dialog starts at
                        // the root.
                        if (!currentNoteProxy.IsOpened)
                        {
                            await ShowOwnCoursesAsync();
                        }
                        else
                        {
                            var view = currentNoteProxy.GetView();
                            await ShowCourseNotesAsync(view);
                        }
                    });
        }

        private async Task ShowCourseNotesAsync(LocalCourseNoteView view)
        {
            // IsArchive and IsOwn pick one of four note list pages. For example, an archived note
            // that is not own leads to ArchiveOtherCourseNoteList at depth 5.
            if (view.IsArchive)
            {
                if (view.IsOwn)
                    await ShowArchiveOwnCourseNotesAsync(view.CourseView);
                else
                    await ShowArchiveOtherCourseNotesAsync(view.CourseView);
            }
            else
            {
                if (view.IsOwn)
                    await ShowOwnCourseNotesAsync(view.CourseView);
                else
                    await ShowOtherCourseNotesAsync(view.CourseView);
            }
        }

        private async Task GoBackAsync()
        {
            switch (Index)
            {
                case PageIndex.OtherCourseList:
                    await ShowOwnCoursesAsync();
                    break;
                case PageIndex.OtherCourseNoteList:
                    await ShowOtherCoursesAsync();
                    break;
                case PageIndex.ArchiveYearList:
                    await ShowOwnCoursesAsync();
                    break;
                case PageIndex.ArchiveOwnCourseList:
                    await ShowArchiveYearsAsync();
                    break;
                case PageIndex.ArchiveOwnCourseNoteList:
                {
                    // The year is read from the page in front before navigating, because the Index
                    // change that follows moves FrontContent elsewhere. The cast relies on the
                    // Show...Async method for this Index having placed a NoteListViewViewModel
                    // here.
                    var oldFrontContent = (NoteListViewViewModel) FrontContent;
                    await ShowArchiveOwnCoursesAsync(oldFrontContent.CourseView.GetCourseCreationYear());
                }
                    break;
                case PageIndex.ArchiveOtherCourseList:
                {
                    // An archived other course list keeps its own Year, which returns the user to
                    // the own archived courses of that same year.
                    var oldFrontContent = (ArchiveOtherCourseListViewViewModel) FrontContent;
                    await ShowArchiveOwnCoursesAsync(oldFrontContent.Year);
                }
                    break;
                case PageIndex.ArchiveOtherCourseNoteList:
                {
                    var oldFrontContent = (NoteListViewViewModel) FrontContent;
                    await ShowArchiveOtherCoursesAsync(oldFrontContent.CourseView.GetCourseCreationYear());
                }
                    break;
                case PageIndex.OwnCourseNoteList:
                    await ShowOwnCoursesAsync();
                    break;
            }
        }

        private async Task ShowOwnCoursesAsync()
        {
            // The session's selected course is reset whenever a course list is shown; only the
            // note list pages call SelectCourse.
            _userSession.ResetCourse();
            var viewModel = new OwnCourseListViewViewModel(_resourceLoader, _messageDialogService, _safeCommandFactory,
                ProcessState, _viewSwitch.ShowProgressRingState, _userSession, _currentNote, ShowOwnCourseNotesAsync,
                ShowOtherCoursesAsync, ShowArchiveYearsAsync, AddCourseAsync, JoinUserGroupAsync, false,
                _resourceLoader.GetString("Code_Courses"));
            // The page is placed first, then LoadingState is adopted, and Index is set last, so
            // when StackDepth is announced the slot already holds the new page.
            await SetContentAsync(PageIndex.OwnCourseList, viewModel);
            LoadingState = viewModel.LoadingState;
            Index = PageIndex.OwnCourseList;
        }

        /// <summary>
        /// This path is also reached from AddCourseAsync with a newly added course. Unlike the
        /// other note list builders' matching path, it does not call ResetCourse before
        /// SelectCourse.
        /// </summary>
        private async Task ShowOwnCourseNotesAsync(LocalCourseView courseView)
        {
            var viewModel = new NoteListViewViewModel(_resourceLoader, _safeCommandFactory, _messageDialogService,
                ProcessState, _viewSwitch.ShowProgressRingState, _userSession, courseView, CurrentNote, OpenNote,
                CreateNoteAsync, RenameNoteAsync, QueryCopyTargetAsync);
            await SetContentAsync(PageIndex.OwnCourseNoteList, viewModel);
            // The course is selected only after the page has been placed in its slot.
            _userSession.SelectCourse(courseView);
            LoadingState = viewModel.LoadingState;
            Index = PageIndex.OwnCourseNoteList;
        }

        private async Task ShowOtherCoursesAsync()
        {
            _userSession.ResetCourse();
            // This page receives ShowOtherCourseNotesAsync, so picking a course from it leads to
            // depth 3.
            var viewModel = new OtherCourseListViewViewModel(_resourceLoader, _safeCommandFactory, ProcessState,
                _userSession, _currentNote, ShowOtherCourseNotesAsync, false);
            await SetContentAsync(PageIndex.OtherCourseList, viewModel);
            LoadingState = viewModel.LoadingState;
            Index = PageIndex.OtherCourseList;
        }

        private async Task ShowOtherCourseNotesAsync(LocalCourseView courseView)
        {
            _userSession.ResetCourse();
            var viewModel = new NoteListViewViewModel(_resourceLoader, _safeCommandFactory, _messageDialogService,
                ProcessState, _viewSwitch.ShowProgressRingState, _userSession, courseView, CurrentNote, OpenNote,
                CreateNoteAsync, RenameNoteAsync, QueryCopyTargetAsync);
            await SetContentAsync(PageIndex.OtherCourseNoteList, viewModel);
            _userSession.SelectCourse(courseView);
            LoadingState = viewModel.LoadingState;
            Index = PageIndex.OtherCourseNoteList;
        }

        private async Task ShowArchiveYearsAsync()
        {
            _userSession.ResetCourse();
            // Picking a year here passes it on to ShowArchiveOwnCoursesAsync.
            var viewModel = new ArchiveYearListViewViewModel(_resourceLoader, _safeCommandFactory, ProcessState,
                _userSession, _currentNote, ShowArchiveOwnCoursesAsync);
            await SetContentAsync(PageIndex.ArchiveYearList, viewModel);
            LoadingState = viewModel.LoadingState;
            Index = PageIndex.ArchiveYearList;
        }

        /// <summary>
        /// The year comes either from the archive year page or, on the way back, from GoBackAsync.
        /// </summary>
        private async Task ShowArchiveOwnCoursesAsync(string year)
        {
            _userSession.ResetCourse();
            // This page can lead either to archived own course notes or to archived other courses
            // for the same year.
            var viewModel = new ArchiveOwnCourseListViewViewModel(_resourceLoader, _safeCommandFactory, ProcessState,
                _userSession, _currentNote, ShowArchiveOwnCourseNotesAsync, ShowArchiveOtherCoursesAsync, year, false);
            await SetContentAsync(PageIndex.ArchiveOwnCourseList, viewModel);
            LoadingState = viewModel.LoadingState;
            Index = PageIndex.ArchiveOwnCourseList;
        }

        private async Task ShowArchiveOwnCourseNotesAsync(LocalCourseView courseView)
        {
            var viewModel = new NoteListViewViewModel(_resourceLoader, _safeCommandFactory, _messageDialogService,
                ProcessState, _viewSwitch.ShowProgressRingState, _userSession, courseView, CurrentNote, OpenNote,
                CreateNoteAsync, RenameNoteAsync, QueryCopyTargetAsync);
            await SetContentAsync(PageIndex.ArchiveOwnCourseNoteList, viewModel);
            _userSession.SelectCourse(courseView);
            LoadingState = viewModel.LoadingState;
            Index = PageIndex.ArchiveOwnCourseNoteList;
        }

        private async Task ShowArchiveOtherCoursesAsync(string year)
        {
            _userSession.ResetCourse();
            // The year is kept on the page as Year, which GoBackAsync reads.
            var viewModel = new ArchiveOtherCourseListViewViewModel(_resourceLoader, _safeCommandFactory, ProcessState,
                _userSession, _currentNote, ShowArchiveOtherCourseNotesAsync, year, false);
            await SetContentAsync(PageIndex.ArchiveOtherCourseList, viewModel);
            LoadingState = viewModel.LoadingState;
            Index = PageIndex.ArchiveOtherCourseList;
        }

        private async Task ShowArchiveOtherCourseNotesAsync(LocalCourseView courseView)
        {
            var viewModel = new NoteListViewViewModel(_resourceLoader, _safeCommandFactory, _messageDialogService,
                ProcessState, _viewSwitch.ShowProgressRingState, _userSession, courseView, CurrentNote, OpenNote,
                CreateNoteAsync, RenameNoteAsync, QueryCopyTargetAsync);
            await SetContentAsync(PageIndex.ArchiveOtherCourseNoteList, viewModel);
            _userSession.SelectCourse(courseView);
            LoadingState = viewModel.LoadingState;
            Index = PageIndex.ArchiveOtherCourseNoteList;
        }

        private async Task SetContentAsync(PageIndex index, object value)
        {
            // This is the depth of the page being shown, not of the page being left.
            var stackDepth = PageIndexToStackDepth(index);
            // The slot is chosen from the depth of the new page. For example, moving from
            // OwnCourseList (depth 1, slot 0) to OtherCourseList (depth 2, slot 1) disposes
            // whatever page of depth 2 or 4 was left in slot 1, while the root page stays in slot
            // 0.
            var bufferIndex = GetBufferIndex(stackDepth);
            var oldContent = _doubleBufferedContents[bufferIndex];
            var asyncDisposable = oldContent as IAsyncDisposable;
            if (asyncDisposable != null)
                await asyncDisposable.DisposeAsync();
            else
                (oldContent as IDisposable)?.Dispose();
            _doubleBufferedContents[bufferIndex] = value;
            // Only the slot that actually changed is announced.
            OnPropertyChanged(bufferIndex == 0 ? "Content1" : "Content2");
        }

        private void OpenNote(Guid noteId)
        {
            // Picking the note that is already current is answered with Cancel rather than Submit,
            // so its id is not returned.
            if (_currentNote.IsCurrentNote(noteId))
            {
                Cancel();
                return;
            }

            Submit(noteId);
        }

        private int GetBufferIndex(int stackDepth)
        {
            // Maps the parity of the depth to a slot: depth 1 gives 0, 2 gives 1, 3 gives 0, 4
            // gives 1 and 5 gives 0.
            return (stackDepth + 1)%2;
        }

        private void _currentNote_Closed(object sender, EventArgs e)
        {
            CancelCommand.RaiseCanExecuteChanged();
        }

        private IEnumerable<string> GetExistNoteNames()
        {
            // The page in front supplies the existing titles; any other kind of page yields an
            // empty sequence.
            var oldContent = FrontContent as INoteListViewViewModel;
            if (oldContent == null)
                return Enumerable.Empty<string>();

            return oldContent.Notes.Select(entry => entry.Title);
        }

        private string CreateDefaultNoteName()
        {
            // The current date is inserted into the resource format, and characters that are
            // invalid in file names are then escaped.
            var noteNameForFormat =
                RemoteDataHelper.EscapeInvalidFileNameChars(
                    string.Format(_resourceLoader.GetString("Code_DefaultNoteNameFormat"),
                        DateTimeFormatHelper.ToDateString(DateTimeOffset.Now)));
            // The name is made unique against the titles in the current note list, so the
            // suggested default does not repeat an existing note.
            return RemoteDataHelper.ToUniqueName(noteNameForFormat, GetExistNoteNames());
        }

        private async Task CreateNoteAsync(Guid courseId)
        {
            // ノートを作成する場合
            using (var cancelToken = TryGetDialogCancellationToken())
            {
                // When no dialog cancellation token is available, the method returns without
                // asking for a name.
                if (cancelToken == null)
                    return;

                _queryTextDialogViewModel.Message = _resourceLoader.GetString("Code_NewNoteNameMessage");
                // The suggested name is the unique default built from today's date.
                var result = await _queryTextDialogViewModel.ShowDialogAsync(CreateDefaultNoteName(), false);
                if (!result)
                    return;

                // The progress ring covers only the remote work, not the time the user spends in
                // the text dialog.
                using (_viewSwitch.ShowProgressRingState.BeginProcessing())
                {
                    var noteId =
                        await _userSession.CreateNoteAsync(courseId, _queryTextDialogViewModel.Text, cancelToken.Token);
                    // The new note then goes through OpenNote, which submits its id unless it
                    // matches the current note.
                    OpenNote(noteId);
                }
            }
        }

        private async Task<DialogResult<LocalNote>> RenameNoteAsync(LocalNote note)
        {
            // ノートファイルを取得し名前を変更
            using (var cancelToken = TryGetDialogCancellationToken())
            {
                // With no dialog cancellation token, the rename is reported as cancelled.
                if (cancelToken == null)
                    return DialogResults.Cancel<LocalNote>();

                using (_viewSwitch.ShowProgressRingState.BeginProcessing())
                {
                    // The note file is made available before the user is asked for a name; the
                    // Progress object passed here has no handler attached.
                    await _userSession.EnsureNoteFileAsync(note.LocalId, cancelToken.Token,
                        new Progress<AmountOfDataTransferred>());
                }

                _queryTextDialogViewModel.Message = _resourceLoader.GetString("Code_RenameNoteMessage");
                // The text dialog opens with the note's current name.
                var renameResult = await _queryTextDialogViewModel.ShowDialogAsync(note.Name);
                if (!renameResult)
                {
                    return DialogResults.Cancel<LocalNote>();
                }

                using (_viewSwitch.ShowProgressRingState.BeginProcessing())
                {
                    var renamedNote = await _userSession.RenameNoteAsync(note.LocalId, _queryTextDialogViewModel.Text,
                            cancelToken.Token);
                    // Edit mode is ended on the note list in front; if another kind of page is in
                    // front, this step is skipped.
                    var oldContent = FrontContent as NoteListViewViewModel;
                    oldContent?.EndEditNote();
                    return DialogResults.Submit(renamedNote);
                }
            }
        }

        private async Task<bool> AddCourseAsync()
        {
            // The current note proxy is passed along to the add-course dialog.
            var result = await _addCourseDialogViewModel.ShowAsync(_userSession, _currentNote);
            if (result.IsCancelled)
                return false;
            // A successfully added course opens directly on its own note list, and true tells the
            // caller that navigation happened.
            await ShowOwnCourseNotesAsync(result.Data);
            return true;
        }

        private async Task<bool> JoinUserGroupAsync()
        {
            return await _joinUserGroupDialogViewModel.ShowDialogAsync(_userSession);
        }

        private async Task<DialogResult<LocalCourseView>> QueryCopyTargetAsync()
        {
            // The chosen course is the copy target that the note list pages receive through their
            // callback.
            return await _selectCourseDialogViewModel.ShowSelectDialogAsync(_userSession);
        }

        public async Task RefreshNotesAsync(Guid courseId)
        {
            // ノート一覧を選択している場合はリストを更新
            if (_index == PageIndex.OwnCourseNoteList || _index == PageIndex.OtherCourseNoteList ||
                _index == PageIndex.ArchiveOwnCourseNoteList || _index == PageIndex.ArchiveOtherCourseNoteList)
            {
                // The refresh runs only when a note list is in front and a dialog cancellation
                // token is available; the token itself is not passed to RefreshAsync.
                using (var cancelToken = TryGetDialogCancellationToken())
                {
                    if (cancelToken == null)
                        return;

                    // The refresh is handed to the page in front with the given course id, and
                    // that page decides what to reload.
                    var noteListPage = FrontContent as NoteListViewViewModel;
                    if (noteListPage != null)
                        await noteListPage.RefreshAsync(courseId);
                }
            }
        }
    }
}
