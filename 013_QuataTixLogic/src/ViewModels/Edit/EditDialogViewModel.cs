/*
 * Drives a card editing dialog for a note session. The constructor stores the injected services,
 * builds combo box sources from CardPropertyPresets and binds each user command to the process
 * state that gates it. ShowDialogAsync attaches the dialog to a NoteSessionViewModel, selects the
 * first card, hooks session and tool panel events, and subscribes to network, realtime error and
 * print events on background threads. Screen sharing starts in BeginScreenSharingAsync, which
 * shows a cancellable waiting dialog and turns preparation failures into messages. It ends through
 * EndScreenSharing or the abort path, and a lost network leads to OnOffline. The release and
 * submit paths return to draw mode, pause the card and save pending seek, start time and source
 * changes.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Events.Print;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Events.Services;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Properties;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.CourseManagement;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using QuataTix.Logic.ViewModels.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.ViewModels.Edit
{
    
    public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IDialogSource, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback
    {
        // Sub dialog ViewModels
        private readonly WebCardBrowserDialogViewModel _webCardBrowserDialogViewModel;
        /// <summary>
        /// Built once in the constructor around _processState; the map browser gets only the edit
        /// state, while the web browser also gets showProgressState.
        /// </summary>
        private readonly MapCardBrowserDialogViewModel _mapCardBrowserDialogViewModel;

        // Card list
        private readonly CollectionViewSource _cardSeries;

        // ComboBox items source
        private readonly CollectionViewSource _backgroundPresetViewSource;
        /// <summary>
        /// These combo box sources are not grouped, unlike _cardSeries, and each is filled once in
        /// the constructor from a CardPropertyPresets factory.
        /// </summary>
        private readonly CollectionViewSource _durationSecondsSource;
        private readonly CollectionViewSource _fontSizePresetViewSource;
        private readonly CollectionViewSource _foregroundPresetViewSource;
        private readonly CollectionViewSource _horizontalAlignmentViewSource;
        private readonly CollectionViewSource _verticalAlignmentViewSource;

        // Service
        private readonly IAppPackageInformationService _appPackageInformationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IResourceLoader _resourceLoader;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IPrintService _printService;
        private readonly ISafeCommandFactory _safeCommandFactory;

        // Process
        private readonly ProcessState _processState;
        /// <summary>
        /// Combined with the edit state into a ProgressProcessState in the constructor, and passed
        /// on alone to the web card browser.
        /// </summary>
        private readonly ProcessState _showProgressState;

        // ViewModel
        private readonly BooleanViewModel _isScreenSharing;
        private readonly IScreenSharingStatusViewViewModel _screenSharingStatusViewViewModel;
        private readonly ITrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;
        private readonly ICourseManagementToolPanelViewModel _courseManagementToolPanelViewModel;
        
        // Network Status
        private readonly IUserSessionService _userSessionService;
        private readonly INetworkStatusMonitor _networkStatusMonitor;

        // State
        private readonly ProcessState _moveCurrentState;
        private bool _isAnimationSuspended;

        // Card view models
        private NoteSessionViewModel _noteSessionViewModel;
        private CardViewModel _selectedCard;
        private int _unloadingPosition = -1;

        // Semaphore
        private readonly SemaphoreContext _semaphoreContext;

        // ScreenSharing status
        private bool _shouldDrawPaletteShowing;

        // ScreenSharing pause monitor
        private CardClipOperationMonitor _opMonitor;

        // ScreenSharing busy dialog
        private IWaitingDialogViewModel _screenSharingStartingDialog;

        // ScreeSharing状態変更通知
        private readonly NetworkStatusChangedEvent _networkStatusChangedEvent;
        private readonly RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;
        /// <summary>
        /// Both tokens are set in ShowDialogAsync, where each handler is subscribed with
        /// ThreadOption.BackgroundThread, so those handlers do not run on the UI thread.
        /// </summary>
        private SubscriptionToken _networkStatusChangedEventToken;
        private SubscriptionToken _realtimeCommunicationErrorEventToken;

        // Information
        private string _displayCurrentFramePosition;

        // Delay process
        private DelayProcessTimer _delayProcessTimer;

        private IDisposable _printScenePeriod;

        // 描画先情報を取得するインターフェース
        private IKnownCardScreenRect _knownCardScreenRect;

        // 印刷中のシーンに対応する IDXImageRenderer を取得するアダプタ obj
        private DXImageRendererHost _printingImgeRendererHost;

        // 印刷プロセスの要求・通知に関するイベント
        private readonly PrintTaskEvent _printTaskEvent;
        /// <summary>
        /// Set in ShowDialogAsync from the subscription of OnPrintTaskEventHandled to
        /// _printTaskEvent.
        /// </summary>
        private SubscriptionToken _printTaskEventToken;

        // PDF出力時進捗ダイアログに表示する内容
        private IWaitingDialogViewModel _exportProgressDialog;

        // Transition
        private double _transitionScaleX = 1d;
        /// <summary>
        /// Scales start at 1 on both axes, with the pivot at 0.5, 0.5.
        /// </summary>
        private double _transitionScaleY = 1d;
        private Point _transitionPivot = new Point(0.5, 0.5);

        // Drawn auto save
        private readonly DirtyHandler _drawnDitryHandler;

        /// <summary>
        /// Commands are gated three ways: most use the local ProgressProcessState, some use
        /// _processState directly, and BrowseCommand and MapCommand use SubDialogState. Which state
        /// a command gets decides which other operations it shares a busy state with.
        /// </summary>
        public EditDialogViewModel(
            IAppPackageInformationService appPackageInformationService,
            IEventAggregator eventAggregator,
            IResourceLoader resourceLoader,
            IExceptionHandlingService exceptionHandlingService,
            IMessageDialogService messageDialogService,
            IPrintService printService,
            ISafeCommandFactory safeCommandFactory,
            IUserSessionService userSessionService,
            INetworkStatusMonitor networkStatusMonitor,
            IWebBrowseInformationService webBrowseInformationService,
            IServerCapabilitiesViewModel serverCapabilities,
            DrawingSettingsViewModel drawingSettingsViewModel,
            ProcessState editState,
            ProcessState showProgressState,
            BooleanViewModel isScreenSharing,
            IScreenSharingStatusViewViewModel screenSharingStatusViewModel,
            ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel,
            ICourseManagementToolPanelViewModel courseManagementToolPanelViewModel)
        {
            _appPackageInformationService = appPackageInformationService;
            _eventAggregator = eventAggregator;
            _resourceLoader = resourceLoader;
            _exceptionHandlingService = exceptionHandlingService;
            _messageDialogService = messageDialogService;
            _printService = printService;
            _safeCommandFactory = safeCommandFactory;
            _userSessionService = userSessionService;
            _networkStatusMonitor = networkStatusMonitor;
            ServerCapabilities = serverCapabilities;
            _processState = editState;
            _showProgressState = showProgressState;
            _isScreenSharing = isScreenSharing;
            _screenSharingStatusViewViewModel = screenSharingStatusViewModel;
            _trajectoryPointerViewViewModel = trajectoryPointerViewViewModel;
            _courseManagementToolPanelViewModel = courseManagementToolPanelViewModel;

            // A separate state used only by OnReleaseDialogAsync for syncing a seeking card, kept
            // apart from the edit state it runs inside.
            _moveCurrentState = new ProcessState();

            // Wraps the edit state together with showProgressState; most commands and the
            // AudioRecorder take this combined state rather than _processState itself.
            var processState = new ProgressProcessState(_processState, showProgressState);

            // Its own state, so the web and map browser commands are gated apart from the editing
            // commands.
            SubDialogState = new ProcessState();

            // With IsSourceGrouped true, whatever Source is later set to must be a collection of
            // groups.
            _cardSeries = new CollectionViewSource { IsSourceGrouped = true };
            // A maximum and initial count of 1 lets only one caller hold it at a time;
            // OnAbortDialogAsync holds it while ending screen sharing.
            _semaphoreContext = new SemaphoreContext(maximumCount: 1, initialCount: 1);

            // BeginScreenSharingAsync takes a fresh token source from this context on each start
            // and sets its Results when it finishes.
            _systemPopupCancellationTokenContext = new CancellationTokenContext();

            // The events are looked up once here, but handlers are subscribed only when the dialog
            // is shown.
            _networkStatusChangedEvent = eventAggregator.GetEvent<NetworkStatusChangedEvent>();
            _realtimeCommunicationErrorEvent = eventAggregator.GetEvent<RealtimeCommunicationErrorEvent>();
            _printTaskEvent = eventAggregator.GetEvent<PrintTaskEvent>();

            _horizontalAlignmentViewSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetHorizontalAlignmentPreset(),
            };

            _verticalAlignmentViewSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetVerticalAlignmentPreset(),
            };

            _foregroundPresetViewSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetForegroundPreset(),
            };

            // The only preset factory that is given the resource loader.
            _fontSizePresetViewSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetFontSizePreset(resourceLoader),
            };

            _backgroundPresetViewSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetBackgroundPreset(),
            };

            _durationSecondsSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetDurationSecondsPreset(),
            };

            DrawingSettings = drawingSettingsViewModel;
            // The recorder works under the combined progress state, so recording shares the busy
            // state of the progress-gated commands.
            AudioRecorder = new AudioRecorder(resourceLoader, processState, messageDialogService);
            // The browser sub-dialogs share this dialog's _processState, so they are gated by the
            // same edit state as the editor.
            _webCardBrowserDialogViewModel = new WebCardBrowserDialogViewModel(
                safeCommandFactory,
                messageDialogService,
                webBrowseInformationService,
                _processState,
                showProgressState);
            _mapCardBrowserDialogViewModel = new MapCardBrowserDialogViewModel(
                safeCommandFactory, messageDialogService, _processState);

            GoBackCommand = safeCommandFactory.FromAsyncHandler(processState, GoBackAsync);
            BeginEditDrawnCommand = safeCommandFactory.FromSyncHandler(processState, BeginEditDrawn);
            BeginEditTitleCommand = safeCommandFactory.FromSyncHandler(processState, BeginEditTitle);
            EndEditCommand = safeCommandFactory.FromAsyncHandler(processState, EndEditAsync);
            BrowseCommand = safeCommandFactory.FromAsyncHandler(SubDialogState, BrowseAsync);
            MapCommand = safeCommandFactory.FromAsyncHandler(SubDialogState, MapAsync);
            BeginAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(processState, BeginAudioCaptureAsync);
            EndAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(processState, EndAudioCaptureAsync);
            SubmitAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(processState, SubmitAudioCaptureAsync);
            DeleteAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(_processState, DeleteAudioCaptureAsync);
            StartAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(_processState, StartAudioCaptureAsync);
            StopAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(processState, StopAudioCaptureAsync);
            UndoAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(_processState, UndoAudioCaptureAsync);
            DrawingSelectPenCommand = safeCommandFactory.FromSyncHandler(processState, SelectPen);
            DrawingSelectEraserCommand = safeCommandFactory.FromSyncHandler(processState, SelectEraser);
            DrawingSelectLaserPointerCommand = safeCommandFactory.FromSyncHandler(processState, ToggleLaserPointer);
            // Each of these two commands gets a brand new ProcessState that no other command
            // shares, so they are not gated by the editor's states.
            PlayEndedCommand = safeCommandFactory.FromAsyncHandler(new ProcessState(), OnPlayEndedAsync);
            ToggleVisibleControlCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), ToggleVisibleControl);
            CopySelectedCardCommand = safeCommandFactory.FromAsyncHandler(processState, CopySelectedCardAsync);
            CopyCardSeriesCommand = safeCommandFactory.FromAsyncHandler(processState, CopyCardSeriesAsync);
            CopyEditingCardCommand = safeCommandFactory.FromAsyncHandler(processState, CopyEditingCard);
            CameraCommand = safeCommandFactory.FromAsyncHandler(_processState, CaptureAsync);
            AddTitleCardCommand = safeCommandFactory.FromAsyncHandler(processState, AddTitleCardAsync);
            AddDrawnCardCommand = safeCommandFactory.FromAsyncHandler(processState, AddDrawnCardAsync);
            AddWebCardCommand = safeCommandFactory.FromAsyncHandler(processState, AddWebCardAsync);
            AddMapCardCommand = safeCommandFactory.FromAsyncHandler(processState, AddMapCardAsync);
            PickFileCommand = safeCommandFactory.FromAsyncHandler(_processState, PickFileAsync);
            RemoveSelectedCardCommand = safeCommandFactory.FromAsyncHandler(_processState, RemoveSelectedCardAsync);
            ToggleScreenSharingCommand = safeCommandFactory.FromAsyncHandler(processState, ToggleScreenSharingAsync);
            PrintCommand = safeCommandFactory.FromAsyncHandler(ProcessState, PrintAsync);
            SaveAsPdfCommand = safeCommandFactory.FromAsyncHandler(ProcessState, SaveAsPdfAsync);
            SaveAsMovieCommand = safeCommandFactory.FromAsyncHandler(ProcessState, SaveAsMovieAsync);
            MovePrevCommand = safeCommandFactory.FromSyncHandler(ProcessState, MovePrev);
            MoveNextCommand = safeCommandFactory.FromSyncHandler(ProcessState, MoveNext);
            // Runs only when not screen sharing and either no card is selected or the selected
            // card is in CardEditMode.Nothing; for example, a card in Draw mode turns pinch-out
            // back off.
            GoBackForPinchOutCommad = safeCommandFactory.FromAsyncHandler<DXPinchOutCommandArgs>(
                processState,
                GoBackForPinchOutAsync,
                args => IsScreenSharing.Value == false && (SelectedCard == null || SelectedCard.EditMode == CardEditMode.Nothing));
            // Dirty marks from loading_DrawnChanged feed this handler, which has a two second
            // interval and two callbacks, AutoSaveDrawnAsync and OnDrawnDirtyAsync.
            _drawnDitryHandler = DirtyHandler.WithAsyncCallback(TimeSpan.FromSeconds(2), AutoSaveDrawnAsync, OnDrawnDirtyAsync);
        }


        /// <summary>
        /// Only drawing on the Base target marks the drawn content dirty; changes on any other
        /// DXDrawTarget are ignored.
        /// </summary>
        private void loading_DrawnChanged(object sender, DrawnChangedEventArgs e)
        {
            if (e.Target != DXDrawTarget.Base)
            {
                return;
            }

            _drawnDitryHandler.SetDirty();
        }


        /// <summary>
        /// Exposes the trajectory pointer view model through its switch interface.
        /// </summary>
        public ITrajectoryPointerSwitch TrajectoryPointerSwitch
        {
            get { return _trajectoryPointerViewViewModel; }
        }

        /// <summary>
        /// Holds a waiting dialog while sharing starts or ends; each path that sets it clears it
        /// back to null in a finally block, and SetProperty notifies the view of both changes.
        /// </summary>
        public IWaitingDialogViewModel ScreenSharingStartingDialog
        {
            get { return _screenSharingStartingDialog; }
            private set { SetProperty(ref _screenSharingStartingDialog, value); }
        }

        private async Task BeginScreenSharingAsync()
        {
            // A fresh token source is taken for each attempt and handed to the waiting dialog, so
            // cancelling that dialog cancels the preparation call below.
            var cts = _systemPopupCancellationTokenContext.ResetCancellationTokenSource();

            try
            {
                this.ScreenSharingStartingDialog = new TransientWaitingDialogViewModel(_resourceLoader.GetString(Resources.ScreenSharingStarting), cts);

                try
                {
                    await _noteSessionViewModel.PrepareScreenSharingAsync(cts.Token);
                }
                catch (PrepareScreenSharingFaildException e)
                {
                    // A cancellation wrapped inside the failure exception is handled like a direct
                    // cancel: the method returns with no message.
                    if (e.InnerException is OperationCanceledException)
                    {
                        return;
                    }

                    // The reason is cast to the enum. Communication and any value not listed share
                    // the default case, so an unknown reason shows the communication error text.
                    switch ((ScreenSingRequestFaildReason)e.Reason)
                    {
                        case ScreenSingRequestFaildReason.ServerError:
                            await _messageDialogService.ShowErrorAsync(_resourceLoader.GetString(Resources.ScreenSharingStartRequestFailToServerError));
                            break;

                        case ScreenSingRequestFaildReason.AnotherRequest:
                            await _messageDialogService.ShowInformationAsync(_resourceLoader.GetString(Resources.ScreenSharingStartWasRequestedByAnother));
                            break;

                        case ScreenSingRequestFaildReason.Communication:
                        default:
                            await _messageDialogService.ShowErrorAsync(_resourceLoader.GetString(Resources.ScreenSharingStartRequestFailToCommunicationError));
                            break;

                        case ScreenSingRequestFaildReason.ServerOrEachUser:
                            await _messageDialogService.ShowErrorAsync(_resourceLoader.GetString(Resources.ScreenSharingStartRequestFailToServerOrEachUserError));
                            break;
                    }

                    return;
                }
                catch (PrepareScreenSharingRejectedException)
                {
                    await _messageDialogService.ShowErrorAsync(_resourceLoader.GetString(Resources.ScreenSharingStartRequestFailToReject));
                    return;
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception e)
                {
                    // Unexpected exceptions are both reported to the handling service and shown to
                    // the user as an unknown-error message.
                    _exceptionHandlingService.HandleException(e);
                    await _messageDialogService.ShowErrorAsync(_resourceLoader.GetString(Resources.ScreenSharingStartRequestFailUnknownError));
                    return;
                }

                // Reached only when preparation succeeded; every failure path above returns before
                // the sharing flag is set.
                _isScreenSharing.Value = true;

                // SelectedCard must be non-null here, because its Card seeds the monitor that
                // EndScreenSharing later stops.
                _opMonitor = new CardClipOperationMonitor(SelectedCard.Card)
                {
                    ActiveState = ActiveState.Active,
                };
                await _noteSessionViewModel.StartScreenSharingAsync();
                // Once sharing has started, the controls are hidden.
                IsVisibleControl.Value = false;
            }
            finally
            {
                // Runs on every exit, including early returns from failure and cancellation, so
                // the waiting dialog is always cleared and Results is set to OK on each of those
                // paths.
                this.ScreenSharingStartingDialog = null;
                _systemPopupCancellationTokenContext.Results = ContextResult.OK;
            }
        }

        /// <summary>
        /// Only local clean-up: it pauses the card, stops the monitor and shows the controls again;
        /// the end request to the session is sent by OnAbortDialogAsync. The null checks allow for
        /// no selected card and for a monitor that was never created.
        /// </summary>
        private void EndScreenSharing()
        {
            SelectedCard?.Pause();
            _opMonitor?.StopSharing();
            IsVisibleControl.Value = true;
        }


        public Task<DialogResult<EditDialogResult>> ShowDialogAsync(
            NoteSessionViewModel noteSessionViewModel, CardViewModel initialCard, IKnownCardScreenRect knownCardScreenRect)
        {
            // The lambda runs as the base class's show step; everything the dialog needs is
            // attached here before IsEnabled is set.
            return base.ShowDialogAsync(() =>
            {
                // Any leftover _showing handle is disposed before the new session is attached;
                // OnShown also disposes it and clears it.
                _showing?.Dispose();

                _noteSessionViewModel = noteSessionViewModel;
                _noteSessionViewModel.CourseStatusChanged += _syncState_ReceiverStateChanged;
                _noteSessionViewModel.RemoteAssistantCapture.ScreenLockChanged += Session_ScreenLockChanged;
                _noteSessionViewModel.RemoteAssistantCapture.BasicOperationAccepted += RemoteAssistantCapture_BasicOperationAccepted;
                // The initial card is selected before the trajectory pointer is attached and the
                // course management view model is renewed.
                SelectCard(initialCard);

                _trajectoryPointerViewViewModel.Attach(_noteSessionViewModel);

                this.RenewCourseManagementViewModel();

                _courseManagementToolPanelViewModel.ScreenLocked += _courseManagementToolPanelViewModel_ScreenLocked;

                _knownCardScreenRect = knownCardScreenRect;

                _networkStatusChangedEventToken
                    = _networkStatusChangedEvent.Subscribe(OnNetworkStatusChanged, ThreadOption.BackgroundThread);
                _realtimeCommunicationErrorEventToken
                    = _realtimeCommunicationErrorEvent.Subscribe(OnRealtimeCommunicationError, ThreadOption.BackgroundThread);

                // 描画通知イベントに出力対象のカードを接続する
                _printTaskEventToken
                    = _printTaskEvent.Subscribe(OnPrintTaskEventHandled, ThreadOption.BackgroundThread);

                // Set last, so Session_ScreenLockChanged, which checks IsEnabled, ignores lock
                // changes until this setup has finished.
                IsEnabled = true;
            });
        }

        /// <summary>
        /// The work is dispatched to the UI thread. It does nothing if the dialog is disabled, no
        /// session is attached, or the user is a teacher; otherwise it switches to the pen.
        /// Exceptions are caught inside the dispatched action.
        /// </summary>
        private void Session_ScreenLockChanged(object sender, EventArgs e)
        {
            UIThreadDispatcher.Dispatch(() =>
            {
                try
                {
                    if (!IsEnabled || _noteSessionViewModel == null || _noteSessionViewModel.CurrentRole == Role.Teacher)
                    {
                        return;
                    }

                    SelectPen();
                }
                catch (Exception exception)
                {
                    _exceptionHandlingService.HandleException(exception);
                }
            });
        }

        /// <summary>
        /// This handler is async void, so any exception is caught here and passed to the handling
        /// service instead of escaping. The second argument of true is also used by the other
        /// forced switches to draw mode.
        /// </summary>
        private async void _courseManagementToolPanelViewModel_ScreenLocked(object sender, EventArgs e)
        {
            try
            {
                await SwitchModeAsync(ModeKind.Draw, true);
            }
            catch (Exception exception)
            {
                _exceptionHandlingService.HandleException(exception);
            }
        }

        private IDisposable _showing;

        private void OnShown()
        {
            _showing?.Dispose();
            _showing = null;
        }

        private ICommand PlayEndedCommand { get; }

        /// <summary>
        /// When the session is in a course and the selected card is in an edit mode other than
        /// Nothing or Draw, this switches to Draw mode; a card already in Draw mode, or none at
        /// all, is left alone.
        /// </summary>
        async void _syncState_ReceiverStateChanged(object sender, EventArgs e)
        {
            try
            {
                // コース状態変化に伴うモードの切り替え

                var c = SelectedCard;
                // When no card is selected, the mode counts as Nothing, so no switch happens.
                var e1 = c?.EditMode ?? CardEditMode.Nothing;

                if (_noteSessionViewModel.InCourse
                    && e1 != CardEditMode.Nothing
                    && e1 != CardEditMode.Draw)
                {
                    await SwitchModeAsync(ModeKind.Draw);
                }
            }
            catch (Exception ex)
            {
                _exceptionHandlingService.HandleException(ex);
            }
        }

        /// <summary>
        /// Hides the controls only when a card is selected and it is not editing, seeking or
        /// recording narration, and the trajectory pointer is off; otherwise it leaves them as they
        /// are.
        /// </summary>
        private void AutoHideControl()
        {
            if (SelectedCard == null || SelectedCard.IsEditing || SelectedCard.IsSeeking || SelectedCard.IsNarrationRecording || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled) return;

            IsVisibleControl.Value = false;
        }

        /// <summary>
        /// False until ShowDialogAsync has attached a session.
        /// </summary>
        public bool InCourse
        {
            get
            {
                if (_noteSessionViewModel == null)
                {
                    return false;
                }

                return _noteSessionViewModel.InCourse;
            }
        }


        /// <summary>
        /// An HttpAccessException while the monitor reports no network is treated as going offline.
        /// The same exception with the network available, or any other exception, goes to the
        /// handling service.
        /// </summary>
        private void OnRealtimeCommunicationError(Exception exception)
        {
            if (exception is HttpAccessException && _networkStatusMonitor.IsAvailable == false)
            {
                this.OnOffline();
            }
            else
            {
                _exceptionHandlingService.HandleException(exception);
            }
        }

        /// <summary>
        /// Only a change to unavailable acts; a change back to available is ignored.
        /// </summary>
        private void OnNetworkStatusChanged(bool isAvailable)
        {
            if (isAvailable)
            {
                return;
            }

            this.OnOffline();
        }

        /// <summary>
        /// The end of sharing runs inside the edit state and holds the semaphore, so only one end
        /// request can run at a time. The card is paused and the monitor stopped before the end
        /// request is sent.
        /// </summary>
        protected async override Task OnAbortDialogAsync()
        {
            await _processState.EnterAsync(async () =>
            {
                await _semaphoreContext.EnterAsync();
                try
                {
                    ScreenSharingStartingDialog = new TransientWaitingDialogViewModel(_resourceLoader.GetString(Resources.ScreenSharingEnding));

                    // 共有中カードのpause
                    this.EndScreenSharing();

                    await _noteSessionViewModel.RequestEndScreenSharingAsync();
                }
                finally
                {
                    // Cleared and released in finally, so a failed end request still hides the
                    // waiting dialog and frees the semaphore.
                    ScreenSharingStartingDialog = null;
                    _semaphoreContext.Exit();
                }
            });

            // The handler is removed only after the end-sharing work inside the process state has
            // completed.
            Card.CollectionChanged -= Card_CollectionChanged;
        }

        /// <summary>
        /// Inside the edit state, it forces Draw mode, aborts the session's update worker and then,
        /// under _moveCurrentState, ends any seek on the selected card and syncs it.
        /// </summary>
        protected override async Task OnReleaseDialogAsync()
        {
            await _processState.EnterAsync(async () =>
            {
                await SwitchModeAsync(ModeKind.Draw, true);

                await _noteSessionViewModel.UpdateWorker.WorkabortAsync();
                await _moveCurrentState.EnterAsync(async () =>
                {
                    var c = SelectedCard;
                    if (c == null) return;

                    // The seek flag is read once and cleared before the sync, so the card is
                    // synced only if it was seeking.
                    var e = c.IsSeeking;
                    if (e) c.IsSeeking = false;

                    if (e)
                    {
                        await _noteSessionViewModel.SyncNoteAsync(c);
                    }
                });
            });

            // 記録開始情報に変更があれば保存する。
            await this.SaveStartTime();

            // シークバーが変更されていれば保存する
            if (SelectedCard != null && SelectedCard.IsSeeking)
            {
                // The seek check is repeated after the start time is saved; if the card is seeking
                // again at this point, the flag is cleared and the note is synced once more.
                SelectedCard.IsSeeking = false;
                await this._noteSessionViewModel.SyncNoteAsync(this.SelectedCard);
            }
        }

        /// <summary>
        /// The order matters: leave an active laser pointer by forcing Draw mode, pause the
        /// selected card, end any edit on the updating card, and only then save.
        /// </summary>
        private async Task PrepareSubmitAsync(CancellationToken cancellationToken)
        {
            if (Tool == GoodnotesComponents.ToolKind.LaserPointer && _trajectoryPointerViewViewModel.ActiveState == ActiveState.Active)
            {
                await SwitchModeAsync(ModeKind.Draw, true);
            }

            this.SelectedCard?.Pause();

            if (this.UpdatingCard != null)
            {
                // ModeKind.Drawに移行する時にモードチェンジ前に編集を終了させてDrawプロパティを確定させる
                await this.UpdatingCard.EndEditAsync(cancellationToken);
            }

            // Saves only a card that can be saved, has a Source and is not a multi-page card;
            // otherwise nothing is written here.
            if (SelectedCard != null
                && SelectedCard.CanSave
                && SelectedCard.Source != null
                && SelectedCard.IsMultiPageCard == false)
            {
                await SelectedCard.SaveAsync();
            }
        }


        /// <summary>
        /// Created in the constructor under SubDialogState, like MapCommand, so browsing is gated
        /// apart from the editing commands.
        /// </summary>
        public ICommand BrowseCommand { get; }
        
        public ICommand MapCommand { get; }


        private DravoNia.UI.Lite.VisibleState _visibleState;
        /// <summary>
        /// Reset by BeginScreenSharingAsync for each attempt; its token source feeds both the
        /// waiting dialog and PrepareScreenSharingAsync.
        /// </summary>
        private readonly CancellationTokenContext _systemPopupCancellationTokenContext;
    }
}
