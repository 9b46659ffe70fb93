/*
 * Drives a multi-page dialog in which the user picks a note, and the dialog's result is that
 * note's Guid. The two public entry points store the user session and the current note. They then
 * open either the own-course list or the note list of the open note's course. Each Show method
 * builds a page view model whose callbacks point back into this class. It stores the page through
 * SetContentAsync in one of two slots chosen by stack depth, copies the page's LoadingState, and
 * only then sets Index, which refreshes the navigation properties. GoBackAsync maps each page to
 * its parent, and on archive pages it reads the year from the front page. Releasing the dialog
 * disposes both slots and clears the session and the note.
 */
namespace QuataTix.Logic.ViewModels.SelectNote {
    #region Using Directives



    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Logic.Models.Local.Entities;
    using QuataTix.Logic.Models.Local.Views;
    using QuataTix.Logic.Models.Remote;
    using QuataTix.Logic.Services;
    using QuataTix.Logic.Services.Remote;
    using QuataTix.Logic.Services.Sessions;
    using QuataTix.Logic.ViewModels.Common;
    using QuataTix.Logic.ViewModels.Controls;
    using QuataTix.Logic.ViewModels.SelectNote.Course;
    using QuataTix.Logic.ViewModels.SelectNote.Note;
    using Microsoft.Practices.Prism.StoreApps.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;






    #endregion



    /// <summary>
    /// Hosts four child dialogs that it constructs itself. They are exposed through interface-typed
    /// properties and aborted together in OnAbortDialogAsync.
    /// </summary>
    public sealed class SelectNoteDialogViewModel : DialogSource<Guid>, ISelectNoteDialogViewModel {
        private readonly AddCourseDialogViewModel _addCourseDialogViewModel;

        private readonly JoinUserGroupDialogViewModel _joinUserGroupDialogViewModel;

        private readonly IMessageDialogService _messageDialogService;

        private readonly QueryTextDialogViewModel _queryTextDialogViewModel;

        private readonly IResourceLoader _resourceLoader;

        private readonly ISafeCommandFactory _safeCommandFactory;

        private readonly SelectCourseDialogViewModel _selectCourseDialogViewModel;

        private readonly IViewSwitch _viewSwitch;

        /// <summary>
        /// Holds two page slots. A page at stack depth d lives in slot (d + 1) % 2, so a page and
        /// its parent one level up sit in different slots, and the parent stays in place while the
        /// child is shown.
        /// </summary>
        private readonly object[] _doubleBufferedContents;



        /// <summary>
        /// Backing field for CurrentNote. Assign through the property so that the Closed handler
        /// moves to the new proxy.
        /// </summary>
        private ICurrentNoteProxy _currentNote;

        private SelectNoteDialogViewModel.PageIndex _index;

        /// <summary>
        /// Replaced by each page's own LoadingState on navigation, and by a fresh ProcessState on
        /// release.
        /// </summary>
        private ProcessState _loadingState;

        /// <summary>
        /// Set when a dialog is shown and cleared on release. The Show methods and CanEdit
        /// dereference it, so they work only while the dialog is open.
        /// </summary>
        private IUserSession _userSession;

        /// <summary>
        /// The child dialogs share the factory, message service and resource loader. The last two
        /// parameters are only passed on to the add-course dialog.
        /// </summary>
        public SelectNoteDialogViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, IMessageDialogService messageDialogService, INetworkStatusMonitor networkStatusMonitor, IViewSwitch viewSwitch, DialogViewModel howToAddUserGroupMemberDialogViewModel, BooleanViewModel appealAttendanceListButton) {


            this._resourceLoader = resourceLoader;
            this._safeCommandFactory = safeCommandFactory;
            this._messageDialogService = messageDialogService;
            this._viewSwitch = viewSwitch;

            this._queryTextDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory);

            this._selectCourseDialogViewModel = new SelectCourseDialogViewModel(resourceLoader, safeCommandFactory, messageDialogService, viewSwitch);
            this._addCourseDialogViewModel = new AddCourseDialogViewModel(resourceLoader, safeCommandFactory, messageDialogService, networkStatusMonitor, howToAddUserGroupMemberDialogViewModel, appealAttendanceListButton);
            this._joinUserGroupDialogViewModel = new JoinUserGroupDialogViewModel(safeCommandFactory, messageDialogService, resourceLoader);

            // Both commands are built on ProcessState with a predicate. GoBackCommand is
            // re-queried by the Index setter, and CancelCommand by the current note's Closed
            // event.
            this.ProcessState = new ProcessState();
            this.LoadingState = new ProcessState();
            this._doubleBufferedContents = new object[2];
            this.GoBackCommand = safeCommandFactory.FromAsyncHandler(this.ProcessState, this.GoBackAsync, () => this.CanGoBack);
            this.CancelCommand = safeCommandFactory.FromSyncHandler(this.ProcessState, this.Cancel, () => this.CanCancel);
        }

        private SelectNoteDialogViewModel.PageIndex Index {
            get { return this._index; }
            // The navigation properties derive from Index, so a change notifies StackDepth,
            // CanEdit and CanGoBack and re-queries GoBackCommand. Setting the same value does
            // nothing.
            set {
                if (this._index == value) {
                    return;
                }

                this._index = value;
                this.OnPropertyChanged(nameof(this.StackDepth));
                this.OnPropertyChanged(nameof(this.CanEdit));
                this.OnPropertyChanged(nameof(this.CanGoBack));
                this.GoBackCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Returns the content of the page named by the current Index. Read it before Index
        /// changes, because the Show methods store the new page first and set Index last.
        /// </summary>
        private object FrontContent {
            get {
                var stackDepth = this.StackDepth;
                var bufferIndex = this.GetBufferIndex(stackDepth);
                return _doubleBufferedContents[bufferIndex];
            }
        }

        private ICurrentNoteProxy CurrentNote {
            get { return this._currentNote; }
            set {
                // The old proxy is captured before SetProperty overwrites the field, so its Closed
                // handler can be removed. Handlers move only when the value actually changes.
                var oldValue = this._currentNote;
                if (this.SetProperty(ref this._currentNote, value, nameof(this.CurrentNote))) {
                    if (oldValue != null) {
                        oldValue.Closed -= new EventHandler(this._currentNote_Closed);
                    }

                    if (this._currentNote != null) {
                        this._currentNote.Closed += new EventHandler(this._currentNote_Closed);
                    }

                    // CanCancel depends on whether the proxy is open, so it is re-notified for
                    // every new proxy.
                    this.OnPropertyChanged(nameof(this.CanCancel));
                }
            }
        }

        public ProcessState LoadingState {
            get { return this._loadingState; }
            private set { this.SetProperty(ref this._loadingState, value); }
        }

        public ProcessState ProcessState {
            get;
        }

        /// <summary>
        /// Gives the depth of the current page in the navigation tree; for example,
        /// ArchiveOtherCourseNoteList gives 5.
        /// </summary>
        public int StackDepth {
            get {
                return PageIndexToStackDepth(this.Index);
            }
        }

        /// <summary>
        /// Slot 0 holds pages at depths 1, 3 and 5, while Content2 holds depths 2 and 4.
        /// </summary>
        public object Content1 {
            get {
                return this._doubleBufferedContents[0];
            }
        }

        public object Content2 {
            get {
                return this._doubleBufferedContents[1];
            }
        }

        /// <summary>
        /// Only the root own-course list has no parent page to return to.
        /// </summary>
        public bool CanGoBack {
            get {
                return this.Index != PageIndex.OwnCourseList;
            }
        }

        public IAsyncCommand GoBackCommand {
            get;
        }

        /// <summary>
        /// Cancelling requires an open note; a null proxy disables it.
        /// </summary>
        public bool CanCancel {
            get { return (this.CurrentNote != null) && this.CurrentNote.IsOpened; }
        }

        public ISyncCommand CancelCommand {
            get;
        }

        /// <summary>
        /// The own-course list is editable only for a teacher, every note-list page is editable,
        /// and the other list pages are not. Any exception while reading the role, such as the null
        /// session after release, is logged and treated as false.
        /// </summary>
        public bool CanEdit {
            get {
                try {
                    return ((this.Index == PageIndex.OwnCourseList) && (this._userSession.SignedInUser.PersonalUser.Role == Role.Teacher))
                        || (this.Index == PageIndex.OwnCourseNoteList)
                        || (this.Index == PageIndex.OtherCourseNoteList)
                        || (this.Index == PageIndex.ArchiveOwnCourseNoteList)
                        || (this.Index == PageIndex.ArchiveOtherCourseNoteList);
                }
                catch (Exception ex) {
                    DravoNia.Logging.Log.Error(ex);
                    return false;
                }
            }
        }

        public IQueryTextDialogViewModel QueryTextDialogViewModel {
            get {
                return this._queryTextDialogViewModel;
            }
        }

        public IListPageNavigationDialogViewModel SelectCourseDialogViewModel {
            get {
                return this._selectCourseDialogViewModel;
            }
        }

        public IListPageNavigationDialogViewModel AddCourseDialogViewModel {
            get {
                return this._addCourseDialogViewModel;
            }
        }

        public IQueryTextDialogViewModel JoinUserGroupDialogViewModel {
            get {
                return this._joinUserGroupDialogViewModel;
            }
        }



        /// <summary>
        /// Maps each page to its level. Own courses are 1; own notes, other courses and archive
        /// years are 2; other-course notes and archive own courses are 3; archive own notes and
        /// archive other courses are 4; archive other notes are 5. Unmatched values fall back to 1.
        /// </summary>
        private static int PageIndexToStackDepth(SelectNoteDialogViewModel.PageIndex pageIndex) {
            switch (pageIndex) {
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
                
            }

            {
                return 1;
            }
        }

        /// <summary>
        /// Resets LoadingState to a fresh state, then disposes both slots, preferring DisposeAsync
        /// when a page supports it. Each slot is nulled so the next show starts empty. Clearing
        /// CurrentNote through the property also unsubscribes from its Closed event.
        /// </summary>
        protected override async Task OnReleaseDialogAsync() {
            this.LoadingState = new ProcessState();
            for (var i = 0; i < this._doubleBufferedContents.Length; i++) {
                var entry = this._doubleBufferedContents[i];
                var asyncDisposable = entry as IAsyncDisposable;
                if (asyncDisposable != null) {
                    await asyncDisposable.DisposeAsync();
                }
                else {
                    (entry as IDisposable)?.Dispose();
                }

                this._doubleBufferedContents[i] = null;
            }

            this.CurrentNote = null;
            this._userSession = null;
        }

        /// <summary>
        /// Aborts the child dialogs one at a time in a fixed order; each await finishes before the
        /// next child is aborted.
        /// </summary>
        protected override async Task OnAbortDialogAsync() {
            await _queryTextDialogViewModel.AbortDialogAsync();
            await _selectCourseDialogViewModel.AbortDialogAsync();
            await _addCourseDialogViewModel.AbortDialogAsync();
            await _joinUserGroupDialogViewModel.AbortDialogAsync();
        }

        /// <summary>
        /// Starts at the root page with a proxy standing for no open note.
        /// </summary>
        public Task<DialogResult<Guid>> ShowDialogWithCoursesAsync(IUserSession userSession) {
            return this.ShowDialogAsync(
                    async cancelToken => {
                        this._userSession = userSession;
                        this.CurrentNote = CurrentNoteProxy.NotOpened;
                        await this.ShowOwnCoursesAsync();
                        return;
                    }
                );
        }

        /// <summary>
        /// With an open note, chooses one of four note-list pages by the view's IsArchive and IsOwn
        /// flags. For example, an archived view that is not own lands on ArchiveOtherCourseNoteList
        /// at depth 5. With no open note, the dialog starts at the own-course list.
        /// </summary>
        public Task<DialogResult<Guid>> ShowDialogWithNotesAsync(IUserSession userSession, ICurrentNoteProxy currentNoteProxy) {
            return this.ShowDialogAsync(
                    async (cancellationToken) => {
                        this._userSession = userSession;
                        this.CurrentNote = currentNoteProxy;
                        if (currentNoteProxy.IsOpened) {
                            var view = currentNoteProxy.GetView();
                            if (view.IsArchive) {
                                if (view.IsOwn) {
                                    await this.ShowArchiveOwnCourseNotesAsync(currentNoteProxy.GetView().CourseView);
                                    return;
                                }

                                await this.ShowArchiveOtherCourseNotesAsync(currentNoteProxy.GetView().CourseView);
                                return;
                            }

                            if (view.IsOwn) {
                                await this.ShowOwnCourseNotesAsync(currentNoteProxy.GetView().CourseView);
                                return;
                            }

                            await this.ShowOtherCourseNotesAsync(currentNoteProxy.GetView().CourseView);
                            return;
                        }

                        await this.ShowOwnCoursesAsync();
                        return;
                    }
                );
        }

        /// <summary>
        /// Rebuilds the parent page instead of reusing a buffered one. OwnCourseList has no parent
        /// and falls through to the default case. The casts require the front page to have the type
        /// that its Index implies.
        /// </summary>
        private async Task GoBackAsync() {
            switch (this.Index) {
                case PageIndex.OwnCourseNoteList:
                    await this.ShowOwnCoursesAsync();
                    break;
                
                case PageIndex.OtherCourseList:
                    await this.ShowOwnCoursesAsync();
                    break;
                
                case PageIndex.OtherCourseNoteList:
                    await this.ShowOtherCoursesAsync();
                    break;
                
                case PageIndex.ArchiveYearList:
                    await this.ShowOwnCoursesAsync();
                    break;
                
                case PageIndex.ArchiveOwnCourseList:
                    await this.ShowArchiveYearsAsync();
                    break;
                
                case PageIndex.ArchiveOwnCourseNoteList:
                    // Archive note lists have no stored year, so the year is derived from the
                    // course's creation year and used to rebuild the own-course archive of that
                    // year.
                    var contentAsNoteList = (NoteListViewViewModel) this.FrontContent;
                    await this.ShowArchiveOwnCoursesAsync(LocalCourseExtension.GetCourseCreationYear(contentAsNoteList.CourseView));
                    break;
                
                case PageIndex.ArchiveOtherCourseList:
                    var contentAsCourseList = (ArchiveOtherCourseListViewViewModel) this.FrontContent;
                    // The other-course archive is reached from the own-course archive, so going
                    // back returns there with the same year, read from the page's Year.
                    await this.ShowArchiveOwnCoursesAsync(contentAsCourseList.Year);
                    break;
                
                case PageIndex.ArchiveOtherCourseNoteList:
                    var contentAsNoteList2 = (NoteListViewViewModel) this.FrontContent;
                    await this.ShowArchiveOtherCoursesAsync(LocalCourseExtension.GetCourseCreationYear(contentAsNoteList2.CourseView));
                    break;
                
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears the session's selected course, because no course is chosen on this page. It then
        /// builds the root page with a callback for each way to leave it: a course's notes, other
        /// courses, archive years, adding a course and joining a group.
        /// </summary>
        private async Task ShowOwnCoursesAsync() {
            this._userSession.ResetCourse();
            var viewModel = new Course.OwnCourseListViewViewModel(_resourceLoader, _messageDialogService, _safeCommandFactory, this.ProcessState, this._viewSwitch.ShowProgressRingState, this._userSession, this._currentNote, this.ShowOwnCourseNotesAsync, this.ShowOtherCoursesAsync, this.ShowArchiveYearsAsync, this.AddCourseAsync, this.JoinUserGroupAsync, false, this._resourceLoader.GetString($"Code_Courses"));
            // The page is stored before Index is set, so when StackDepth and the other navigation
            // properties are announced, the slot for the new depth already holds it.
            await this.SetContentAsync(PageIndex.OwnCourseList, viewModel);
            // The dialog's LoadingState follows the page just shown.
            this.LoadingState = viewModel.LoadingState;
            this.Index = PageIndex.OwnCourseList;
        }

        /// <summary>
        /// Builds a note list for the course, wired to the open, create, rename and copy handlers
        /// in this class. The session marks the course as selected only after the page is stored.
        /// </summary>
        private async Task ShowOwnCourseNotesAsync(LocalCourseView courseView) {
            var viewModel = new NoteListViewViewModel(this._resourceLoader, this._safeCommandFactory, this._messageDialogService, this.ProcessState, this._viewSwitch.ShowProgressRingState, this._userSession, courseView, this.CurrentNote, this.OpenNote, this.CreateNoteAsync, this.RenameNoteAsync, this.QueryCopyTargetAsync);
            await this.SetContentAsync(PageIndex.OwnCourseNoteList, viewModel);
            this._userSession.SelectCourse(courseView);
            this.LoadingState = viewModel.LoadingState;
            this.Index = PageIndex.OwnCourseNoteList;
        }

        /// <summary>
        /// The page's only outward callback leads to another course's note list.
        /// </summary>
        private async Task ShowOtherCoursesAsync() {
            this._userSession.ResetCourse();
            var viewModel = new OtherCourseListViewViewModel(_resourceLoader, this._safeCommandFactory, this.ProcessState, this._userSession, this._currentNote, this.ShowOtherCourseNotesAsync, false);
            await this.SetContentAsync(PageIndex.OtherCourseList, viewModel);
            this.LoadingState = viewModel.LoadingState;
            this.Index = PageIndex.OtherCourseList;
        }

        /// <summary>
        /// Unlike the own-course note list, this resets the session's course before selecting the
        /// new one.
        /// </summary>
        private async Task ShowOtherCourseNotesAsync(LocalCourseView courseView) {
            this._userSession.ResetCourse();
            var viewModel = new NoteListViewViewModel(this._resourceLoader, this._safeCommandFactory, this._messageDialogService, this.ProcessState, this._viewSwitch.ShowProgressRingState, this._userSession, courseView, this.CurrentNote, this.OpenNote, this.CreateNoteAsync, this.RenameNoteAsync, this.QueryCopyTargetAsync);
            await this.SetContentAsync(PageIndex.OtherCourseNoteList, viewModel);
            this._userSession.SelectCourse(courseView);
            this.LoadingState = viewModel.LoadingState;
            this.Index = PageIndex.OtherCourseNoteList;
        }

        /// <summary>
        /// The year list leads on to the own-course archive for the chosen year.
        /// </summary>
        private async Task ShowArchiveYearsAsync() {
            this._userSession.ResetCourse();
            var viewModel = new ArchiveYearListViewViewModel(_resourceLoader, this._safeCommandFactory, this.ProcessState, this._userSession, this._currentNote, this.ShowArchiveOwnCoursesAsync);
            await this.SetContentAsync(PageIndex.ArchiveYearList, viewModel);
            this.LoadingState = viewModel.LoadingState;
            this.Index = PageIndex.ArchiveYearList;
        }

        /// <summary>
        /// The own-course archive of a year can open a course's notes or move on to the
        /// other-course archive for the same year.
        /// </summary>
        private async Task ShowArchiveOwnCoursesAsync(string year) {
            this._userSession.ResetCourse();
            var viewModel = new ArchiveOwnCourseListViewViewModel(_resourceLoader, this._safeCommandFactory, this.ProcessState, this._userSession, this._currentNote, this.ShowArchiveOwnCourseNotesAsync, this.ShowArchiveOtherCoursesAsync, year, false);
            await this.SetContentAsync(PageIndex.ArchiveOwnCourseList, viewModel);
            this.LoadingState = viewModel.LoadingState;
            this.Index = PageIndex.ArchiveOwnCourseList;
        }

        private async Task ShowArchiveOwnCourseNotesAsync(LocalCourseView courseView) {
            var viewModel = new NoteListViewViewModel(this._resourceLoader, this._safeCommandFactory, this._messageDialogService, this.ProcessState, this._viewSwitch.ShowProgressRingState, this._userSession, courseView, this.CurrentNote, this.OpenNote, this.CreateNoteAsync, this.RenameNoteAsync, this.QueryCopyTargetAsync);
            await this.SetContentAsync(PageIndex.ArchiveOwnCourseNoteList, viewModel);
            this._userSession.SelectCourse(courseView);
            this.LoadingState = viewModel.LoadingState;
            this.Index = PageIndex.ArchiveOwnCourseNoteList;
        }

        /// <summary>
        /// The page keeps the year, which GoBackAsync reads back through its Year property.
        /// </summary>
        private async Task ShowArchiveOtherCoursesAsync(string year) {
            this._userSession.ResetCourse();
            var viewModel = new ArchiveOtherCourseListViewViewModel(this._resourceLoader, this._safeCommandFactory, this.ProcessState, this._userSession, this._currentNote, this.ShowArchiveOtherCourseNotesAsync, year, false);
            await this.SetContentAsync(PageIndex.ArchiveOtherCourseList, viewModel);
            this.LoadingState = viewModel.LoadingState;
            this.Index = PageIndex.ArchiveOtherCourseList;
        }

        /// <summary>
        /// Same wiring as the other note lists; only the Index differs, and that decides the back
        /// target.
        /// </summary>
        private async Task ShowArchiveOtherCourseNotesAsync(LocalCourseView courseView) {
            var viewModel = new NoteListViewViewModel(this._resourceLoader, this._safeCommandFactory, this._messageDialogService, this.ProcessState, this._viewSwitch.ShowProgressRingState, this._userSession, courseView, this.CurrentNote, this.OpenNote, this.CreateNoteAsync, this.RenameNoteAsync, this.QueryCopyTargetAsync);
            await this.SetContentAsync(PageIndex.ArchiveOtherCourseNoteList, viewModel);
            this._userSession.SelectCourse(courseView);
            this.LoadingState = viewModel.LoadingState;
            this.Index = PageIndex.ArchiveOtherCourseNoteList;
        }

        /// <summary>
        /// Picks the slot from the page's depth, disposes whatever page it held (preferring
        /// DisposeAsync), stores the new page and notifies only that slot's property. For example,
        /// OtherCourseNoteList at depth 3 uses slot (3 + 1) % 2 = 0 and raises Content1, leaving
        /// its depth-2 parent in slot 1 untouched.
        /// </summary>
        private async Task SetContentAsync(SelectNoteDialogViewModel.PageIndex index, object value) {
            var stackDepth = PageIndexToStackDepth(index);
            var bufferIndex = this.GetBufferIndex(stackDepth);

            if (this._doubleBufferedContents[bufferIndex] is IAsyncDisposable) {
                await ((IAsyncDisposable) this._doubleBufferedContents[bufferIndex]).DisposeAsync();
            }
            else {
                (this._doubleBufferedContents[bufferIndex] as IDisposable)?.Dispose();
            }

            this._doubleBufferedContents[bufferIndex] = value;
            this.OnPropertyChanged(bufferIndex == 0 ? nameof(this.Content1) : nameof(this.Content2));
        }

        /// <summary>
        /// Choosing the note that is already open cancels the dialog instead of submitting its id
        /// again; any other id goes to Submit.
        /// </summary>
        private void OpenNote(Guid noteId) {
            if (this._currentNote.IsCurrentNote(noteId)) {
                this.Cancel();
            } else {
                this.Submit(noteId);
            }
            
        }

        /// <summary>
        /// Alternates with depth: 1 gives 0, 2 gives 1, 3 gives 0.
        /// </summary>
        private int GetBufferIndex(int stackDepth) {
            return (stackDepth + 1) % 2;
        }

        /// <summary>
        /// Once the note closes, CanCancel can turn false, so the command re-queries it.
        /// </summary>
        private void _currentNote_Closed(Object sender, EventArgs e) {
            this.CancelCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns the titles of the notes on the front page. When the front page is not a note
        /// list, the sequence is empty and any name counts as unique.
        /// </summary>
        private IEnumerable<string> GetExistNoteNames() {
            var noteListViewViewModel = this.FrontContent as INoteListViewViewModel;
            if (noteListViewViewModel == null) {
                return Enumerable.Empty<string>();
            }

            {
                return Enumerable.Select((IEnumerable<QuataTix.Logic.ViewModels.SelectNote.Note.INoteViewModel>) noteListViewViewModel.Notes, new Func<INoteViewModel, string>((entry) => {
                    return entry.Title;
                }));
            }
        }

        /// <summary>
        /// Formats today's date into the localized default-name pattern and replaces characters
        /// that are invalid in file names. It then makes the name unique among the front page's
        /// note titles.
        /// </summary>
        private string CreateDefaultNoteName() {
            var defaultName = string.Format(this._resourceLoader.GetString("Code_DefaultNoteNameFormat"), DateTimeFormatHelper.ToDateString(DateTimeOffset.Now));
            defaultName = RemoteDataHelper.EscapeInvalidFileNameChars(defaultName);
            defaultName = RemoteDataHelper.ToUniqueName(defaultName, this.GetExistNoteNames());
            return defaultName;
        }

        /// <summary>
        /// Returns at once when the dialog's cancellation token can no longer be obtained, and the
        /// provider is disposed on every path. Otherwise it prompts for a name seeded with the
        /// default. On confirmation it creates the note under the progress ring with the dialog's
        /// token and hands the result to OpenNote.
        /// </summary>
        private async Task CreateNoteAsync(Guid courseId) {
            using (ICancellationTokenProvider provider = this.TryGetDialogCancellationToken()) {
                if (provider == null) {
                    return;
                }

                this._queryTextDialogViewModel.Message = this._resourceLoader.GetString("Code_NewNoteNameMessage");
                var result = await this._queryTextDialogViewModel.ShowDialogAsync(this.CreateDefaultNoteName(), false, true, 255);
                if (!result) {
                    return;
                }

                using (this._viewSwitch.ShowProgressRingState.BeginProcessing()) {
                    var localNote = await this._userSession.CreateNoteAsync(courseId, this._queryTextDialogViewModel.Text, provider.Token);
                    this.OpenNote(localNote);
                }
            }
        }

        /// <summary>
        /// Every early exit returns a cancel result. The note file is ensured under the progress
        /// ring, with a progress reporter that nothing observes, before the user is prompted with
        /// the current name.
        /// </summary>
        private async Task<DialogResult<LocalNote>> RenameNoteAsync(LocalNote note) {
            using (var cancellationProvider = this.TryGetDialogCancellationToken()) {
                if (cancellationProvider == null) {
                    return DialogResults.Cancel<LocalNote>();
                }

                using (this._viewSwitch.ShowProgressRingState.BeginProcessing()) {
                    await this._userSession.EnsureNoteFileAsync(note.LocalId, cancellationProvider.Token, new Progress<AmountOfDataTransferred>());
                }

                this._queryTextDialogViewModel.Message = this._resourceLoader.GetString("Code_RenameNoteMessage");
                var flag = await this._queryTextDialogViewModel.ShowDialogAsync(note.Name, true, true, 255);
                if (!flag) {
                    return DialogResults.Cancel<LocalNote>();
                }

                {
                    // On confirmation the session renames the note, the front note list leaves
                    // edit mode, and the renamed note comes back as a submitted result.
                    using (this._viewSwitch.ShowProgressRingState.BeginProcessing()) {
                        var newNote = await this._userSession.RenameNoteAsync(note.LocalId, this._queryTextDialogViewModel.Text, cancellationProvider.Token);
                        (this.FrontContent as NoteListViewViewModel)?.EndEditNote();
                        return DialogResults.Submit(newNote);
                    }
                }
            }
        }

        /// <summary>
        /// On success, jumps straight to the new course's note list and returns true. A cancelled
        /// add leaves the current page as it is and returns false.
        /// </summary>
        private async Task<bool> AddCourseAsync() {
            var result = await this._addCourseDialogViewModel.ShowAsync(this._userSession, this._currentNote);
            if (result.IsCancelled) {
                return false;
            }

            {
                await this.ShowOwnCourseNotesAsync(result.Data);
                return true;
            }
        }

        private async Task<bool> JoinUserGroupAsync() {
            var result = await this._joinUserGroupDialogViewModel.ShowDialogAsync(this._userSession);
            return result;
        }

        /// <summary>
        /// Lets a note list ask the user for a target course, returning the select dialog's result
        /// unchanged.
        /// </summary>
        private async Task<DravoNia.UI.DialogResult<LocalCourseView>> QueryCopyTargetAsync() {
            var result = await this._selectCourseDialogViewModel.ShowSelectDialogAsync(this._userSession);
            return result;
        }

        /// <summary>
        /// Refreshes only when a note-list page is shown and the dialog's cancellation token is
        /// still available. On any other page, or after the dialog ends, the call does nothing.
        /// </summary>
        public async Task RefreshNotesAsync(Guid courseId) {
            if (this.Index == PageIndex.OwnCourseNoteList || this.Index == PageIndex.OtherCourseNoteList || this.Index == PageIndex.ArchiveOwnCourseNoteList || this.Index == PageIndex.ArchiveOtherCourseNoteList) {
                using (var cancellationProvider = this.TryGetDialogCancellationToken()) {
                    if (cancellationProvider != null) {
                        var noteListViewViewModel = this.FrontContent as NoteListViewViewModel;
                        if (noteListViewViewModel != null) {
                            await noteListViewViewModel.RefreshAsync(courseId);
                        }
                    }
                }
            }
            return;
        }

        #region Nested Types

        /// <summary>
        /// Lists the dialog's page kinds. Parent links live in GoBackAsync and depths in
        /// PageIndexToStackDepth, so a new value needs an entry in both; otherwise it falls back to
        /// depth 1 and has no back target.
        /// </summary>
        private enum PageIndex {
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

        #endregion
    }
}
