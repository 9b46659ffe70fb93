/*
 * Runs a four-step picker in which the user chooses a grade, then a user group within that grade,
 * then a student, and then confirms signing in as that student; a separate path asks for a teacher
 * password and opens a teacher quick-login dialog. PageIndex is the central state: each change
 * goes through OnPageIndexChanged, which raises the page and can-execute notifications and starts
 * a remote list load for the new page when its list is still null. Commands do their work through
 * _serialExecutor, while remote fetches are posted to _listExecutor, which is cancelled before
 * every new load. Event subscriptions are made in OnNavigatedTo and released when navigating away
 * without suspending. Reset, sign-out and server-setting events close any open dialogs and then
 * leave the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Events;
using QuataTix.Events.Configurations;
using QuataTix.Events.Reset;
using QuataTix.Events.Services;
using QuataTix.Formatting;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.ViewModels.Controls;
using Prism.Events;
using Prism.Windows.AppModel;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;

namespace QuataTix.ViewModels
{
  public sealed class ImpersonatePageViewModel : ViewModelBase, IImpersonatePageViewModel
  {
    #region Constants

    /// <summary>
    /// Page indices run 0 to 3 in picker order. GoForwordAsync and GoBackAsync step PageIndex by
    /// plus or minus one, so these values must stay consecutive. The log-in page (3) has no list,
    /// so OnPageIndexChanged loads nothing there.
    /// </summary>
    private const int PageIndexStudentGradeList = 0;
    private const int PageIndexStudentGroupList = 1;
    private const int PageIndexStudentList = 2;
    private const int PageIndexStudentLogIn = 3;

    #endregion

    #region Fields

    /// <summary>
    /// Cancelled by CancelAllAsync and by a non-suspending OnNavigatingFrom.
    /// ImpersonateAsStudentAsync and ListTeachersAsync each take a token provider from it and
    /// dispose that provider in a finally block.
    /// </summary>
    private readonly CancellationTokenContext _cancellationTokenContext;
    private readonly IExceptionHandlingService _exceptionHandlingService;
    private readonly GenericSignOutTaskEvent _genericSignOutTaskEvent;
    private readonly IImpersonateService _impersonateService;
    /// <summary>
    /// Runs the remote list fetches. Each Load method and OnPageIndexChanged call CancelAll on it
    /// before posting, so that only the fetch for the current page and selection can finish.
    /// </summary>
    private readonly TaskQueue _listExecutor;
    private readonly INavigationService _navigationService;
    private readonly NetworkStatusChangedEvent _networkStatusChangedEvent;
    private readonly INetworkStatusMonitor _networkStatusMonitor;

    /// <summary>
    /// Passed on its own to the impersonate and teacher commands. Combined with _showProgressState
    /// for the navigation commands. Initialize skips its whole reset while this state is
    /// processing.
    /// </summary>
    private readonly ProcessState _processState;
    private readonly QueryTextDialogViewModel _queryTeacherPasswordDialogViewModel;
    private readonly QuickLoginConfirmDialogViewModel _quickLoginConfirmDialogViewModel;
    private readonly IQuickLoginSettingsRepository _quickLoginSettingsRepository;
    private readonly ResetTaskEvent _resetTaskEvent;
    private readonly IResourceLoader _resourceLoader;
    /// <summary>
    /// Built with an argument of 1. Every command handler and event handler in this class runs its
    /// body through this one runner.
    /// </summary>
    private readonly TaskRunner _serialExecutor;

    private readonly ServerSettingChangedEvent _serverSettingChangedEvent;
    /// <summary>
    /// Exposed as ShowProgressState. The list loads and the remote calls mark only this state, not
    /// _processState.
    /// </summary>
    private readonly ProcessState _showProgressState;

    private readonly TeacherQuickLoginDialogViewModel
      _teacherQuickLoginDialogViewModel;
    
    
    /// <summary>
    /// Null means not subscribed. OnNavigatedTo subscribes only when a token is null, and
    /// OnNavigatingFrom disposes the token and sets it back to null, so visiting the page again
    /// never adds a second subscription.
    /// </summary>
    private SubscriptionToken _genericSignOutTaskEventToken;
    /// <summary>
    /// Each Has...PageMessage flag is paired with a message string. A Load method clears both
    /// before it fetches, and sets both when the result is empty or the fetch fails.
    /// </summary>
    private bool _hasStudentGradePageMessage;
    private bool _hasStudentGroupPageMessage;
    private bool _hasStudentPageMessage;
    private bool _isOffline;
    private SubscriptionToken _networkStatusChangedEventSubscriptionToken;
    private int _pageIndex;
    private SubscriptionToken _resetTaskEventSubscriptionToken;

    /// <summary>
    /// The selections form a chain: grade, then group, then student. Their setters notify
    /// AvailablePageCount, and the grade and group setters also refresh the CanShow and CanGo
    /// guards.
    /// </summary>
    private UserTag _selectedStudent;
    private string _selectedStudentGrade;
    private RemoteUserGroup _selectedStudentGroup;
    private SubscriptionToken _serverSettingChangedEventSubscriptionToken;
    private string _studentGradePageMessage;
    /// <summary>
    /// A null list means not loaded. OnPageIndexChanged fetches a page's list only while it is
    /// null, so the Reload and Select methods set a list to null to force a fresh fetch.
    /// </summary>
    private IEnumerable<RemoteGrade> _studentGrades;
    private string _studentGroupPageMessage;
    private IEnumerable<RemoteUserGroup> _studentGroups;
    private string _studentPageMessage;
    private IEnumerable<UserTag> _students;

    #endregion

    #region Constructors and Destructors

    public ImpersonatePageViewModel(
      IAppPackageInformationService appPackageInformationService,
      INavigationService navigationService,
      IEventAggregator eventAggregator,
      IExceptionHandlingService exceptionHandlingService,
      ISafeCommandFactory safeCommandFactory,
      INetworkStatusMonitor networkStatusMonitor,
      IResourceLoader resourceLoader,
      IQuickLoginSettingsRepository quickLoginSettingsRepository,
      IImpersonateService impersonateService)
    {
      _navigationService = navigationService;
      _exceptionHandlingService = exceptionHandlingService;
      _networkStatusMonitor = networkStatusMonitor;
      _resourceLoader = resourceLoader;
      _quickLoginSettingsRepository = quickLoginSettingsRepository;
      _impersonateService = impersonateService;

      AppVersionString = appPackageInformationService.GetVersionString();
      _resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();
      _genericSignOutTaskEvent =
        eventAggregator.GetEvent<GenericSignOutTaskEvent>();
      _networkStatusChangedEvent =
        eventAggregator.GetEvent<NetworkStatusChangedEvent>();
      _serverSettingChangedEvent =
        eventAggregator.GetEvent<ServerSettingChangedEvent>();

      // The same runner and cancellation context are shared by all handlers below. Both are
      // created once per view model and are not recreated on each navigation.
      _serialExecutor = new TaskRunner(1);
      _cancellationTokenContext = new CancellationTokenContext();
      _listExecutor = new TaskQueue();

      _processState = new ProcessState();
      _showProgressState = new ProcessState();
      // Wraps both states so the navigation commands mark them together. The impersonate and
      // teacher commands receive only _processState.
      var progressState = new ProgressProcessState(_processState,
        _showProgressState);

      _quickLoginConfirmDialogViewModel =
        new QuickLoginConfirmDialogViewModel(safeCommandFactory);
      _queryTeacherPasswordDialogViewModel =
        new QueryTextDialogViewModel(safeCommandFactory,
          resourceLoader.GetString("Code_EnterTheTeacherPassword"));
      _teacherQuickLoginDialogViewModel = new TeacherQuickLoginDialogViewModel(
        safeCommandFactory,
        impersonateService,
        navigationService,
        resourceLoader);

      // The Show... and GoBack/GoForword commands get a can-execute delegate. The Select and
      // Reload commands do not, and instead check PageIndex and the selections inside their
      // handlers.
      SelectStudentGradeCommand =
        safeCommandFactory.FromAsyncHandler<string>(progressState,
          SelectStudentGradeAsync);
      ShowStudentGradePageCommand = safeCommandFactory.FromAsyncHandler(
        progressState,
        ShowStudentGradePageAsync,
        () => CanShowStudentGradePage);
      ReloadStudentGradePageCommand =
        safeCommandFactory.FromAsyncHandler(progressState,
          ReloadStudentGradePageAsync);
      SelectStudentGroupCommand =
        safeCommandFactory.FromAsyncHandler<RemoteUserGroup>(progressState,
          SelectStudentGroupAsync);
      ShowStudentGroupPageCommand = safeCommandFactory.FromAsyncHandler(
        progressState,
        ShowStudentGroupPageAsync, () => CanShowStudentGroupPage);
      ReloadStudentGroupPageCommand =
        safeCommandFactory.FromAsyncHandler(progressState,
          ReloadStudentGroupsAsync);
      SelectStudentCommand =
        safeCommandFactory.FromAsyncHandler<UserTag>(progressState,
          SelectStudentAsync);
      ShowStudentPageCommand = safeCommandFactory.FromAsyncHandler(progressState,
        ShowStudentPageAsync, () => CanShowStudentPage);
      ReloadStudentPageCommand =
        safeCommandFactory.FromAsyncHandler(progressState, ReloadStudentPageAsync);
      ImpersonateAsStudentCommand =
        safeCommandFactory.FromAsyncHandler(_processState,
          ImpersonateAsStudentAsync);
      GoBackCommand = safeCommandFactory.FromAsyncHandler(progressState,
        GoBackAsync, () => CanGoBack);
      GoForwordCommand = safeCommandFactory.FromAsyncHandler(progressState,
        GoForwordAsync, () => CanGoForword);
      TeacherCommand = safeCommandFactory.FromAsyncHandler(_processState,
        ListTeachersAsync);
    }

    #endregion

    /// <summary>
    /// Each CanShow guard is false while offline or while already on that page. The group and
    /// student pages also need the earlier selections in the chain.
    /// </summary>
    private bool CanShowStudentGradePage
    {
      get { return !IsOffline && PageIndex != PageIndexStudentGradeList; }
    }

    private bool CanShowStudentGroupPage
    {
      get
      {
        return !IsOffline && PageIndex != PageIndexStudentGroupList &&
               SelectedStudentGrade != null;
      }
    }

    private bool CanShowStudentPage
    {
      get
      {
        return !IsOffline && PageIndex != PageIndexStudentList &&
               SelectedStudentGrade != null && SelectedStudentGroup != null;
      }
    }

    #region IImpersonatePageViewModel Members

    public bool IsOffline
    {
      get { return _isOffline; }
      private set
      {
        // Only an actual change (SetProperty returns true) refreshes the guards. This lets the
        // network handler set IsOffline repeatedly without raising extra notifications.
        if (SetProperty(ref _isOffline, value))
        {
          RaiseShowPageCommandCanExecuteChanged();
        }
      }
    }

    public int PageIndex
    {
      get { return _pageIndex; }
      set
      {
        // SetProperty reports no change when the same index is assigned again. For that reason
        // Initialize and OnNetworkStatusChanged call OnPageIndexChanged themselves when the index
        // is already 0, so that the grade list still loads.
        if (SetProperty(ref _pageIndex, value))
        {
          OnPageIndexChanged();
        }
      }
    }

    /// <summary>
    /// Counts how many pages are reachable from the selections made so far. For example, with grade
    /// "1" chosen and no group it returns 2, so only the grade and group pages are reachable.
    /// </summary>
    public int AvailablePageCount
    {
      get
      {
        if (SelectedStudentGrade == null)
        {
          return 1;
        }

        if (SelectedStudentGroup == null)
        {
          return 2;
        }

        if (SelectedStudent == null)
        {
          return 3;
        }

        return 4;
      }
    }

    public bool IsStudentGradePage
    {
      get { return PageIndex == PageIndexStudentGradeList; }
    }

    public bool IsStudentGroupPage
    {
      get { return PageIndex == PageIndexStudentGroupList; }
    }

    public bool IsStudentPage
    {
      get { return PageIndex == PageIndexStudentList; }
    }

    public IProcessState ShowProgressState
    {
      get { return _showProgressState; }
    }

    public IProcessState ProcessState
    {
      get { return _processState; }
    }

    #endregion



    public string AppVersionString { get; }

    public string SchoolName
    {
      get
      {
        var user = _impersonateService.SignedInUser;
        // Returns an empty string when no user is signed in, instead of null.
        return user == null ? string.Empty : user.GetDisplaySchoolName();
      }
    }

    public string SelectedStudentGrade
    {
      get { return _selectedStudentGrade; }
      private set
      {
        // After a change it refreshes the guards and AvailablePageCount, because clearing the
        // grade must disable the group and student pages.
        if (SetProperty(ref _selectedStudentGrade, value))
        {
          RaiseShowPageCommandCanExecuteChanged();
          OnPropertyChanged(nameof(AvailablePageCount));
        }
      }
    }

    public RemoteUserGroup SelectedStudentGroup
    {
      get { return _selectedStudentGroup; }
      private set
      {
        if (SetProperty(ref _selectedStudentGroup, value))
        {
          RaiseShowPageCommandCanExecuteChanged();
          OnPropertyChanged(nameof(AvailablePageCount));
        }
      }
    }

    public UserTag SelectedStudent
    {
      get { return _selectedStudent; }
      private set
      {
        // Changing the student refreshes AvailablePageCount only. Unlike the grade and group
        // setters, this setter does not call RaiseShowPageCommandCanExecuteChanged.
        if (SetProperty(ref _selectedStudent, value))
        {
          OnPropertyChanged(nameof(AvailablePageCount));
        }
      }
    }

    public IEnumerable<RemoteGrade> StudentGrades
    {
      get { return _studentGrades; }
      private set { SetProperty(ref _studentGrades, value); }
    }

    public IEnumerable<RemoteUserGroup> StudentGroups
    {
      get { return _studentGroups; }
      private set { SetProperty(ref _studentGroups, value); }
    }

    public IEnumerable<UserTag> Students
    {
      get { return _students; }
      private set { SetProperty(ref _students, value); }
    }

    public IAsyncCommand<string> SelectStudentGradeCommand { get; }

    public IAsyncCommand ShowStudentGradePageCommand { get; }

    public ICommand ReloadStudentGradePageCommand { get; }

    public IAsyncCommand<RemoteUserGroup> SelectStudentGroupCommand { get; }

    public IAsyncCommand ShowStudentGroupPageCommand { get; }

    public ICommand ReloadStudentGroupPageCommand { get; }

    public IAsyncCommand<UserTag> SelectStudentCommand { get; }

    public IAsyncCommand ShowStudentPageCommand { get; }

    public ICommand ReloadStudentPageCommand { get; }

    public ICommand ImpersonateAsStudentCommand { get; }

    public IAsyncCommand GoBackCommand { get; }

    public IAsyncCommand GoForwordCommand { get; }

    /// <summary>
    /// True on every page except the first, whether or not the app is offline. GoBackAsync checks
    /// it again inside the runner.
    /// </summary>
    public bool CanGoBack
    {
      get
      {
        switch (PageIndex)
        {
          case PageIndexStudentGroupList:
          case PageIndexStudentList:
          case PageIndexStudentLogIn:
            return true;
        }

        return false;
      }
    }

    /// <summary>
    /// From the grade and group pages, this reuses the guard of the next page. From the student
    /// list it needs a chosen student as well. On the log-in page (3) there is no next page, so it
    /// falls through to false.
    /// </summary>
    public bool CanGoForword
    {
      get
      {
        switch (PageIndex)
        {
          case PageIndexStudentGradeList:
            return CanShowStudentGroupPage;
          case PageIndexStudentGroupList:
            return CanShowStudentPage;
          case PageIndexStudentList:
            return !IsOffline &&
                   SelectedStudentGrade != null && SelectedStudentGroup != null &&
                   SelectedStudent != null;
        }

        return false;
      }
    }

    public IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel
    {
      get { return _quickLoginConfirmDialogViewModel; }
    }

    public IQueryTextDialogViewModel QueryTeacherPasswordDialogViewModel
    {
      get { return _queryTeacherPasswordDialogViewModel; }
    }

    public ICommand TeacherCommand { get; }

    public ITeacherQuickLoginDialogViewModel TeacherQuickLoginDialogViewModel
    {
      get { return _teacherQuickLoginDialogViewModel; }
    }

    public bool HasStudentGradePageMessage
    {
      get { return _hasStudentGradePageMessage; }
      private set { SetProperty(ref _hasStudentGradePageMessage, value); }
    }

    public string StudentGradePageMessage
    {
      get { return _studentGradePageMessage; }
      private set { SetProperty(ref _studentGradePageMessage, value); }
    }

    public bool HasStudentGroupPageMessage
    {
      get { return _hasStudentGroupPageMessage; }
      private set { SetProperty(ref _hasStudentGroupPageMessage, value); }
    }

    public string StudentGroupPageMessage
    {
      get { return _studentGroupPageMessage; }
      private set { SetProperty(ref _studentGroupPageMessage, value); }
    }

    public bool HasStudentPageMessage
    {
      get { return _hasStudentPageMessage; }
      private set { SetProperty(ref _hasStudentPageMessage, value); }
    }

    public string StudentPageMessage
    {
      get { return _studentPageMessage; }
      private set { SetProperty(ref _studentPageMessage, value); }
    }

    #region Overrides of ViewModelBase

    /// <summary>
    /// When suspending, subscriptions and running work are left in place. Otherwise, loads and
    /// token-based work are cancelled first, subscriptions are released, and the three dialogs are
    /// aborted. The base call comes after those awaits on that path, and straight away when
    /// suspending.
    /// </summary>
    public override async void OnNavigatingFrom(
      NavigatingFromEventArgs e,
      Dictionary<string, object> viewModelState,
      bool suspending)
    {
      if (!suspending)
      {
        _cancellationTokenContext.Cancel();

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

      base.OnNavigatingFrom(e, viewModelState, suspending);
    }

    /// <summary>
    /// The base call comes first, then any missing subscriptions are added. Initialize runs last,
    /// as the memo below explains.
    /// </summary>
    public override void OnNavigatedTo(
      NavigatedToEventArgs e,
      Dictionary<string, object> viewModelState)
    {
      base.OnNavigatedTo(e, viewModelState);

      if (_resetTaskEventSubscriptionToken == null)
      {
        _resetTaskEventSubscriptionToken =
          _resetTaskEvent.Subscribe(OnResetTaskEvent);
      }

      if (_genericSignOutTaskEventToken == null)
      {
        _genericSignOutTaskEventToken =
          _genericSignOutTaskEvent.Subscribe(OnGenericSignOutTaskEvent);
      }

      if (_serverSettingChangedEventSubscriptionToken == null)
      {
        _serverSettingChangedEventSubscriptionToken =
          _serverSettingChangedEvent.Subscribe(OnServerSettingChanged);
      }

      if (_networkStatusChangedEventSubscriptionToken == null)
      {
        _networkStatusChangedEventSubscriptionToken =
          _networkStatusChangedEvent.Subscribe(OnNetworkStatusChanged);
      }

      // MEMO: 非同期メソッドの await を抜ける前に return するとキャンセルされるみたいだから、
      // ナビゲーションが終わってから Initialize() を呼ぶようにした。
      // ここで NetworkStatusMonitor.IsAvailable をチェックして
      // Initialize() してしまうと、await の後にキャンセルされてしまう。
      Initialize();
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Dialogs are awaited inside runner tasks in ImpersonateAsStudentAsync and ListTeachersAsync.
    /// So the dialogs are aborted and the token context cancelled before the sign-out work is
    /// handed to the runner. The next page is AutoSignIn when quick-login settings exist, and
    /// SignIn otherwise. The history is cleared so that going back cannot return here.
    /// </summary>
    private async void OnGenericSignOutTaskEvent(Payload obj)
    {
      try
      {
        await CancelAllAsync();

        await _serialExecutor.RunAsync(async () =>
        {
          using (_showProgressState.BeginProcessing())
          using (_processState.BeginProcessing())
          {
            await _impersonateService.SignOutAsync();
            _navigationService.Navigate(
              _quickLoginSettingsRepository.GetQuickLoginSettrings() != null
                ? "AutoSignIn"
                : "SignIn", null);
            _navigationService.ClearHistory();
          }
        });
      }
      catch (OperationCanceledException)
      {
        // do nothing.
      }
      catch (Exception exception)
      {
        // OperationCanceledException is swallowed above because CancelAllAsync is expected to
        // cancel work. Every other exception goes to the handling service, since an async void
        // handler has no caller to observe it.
        _exceptionHandlingService.HandleException(exception);
      }
    }

    /// <summary>
    /// Handles a server-setting change with the same sequence as the sign-out handler: abort the
    /// dialogs, sign out, then navigate to AutoSignIn or SignIn and clear the history.
    /// </summary>
    private async void OnServerSettingChanged(Payload obj)
    {
      try
      {
        await CancelAllAsync();

        await _serialExecutor.RunAsync(async () =>
        {
          using (_showProgressState.BeginProcessing())
          using (_processState.BeginProcessing())
          {
            await _impersonateService.SignOutAsync();
            _navigationService.Navigate(
              _quickLoginSettingsRepository.GetQuickLoginSettrings() != null
                ? "AutoSignIn"
                : "SignIn", null);
            _navigationService.ClearHistory();
          }
        });
      }
      catch (OperationCanceledException)
      {
        // do nothing.
      }
      catch (Exception exception)
      {
        _exceptionHandlingService.HandleException(exception);
      }
    }

    /// <summary>
    /// Closes the confirm, password and teacher dialogs in that order, and only then cancels the
    /// token context that the impersonate and teacher flows use.
    /// </summary>
    private async Task CancelAllAsync()
    {
      await _quickLoginConfirmDialogViewModel.AbortDialogAsync();
      await _queryTeacherPasswordDialogViewModel.AbortDialogAsync();
      await _teacherQuickLoginDialogViewModel.AbortDialogAsync();
      _cancellationTokenContext.Cancel();
    }

    /// <summary>
    /// Runs the same abort step as the other handlers, then navigates to "Reset" through the
    /// runner.
    /// </summary>
    private async void OnResetTaskEvent(Payload obj)
    {
      try
      {
        await CancelAllAsync();

        await _serialExecutor.RunAsync(OnResetTaskEventCore);
      }
      catch (OperationCanceledException)
      {
        // do nothing.
      }
      catch (Exception exception)
      {
        _exceptionHandlingService.HandleException(exception);
      }
    }

    /// <summary>
    /// Both states are held while navigating, so no command or Initialize call starts during the
    /// switch.
    /// </summary>
    private void OnResetTaskEventCore()
    {
      using (_showProgressState.BeginProcessing())
      using (_processState.BeginProcessing())
      {
        _navigationService.Navigate("Reset", null);
        _navigationService.ClearHistory();
      }
    }

    /// <summary>
    /// CancelAllAsync runs on every status event, so open dialogs are closed even when nothing else
    /// changes. Going online acts only when the page was offline: it clears the selections and
    /// lists and restarts at the grade page. Going offline only sets IsOffline, which keeps the
    /// lists and selections but disables the guards.
    /// </summary>
    private async void OnNetworkStatusChanged(bool isAvairable)
    {
      try
      {
        await CancelAllAsync();

        await _serialExecutor.RunAsync(() =>
        {
          if (isAvairable)
          {
            if (!IsOffline)
            {
              return;
            }

            using (_showProgressState.BeginProcessing())
            using (_processState.BeginProcessing())
            {
              SelectedStudentGrade = null;
              SelectedStudentGroup = null;
              SelectedStudent = null;

              StudentGrades = null;
              StudentGroups = null;
              Students = null;

              // StudentGrades was just set to null. If the index is already 0, assigning it would
              // raise nothing, so OnPageIndexChanged is called directly to post the grade load.
              if (PageIndex == PageIndexStudentGradeList)
              {
                OnPageIndexChanged();
              }
              else
              {
                PageIndex = PageIndexStudentGradeList;
              }

              // IsOffline is cleared only after the load has been posted. The setter then
              // refreshes the guards, whose result depends on it.
              IsOffline = false;
            }
          }
          else
          {
            if (IsOffline)
            {
              return;
            }

            IsOffline = true;
          }
        });
      }
      catch (OperationCanceledException)
      {
        // do nothing.
      }
      catch (Exception exception)
      {
        _exceptionHandlingService.HandleException(exception);
      }
    }

    #endregion

    #region Handling Page Navigation

    /// <summary>
    /// CanGoForword is checked again inside the runner, because the state may have changed since
    /// the command's can-execute check. For example, on page 1 with a grade and group chosen, the
    /// index becomes 2 and the students load if Students is null.
    /// </summary>
    private async Task GoForwordAsync()
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (!CanGoForword)
        {
          return;
        }

        PageIndex += 1;
      });
    }

    /// <summary>
    /// Going back keeps the lists that are already loaded. For example, moving from 3 to 2 finds
    /// Students non-null, so OnPageIndexChanged fetches nothing.
    /// </summary>
    private async Task GoBackAsync()
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (!CanGoBack)
        {
          return;
        }

        PageIndex -= 1;
      });
    }

    /// <summary>
    /// Runs synchronously, not through the runner, and does nothing while _processState is busy. It
    /// always clears all selections and lists. When offline it returns early, with the states
    /// released by the using blocks and no load started, so the grade list waits for the network
    /// handler.
    /// </summary>
    private void Initialize()
    {
      try
      {
        if (_processState.IsProcessing)
        {
          return;
        }

        using (_showProgressState.BeginProcessing())
        using (_processState.BeginProcessing())
        {
          SelectedStudentGrade = null;
          SelectedStudentGroup = null;
          SelectedStudent = null;

          StudentGrades = null;
          StudentGroups = null;
          Students = null;

          if (!_networkStatusMonitor.IsAvailable)
          {
            IsOffline = true;
            return;
          }

          if (PageIndex == PageIndexStudentGradeList)
          {
            OnPageIndexChanged();
          }
          else
          {
            PageIndex = PageIndexStudentGradeList;
          }

          IsOffline = false;
        }
      }
      catch (Exception exception)
      {
        _exceptionHandlingService.HandleException(exception);
      }
    }

    /// <summary>
    /// There is no guard in the body. ShowStudentGradePageCommand's can-execute delegate limits
    /// when this runs.
    /// </summary>
    private async Task ShowStudentGradePageAsync()
    {
      await _serialExecutor.RunAsync(() =>
      {
        PageIndex = PageIndexStudentGradeList;
      });
    }

    /// <summary>
    /// Acts only on the grade page. Other pages ignore a grade reload.
    /// </summary>
    private async Task ReloadStudentGradePageAsync()
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (PageIndex != PageIndexStudentGradeList)
        {
          return;
        }

        // 学年一覧を再取得するために StudentGrades を null にして LoadStudentGrades() を呼ぶ。
        // ("SelectStudentGradeAsync()" ではユーザごとに学年一覧を再取得しなくても良いという
        // 前提に基づいて "StudentGrades != null" を条件としていた板はずだが、それと違う動きに
        // なる気がするので、個々にする。)
        StudentGrades = null;
        LoadStudentGrades();
      });
    }

    /// <summary>
    /// Cancels any earlier fetch and then posts a new one. The result is stored even when it is
    /// null. A null or empty result shows the not-registered message instead of a list.
    /// </summary>
    private void LoadStudentGrades()
    {
      _listExecutor.CancelAll();
      _listExecutor.Post(async cancellationToken =>
      {
        using (_showProgressState.BeginProcessing())
        {
          HasStudentGradePageMessage = false;
          StudentGradePageMessage = string.Empty;

          var grades =
            await _impersonateService.ListGradeUserGoupAsync(cancellationToken);
          StudentGrades = grades;

          if (grades == null || grades.Count <= 0)
          {
            StudentGradePageMessage =
              _resourceLoader.GetString("Code_GradeNotRegistered");
            HasStudentGradePageMessage = true;
          }
        }
      }, args =>
      {
        // Failures are logged at warning level and shown through the message pair, so the page
        // shows the exception text in place of the list.
        if (args.Exception != null)
        {
          Log.Warn(args.Exception);
          StudentGradePageMessage = args.Exception.Message;
          HasStudentGradePageMessage = true;
        }
      });
    }

    /// <summary>
    /// All three selections are cleared before the lookup. So a grade value not found in
    /// StudentGrades leaves nothing selected and stays on page 0. A matched grade supplies its own
    /// UserGroups, so moving to page 1 fetches nothing unless those groups are null.
    /// </summary>
    private async Task SelectStudentGradeAsync(string grade)
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (PageIndex != PageIndexStudentGradeList)
        {
          return;
        }

        SelectedStudentGrade = null;
        SelectedStudentGroup = null;
        SelectedStudent = null;

        var target = StudentGrades.FirstOrDefault(entry => entry.Value == grade);
        if (target == null)
        {
          return;
        }

        SelectedStudentGrade = grade;
        StudentGroups = target.UserGroups;
        PageIndex = PageIndexStudentGroupList;
      });
    }

    /// <summary>
    /// Needs only a chosen grade. The group list is reloaded only if StudentGroups is null.
    /// </summary>
    private async Task ShowStudentGroupPageAsync()
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (SelectedStudentGrade == null)
        {
          return;
        }

        PageIndex = PageIndexStudentGroupList;
      });
    }

    /// <summary>
    /// Both lists are set to null so that LoadStudentGroups fetches the grades again before it
    /// looks up the selected grade.
    /// </summary>
    private async Task ReloadStudentGroupsAsync()
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (PageIndex != PageIndexStudentGroupList || SelectedStudentGrade == null)
        {
          return;
        }

        // 種別と学級を再取得するために StudentGrades と StudentGroups を null にして LoadStudentGroups() を呼ぶ
        // ("SelectStudentGradeAsync()" や "ShowStudentGroupPageAsync()" ではユーザごとに種別と学級を
        // 再取得しなくても良いという前提に基づいて  "StudentGrades != null" と
        // "StudentGroups != null" を条件としていた板はずだが、それと違う動きになる気がするので、個々にする。)
        StudentGrades = null;
        StudentGroups = null;
        LoadStudentGroups();
      });
    }

    /// <summary>
    /// Grades are fetched only when StudentGrades is null. The groups are then taken from the entry
    /// whose Value equals SelectedStudentGrade. If no entry matches, StudentGroups keeps its value,
    /// which is null after a reload, and the not-registered message is shown.
    /// </summary>
    private void LoadStudentGroups()
    {
      _listExecutor.CancelAll();
      _listExecutor.Post(async cancellationToken =>
      {
        using (_showProgressState.BeginProcessing())
        {
          HasStudentGroupPageMessage = false;
          StudentGroupPageMessage = string.Empty;

          if (StudentGrades == null)
          {
            StudentGrades =
              await _impersonateService.ListGradeUserGoupAsync(cancellationToken);
          }

          var grade = StudentGrades.FirstOrDefault(
            entry => entry.Value == SelectedStudentGrade);
          if (grade != null)
          {
            StudentGroups = grade.UserGroups;
          }

          if (StudentGroups == null || !StudentGroups.Any())
          {
            StudentGroupPageMessage =
              _resourceLoader.GetString("Code_UserGroupNotRegistered");
            HasStudentGroupPageMessage = true;
          }
        }
      }, args =>
      {
        if (args.Exception != null)
        {
          Log.Warn(args.Exception);
          StudentGroupPageMessage = args.Exception.Message;
          HasStudentGroupPageMessage = true;
        }
      });
    }

    /// <summary>
    /// Students is cleared before PageIndex moves to 2, so OnPageIndexChanged always loads the
    /// group's students, even when the same group is chosen again. A null userGroup leaves no group
    /// selected, so no load starts.
    /// </summary>
    private async Task SelectStudentGroupAsync(RemoteUserGroup userGroup)
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (PageIndex != PageIndexStudentGroupList || SelectedStudentGrade == null)
        {
          return;
        }

        SelectedStudentGroup = userGroup;
        SelectedStudent = null;

        Students = null;

        PageIndex = PageIndexStudentList;
      });
    }

    /// <summary>
    /// Requires both a grade and a group. Students already loaded for that group are reused.
    /// </summary>
    private async Task ShowStudentPageAsync()
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (SelectedStudentGrade == null || SelectedStudentGroup == null)
        {
          return;
        }

        PageIndex = PageIndexStudentList;
      });
    }

    /// <summary>
    /// Only valid on the student page with a group chosen. It refetches the students for the
    /// current SelectedStudentGroup.
    /// </summary>
    private async Task ReloadStudentPageAsync()
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (PageIndex != PageIndexStudentList || SelectedStudentGroup == null)
        {
          return;
        }

        // ユーザ一覧を再取得するために Students を null にして LoadStudents() を呼ぶ
        // ("SelectStudentGroupAsync()" や "ShowStudentPageAsync()" ではユーザごとにユーザ一覧を
        // 再取得しなくても良いという前提に基づいて " Students == null" を条件としていた板はずだが、
        // それと違う動きになる気がするので、個々にする。)
        Students = null;
        LoadStudents(SelectedStudentGroup);
      });
    }

    /// <summary>
    /// The group is passed in, not read inside the fetch. The result is ordered with
    /// UserTagComparer. LINQ OrderBy is deferred, so Students holds a sequence that sorts again
    /// each time it is enumerated, including in the Any() check below.
    /// </summary>
    private void LoadStudents(RemoteUserGroup userGroup)
    {
      _listExecutor.CancelAll();
      _listExecutor.Post(async cancellationToken =>
      {
        using (_showProgressState.BeginProcessing())
        {
          HasStudentPageMessage = false;
          StudentPageMessage = string.Empty;

          var userTags =
            await _impersonateService.ListUsersInGroupAsync(userGroup.GroupId,
              cancellationToken);
          Students = userTags.OrderBy(item => item, new UserTagComparer());

          if (Students == null || !Students.Any())
          {
            StudentPageMessage =
              _resourceLoader.GetString("Code_StudentNotRegistered");
            HasStudentPageMessage = true;
          }
        }
      }, args =>
      {
        if (args.Exception != null)
        {
          Log.Warn(args.Exception);
          StudentPageMessage = args.Exception.Message;
          HasStudentPageMessage = true;
        }
      });
    }

    /// <summary>
    /// Moves to the log-in page. OnPageIndexChanged has no case for index 3, so nothing is fetched
    /// there.
    /// </summary>
    private async Task SelectStudentAsync(UserTag user)
    {
      await _serialExecutor.RunAsync(() =>
      {
        if (PageIndex != PageIndexStudentList || SelectedStudentGrade == null ||
            SelectedStudentGroup == null)
        {
          return;
        }

        SelectedStudent = user;
        PageIndex = PageIndexStudentLogIn;
      });
    }

    #endregion

    #region Logging in As Student

    /// <summary>
    /// The token provider is taken before the runner is entered and is disposed in finally, even
    /// when the confirm dialog is declined or an exception occurs. Its token is passed both to
    /// RunAsync and to ImpersonateAsync.
    /// </summary>
    private async Task ImpersonateAsStudentAsync()
    {
      var token = _cancellationTokenContext.GetTokenProvider();
      try
      {
        var cancellationToken = token.Token;
        await _serialExecutor.RunAsync(async () =>
        {
          if (PageIndex != PageIndexStudentLogIn || SelectedStudent == null)
          {
            return;
          }

          // The confirm text is the formatted grade, the group name and the student name joined by
          // single spaces.
          var detailText = new StringBuilder().Append(
            GradeFormatter.Format(_resourceLoader, SelectedStudentGrade, false))
            .Append(" ")
            .Append(SelectedStudentGroup.GroupName)
            .Append(" ")
            .Append(SelectedStudent.Name)
            .ToString();
          var result = await _quickLoginConfirmDialogViewModel.ShowAsync(
            detailText, _resourceLoader.GetString("Code_ConfirmQuickLogin"));
          if (!result)
          {
            return;
          }

          // The progress indicator is shown only for the remote call. Desktop opens only after
          // ImpersonateAsync completes, and the history is cleared so that going back cannot
          // return to this page.
          using (_showProgressState.BeginProcessing())
          {
            await
              _impersonateService.ImpersonateAsync(SelectedStudent.Id, null,
                cancellationToken);

            _navigationService.Navigate("Desktop", null);
            _navigationService.ClearHistory();
          }
        }, cancellationToken);
      }
      finally
      {
        token.Dispose();
      }
    }

    /// <summary>
    /// Raises PropertyChanged for the five guard properties and then refreshes the five commands
    /// that use them. Every setter that changes a guard input calls it.
    /// </summary>
    private void RaiseShowPageCommandCanExecuteChanged()
    {
      OnPropertyChanged(nameof(CanShowStudentGradePage));
      OnPropertyChanged(nameof(CanShowStudentGroupPage));
      OnPropertyChanged(nameof(CanShowStudentPage));
      OnPropertyChanged(nameof(CanGoBack));
      OnPropertyChanged(nameof(CanGoForword));

      ShowStudentGradePageCommand.RaiseCanExecuteChanged();
      ShowStudentGroupPageCommand.RaiseCanExecuteChanged();
      ShowStudentPageCommand.RaiseCanExecuteChanged();
      GoBackCommand.RaiseCanExecuteChanged();
      GoForwordCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Reads _pageIndex directly, so it can be called without changing the index. Cancelling
    /// _listExecutor first drops any fetch for the page being left. A load then starts only if the
    /// new page's list is null.
    /// </summary>
    private void OnPageIndexChanged()
    {
      OnPropertyChanged(nameof(IsStudentGradePage));
      OnPropertyChanged(nameof(IsStudentGroupPage));
      OnPropertyChanged(nameof(IsStudentPage));
      RaiseShowPageCommandCanExecuteChanged();

      _listExecutor.CancelAll();

      switch (_pageIndex)
      {
        case PageIndexStudentGradeList:
          if (StudentGrades == null)
          {
            LoadStudentGrades();
          }
          break;
        case PageIndexStudentGroupList:
          if (StudentGroups == null)
          {
            LoadStudentGroups();
          }
          break;
        case PageIndexStudentList:
          if (Students == null && SelectedStudentGroup != null)
          {
            LoadStudents(SelectedStudentGroup);
          }
          break;
      }
    }

    #endregion

    #region Teacher PC

    /// <summary>
    /// The password dialog runs inside the runner. If it is cancelled, nothing else happens.
    /// </summary>
    private async Task ListTeachersAsync()
    {
      var token = _cancellationTokenContext.GetTokenProvider();
      try
      {
        var cancellationToken = token.Token;
        await _serialExecutor.RunAsync(async () =>
        {
          if (!await _queryTeacherPasswordDialogViewModel.ShowDialogAsync())
          {
            return;
          }

          // The password is copied and the dialog text cleared, so the dialog view model does not
          // keep it after this point.
          var password = _queryTeacherPasswordDialogViewModel.Text;
          _queryTeacherPasswordDialogViewModel.Text = null;

          // If ValidateTeacherPasswordAsync throws, the method ends before the teacher dialog
          // opens. The validated password is then handed to that dialog.
          using (_showProgressState.BeginProcessing())
          {
            await
              _impersonateService.ValidateTeacherPasswordAsync(password,
                cancellationToken);
          }

          await _teacherQuickLoginDialogViewModel.ShowAsync(password);
        }, cancellationToken);
      }
      finally
      {
        token.Dispose();
      }
    }

    #endregion
  }
}
