/*
 * Hosts the desktop page's state and commands and wires its child dialog and panel view models
 * together. The constructor keeps the injected services and builds three ProcessState objects that
 * gate command execution: card-creation and submit commands run through a progress-aware wrapper
 * of the main ProcessState, dialog-opening commands share DialogState, and the rest use
 * ProcessState directly. Child view models are built in dependency order so that shared instances
 * (server capabilities, screen-sharing status, trajectory pointer, drawing settings, the
 * screen-sharing flag) reach every dialog that takes them. As the current-note proxy, IsOpened
 * gates every query about the open note, and each delete, add or copy notification first awaits
 * CloseNoteSessionViewModelAsync, clearing IsOpened and calling OnClosed only when that returns
 * true.
 */
using FayeClient;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Rest;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.ActionMessage;
using QuataTix.Logic.Events.Configurations;
using QuataTix.Logic.Events.CourseManagement;
using QuataTix.Logic.Events.Async;
using QuataTix.Logic.Events.Generic;
using QuataTix.Logic.Events.Logic;
using QuataTix.Logic.Events.Reset;
using QuataTix.Logic.Events.User.UserGroup;
using QuataTix.Logic.Helpers;
using QuataTix.Logic.Models.Conflict;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Contents;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Products;
using QuataTix.Logic.Models.Remote.Products.Clips;
using QuataTix.Logic.Models.Remote.Products.Managers;
using QuataTix.Logic.Models.Remote.Products.Uploaded;
using QuataTix.Logic.Models.Remote.Products.Users;
using QuataTix.Logic.Models.Remote.Users;
using QuataTix.Logic.Models.Remote.Users.Personals;
using QuataTix.Logic.Models.User;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.ScreenReceiver;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.CourseManagement.Pdf;
using QuataTix.Logic.Services.CourseManagement.Zip;
using QuataTix.Logic.Services.Downloads;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Timeline;
using QuataTix.Logic.Services.Timeline.Clips;
using QuataTix.Logic.Services.Uploads;
using QuataTix.Logic.ViewModels.BackgroundTaskMonitor;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;
using QuataTix.Logic.ViewModels.CourseManagement;
using QuataTix.Logic.ViewModels.DataExchange;
using QuataTix.Logic.ViewModels.Desktop;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.Print;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.Search;
using QuataTix.Logic.ViewModels.SelectNote;
using QuataTix.Logic.ViewModels.SetUpAccount;
using QuataTix.Logic.ViewModels.SetUpAccount.EduBunCastDx;
using QuataTix.Logic.ViewModels.Sidebar;
using QuataTix.Logic.ViewModels.Submission;
using QuataTix.Logic.ViewModels.Trajectory;
using QuataTix.Logic.ViewModels.UserProfile;
using QuataTix.Resources;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Mvvm.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI;
using QuataTix.Logic.Services.Timeline.Quota;
using QuataTix.Logic.ViewModels.Timeline.Quota;
using Windows.Storage;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class DesktopPageViewModel : ViewModel, IDesktopPageViewModel, SelectNote.ICurrentNoteProxy, Services.Print.IPrintCallback
    {
        /// <summary>
        /// Takes every service the page and its child view models need. Child view models are built
        /// here rather than injected, so several of them can receive the same shared state objects.
        /// </summary>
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
            ICoreWindowPointerTracker pointerTracker,
            IUserSessionService userSessionService,
            IUserSettingsRepository userSettingsRepository,
            IWebBrowseInformationService webBrowseInformationService,
            IBackgroundTaskMonitorService backgroundTaskMonitorService,
            IAppPackageInformationService appPackageInformationService,
            INoteSessionViewModelFactory noteSessionViewModelFactory,
            ICardClipViewModelFactory cardClipViewModelFactory,
            IViewSwitch viewSwitch)
        {
            // Records the app's display name and version each time a desktop page view model is
            // constructed.
            Log.InfoFormat(Log.Current(), "[ctor]{0} Version:{1}", appPackageInformationService.GetAppDisplayName(), appPackageInformationService.GetVersionString());
            _resourceLoader = resourceLoader;
            _navigationService = navigationService;
            _notificationAcceralator = notificationAcceralator;
            _messageDialogService = messageDialogService;
            _printService = printService;
            _exceptionHandlingService = exceptionHandlingService;
            _safeCommandFactory = safeCommandFactory;
            _userSessionService = userSessionService;
            _userSettingsRepository = userSettingsRepository;
            _backgroundTaskMonitorService = backgroundTaskMonitorService;
            _noteSessionViewModelFactory = noteSessionViewModelFactory;
            _viewSwitch = viewSwitch;

            // Main busy state. Most commands that change the note (capture, file pick, sign-out,
            // distribute, share, upload, remove, menu) are bound to it, so while one runs the
            // others wait on the same state.
            ProcessState = new ProcessState();
            // Separate busy state for commands that open dialogs, so opening a dialog does not
            // share its busy flag with the note-changing commands on ProcessState.
            DialogState = new ProcessState();
            HandleConflictState = new ProcessState();
            // Combines ProcessState with the view switch's progress-bar state. Title, draw, web,
            // map, submit and unlock-screen commands use this wrapper, so they share
            // ProcessState's busy flag and also involve the progress bar.
            var progressState = new ProgressProcessState(ProcessState, viewSwitch.ShowProgressBarState);
            // One flag instance is passed to both the edit dialog and the submission dialog, so
            // both read the same screen-sharing value.
            _isScreenSharing = new BooleanViewModel();
            // Fully qualified because the type name also occurs elsewhere in the imported
            // namespaces. It is passed to the screen-sharing status view model below.
            ScreenSharingSyncState = new QuataTix.Logic.ViewModels.ScreenSharing.ScreenSharingSyncState();
            Notification = new ConflictNotification();
            _systemPopupCancellationTokenContext = new CancellationTokenContext();

            // Event objects are fetched once from the aggregator and kept. Their subscription
            // tokens are stored in separate fields next to them.
            _resetTaskEvent = eventAggregator.GetEvent<ResetTaskEvent>();
            _serverSettingChangedEvent = eventAggregator.GetEvent<ServerSettingChangedEvent>();
            _genericSignOutTaskEvent = eventAggregator.GetEvent<GenericSignOutTaskEvent>();

            // Built before the screen receiver, edit and submission dialogs, because each of them
            // takes this instance. Constructed later, they would receive null from the still-unset
            // readonly field.
            _trajectoryPointerViewViewModel = new QuataTix.Logic.ViewModels.Trajectory.TrajectoryPointerViewViewModel(eventAggregator, pointerTracker);

            // Each command is created through the safe command factory with a process state and a
            // handler. A null final argument gives no can-execute predicate; only
            // UploadMaterialCommand passes one.
            CameraCommand = safeCommandFactory.FromAsyncHandler(ProcessState, CaptureAsync, null);
            TitleCommand = safeCommandFactory.FromAsyncHandler<TextCardTemplate>(progressState, AddTitleCardAsync, null);
            DrawCommand = safeCommandFactory.FromAsyncHandler(progressState, AddDrawnCardAsync, null);
            WebCommand = safeCommandFactory.FromAsyncHandler(progressState, AddWebPageCardAsync, null);
            MapCommand = safeCommandFactory.FromAsyncHandler(progressState, AddMapCardAsync, null);
            PickFileCommand = safeCommandFactory.FromAsyncHandler(ProcessState, PickFileAsync, null);
            // Sign-out is not exposed as a page command. It is handed to the user profile control
            // below, but it still runs under ProcessState.
            var signOutCommand = safeCommandFactory.FromAsyncHandler(ProcessState, SignOutAsync, null);
            DistributeCommand = safeCommandFactory.FromAsyncHandler<CardsUploadingArgs>(ProcessState, DistributeAsync, null);
            ShareCommand = safeCommandFactory.FromAsyncHandler<CardsUploadingArgs>(ProcessState, ShareAsync, null);
            // Submit is the only CardsUploadingArgs command built from a synchronous handler. It
            // runs under the progress-aware state rather than ProcessState alone.
            SubmitCommand = safeCommandFactory.FromSyncHandler<CardsUploadingArgs>(progressState, Submit, null);
            ShowSelectSubmissionDialogCommand = safeCommandFactory.FromAsyncHandler<CardsUploadingArgs>(ProcessState, ShowSelectSubmissionDialogAsync, null);
            // The predicate reads CurrentRole on every evaluation, so upload is enabled only while
            // the signed-in user's role is Teacher, whatever the arguments.
            UploadMaterialCommand = safeCommandFactory.FromAsyncHandler<CardsUploadingArgs>(ProcessState, UploadMaterialAsync, args => CurrentRole == Models.Remote.Role.Teacher);
            RemoveCommand = safeCommandFactory.FromAsyncHandler<RemoveCardArgs>(ProcessState, RemoveAsync, null);
            RequestUnlockScreenCommand = safeCommandFactory.FromAsyncHandler(progressState, UnlockScreenAsync, null);
            MenuCommand = safeCommandFactory.FromSyncHandler(ProcessState, GoToMenu, null);
            // All four dialog-opening commands and EditCommand share DialogState rather than
            // ProcessState.
            ShowShareTimelineDialogCommand = safeCommandFactory.FromAsyncHandler(DialogState, ShowShareTimelineDialogAsync, null);
            ShowSubmissionTimelineDialogCommand = safeCommandFactory.FromAsyncHandler(DialogState, ShowSubmissionTimelineDialogAsync, null);
            ShowSubmissionDialogCommand = safeCommandFactory.FromAsyncHandler<string>(DialogState, ShowSubmissionDialogAsync, null);
            ShowDocumentBoxDialogCommand = safeCommandFactory.FromAsyncHandler(DialogState, ShowMaterialBoxDialogAsync, null);
            EditCommand = safeCommandFactory.FromAsyncHandler<EditCardFrameCommandArgs>(DialogState, EditAsync, null);

            // Created before every dialog view model because most of them take this single shared
            // instance.
            _serverCapabilitiesViewModel = new QuataTix.Logic.ViewModels.Common.ServerCapabilitiesViewModel(userSessionService);
            // Shared by the screen receiver view and the edit dialog, so a tool or colour chosen
            // in one is seen by the other.
            _drawingSettingsViewModel = new QuataTix.Logic.ViewModels.Edit.DrawingSettingsViewModel();
            // A separate settings instance used only by the submission dialog, so annotation
            // choices there stay apart from editing. It starts with the pen tool and a fully
            // opaque colour (alpha 255).
            _annotationSettingsViewModel = new QuataTix.Logic.ViewModels.Edit.DrawingSettingsViewModel
            {
                SelectedColor = Color.FromArgb(255, 209, 46, 31),
                SelectedTool = DrawingTool.Pen
            };

            // One flag instance is given to both the course-management tool panel and the
            // select-note dialog, linking the two through shared state.
            var courseManagementToolPanelState = new BooleanViewModel();
            _courseManagementToolPanelViewModel = new QuataTix.Logic.ViewModels.CourseManagement.CourseManagementToolPanelViewModel(eventAggregator, safeCommandFactory, resourceLoader, courseManagementToolPanelState);

            // Launching the support page runs under ProcessState, like sign-out.
            var launchSupportPageCommand = safeCommandFactory.FromAsyncHandler(ProcessState, LaunchSupportPageAsync, null);
            // Reads SignedInUser once here, so the profile control holds the user who was signed
            // in when this view model was constructed.
            _userProfileControlViewModel = new UserProfileControlViewModel(userSessionService.SignedInUser, signOutCommand, launchSupportPageCommand);

            // Must exist before the timeline, material box, screen receiver, edit and submission
            // view models, because each of them takes this instance to report or read sharing
            // status.
            _screenSharingStatusViewViewModel = new QuataTix.Logic.ViewModels.ScreenSharing.ScreenSharingStatusViewViewModel(eventAggregator, safeCommandFactory, exceptionHandlingService, ScreenSharingSyncState);
            // The share and submission timeline dialogs are two distinct instances built from
            // identical arguments, so each keeps its own state.
            _shareTimelineDialogViewModel = new QuataTix.Logic.ViewModels.DataExchange.TimelineDialogViewModel(appPackageInformationService, resourceLoader, eventAggregator, safeCommandFactory, exceptionHandlingService, messageDialogService, printService, networkStatusMonitor, webBrowseInformationService, cardClipViewModelFactory, _serverCapabilitiesViewModel, _screenSharingStatusViewViewModel);
            _submissionTimelineDialogViewModel = new QuataTix.Logic.ViewModels.DataExchange.TimelineDialogViewModel(appPackageInformationService, resourceLoader, eventAggregator, safeCommandFactory, exceptionHandlingService, messageDialogService, printService, networkStatusMonitor, webBrowseInformationService, cardClipViewModelFactory, _serverCapabilitiesViewModel, _screenSharingStatusViewViewModel);
            _timeline2DialogViewModel = new QuataTix.Logic.ViewModels.DataExchange.Timeline2DialogViewModel(appPackageInformationService, resourceLoader, eventAggregator, safeCommandFactory, exceptionHandlingService, messageDialogService, printService, networkStatusMonitor, webBrowseInformationService, cardClipViewModelFactory, _serverCapabilitiesViewModel, _screenSharingStatusViewViewModel);
            _selectSubmissionDialogViewModel = new QuataTix.Logic.ViewModels.DataExchange.SelectSubmissionDialogViewModel(resourceLoader, safeCommandFactory, messageDialogService, networkStatusMonitor);
            _selectSendModeDialogViewModel = new QuataTix.Logic.ViewModels.DataExchange.SelectSendModeDialogViewModel(safeCommandFactory);
            _sendToDialogViewModel = new QuataTix.Logic.ViewModels.DataExchange.SendToDialogViewModel(resourceLoader, safeCommandFactory);
            _materialBoxDialogViewModel = new QuataTix.Logic.ViewModels.DataExchange.MaterialBoxDialogViewModel(appPackageInformationService, resourceLoader, eventAggregator, safeCommandFactory, windowInformationService, exceptionHandlingService, networkStatusMonitor, messageDialogService, printService, userSessionService, webBrowseInformationService, cardClipViewModelFactory, _serverCapabilitiesViewModel, _screenSharingStatusViewViewModel);
            _selectMaterialBoxFolderDialogViewModel = new QuataTix.Logic.ViewModels.DataExchange.SelectMaterialBoxFolderDialogViewModel(resourceLoader, safeCommandFactory, windowInformationService, networkStatusMonitor, cardClipViewModelFactory);
            // Depends on the capabilities, drawing settings, status and trajectory instances
            // created above, so it must stay after them.
            _screenReceiverViewViewModel = new QuataTix.Logic.ViewModels.ScreenSharing.ScreenReceiverViewViewModel(eventAggregator, resourceLoader, exceptionHandlingService, safeCommandFactory, _serverCapabilitiesViewModel, _drawingSettingsViewModel, cardClipViewModelFactory, viewSwitch, _screenSharingStatusViewViewModel, _trajectoryPointerViewViewModel);
            // Also receives ProcessState and the view switch's progress-bar state, so work started
            // inside the edit dialog shares this page's busy flag.
            _editDialogViewModel = new QuataTix.Logic.ViewModels.Edit.EditDialogViewModel(appPackageInformationService, eventAggregator, resourceLoader, exceptionHandlingService, messageDialogService, printService, safeCommandFactory, userSessionService, networkStatusMonitor, webBrowseInformationService, _serverCapabilitiesViewModel, _drawingSettingsViewModel, ProcessState, viewSwitch.ShowProgressBarState, _isScreenSharing, _screenSharingStatusViewViewModel, _trajectoryPointerViewViewModel, _courseManagementToolPanelViewModel);
            _submissionDialogViewModel = new QuataTix.Logic.ViewModels.DataExchange.SubmissionDialogViewModel(appPackageInformationService, eventAggregator, resourceLoader, exceptionHandlingService, safeCommandFactory, messageDialogService, printService, networkStatusMonitor, webBrowseInformationService, userSettingsRepository, cardClipViewModelFactory, _serverCapabilitiesViewModel, _annotationSettingsViewModel, viewSwitch.ShowProgressBarState, _isScreenSharing, _screenSharingStatusViewViewModel, _trajectoryPointerViewViewModel);
            _backgroundTaskMonitorViewModel = new QuataTix.Logic.ViewModels.BackgroundTaskMonitor.BackgroundTaskMonitorViewModel(resourceLoader, exceptionHandlingService, backgroundTaskMonitorService);
            // Built before the select-note dialog, which takes it as a constructor argument.
            _howToAddUserGroupMemberDialogViewModel = new QuataTix.Logic.ViewModels.Common.DialogViewModel(safeCommandFactory);
            _selectNoteDialogViewModel = new QuataTix.Logic.ViewModels.SelectNote.SelectNoteDialogViewModel(resourceLoader, safeCommandFactory, messageDialogService, networkStatusMonitor, viewSwitch, _howToAddUserGroupMemberDialogViewModel, courseManagementToolPanelState);
            // Constructed with both optional arguments null.
            _queryMaterialNameDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory, null, null);
            _printProgressViewViewModel = new QuataTix.Logic.ViewModels.Print.PrintProgressViewViewModel(eventAggregator);

            // Read once at construction; the value does not change during the view model's
            // lifetime.
            AppVersionString = appPackageInformationService.GetVersionString();
        }

        /// <summary>
        /// Exposes the concrete dialog view model through its interface.
        /// </summary>
        public ISelectSubmissionDialogViewModel SelectSubmissionDialogViewModel
        {
            get
            {
                return _selectSubmissionDialogViewModel;
            }
        }

        #region IPopupProvider[SelectNote.ICurrentNoteProxy] Implementation
        /// <summary>
        /// Gates every method of the current-note proxy below. While false, no other member of the
        /// proxy reads NoteSessionViewModel.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                return _isOpened;
            }
            // SetProperty from the Prism base class raises PropertyChanged only when the value
            // actually changes.
            private set
            {
                SetProperty(ref _isOpened, value);
            }
        }

        /// <summary>
        /// Precondition: a note must be open. Callers must check IsOpened first, because this
        /// throws NullReferenceException when nothing is open instead of returning null.
        /// </summary>
        public LocalCourseNoteView GetView()
        {
            if (!IsOpened) throw new NullReferenceException();
            return NoteSessionViewModel.Header;
        }

        /// <summary>
        /// The note id is not used. Any deletion notice tries to close the current session. If
        /// CloseNoteSessionViewModelAsync returns false, the method returns early, leaving IsOpened
        /// true and skipping OnClosed.
        /// </summary>
        public async Task OnNotifyNoteDeletedAsync(Guid noteId)
        {
            // Closing must succeed before the opened state is cleared, so IsOpened never reports
            // false while a session is still active.
            var result = await CloseNoteSessionViewModelAsync();
            if (!result) return;

            IsOpened = false;
            OnClosed();
        }

        public event EventHandler Closed;

        /// <summary>
        /// Returns false when nothing is open. Otherwise it compares against the open header's
        /// LocalNoteId; for example, when note A is open, passing A's id gives true and any other
        /// id gives false.
        /// </summary>
        public bool IsCurrentNote(Guid noteId)
        {
            if (!IsOpened) return false;
            return NoteSessionViewModel.Header.LocalNoteId == noteId;
        }

        /// <summary>
        /// Same pattern as IsCurrentNote, but compares the open header's LocalCourseId.
        /// </summary>
        public bool IsCurrentCourse(Guid courseId)
        {
            if (!IsOpened) return false;
            return NoteSessionViewModel.Header.LocalCourseId == courseId;
        }

        /// <summary>
        /// The course id is ignored here too. A failed close leaves the proxy open and skips
        /// OnClosed.
        /// </summary>
        public async Task OnNotifyCourseDeletedAsync(Guid courseId)
        {
            var result = await CloseNoteSessionViewModelAsync();
            if (!result) return;
            IsOpened = false;
            OnClosed();
        }

        /// <summary>
        /// Adding a course also closes the open note session, following the same close-then-clear
        /// order as the deletion notices.
        /// </summary>
        public async Task OnNotifyCourseAddedAsync()
        {
            var result = await CloseNoteSessionViewModelAsync();
            if (!result) return;
            IsOpened = false;
            OnClosed();
        }

        /// <summary>
        /// Checks whether clips can be copied into the given notes. If the check passes, it marks
        /// the proxy closed, as a successful close does.
        /// </summary>
        public async Task PrepareCopyAsync(IEnumerable<Guid> noteIds)
        {
            try
            {
                // Returns early when there are no clips or no destination notes, so the capacity
                // check is never asked about copying nothing.
                if (!AnyClips()) return;
                if (!noteIds.Any()) return;

                // The check is given the number of destination notes. For example, three selected
                // note ids pass 3 to CanCopyClipsToNotesAsync.
                var destinationNoteLengthToAdd = noteIds.Count();
                var result = await CanCopyClipsToNotesAsync(destinationNoteLengthToAdd);
                // Only a true result clears IsOpened and calls OnClosed. A false result returns
                // with the proxy still open.
                if (result)
                {
                    IsOpened = false;
                    OnClosed();
                    return;
                }
            }
            catch (Exception ex)
            {
                // Failures from the checks are passed to the exception handling service and not
                // rethrown, so the awaiting caller sees a completed task.
                _exceptionHandlingService.Handle(ex);
            }
        } 

        #endregion

        /// <summary>
        /// Has a private setter. Changes raise PropertyChanged through SetProperty.
        /// </summary>
        public bool IsDeparted
        {
            get { return _isDeparted; }
            private set { SetProperty(ref _isDeparted, value); }
        }
        private bool _isDeparted;
        private readonly IResourceLoader _resourceLoader;
        private readonly INavigationService _navigationService;
        private readonly INotificationAcceralator _notificationAcceralator;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IPrintService _printService;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly ISafeCommandFactory _safeCommandFactory;
        // accesser repositories
        private readonly IUserSessionService _userSessionService;
        private readonly IUserSettingsRepository _userSettingsRepository;
        private readonly IBackgroundTaskMonitorService _backgroundTaskMonitorService;
        private readonly INoteSessionViewModelFactory _noteSessionViewModelFactory;
        private readonly IViewSwitch _viewSwitch;
        // private members
        private IWaitingDialogViewModel _waitingDialogViewModel;
        private bool _isOpened;
        /// <summary>
        /// Reads the signed-in user's role on every access rather than caching it. It therefore
        /// requires a signed-in user with a personal user, and it reflects a change of user at
        /// once.
        /// </summary>
        public Models.Remote.Role CurrentRole
        {
            get { return _userSessionService.SignedInUser.PersonalUser.Role; }
        }

        // viewModels for user profile
        private readonly UserProfileControlViewModel _userProfileControlViewModel;

        /// <summary>
        /// Exposes the profile control through its interface. The control carries the sign-out and
        /// support-page commands built in the constructor.
        /// </summary>
        public IUserProfileControlViewModel UserProfileControlViewModel
        {
            get { return _userProfileControlViewModel; }
        }

        private readonly QuataTix.Logic.ViewModels.Common.ServerCapabilitiesViewModel _serverCapabilitiesViewModel;

        // viewModels for dialogs
        private readonly QuataTix.Logic.ViewModels.DataExchange.TimelineDialogViewModel _shareTimelineDialogViewModel;
        /// <summary>
        /// The concrete instances stay private fields. Views receive them only through these
        /// interface-typed properties.
        /// </summary>
        public QuataTix.Logic.ViewModels.DataExchange.ITimelineDialogViewModel ShareTimelineDialogViewModel
        {
            get { return _shareTimelineDialogViewModel; }
        }

        private readonly QuataTix.Logic.ViewModels.DataExchange.Timeline2DialogViewModel _timeline2DialogViewModel;
        public QuataTix.Logic.ViewModels.DataExchange.ITimeline2DialogViewModel Timeline2DialogViewModel
        {
            get { return _timeline2DialogViewModel; }
        }

        /// <summary>
        /// A second, distinct TimelineDialogViewModel, separate from the share dialog's instance.
        /// </summary>
        private readonly QuataTix.Logic.ViewModels.DataExchange.TimelineDialogViewModel _submissionTimelineDialogViewModel;
        public QuataTix.Logic.ViewModels.DataExchange.ITimelineDialogViewModel SubmissionTimelineDialogViewModel
        {
            get { return _submissionTimelineDialogViewModel; }
        }

        private readonly QuataTix.Logic.ViewModels.DataExchange.SubmissionDialogViewModel _submissionDialogViewModel;
        public QuataTix.Logic.ViewModels.DataExchange.ISubmissionDialogViewModel SubmissionDialogViewModel
        {
            get { return _submissionDialogViewModel; }
        }

        /// <summary>
        /// Exposed earlier through the SelectSubmissionDialogViewModel property.
        /// </summary>
        private readonly QuataTix.Logic.ViewModels.DataExchange.SelectSubmissionDialogViewModel _selectSubmissionDialogViewModel;

        private readonly QuataTix.Logic.ViewModels.DataExchange.MaterialBoxDialogViewModel _materialBoxDialogViewModel;
        public QuataTix.Logic.ViewModels.DataExchange.IMaterialBoxDialogViewModel MaterialBoxDialogViewModel
        {
            get { return _materialBoxDialogViewModel; }
        }

        private readonly QuataTix.Logic.ViewModels.DataExchange.SelectMaterialBoxFolderDialogViewModel _selectMaterialBoxFolderDialogViewModel;
        public QuataTix.Logic.ViewModels.DataExchange.ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel
        {
            get { return _selectMaterialBoxFolderDialogViewModel; }
        }

        private readonly QuataTix.Logic.ViewModels.DataExchange.SelectSendModeDialogViewModel _selectSendModeDialogViewModel;
        public QuataTix.Logic.ViewModels.DataExchange.ISelectSendModeDialogViewModel SelectSendModeDialogViewModel
        {
            get { return _selectSendModeDialogViewModel; }
        }

        private readonly QuataTix.Logic.ViewModels.DataExchange.SendToDialogViewModel _sendToDialogViewModel;
        public QuataTix.Logic.ViewModels.DataExchange.ISendToDialogViewModel SendToDialogViewModel
        {
            get { return _sendToDialogViewModel; }
        }

        private readonly QuataTix.Logic.ViewModels.ScreenSharing.ScreenSharingStatusViewViewModel _screenSharingStatusViewViewModel;

        private readonly QuataTix.Logic.ViewModels.Trajectory.TrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;

        private readonly QuataTix.Logic.ViewModels.ScreenSharing.ScreenReceiverViewViewModel _screenReceiverViewViewModel;
        public QuataTix.Logic.ViewModels.ScreenSharing.IScreenReceiverViewViewModel ScreenReceiverViewViewModel
        {
            get { return _screenReceiverViewViewModel; }
        }

        /// <summary>
        /// The same instance is wrapped by the progress-aware state and passed into the edit
        /// dialog, so all three report one busy flag.
        /// </summary>
        public ProcessState ProcessState
        {
            get;
            private set;
        }

        private readonly QuataTix.Logic.ViewModels.Edit.DrawingSettingsViewModel _drawingSettingsViewModel;
        /// <summary>
        /// The submission dialog's own settings, kept apart from _drawingSettingsViewModel.
        /// </summary>
        private readonly QuataTix.Logic.ViewModels.Edit.DrawingSettingsViewModel _annotationSettingsViewModel;
        /// <summary>
        /// Shared with the edit and submission dialogs, so this page and both dialogs read one
        /// flag.
        /// </summary>
        private readonly BooleanViewModel _isScreenSharing;

        private readonly QuataTix.Logic.ViewModels.Edit.EditDialogViewModel _editDialogViewModel;
        public QuataTix.Logic.ViewModels.Edit.IEditDialogViewModel EditDialogViewModel
        {
            get { return _editDialogViewModel; }
        }

        private readonly QuataTix.Logic.ViewModels.BackgroundTaskMonitor.BackgroundTaskMonitorViewModel _backgroundTaskMonitorViewModel;
        public QuataTix.Logic.ViewModels.BackgroundTaskMonitor.IBackgroundTaskMonitorViewModel BackgroundTaskMonitorViewModel
        {
            get { return _backgroundTaskMonitorViewModel; }
        }

        private readonly QuataTix.Logic.ViewModels.SelectNote.SelectNoteDialogViewModel _selectNoteDialogViewModel;
        public QuataTix.Logic.ViewModels.SelectNote.ISelectNoteDialogViewModel SelectNoteDialogViewModel
        {
            get { return _selectNoteDialogViewModel; }
        }

        public string AppVersionString { get; private set; }
        
        // Security Related
        private readonly CancellationTokenContext _systemPopupCancellationTokenContext;
        
        // Event Handling
        private readonly ResetTaskEvent _resetTaskEvent;
        /// <summary>
        /// Subscription tokens are kept per event. Prism's Unsubscribe takes such a token to remove
        /// the matching subscription.
        /// </summary>
        private SubscriptionToken _resetTaskEventSubscriptionToken;
        private readonly ServerSettingChangedEvent _serverSettingChangedEvent;
        private SubscriptionToken _serverSettingChangedEventSubscriptionToken;
        private readonly GenericSignOutTaskEvent _genericSignOutTaskEvent;
        private SubscriptionToken _genericSignOutTaskEventSubscriptionToken;
        
        // user session
        private IUserSession _userSession;

        /// <summary>
        /// Receives the same shared flag as the select-note dialog.
        /// </summary>
        private readonly QuataTix.Logic.ViewModels.CourseManagement.CourseManagementToolPanelViewModel _courseManagementToolPanelViewModel;

        public QuataTix.Logic.ViewModels.CourseManagement.ICourseManagementToolPanelViewModel CourseManagementToolPanelViewModel
        {
            get { return _courseManagementToolPanelViewModel; }
        }

        public ICommand MenuCommand { get; private set; }
        public IAsyncCommand<RemoveCardArgs> RemoveCommand { get; private set; }
        public IAsyncCommand<CardsUploadingArgs> DistributeCommand { get; private set; }
        public IAsyncCommand<CardsUploadingArgs> ShareCommand { get; private set; }
        public ISyncCommand<CardsUploadingArgs> SubmitCommand { get; private set; }
        /// <summary>
        /// Its can-execute depends on CurrentRole, so views bound to it are enabled only for a
        /// Teacher.
        /// </summary>
        public IAsyncCommand<CardsUploadingArgs> UploadMaterialCommand { get; private set; }

        public ICommand ShowShareTimelineDialogCommand { get; private set; }
        public ICommand ShowSubmissionTimelineDialogCommand { get; private set; }
        public ICommand ShowSubmissionDialogCommand { get; private set; }
        public ICommand ShowDocumentBoxDialogCommand { get; private set; }
        /// <summary>
        /// Typed as an async command with arguments, unlike the other dialog-opening commands, and
        /// bound to ProcessState instead of DialogState.
        /// </summary>
        public IAsyncCommand<CardsUploadingArgs> ShowSelectSubmissionDialogCommand { get; private set; }
        
        public ICommand PickFileCommand { get; private set; }
        /// <summary>
        /// Bound to DialogState and takes the frame arguments of the card being edited.
        /// </summary>
        public IAsyncCommand<EditCardFrameCommandArgs> EditCommand { get; private set; }
        public ICommand CameraCommand { get; private set; }
        public ICommand WebCommand { get; private set; }

        /// <summary>
        /// Created in the constructor with both optional arguments null.
        /// </summary>
        private readonly QueryTextDialogViewModel _queryMaterialNameDialogViewModel;
        /// <summary>
        /// The same instance was passed into the select-note dialog at construction.
        /// </summary>
        private readonly QuataTix.Logic.ViewModels.Common.DialogViewModel _howToAddUserGroupMemberDialogViewModel;

        /// <summary>
        /// Takes the event aggregator at construction.
        /// </summary>
        private readonly QuataTix.Logic.ViewModels.Print.PrintProgressViewViewModel _printProgressViewViewModel;

        private bool _isWaitingWithDialog;
        /// <summary>
        /// Backing store for the open note session. The proxy members read its Header only after
        /// IsOpened has been checked.
        /// </summary>
        private NoteSessionViewModel _noteSessionViewModel;
        /// <summary>
        /// Held as an IDisposable, so disposing it ends whatever period it represents.
        /// </summary>
        private IDisposable _printCallbackPeriod;

        #region IPrintCallback
        #endregion
    }
}
