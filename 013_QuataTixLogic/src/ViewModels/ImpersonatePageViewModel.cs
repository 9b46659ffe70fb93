/*
 * Drives a four-step wizard for picking a student to sign in as, tracked by PageIndex 0 to 3:
 * grades, groups of the chosen grade, students of the chosen group, then confirmation. Command
 * handlers queue their work on _serialExecutor so user actions and event reactions run one at a
 * time. List fetches run on _listExecutor, which is cancelled whenever the page changes. Changes
 * to selection, page and offline state raise notices for AvailablePageCount and for the
 * can-execute state of the show and navigation commands. Reset, sign-out, server-setting and
 * network events are subscribed on arrival and released when leaving without suspension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Collections;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.Configurations;
using QuataTix.Logic.Events.Reset;
using QuataTix.Logic.Events.Services;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services;
using QuataTix.Logic.ViewModels.Controls;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Mvvm.Interfaces;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.UI.Xaml.Navigation;

using IEventAggregator = Microsoft.Practices.Prism.PubSubEvents.IEventAggregator;
using PrismSubscriptionToken = Microsoft.Practices.Prism.PubSubEvents.SubscriptionToken;
using StudentTag = QuataTix.Logic.Models.Cards.Metadata.UserTag;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class ImpersonatePageViewModel
        : ViewModel, IImpersonatePageViewModel
    {
        #region PageIndexEnum

        /// <summary>
        /// Page numbers in wizard order. GoForword and GoBack depend on them being consecutive, so
        /// ++ and -- move exactly one step.
        /// </summary>
        private const int PageIndexStudentGradeList = 0;
        private const int PageIndexStudentGroupList = 1;
        private const int PageIndexStudentList = 2;
        private const int PageIndexStudentLogIn = 3;

        #endregion

        #region Fields

        private readonly INavigationService _navigationService;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly IResourceLoader _resourceLoader;
        private readonly IQuickLoginSettingsRepository _quickLoginSettingsRepository;
        private readonly IImpersonateService _impersonateService;

        /// <summary>
        /// _processState is handed to the impersonate and teacher commands. _showProgressState is
        /// entered by list loads and some steps. The constructor combines both into one state for
        /// the page commands.
        /// </summary>
        private readonly ProcessState _processState;
        private readonly ProcessState _showProgressState;

        /// <summary>
        /// _serialExecutor orders commands and event reactions. _listExecutor carries only list
        /// fetches, so a page change can cancel them without touching a queued command.
        /// </summary>
        private readonly SerialExecutor _serialExecutor;
        private readonly SerialExecutor _listExecutor;

        private readonly ResetTaskEvent _resetTaskEvent;
        private PrismSubscriptionToken _resetTaskEventSubscriptionToken;

        private readonly GenericSignOutTaskEvent _genericSignOutTaskEvent;
        private PrismSubscriptionToken _genericSignOutTaskEventToken;

        /// <summary>
        /// Cached lists, where null means not loaded. OnPageIndexChanged fetches a list only when
        /// its cache is null.
        /// </summary>
        private IEnumerable<RemoteGrade> _studentGrades;
        private IEnumerable<StudentTag> _students;

        private int _pageIndex;

        private RemoteUserGroup _selectedStudentGroup;

        private readonly NetworkStatusChangedEvent _networkStatusChangedEvent;

        private PrismSubscriptionToken _networkStatusChangedEventSubscriptionToken;

        #endregion

        #region Fields

        /// <summary>
        /// Value of the chosen grade entry. LoadStudentGroupsAsync matches it against
        /// RemoteGrade.Value.
        /// </summary>
        private string _selectedStudentGrade;

        private StudentTag _selectedStudent;

        private bool _isOffline;

        private IEnumerable<RemoteUserGroup> _studentGroups;

        private readonly QuickLoginConfirmDialogViewModel _quickLoginConfirmDialogViewModel;
        private readonly QueryTextDialogViewModel _queryTeacherPasswordDialogViewModel;
        private readonly TeacherQuickLoginDialogViewModel _teacherQuickLoginDialogViewModel;

        private readonly ServerSettingChangedEvent _serverSettingChangedEvent;
        private PrismSubscriptionToken _serverSettingChangedEventSubscriptionToken;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the dialog view models and commands once. The event objects are fetched here but
        /// subscribed only in OnNavigatedTo.
        /// </summary>
        public ImpersonatePageViewModel(
            IAppPackageInformationService appPackageInformationService,
            INavigationService navigationService,
            IEventAggregator eventAggregator,
            IExceptionHandlingService exceptionHandlingService,
            ISafeCommandFactory safeCommandFactory,
            INetworkStatusMonitor networkStatusMonitor,
            IResourceLoader resourceLoader,
            IQuickLoginSettingsRepository quickLoginSettingsRepository,
            IImpersonateService impersonateService
        )
        {
            _navigationService = navigationService;
            _exceptionHandlingService = exceptionHandlingService;
            _networkStatusMonitor = networkStatusMonitor;
            _resourceLoader = resourceLoader;
            _quickLoginSettingsRepository = quickLoginSettingsRepository;
            _impersonateService = impersonateService;

            this.AppVersionString = appPackageInformationService.GetVersionString();

            _resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();
            _genericSignOutTaskEvent = eventAggregator.GetEvent<GenericSignOutTaskEvent>();
            _networkStatusChangedEvent = eventAggregator.GetEvent<NetworkStatusChangedEvent>();
            _serverSettingChangedEvent = eventAggregator.GetEvent<ServerSettingChangedEvent>();

            _serialExecutor = new SerialExecutor();
            _listExecutor = new SerialExecutor();
            _processState = new ProcessState();
            _showProgressState = new ProcessState();
            // Combined state given to every page command, so those commands share progress with
            // list loads and with the impersonate and teacher commands.
            var shownProgressState = new ProgressProcessState(_processState, _showProgressState);

            _quickLoginConfirmDialogViewModel = new QuickLoginConfirmDialogViewModel(safeCommandFactory);
            _queryTeacherPasswordDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory,
                _resourceLoader.GetString("Code_EnterTheTeacherPassword"));
            _teacherQuickLoginDialogViewModel = new TeacherQuickLoginDialogViewModel(
                safeCommandFactory, _impersonateService, _navigationService, _resourceLoader);

            // Commands with a can-execute delegate are re-queried through
            // RaiseShowPageCommandCanExecuteChanged. Every handler only queues work on the serial
            // executor.
            this.SelectStudentGradeCommand = safeCommandFactory.FromAsyncHandler<string>(
                shownProgressState, SelectStudentGradeAsync);

            this.ShowStudentGradePageCommand = safeCommandFactory.FromAsyncHandler(
                shownProgressState, ShowStudentGradePageAsync, () => CanShowStudentGradePage);

            this.ReloadStudentGradePageCommand = safeCommandFactory.FromAsyncHandler(
                shownProgressState, ReloadStudentGradePageAsync);

            this.SelectStudentGroupCommand = safeCommandFactory.FromAsyncHandler<RemoteUserGroup>(
                shownProgressState, SelectStudentGroupAsync);

            this.ShowStudentGroupPageCommand = safeCommandFactory.FromAsyncHandler(
                shownProgressState, ShowStudentGroupPageAsync, () => CanShowStudentGroupPage);

            this.ReloadStudentGroupPageCommand = safeCommandFactory.FromAsyncHandler(
                shownProgressState, ReloadStudentGroupsAsync);

            this.SelectStudentCommand = safeCommandFactory.FromAsyncHandler<StudentTag>(
                shownProgressState, SelectStudentAsync);

            this.ShowStudentPageCommand = safeCommandFactory.FromAsyncHandler(
                shownProgressState, ShowStudentPageAsync, () => CanShowStudentPage);

            this.ReloadStudentPageCommand = safeCommandFactory.FromAsyncHandler(
                shownProgressState, ReloadStudentPageAsync);

            // The impersonate and teacher commands use _processState alone, unlike the page
            // commands.
            this.ImpersonateAsStudentCommand = safeCommandFactory.FromAsyncHandler(
                this._processState, ImpersonateAsStudentAsync);

            this.GoBackCommand = safeCommandFactory.FromAsyncHandler(
                shownProgressState, GoBackAsync, () => CanGoBack);

            this.GoForwordCommand = safeCommandFactory.FromAsyncHandler(
                shownProgressState, GoForwordAsync, () => CanGoForword);

            this.TeacherCommand = safeCommandFactory.FromAsyncHandler(
                this._processState, ListTeachersAsync);
        }

        #endregion

        /// <summary>
        /// Without suspension, this cancels all executor work, disposes and nulls every
        /// subscription so the next OnNavigatedTo subscribes afresh, and aborts the three dialogs.
        /// When suspending, none of this runs. Because the method is async void, its caller regains
        /// control at the first await, and base runs only after the dialogs are aborted.
        /// </summary>
        public override async void OnNavigatedFrom(Dictionary<string, object> viewModelState, bool suspending)
        {
            if (!suspending)
            {
                _serialExecutor.CancelAll();
                _listExecutor.CancelAll();

                if (_networkStatusChangedEventSubscriptionToken != null)
                {
                    _networkStatusChangedEventSubscriptionToken.Dispose();
                    _networkStatusChangedEventSubscriptionToken = null;
                }

                if (_resetTaskEventSubscriptionToken != null)
                {
                    _resetTaskEventSubscriptionToken.Dispose();
                    _resetTaskEventSubscriptionToken = null;
                }

                if (_serverSettingChangedEventSubscriptionToken != null)
                {
                    _serverSettingChangedEventSubscriptionToken.Dispose();
                    _serverSettingChangedEventSubscriptionToken = null;
                }

                if (_genericSignOutTaskEventToken != null)
                {
                    _genericSignOutTaskEventToken.Dispose();
                    _genericSignOutTaskEventToken = null;
                }

                await _quickLoginConfirmDialogViewModel.AbortDialogAsync();
                await _queryTeacherPasswordDialogViewModel.AbortDialogAsync();
                await _teacherQuickLoginDialogViewModel.AbortDialogAsync();
            }

            base.OnNavigatedFrom(viewModelState, suspending);
        }

        /// <summary>
        /// Subscribes to the four events on every arrival, then resets the wizard through
        /// Initialize. The tokens are released in OnNavigatedFrom.
        /// </summary>
        public override void OnNavigatedTo(object navigationParameter,
            NavigationMode navigationMode,
            Dictionary<string, object> viewModelState)
        {
            base.OnNavigatedTo(navigationParameter, navigationMode, viewModelState);
            _resetTaskEventSubscriptionToken = _resetTaskEvent.Subscribe(OnResetTaskEvent);
            _genericSignOutTaskEventToken = _genericSignOutTaskEvent.Subscribe(OnGenericSignOutTaskEvent);
            _serverSettingChangedEventSubscriptionToken = _serverSettingChangedEvent.Subscribe(OnServerSettingChanged);
            _networkStatusChangedEventSubscriptionToken = _networkStatusChangedEvent.Subscribe(OnNetworkStatusChanged);
            Initialize();
        }

        /// <summary>
        /// Aborts open dialogs and cancels serial work, then runs SignOutAsync on the serial
        /// executor so it cannot overlap another command. Failures go to the exception handling
        /// service, since an async void handler has no caller to receive them.
        /// </summary>
        private async void OnGenericSignOutTaskEvent(Payload obj)
        {
            try
            {
                await CancelAllAsync();
                await this._serialExecutor.RunAsync(this.SignOutAsync);
            }
            catch (Exception e)
            {
                this._exceptionHandlingService.HandleException(e);
            }
        }

        /// <summary>
        /// A server-setting change leads to the same sign-out as the generic sign-out event.
        /// </summary>
        private async void OnServerSettingChanged(Payload obj)
        {
            try
            {
                await CancelAllAsync();
                await this._serialExecutor.RunAsync(this.SignOutAsync);
            }
            catch (Exception e)
            {
                this._exceptionHandlingService.HandleException(e);
            }
        }

        /// <summary>
        /// Dialogs are aborted before the serial executor is cancelled. List loads on _listExecutor
        /// are not cancelled here.
        /// </summary>
        private async Task CancelAllAsync()
        {
            await this._quickLoginConfirmDialogViewModel.AbortDialogAsync();
            await this._queryTeacherPasswordDialogViewModel.AbortDialogAsync();
            await this._teacherQuickLoginDialogViewModel.AbortDialogAsync();
            this._serialExecutor.CancelAll();
        }

        /// <summary>
        /// Cancels current work, then navigates to the Reset page through Reset on the serial
        /// executor.
        /// </summary>
        private async void OnResetTaskEvent(Payload obj)
        {
            try
            {
                await CancelAllAsync();
                await this._serialExecutor.RunAsync(this.Reset);
            }
            catch (Exception e)
            {
                this._exceptionHandlingService.HandleException(e);
            }
        }

        /// <summary>
        /// Passes the new availability to UpdateNetworkStatus on the serial executor, which ignores
        /// a report that matches the current state.
        /// </summary>
        private async void OnNetworkStatusChanged(bool isAvairable)
        {
            try
            {
                await CancelAllAsync();
                await this._serialExecutor.RunAsync(token => this.UpdateNetworkStatus(isAvairable, token));
            }
            catch (Exception e)
            {
                this._exceptionHandlingService.HandleException(e);
            }
        }

        private async Task GoForwordAsync()
        {
            await this._serialExecutor.RunAsync(this.GoForword);
        }

        private async Task GoBackAsync()
        {
            await this._serialExecutor.RunAsync(this.GoBack);
        }

        /// <summary>
        /// Clears every selection and list, then either marks the view offline and stops, or
        /// returns to page 0. If PageIndex is already 0, the setter would not fire, so
        /// OnPageIndexChanged is called directly to load the nulled grade list. The early return
        /// still leaves both using blocks, ending the process states.
        /// </summary>
        private void Initialize()
        {
            try
            {
                using (_showProgressState.BeginProcessing())
                using (_processState.BeginProcessing())
                {
                        this.SelectedStudentGrade = null;
                        this.SelectedStudentGroup = null;
                        this.SelectedStudent = null;
                        this.StudentGrades = null;
                        this.StudentGroups = null;
                        this.Students = null;

                        if (!_networkStatusMonitor.IsAvailable)
                        {
                            this.IsOffline = true;
                            return;
                        }

                        if (this.PageIndex == PageIndexStudentGradeList)
                        {
                            this.OnPageIndexChanged();
                        }
                        else
                        {
                            this.PageIndex = PageIndexStudentGradeList;
                        }

                        this.IsOffline = false;
                    
                }
            }
            catch (Exception e)
            {
                _exceptionHandlingService.HandleException(e);
            }
        }

        #region StudentGradePage

        private async Task ShowStudentGradePageAsync()
        {
            await this._serialExecutor.RunAsync(this.ShowStudentGradePage);
        }

        private async Task ReloadStudentGradePageAsync()
        {
            await this._serialExecutor.RunAsync(this.ReloadStudentGradePage);
        }

        /// <summary>
        /// Cancels any earlier list load before running this one, so only the newest request fills
        /// the page. Cancellation is ignored; any other failure is logged and its message shown on
        /// the grade page. Callers continue before the load ends because the method is async void.
        /// </summary>
        private async void LoadStudentGrades()
        {
            try
            {
                using (this._showProgressState.BeginProcessing())
                {
                    this._listExecutor.CancelAll();
                    await this._listExecutor.RunAsync(this.LoadStudentGradesAsync);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Log.Warn(e);
                this.StudentGradePageMessage = e.Message;
                this.HasStudentGradePageMessage = true;
            }
        }

        /// <summary>
        /// True when online and not already on the grade page.
        /// </summary>
        private bool CanShowStudentGradePage
        {
            get { return !this.IsOffline && this.PageIndex != PageIndexStudentGradeList; }
        }

        /// <summary>
        /// Ignored unless the grade page is showing. The old selection is cleared first, so an
        /// unknown grade leaves nothing selected. For a known grade, StudentGroups is set before
        /// PageIndex changes, so OnPageIndexChanged finds the groups present and starts no fetch.
        /// </summary>
        private async Task SelectStudentGradeAsync(string grade)
        {
            await this._serialExecutor.RunAsync(token =>
            {
                if (this.PageIndex != PageIndexStudentGradeList) return;

                this.SelectedStudentGrade = null;
                this.SelectedStudentGroup = null;
                this.SelectedStudent = null;

                var entry = this.StudentGrades.FirstOrDefault(e => e.Value == grade);
                if (entry == null) return;

                this.SelectedStudentGrade = grade;
                this.StudentGroups = entry.UserGroups;
                this.PageIndex = PageIndexStudentGroupList;
            });
        }

        #endregion

        #region StudentGroupPage

        private async Task ShowStudentGroupPageAsync()
        {
            await this._serialExecutor.RunAsync(this.ShowStudentGroupPage);
        }

        private async Task ReloadStudentGroupsAsync()
        {
            await this._serialExecutor.RunAsync(this.ReloadStudentGroupsPage);
        }

        /// <summary>
        /// Same pattern as LoadStudentGrades, with failures shown on the group page.
        /// </summary>
        private async void LoadStudentGroups()
        {
            try
            {
                using (this._showProgressState.BeginProcessing())
                {
                    this._listExecutor.CancelAll();
                    await this._listExecutor.RunAsync(this.LoadStudentGroupsAsync);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Log.Warn(e);
                this.StudentGroupPageMessage = e.Message;
                this.HasStudentGroupPageMessage = true;
            }
        }

        /// <summary>
        /// Also needs a chosen grade, since the group list comes from that grade.
        /// </summary>
        private bool CanShowStudentGroupPage
        {
            get
            {
                return !this.IsOffline && this.PageIndex != PageIndexStudentGroupList &&
                       this.SelectedStudentGrade != null;
            }
        }

        /// <summary>
        /// Students is cleared before moving to page 2 so OnPageIndexChanged fetches the new
        /// group's members. If the old list were kept, the cache check would keep showing the
        /// previous group's students.
        /// </summary>
        private async Task SelectStudentGroupAsync(RemoteUserGroup userGroup)
        {
            await this._serialExecutor.RunAsync(token =>
            {
                if (this.PageIndex != PageIndexStudentGroupList ||
                    this.SelectedStudentGrade == null) return;

                this.SelectedStudentGroup = userGroup;
                this.SelectedStudent = null;
                this.Students = null;
                this.PageIndex = PageIndexStudentList;
            });
        }

        #endregion

        #region StudentPage

        private async Task ShowStudentPageAsync()
        {
            await this._serialExecutor.RunAsync(this.ShowStudentPage);
        }

        private async Task ReloadStudentPageAsync()
        {
            await this._serialExecutor.RunAsync(this.ReloadStudentPage);
        }

        /// <summary>
        /// The lambda captures the group passed in, so the fetch uses it even if the selection
        /// changes later. Failures are shown on the student page.
        /// </summary>
        private async void LoadStudents(RemoteUserGroup userGroup)
        {
            try
            {
                using (this._showProgressState.BeginProcessing())
                {
                    this._listExecutor.CancelAll();
                    await this._listExecutor.RunAsync(token => this.LoadStudentsAsync(userGroup, token));
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Log.Warn(e);
                this.StudentPageMessage = e.Message;
                this.HasStudentPageMessage = true;
            }
        }

        private bool CanShowStudentPage
        {
            get
            {
                return !this.IsOffline && this.PageIndex != PageIndexStudentList &&
                       this.SelectedStudentGrade != null && this.SelectedStudentGroup != null;
            }
        }

        /// <summary>
        /// Moves to the confirm page only from the student list while a grade and group are still
        /// set.
        /// </summary>
        private async Task SelectStudentAsync(StudentTag user)
        {
            await this._serialExecutor.RunAsync(token =>
            {
                if (this.PageIndex != PageIndexStudentList ||
                    this.SelectedStudentGrade == null ||
                    this.SelectedStudentGroup == null) return;

                this.SelectedStudent = user;
                this.PageIndex = PageIndexStudentLogIn;
            });
        }

        /// <summary>
        /// Queues the overload that takes a token on the serial executor.
        /// </summary>
        private async Task ImpersonateAsStudentAsync()
        {
            await this._serialExecutor.RunAsync(this.ImpersonateAsStudentAsync);
        }

        #endregion

        #region TeacherPage

        private async Task ListTeachersAsync()
        {
            await this._serialExecutor.RunAsync(this.ListTeachersAsync);
        }

        #endregion

        /// <summary>
        /// A change refreshes the page commands, since the show rules and CanGoForword test
        /// IsOffline.
        /// </summary>
        public bool IsOffline
        {
            get { return this._isOffline; }
            private set
            {
                if (this.SetProperty(ref this._isOffline, value))
                {
                    this.RaiseShowPageCommandCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Raises the derived properties by name and makes each command with a can-execute delegate
        /// query it again. Called after changes to offline state, page, and the grade and group
        /// selections.
        /// </summary>
        private void RaiseShowPageCommandCanExecuteChanged()
        {
            this.OnPropertyChanged("CanShowStudentGradePage");
            this.OnPropertyChanged("CanShowStudentGroupPage");
            this.OnPropertyChanged("CanShowStudentPage");

            this.OnPropertyChanged("CanGoBack");
            this.OnPropertyChanged("CanGoForword");

            this.ShowStudentGradePageCommand.RaiseCanExecuteChanged();
            this.ShowStudentGroupPageCommand.RaiseCanExecuteChanged();
            this.ShowStudentPageCommand.RaiseCanExecuteChanged();
            this.GoBackCommand.RaiseCanExecuteChanged();
            this.GoForwordCommand.RaiseCanExecuteChanged();
        }

        public int PageIndex
        {
            get { return this._pageIndex; }
            set
            {
                if (this.SetProperty(ref this._pageIndex, value))
                {
                    this.OnPageIndexChanged();
                }
            }
        }

        /// <summary>
        /// Cancels any list load for the previous page before starting one for the new page, so a
        /// late result cannot fill the wrong list. A list is fetched only when its cache is null,
        /// and the confirm page loads nothing. The student list also needs a selected group,
        /// because the fetch uses its id.
        /// </summary>
        private void OnPageIndexChanged()
        {
            this.OnPropertyChanged("IsStudentGradePage");
            this.OnPropertyChanged("IsStudentGroupPage");
            this.OnPropertyChanged("IsStudentPage");

            this.RaiseShowPageCommandCanExecuteChanged();
            this._listExecutor.CancelAll();
            switch (this._pageIndex)
            {
                case PageIndexStudentGradeList:
                    if (this.StudentGrades == null) this.LoadStudentGrades();
                    break;

                case PageIndexStudentGroupList:
                    if (this.StudentGroups == null) this.LoadStudentGroups();
                    break;

                case PageIndexStudentList:
                    if (this.Students == null && this.SelectedStudentGroup != null)
                    {
                        this.LoadStudents(this.SelectedStudentGroup);
                    }
                    break;
            }
        }

        /// <summary>
        /// Number of pages unlocked by the selections, counted until the first null one. For
        /// example, a grade and group chosen with no student gives 3.
        /// </summary>
        public int AvailablePageCount
        {
            get
            {
                if (this.SelectedStudentGrade == null) return 1;
                if (this.SelectedStudentGroup == null) return 2;
                if (this.SelectedStudent == null) return 3;
                return 4;
            }
        }

        public bool IsStudentGradePage
        {
            get { return this.PageIndex == PageIndexStudentGradeList; }
        }

        public bool IsStudentGroupPage
        {
            get { return this.PageIndex == PageIndexStudentGroupList; }
        }

        public bool IsStudentPage
        {
            get { return this.PageIndex == PageIndexStudentList; }
        }

        public IProcessState ShowProgressState
        {
            get { return this._showProgressState; }
        }

        public IProcessState ProcessState
        {
            get { return this._processState; }
        }

        public string AppVersionString { get; }

        /// <summary>
        /// Empty when no user is signed in.
        /// </summary>
        public string SchoolName
        {
            get
            {
                var signedInUser = _impersonateService.SignedInUser;
                if (signedInUser == null) return string.Empty;
                return signedInUser.GetDisplaySchoolName();
            }
        }

        public string SelectedStudentGrade
        {
            get { return this._selectedStudentGrade; }
            private set
            {
                // Grade and group changes refresh can-execute state because the show and forward
                // rules test them. The student setter raises only AvailablePageCount.
                if (this.SetProperty(ref this._selectedStudentGrade, value))
                {
                    this.RaiseShowPageCommandCanExecuteChanged();
                    this.OnPropertyChanged("AvailablePageCount");
                }
            }
        }

        public RemoteUserGroup SelectedStudentGroup
        {
            get { return this._selectedStudentGroup; }
            private set
            {
                if (this.SetProperty(ref this._selectedStudentGroup, value))
                {
                    this.RaiseShowPageCommandCanExecuteChanged();
                    this.OnPropertyChanged("AvailablePageCount");
                }
            }
        }

        public StudentTag SelectedStudent
        {
            get { return this._selectedStudent; }
            private set
            {
                if (this.SetProperty(ref this._selectedStudent, value))
                {
                    this.OnPropertyChanged("AvailablePageCount");
                }
            }
        }

        public IEnumerable<RemoteGrade> StudentGrades
        {
            get { return this._studentGrades; }
            private set { this.SetProperty(ref this._studentGrades, value); }
        }

        public IEnumerable<RemoteUserGroup> StudentGroups
        {
            get { return this._studentGroups; }
            private set { this.SetProperty(ref this._studentGroups, value); }
        }

        public IEnumerable<StudentTag> Students
        {
            get { return this._students; }
            private set { this.SetProperty(ref this._students, value); }
        }

        public IAsyncCommand<string> SelectStudentGradeCommand { get; }
        public IAsyncCommand ShowStudentGradePageCommand { get; }
        public ICommand ReloadStudentGradePageCommand { get; }

        public IAsyncCommand<RemoteUserGroup> SelectStudentGroupCommand { get; }
        public IAsyncCommand ShowStudentGroupPageCommand { get; }
        public ICommand ReloadStudentGroupPageCommand { get; }

        public IAsyncCommand<StudentTag> SelectStudentCommand { get; }
        public IAsyncCommand ShowStudentPageCommand { get; }
        public ICommand ReloadStudentPageCommand { get; }

        public ICommand ImpersonateAsStudentCommand { get; }

        public IAsyncCommand GoBackCommand { get; }
        public IAsyncCommand GoForwordCommand { get; }

        /// <summary>
        /// Back is allowed from every page except the grade list.
        /// </summary>
        public bool CanGoBack
        {
            get
            {
                switch (this.PageIndex)
                {
                    case PageIndexStudentGroupList:
                    case PageIndexStudentList:
                    case PageIndexStudentLogIn:
                        return true;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Forward from pages 0 and 1 follows the show rule of the next page. From the student list
        /// it also needs a chosen student. The confirm page has no next page.
        /// </summary>
        public bool CanGoForword
        {
            get
            {
                switch (this.PageIndex)
                {
                    case PageIndexStudentGradeList:
                        return this.CanShowStudentGroupPage;

                    case PageIndexStudentGroupList:
                        return this.CanShowStudentPage;

                    case PageIndexStudentList:
                        return !this.IsOffline &&
                               this.SelectedStudentGrade != null &&
                               this.SelectedStudentGroup != null &&
                               this.SelectedStudent != null;

                    default:
                        return false;
                }
            }
        }

        public IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel
        {
            get { return this._quickLoginConfirmDialogViewModel; }
        }

        public IQueryTextDialogViewModel QueryTeacherPasswordDialogViewModel
        {
            get { return this._queryTeacherPasswordDialogViewModel; }
        }

        public ICommand TeacherCommand { get; }

        public ITeacherQuickLoginDialogViewModel TeacherQuickLoginDialogViewModel
        {
            get { return this._teacherQuickLoginDialogViewModel; }
        }

        #region public bool HasStudentGradePageMessage { get; }

        /// <summary>
        /// Each page keeps a flag and a text. The loaders clear both before fetching and set them
        /// on an empty result, and the wrappers set them on a failure.
        /// </summary>
        private bool _hasStudentGradePageMessage = false;

        public bool HasStudentGradePageMessage
        {
            get { return this._hasStudentGradePageMessage; }
            private set { this.SetProperty(ref this._hasStudentGradePageMessage, value); }
        }

        #endregion

        #region public string StudentGradePageMessage { get; }

        private string _studentGradePageMessage;

        public string StudentGradePageMessage
        {
            get { return this._studentGradePageMessage; }
            private set { this.SetProperty(ref this._studentGradePageMessage, value); }
        }

        #endregion

        #region public bool HasStudentGroupPageMessage { get; }

        private bool _hasStudentGroupPageMessage = false;

        public bool HasStudentGroupPageMessage
        {
            get { return this._hasStudentGroupPageMessage; }
            private set { this.SetProperty(ref this._hasStudentGroupPageMessage, value); }
        }

        #endregion

        #region public string StudentGroupPageMessage { get; }

        private string _studentGroupPageMessage;

        public string StudentGroupPageMessage
        {
            get { return this._studentGroupPageMessage; }
            private set { this.SetProperty(ref this._studentGroupPageMessage, value); }
        }

        #endregion

        #region public bool HasStudentPageMessage { get; }

        private bool _hasStudentPageMessage = false;

        public bool HasStudentPageMessage
        {
            get { return this._hasStudentPageMessage; }
            private set { this.SetProperty(ref this._hasStudentPageMessage, value); }
        }

        #endregion

        #region public string StudentPageMessage { get; }

        private string _studentPageMessage;

        public string StudentPageMessage
        {
            get { return this._studentPageMessage; }
            private set { this.SetProperty(ref this._studentPageMessage, value); }
        }

        #endregion
    }
}
