/*
 * Builds and wires the view model behind the desktop note page: the constructor stores injected
 * services, creates the process states that gate commands, fetches Prism events, binds every
 * command to a handler, and constructs the child dialog and panel view models. Several child view
 * models receive the same instances (server capabilities, screen-sharing status, trajectory
 * pointer, drawing settings, the screen-sharing flag), so changes made through one are visible to
 * the others. The lifetime members answer whether a note session is open and which note and course
 * it holds. The deletion and addition notifications are forwarded unchanged to the matching Ask
 * methods. The child view models are created inside the constructor, so they all exist before any
 * command can run.
 */
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Events.Reset;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Sessions;
using DravoNia.UI.Desktop;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.BackgroundTaskMonitor;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.CourseManagement;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.Desktop;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.Print;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.SelectNote;
using QuataTix.ViewModels.Trajectory;
using QuataTix.ViewModels.UserProfile;
using Prism.Events;
using Prism.Windows.AppModel;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Storage;
using Unity;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.ViewModels
{
    public sealed partial class DesktopPageViewModel
        : ViewModelBase,
        IDesktopPageViewModel,
        ICurrentNoteProxy,
        IPrintCallback
    {
        #region -- Services --

        /// <summary>
        /// Kept for use after construction; services needed only while building children stay as
        /// constructor parameters and are not stored.
        /// </summary>
        private readonly IResourceLoader _resourceLoader;
        private readonly INavigationService _navigationService;
        private readonly INotificationAcceralator _notificationAcceralator;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IPrintService _printService;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly IUserSessionService _userSessionService;
        private readonly IUserSettingsRepository _userSettingsRepository;
        private readonly IBackgroundTaskMonitorService _backgroundTaskMonitorService;
        private readonly INoteSessionViewModelFactory _noteSessionViewModelFactory;
        private readonly IViewSwitch _viewSwitch;

        #endregion

        #region -- Events --

        /// <summary>
        /// Prism events resolved once from the event aggregator in the constructor and kept so the
        /// same event instances are used for later subscribing and publishing.
        /// </summary>
        private readonly ResetTaskEvent _resetTaskEvent;
        private readonly Events.Configurations.ServerSettingChangedEvent _serverSettingChangedEvent;
        private readonly GenericSignOutTaskEvent _genericSignOutTaskEvent;

        #endregion

        #region -- Events Subscription --

        /// <summary>
        /// Prism subscription tokens; a token returned by Subscribe is what Unsubscribe takes to
        /// detach that one handler, so each token is paired with the event field of the same name.
        /// </summary>
        private SubscriptionToken _resetTaskEventSubscriptionToken;
        private SubscriptionToken _serverSettingChangedEventSubscriptionToken;
        private SubscriptionToken _genericSignOutTaskEventSubscriptionToken;

        #endregion

        #region -- Resources --

        /// <summary>
        /// One flag object passed to both the edit dialog and the submission dialog, so both read
        /// and write the same screen-sharing state.
        /// </summary>
        private readonly BooleanViewModel _isScreenSharing;

        #endregion

        #region -- Commands --

        /// <summary>
        /// Each command is built by the safe command factory together with a process state;
        /// commands given the same state object share that state.
        /// </summary>
        public ICommand MenuCommand { get; }
        public IAsyncCommand<RemoveCardArgs> RemoveCommand { get; }
        public IAsyncCommand<CardsUploadingArgs> DistributeCommand { get; }
        public IAsyncCommand<CardsUploadingArgs> ShareCommand { get; }
        public ISyncCommand<CardsUploadingArgs> SubmitCommand { get; }
        public IAsyncCommand<CardsUploadingArgs> UploadMaterialCommand { get; }
        public ICommand ShowShareTimelineDialogCommand { get; }
        public ICommand ShowSubmissionTimelineDialogCommand { get; }
        public ICommand ShowSubmissionDialogCommand { get; }
        public ICommand ShowDirectSubmissionPreviewDialogCommand { get; }
        public ICommand ShowDocumentBoxDialogCommand { get; }
        public IAsyncCommand<CardsUploadingArgs> ShowSelectSubmissionDialogCommand { get; }
        public ICommand PickFileCommand { get; }
        /// <summary>
        /// Bound to DialogState, like the other dialog-opening commands, rather than to the main
        /// ProcessState.
        /// </summary>
        public IAsyncCommand<EditCardFrameCommandArgs> EditCommand { get; }
        public ICommand CameraCommand { get; }

        #endregion

        #region -- Child View Models --

        /// <summary>
        /// Passed to the screen receiver and the edit dialog, so both use the same pen colour and
        /// tool.
        /// </summary>
        private readonly DrawingSettingsViewModel _drawingSettingsViewModel;
        /// <summary>
        /// A separate settings instance preset to a highlighter, given only to the submission
        /// dialog so its annotation tool is independent of the main drawing settings.
        /// </summary>
        private readonly DrawingSettingsViewModel _annotationSettingsViewModel;
        private readonly UserProfileControlViewModel _userProfileControlViewModel;
        /// <summary>
        /// Same type as the share timeline dialog but a separate instance, so the two dialogs keep
        /// their own state apart from the services they are given.
        /// </summary>
        private readonly TimelineDialogViewModel _submissionTimelineDialogViewModel;
        private readonly SubmissionDialogViewModel _submissionDialogViewModel;
        private readonly TimelineDialogViewModel _shareTimelineDialogViewModel;
        private readonly Timeline2DialogViewModel _timeline2DialogViewModel;
        private readonly SelectSubmissionDialogViewModel _selectSubmissionDialogViewModel;
        private readonly SelectSendModeDialogViewModel _selectSendModeDialogViewModel;
        private readonly DravoNiaCameraDialogViewModel _cameraDialogViewModel;
        private readonly SendToDialogViewModel _sendToDialogViewModel;
        private readonly MaterialBoxDialogViewModel _materialBoxDialogViewModel;
        private readonly SelectMaterialBoxFolderDialogViewModel _selectMaterialBoxFolderDialogViewModel;
        /// <summary>
        /// Receives the shared drawing settings, screen-sharing status and trajectory pointer view
        /// models rather than its own copies.
        /// </summary>
        private readonly ScreenReceiverViewViewModel _screenReceiverViewViewModel;
        private readonly EditDialogViewModel _editDialogViewModel;
        private readonly BackgroundTaskMonitorViewModel _backgroundTaskMonitorViewModel;
        private readonly SelectNoteDialogViewModel _selectNoteDialogViewModel;
        private readonly CourseManagementToolPanelViewModel _courseManagementToolPanelViewModel;
        /// <summary>
        /// Created first among the children that depend on it and handed to the timeline, material
        /// box, screen receiver, edit and submission dialogs, so all of them read the same
        /// capability data.
        /// </summary>
        private readonly ServerCapabilitiesViewModel _serverCapabilitiesViewModel;
        private readonly PrintProgressViewViewModel _printProgressViewViewModel;
        private readonly ScreenSharingStatusViewViewModel _screenSharingStatusViewViewModel;
        private readonly TrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;
        private readonly QueryTextDialogViewModel _queryMaterialNameDialogViewModel;
        private readonly DialogViewModel _howToAddUserGroupMemberDialogViewModel;
        /// <summary>
        /// Created in the constructor and kept for the lifetime of this view model.
        /// </summary>
        private readonly CancellationTokenContext _systemPopupCancellationTokenContext;

        /// <summary>
        /// Exposes the select-submission dialog through the DataExchange interface type rather than
        /// the concrete class.
        /// </summary>
        public DataExchange.ISelectSubmissionDialogViewModel SelectSubmissionDialogViewModel => _selectSubmissionDialogViewModel;

        #endregion

        #region -- Properties' Backing Fields --

        // Lifetime Scope
        private bool _isOpened;
        /// <summary>
        /// Backing state for the note session; these fields only hold values while a note is open.
        /// </summary>
        private bool _isWaitingWithDialog;

        /// <summary>
        /// Must be non-null whenever IsOpened is true, since GetView, IsCurrentNote and
        /// IsCurrentCourse read its Header after checking only IsOpened.
        /// </summary>
        private NoteSessionViewModel _noteSessionViewModel;

        /// <summary>
        /// Held as IDisposable so the print callback registration can be ended by disposing it.
        /// </summary>
        private IDisposable _printCallbackPeriod;
        private IUserSession _userSession;
        private IWaitingDialogViewModel _waitingDialogViewModel;

        #endregion

        #region -- Properties' Getter/Setter --

        // Lifetime Scope
        public bool IsOpened
        {
            // Read without a lock; callers rely on it to decide whether NoteSessionViewModel can
            // be used.
            get { return _isOpened; }
            // SetProperty assigns and raises a change notification only when the value differs, so
            // setting the same value twice notifies once.
            private set { SetProperty(ref _isOpened, value); }
        }

        // LifeTime Scope
        public LocalCourseNoteView GetView()
        {
            // When no note is open this throws instead of returning null, so callers must check
            // IsOpened first or catch the exception.
            if (!IsOpened)
            {
                throw new NullReferenceException();
            }

            // Returns the header object of the open session, not a copy built here.
            return NoteSessionViewModel.Header;
        }

        // LifeTime Scope
        public event EventHandler Closed;

        // LifeTime Scope

        public bool IsCurrentNote(Guid noteId)
        {
            // Unlike GetView, a closed page answers false instead of throwing, so these checks can
            // be called at any time.
            if (!IsOpened)
            {
                return false;
            }

            // Compares the local note id; for example, with a note open whose LocalNoteId equals
            // the given id the result is true, and with no note open it is false whatever id is
            // passed.
            return NoteSessionViewModel.Header.LocalNoteId == noteId;
        }

        /// <summary>
        /// Same pattern as IsCurrentNote but compares against the header's LocalCourseId.
        /// </summary>
        public bool IsCurrentCourse(Guid courseId)
        {
            if (!IsOpened)
            {
                return false;
            }

            return NoteSessionViewModel.Header.LocalCourseId == courseId;
        }

        /// <summary>
        /// Notification callbacks from outside the page; each hands its argument straight to an Ask
        /// method that decides what to do with the open note.
        /// </summary>
        public Task OnNotifyNoteDeletedAsync(Guid noteId) => AskToDeleteNote(noteId);

        #endregion

        /// <summary>
        /// Forwards the deleted course id to AskToDeleteCourse.
        /// </summary>
        public Task OnNotifyCourseDeletedAsync(Guid courseId) => AskToDeleteCourse(courseId);

        /// <summary>
        /// A newly added course takes no argument and is handled by asking to close the current
        /// note.
        /// </summary>
        public Task OnNotifyCourseAddedAsync() => AskToCloseNote();

        /// <summary>
        /// The note ids passed in are forwarded as they are to AskToDeleteCourses.
        /// </summary>
        public Task PrepareCopyAsync(IEnumerable<Guid> noteIds) => AskToDeleteCourses(noteIds);

        /// <summary>
        /// Get-only and assigned once in the constructor, so every command bound to it keeps the
        /// same state object for the page's lifetime.
        /// </summary>
        public ProcessState ProcessState { get; }

        /// <summary>
        /// Raises a change notification through SetProperty only when the value changes; it can
        /// only be set from inside this class.
        /// </summary>
        public bool IsDeparted
        {
            get { return _isDeparted; }
            private set { SetProperty(ref _isDeparted, value); }
        }

        private bool _isDeparted;

        /// <summary>
        /// Read on every access from the signed-in user, so it follows the current session;
        /// UploadMaterialCommand's predicate relies on this.
        /// </summary>
        public Role CurrentRole => _userSessionService.SignedInUser.PersonalUser.Role;

        public IUserProfileControlViewModel UserProfileControlViewModel => _userProfileControlViewModel;

        public ITimelineDialogViewModel ShareTimelineDialogViewModel => _shareTimelineDialogViewModel;

        public ITimeline2DialogViewModel Timeline2DialogViewModel => _timeline2DialogViewModel;

        public ITimelineDialogViewModel SubmissionTimelineDialogViewModel => _submissionTimelineDialogViewModel;

        public ISubmissionDialogViewModel SubmissionDialogViewModel => _submissionDialogViewModel;

        public IMaterialBoxDialogViewModel MaterialBoxDialogViewModel => _materialBoxDialogViewModel;

        public ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel => _selectMaterialBoxFolderDialogViewModel;

        public ISelectSendModeDialogViewModel SelectSendModeDialogViewModel => _selectSendModeDialogViewModel;

        public IDravoNiaCameraDialogViewModel CameraDialogViewModel => _cameraDialogViewModel;
        public ISendToDialogViewModel SendToDialogViewModel => _sendToDialogViewModel;

        public IScreenReceiverViewViewModel ScreenReceiverViewViewModel => _screenReceiverViewViewModel;

        public IEditDialogViewModel EditDialogViewModel => _editDialogViewModel;

        public IBackgroundTaskMonitorViewModel BackgroundTaskMonitorViewModel => _backgroundTaskMonitorViewModel;

        public ISelectNoteDialogViewModel SelectNoteDialogViewModel => _selectNoteDialogViewModel;

        /// <summary>
        /// Assigned once at the end of the constructor from the package information service.
        /// </summary>
        public string AppVersionString { get; }

        public ICourseManagementToolPanelViewModel CourseManagementToolPanelViewModel => _courseManagementToolPanelViewModel;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>
        /// Called by an unity container.
        /// </remarks>
        public DesktopPageViewModel(
            IEventAggregator eventAggregator,
            IResourceLoader resourceLoader,
            INavigationService navigationService,
            IWindowInformationService windowInformationService,
            INetworkStatusMonitor networkStatusMonitor,
            INotificationAcceralator notificationAcceralator,
            IMessageDialogService messageDialogService,
            IPrintService printService,
            IExceptionHandlingService exceptionHandlingService,
            ISafeCommandFactory safeCommandFactory,
            DravoNia.UI.Lite.ICoreWindowPointerTracker pointerTracker,
            IUserSessionService userSessionService,
            IUserSettingsRepository userSettingsRepository,
            IWebBrowseInformationService webBrowseInformationService,
            IBackgroundTaskMonitorService backgroundTaskMonitorService,
            IAppPackageInformationService appPackageInformationService,
            INoteSessionViewModelFactory noteSessionViewModelFactory,
            ICardClipViewModelFactory cardClipViewModelFactory,
            IViewSwitch viewSwitch)
        {
            // Logs the app display name and version as soon as the view model is built, before any
            // field is assigned.
            Log.InfoFormat(
                Log.Current(),
                "[ctor]{0} Version:{1}",
                appPackageInformationService.GetAppDisplayName(),
                appPackageInformationService.GetVersionString());

            // user session service
            _userSessionService = userSessionService;

            // repository
            _userSettingsRepository = userSettingsRepository;

            // background task monitor
            _backgroundTaskMonitorService = backgroundTaskMonitorService;

            //
            // Real Services
            //

            _resourceLoader = resourceLoader;

            // All services are stored before the process states and commands are built, because
            // the command handlers use these fields.
            _navigationService = navigationService;

            _notificationAcceralator = notificationAcceralator;

            _messageDialogService = messageDialogService;

            _printService = printService;

            _exceptionHandlingService = exceptionHandlingService;

            _safeCommandFactory = safeCommandFactory;

            // Used to build the NoteSessionViewModel when a note is opened.
            _noteSessionViewModelFactory = noteSessionViewModelFactory;

            _viewSwitch = viewSwitch;

            //
            // ProcessState
            //

            ProcessState = new ProcessState();

            // Dialog-opening commands use this state, separate from ProcessState, so their busy
            // state is tracked apart from the main commands.
            DialogState = new ProcessState();

            // A third process state for conflict handling.
            HandleConflictState = new ProcessState();

            // Wraps ProcessState together with the view switch's progress bar state; commands
            // bound to it share the main ProcessState and also have the progress bar state
            // available.
            var mainProcessState = new ProgressProcessState(
                ProcessState, 
                viewSwitch.ShowProgressBarState);

            //
            // ProcessState events
            //

            _isScreenSharing = new BooleanViewModel();

            // Created before the screen sharing status view model, which receives this same
            // object.
            ScreenSharingSyncState = new ScreenSharingSyncState();

            Notification = new ConflictNotification();

            // A single context reused for system popups across the page's lifetime.
            _systemPopupCancellationTokenContext = new CancellationTokenContext();

            //
            // Event
            //

            _resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();

            // Fully qualified because the Configurations event namespace is not imported by a
            // using directive.
            _serverSettingChangedEvent = eventAggregator.GetEvent<Events.Configurations.ServerSettingChangedEvent>();

            _genericSignOutTaskEvent = eventAggregator.GetEvent<GenericSignOutTaskEvent>();

            //
            // ChildViewModel
            // NOTE: Initialization must precede any process.
            //

            _trajectoryPointerViewViewModel = new TrajectoryPointerViewViewModel(
                eventAggregator, pointerTracker);

            // Bound to plain ProcessState, so capture does not go through the progress-bar
            // wrapper.
            CameraCommand = safeCommandFactory.FromAsyncHandler(
                ProcessState, DravoNiaCameraCaptureAndAddSessionAsync);

            // The lambda passes the command parameter on as the TextCardTemplate to add as a title
            // card.
            TitleCommand = safeCommandFactory.FromAsyncHandler<TextCardTemplate>(
                mainProcessState, (x) => AddTitleCardAsync(x));

            DrawCommand = safeCommandFactory.FromAsyncHandler(
                mainProcessState, AddDrawnCardAsync);

            // Adding cards (title, drawing, web page, map) goes through mainProcessState, while
            // file import below uses plain ProcessState.
            WebCommand = safeCommandFactory.FromAsyncHandler(mainProcessState, AddWebPageCardAsync);

            MapCommand = safeCommandFactory.FromAsyncHandler(mainProcessState, AddMapCardAsync);

            PickFileCommand = safeCommandFactory.FromAsyncHandler(ProcessState, ImportFilesAsync);

            // Not stored on this class; it is handed only to the user profile control view model
            // below.
            var signOutCommand = safeCommandFactory.FromAsyncHandler(ProcessState, SignOut);
            
            DistributeCommand = safeCommandFactory.FromAsyncHandler<CardsUploadingArgs>(ProcessState, UploadAsDistribute);

            ShareCommand = safeCommandFactory.FromAsyncHandler<CardsUploadingArgs>(ProcessState, UploadAsSubmission);

            // The only upload command created from a synchronous handler, and it runs through
            // mainProcessState.
            SubmitCommand = safeCommandFactory.FromSyncHandler<CardsUploadingArgs>(mainProcessState, Submit);

            ShowSelectSubmissionDialogCommand = safeCommandFactory.FromAsyncHandler<CardsUploadingArgs>(
                ProcessState, DoConfirmedSubmissionToSelected);

            // The third argument is the can-execute predicate: it reads CurrentRole at evaluation
            // time, so the command is available only while the signed-in user's role is Teacher.
            UploadMaterialCommand = safeCommandFactory.FromAsyncHandler<CardsUploadingArgs>(
                ProcessState,
                DoConfirmedMaterialAttachment,
                args => CurrentRole == Role.Teacher);

            RemoveCommand = safeCommandFactory.FromAsyncHandler<RemoveCardArgs>(
                ProcessState, OnRemoveCards);

            RequestUnlockScreenCommand = safeCommandFactory.FromAsyncHandler(
                mainProcessState, OnPlaybackErrorOccurred);

            // A synchronous handler; opening a note is bound to the main ProcessState.
            MenuCommand = safeCommandFactory.FromSyncHandler(ProcessState, OpenNote);

            ShowShareTimelineDialogCommand = safeCommandFactory.FromAsyncHandler(
                DialogState, DoConfirmedQuickSendback);

            ShowSubmissionTimelineDialogCommand = safeCommandFactory.FromAsyncHandler(
                DialogState, DoConfirmedTimelineDistribution);

            ShowSubmissionDialogCommand = safeCommandFactory.FromAsyncHandler<string>(
                DialogState, DoConfirmedSubmission);

            ShowDirectSubmissionPreviewDialogCommand = safeCommandFactory.FromAsyncHandler(
                DialogState, DoConfirmedStudentSubmissionPreview);

            ShowDocumentBoxDialogCommand = safeCommandFactory.FromAsyncHandler(
                DialogState, DoConfirmedScreenShare);

            EditCommand = safeCommandFactory.FromAsyncHandler<EditCardFrameCommandArgs>(
                DialogState, OpenContent);

            _serverCapabilitiesViewModel = new ServerCapabilitiesViewModel(userSessionService);

            _drawingSettingsViewModel = new DrawingSettingsViewModel();

            // A fully opaque colour with the highlighter tool, set through an object initializer
            // right after construction.
            _annotationSettingsViewModel = new DrawingSettingsViewModel
            {
                SelectedColor = Color.FromArgb(255, 209, 46, 31),
                SelectedTool = DrawingTool.Highlighter,
            };

            // One boolean object given to both the course management panel and the select-note
            // dialog, so a change made by one is seen by the other.
            var showChildrenControlsSubject = new BooleanViewModel();

            _courseManagementToolPanelViewModel = new CourseManagementToolPanelViewModel(
                eventAggregator,
                safeCommandFactory,
                resourceLoader,
                showChildrenControlsSubject);

            // The support page handler is called with null as its argument.
            var callSupportPageCommand = safeCommandFactory.FromAsyncHandler(ProcessState, () => ExecuteShowSupportPageCommand(null));
            var callServiceStatusPageCommand = safeCommandFactory.FromAsyncHandler(ProcessState, OpenServicePageAsync);

            // Captures the signed-in user as it is at construction time, along with the three
            // commands built above.
            _userProfileControlViewModel = new UserProfileControlViewModel(
                userSessionService.SignedInUser,
                signOutCommand,
                callSupportPageCommand,
                callServiceStatusPageCommand);

            _screenSharingStatusViewViewModel = new ScreenSharingStatusViewViewModel(
                eventAggregator, safeCommandFactory, _exceptionHandlingService,
                ScreenSharingSyncState);

            // The share and submission timeline dialogs and the Timeline2 dialog are built from
            // the same argument list, so they share services and the same capability and
            // screen-sharing status instances.
            _shareTimelineDialogViewModel = new TimelineDialogViewModel(
                appPackageInformationService,
                _resourceLoader,
                eventAggregator,
                _safeCommandFactory,
                _exceptionHandlingService,
                _messageDialogService,
                _printService,
                networkStatusMonitor,
                webBrowseInformationService,
                cardClipViewModelFactory,
                _serverCapabilitiesViewModel,
                _screenSharingStatusViewViewModel,
                _userSettingsRepository);

            _submissionTimelineDialogViewModel = new TimelineDialogViewModel(
                appPackageInformationService,
                _resourceLoader,
                eventAggregator,
                _safeCommandFactory,
                _exceptionHandlingService,
                _messageDialogService,
                _printService,
                networkStatusMonitor,
                webBrowseInformationService,
                cardClipViewModelFactory,
                _serverCapabilitiesViewModel,
                _screenSharingStatusViewViewModel,
                _userSettingsRepository);

            _timeline2DialogViewModel = new Timeline2DialogViewModel(
                appPackageInformationService,
                _resourceLoader,
                eventAggregator,
                _safeCommandFactory,
                _exceptionHandlingService,
                _messageDialogService,
                _printService,
                networkStatusMonitor,
                webBrowseInformationService,
                cardClipViewModelFactory,
                _serverCapabilitiesViewModel,
                _screenSharingStatusViewViewModel,
                _userSettingsRepository);

            // Dialogs that only pick or confirm a choice take a small set of services.
            _selectSubmissionDialogViewModel = new SelectSubmissionDialogViewModel(
                _resourceLoader,
                _safeCommandFactory,
                _messageDialogService,
                networkStatusMonitor);
            _selectSendModeDialogViewModel = new SelectSendModeDialogViewModel(_safeCommandFactory);
            // Gets the progress bar state and the signed-in user captured at construction time.
            _cameraDialogViewModel = new DravoNiaCameraDialogViewModel(_resourceLoader, _messageDialogService, _safeCommandFactory, viewSwitch.ShowProgressBarState, userSettingsRepository, userSessionService.SignedInUser);
            _sendToDialogViewModel = new SendToDialogViewModel(_resourceLoader, _safeCommandFactory);

            // The material box dialog also needs window information and the user session service,
            // which the timeline dialogs do not take.
            _materialBoxDialogViewModel = new MaterialBoxDialogViewModel(
                appPackageInformationService,
                _resourceLoader,
                eventAggregator,
                _safeCommandFactory,
                windowInformationService,
                _exceptionHandlingService,
                networkStatusMonitor,
                _messageDialogService,
                printService,
                _userSessionService,
                webBrowseInformationService,
                cardClipViewModelFactory,
                _serverCapabilitiesViewModel,
                _screenSharingStatusViewViewModel,
                _userSettingsRepository);

            _selectMaterialBoxFolderDialogViewModel = new SelectMaterialBoxFolderDialogViewModel(
                _resourceLoader,
                _safeCommandFactory,
                windowInformationService,
                networkStatusMonitor,
                cardClipViewModelFactory);

            // Takes the shared drawing settings, so pen changes made here also affect the edit
            // dialog.
            _screenReceiverViewViewModel = new ScreenReceiverViewViewModel(
                eventAggregator,
                resourceLoader,
                exceptionHandlingService,
                safeCommandFactory,
                _serverCapabilitiesViewModel,
                _drawingSettingsViewModel,
                cardClipViewModelFactory,
                viewSwitch,
                _screenSharingStatusViewViewModel,
                _trajectoryPointerViewViewModel);

            // Created before the edit dialog, which takes this instance.
            _backgroundTaskMonitorViewModel = new BackgroundTaskMonitorViewModel(
                _resourceLoader,
                _exceptionHandlingService,
                backgroundTaskMonitorService);

            // Receives the main ProcessState and the shared screen-sharing flag, plus the camera
            // dialog and course management panel created above.
            _editDialogViewModel = new EditDialogViewModel(
                appPackageInformationService,
                eventAggregator,
                _resourceLoader,
                _exceptionHandlingService,
                _messageDialogService,
                printService,
                _safeCommandFactory,
                userSessionService,
                networkStatusMonitor,
                webBrowseInformationService,
                _serverCapabilitiesViewModel,
                _drawingSettingsViewModel,
                ProcessState,
                viewSwitch.ShowProgressBarState,
                _isScreenSharing,
                _screenSharingStatusViewViewModel,
                _trajectoryPointerViewViewModel,
                _courseManagementToolPanelViewModel,
                _backgroundTaskMonitorViewModel,
                windowInformationService,
                cardClipViewModelFactory,
                _cameraDialogViewModel,
                userSettingsRepository);

            // Takes the annotation settings rather than the drawing settings, and the user
            // settings repository appears twice in its argument list.
            _submissionDialogViewModel = new SubmissionDialogViewModel(
                appPackageInformationService,
                eventAggregator,
                _resourceLoader,
                _exceptionHandlingService,
                _safeCommandFactory,
                _messageDialogService,
                _printService,
                networkStatusMonitor,
                webBrowseInformationService,
                userSettingsRepository,
                cardClipViewModelFactory,
                _serverCapabilitiesViewModel,
                _annotationSettingsViewModel,
                viewSwitch.ShowProgressBarState,
                _isScreenSharing,
                _screenSharingStatusViewViewModel,
                _trajectoryPointerViewViewModel,
                _userSettingsRepository);

            // このView は Note 全体で共有される。
            _howToAddUserGroupMemberDialogViewModel = new DialogViewModel(_safeCommandFactory);

            // Gets the shared how-to dialog and the shared children-controls flag.
            _selectNoteDialogViewModel = new SelectNoteDialogViewModel(
                _resourceLoader,
                _safeCommandFactory,
                _messageDialogService,
                networkStatusMonitor,
                viewSwitch,
                _howToAddUserGroupMemberDialogViewModel,
                showChildrenControlsSubject);

            // The two trailing arguments are passed as null.
            _queryMaterialNameDialogViewModel = new QueryTextDialogViewModel(
                _safeCommandFactory, null, null);

            // Only needs the event aggregator.
            _printProgressViewViewModel = new PrintProgressViewViewModel(eventAggregator);

            // Asks the package information service for the version string a second time, after the
            // one used for the constructor log entry.
            AppVersionString = appPackageInformationService.GetVersionString();
        }
    }
}
