/*
 * Runs the desktop note page: page entry and exit, opening and closing one note session at a time,
 * printing, sign-out and card sharing. OnNavigatedTo restores drawing settings, subscribes page
 * and task events, registers the page as the print callback and then opens the note on the UI
 * thread. OnNavigatedFrom closes the session and saves settings. Every note open first runs
 * CloseNoteAsync, which drops the subscriptions, the screen sharing state, the session and the
 * user session; OpenCompatibleNoteAsync then builds them again. Handlers log each exception and
 * pass it to the exception handling service, and a true result from that service starts
 * ForceSignOut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Faye;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.StoreApps;
using QuataTix.Logic.ViewModels.Cards;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;
using QuataTix.Logic.ViewModels.Desktop;
using QuataTix.Logic.ViewModels.Print;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.SelectNote;
using QuataTix.Logic.ViewModels.Trajectory;
using QuataTix.Logic.Services.Editing;
using QuataTix.Logic.Services.File;
using QuataTix.Logic.Services.Capture;
using QuataTix.Logic.Services.ScreenSharing;
using QuataTix.Logic.Models.ServerCapable;
using QuataTix.Logic.Properties;
using QuataTix.Logic.Services.BackgroundTasks;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Repositories.Settings;
using QuataTix.Logic.Services.Http.IO;
using QuataTix.Logic.Services.Upload;
using QuataTix.Logic.Services.Logging;
using QuataTix.Logic.Models.Desktop;
using QuataTix.Logic.Models.Cards.Gadgets;

namespace QuataTix.Logic.ViewModels
{
    /// <summary>
    /// デスクトップノート画面のビューモデルです。
    /// </summary>
    public sealed partial class DesktopPageViewModel : ViewModel, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
    {
        /// <summary>
        /// マップ機能を呼び出す操作を示すコマンドを取得します。
        /// </summary>
        /// <remarks>
        /// 固有のコンテキストを伴わない実行を想定しています。
        /// </remarks>
        public ICommand MapCommand { get; }

        /// <summary>
        /// タイトル機能を呼び出す操作を示すコマンドを取得します。
        /// </summary>
        /// <remarks>
        /// 固有のコンテキストを伴わない実行を想定しています。
        /// </remarks>
        public ICommand TitleCommand { get; }

        /// <summary>
        /// お絵描き追加機能を呼び出す操作を示すコマンドを取得します。
        /// </summary>
        /// <remarks>
        /// 固有のコンテキストを伴わない実行を想定しています。
        /// </remarks>
        public ICommand DrawCommand { get; }

        /// <summary>
        /// ユーザの操作を受けて教材名を問い合わせるダイアログを取得します。
        /// </summary>
        public IQueryTextDialogViewModel QueryMaterialNameDialogViewModel
        {
            get { return _queryMaterialNameDialogViewModel; }
        }

        /// <summary>
        /// ビューモデルの操作可能か否かの状態を取得します。
        /// </summary>
        public BooleanViewModel IsVisibleControl
        {
            // Delegates to the shared view switch, so writing IsVisibleControl.IsTrue here and
            // writing _viewSwitch.IsVisibleControl.IsTrue in ProcessSignOutAsync change the same
            // object.
            get { return _viewSwitch.IsVisibleControl; }
        }

        /// <summary>
        /// プログレスバーの表示状態を取得します。
        /// </summary>
        public ProcessState ShowProgressBarState
        {
            // Comes from the view switch; OpenCompatibleNoteAsync clears it through
            // SetNoneProgressState when the note needs no asset download.
            get { return _viewSwitch.ShowProgressBarState; }
        }

        /// <summary>
        /// プログレスリングの表示状態を取得します。
        /// </summary>
        public ProcessState ShowProgressRingState
        {
            get { return _viewSwitch.ShowProgressRingState; }
        }

        /// <summary>
        /// ダイアログを閉じられないモードの実行中かどうかを判定する値を取得します。  
        /// </summary>
        public bool IsWaitingWithDialog
        {
            get { return _isWaitingWithDialog; }
            // SetProperty raises change notification only when the value actually changes.
            private set { SetProperty(ref _isWaitingWithDialog, value); }
        }

        /// <summary>
        /// ダイアログを閉じられないモードのビューモデルを取得します。
        /// </summary>
        public IWaitingDialogViewModel WaitingDialogViewModel
        {
            get { return _waitingDialogViewModel; }
            // Goes through SetProperty, so a view bound to it is told when the waiting dialog view
            // model is replaced.
            private set { SetProperty(ref _waitingDialogViewModel, value); }
        }

        /// <summary>
        /// Set to Running before the note opens in OpenNoteWithDialog and to Finished once the open
        /// returns, whatever the result. The private auto setter raises no change notification of
        /// its own.
        /// </summary>
        public ProcessState DialogState { get; private set; }

        /// <summary>
        /// 画面ロック解除の要求用コマンドを取得します。
        /// </summary>
        public ICommand RequestUnlockScreenCommand { get; }

        /// <summary>
        /// Running while the card editor warning dialog in PrepareSignOutWithConfirmAsync is open.
        /// The dialog's handlers reset it to None, and so does cancelling a pending conflict
        /// notification in OpenCompatibleNoteAsync.
        /// </summary>
        public ProcessState HandleConflictState { get; private set; }

        public NoteSessionViewModel NoteSessionViewModel
        {
            get { return _noteSessionViewModel; }
            // Null while no note is open. It is assigned only after the new session's OpenAsync
            // completes, and CloseNoteAsync clears it after disposing the session.
            private set { SetProperty(ref _noteSessionViewModel, value); }
        }

        /// <summary>
        /// Used by the note version conflict handler to show the note and user resource bodies that
        /// come with the event.
        /// </summary>
        public ConflictNotification Notification { get; }

        /// <summary>
        /// 画面配信のビューモデルを取得します。
        /// </summary>
        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel
        {
            get { return _screenSharingStatusViewViewModel; }
        }

        /// <summary>
        /// トルネードペンのビューモデルを取得します。
        /// </summary>
        public ITrajectoryPointerViewViewModel TrajectoryPointerViewViewModel
        {
            get { return _trajectoryPointerViewViewModel; }
        }

        /// <summary>
        /// Built for each opened note in OpenCompatibleNoteAsync, then disposed and set to null in
        /// CloseNoteAsync. Readers such as OnServerSettingChanged check it for null first.
        /// </summary>
        public ScreenSharingSyncState ScreenSharingSyncState { get; private set; }

        public IPrintProgressViewViewModel PrintProgressViewViewModel
        {
            get { return _printProgressViewViewModel; }
        }

        public Func<Size, bool, CancellationToken, Task<BitmapImage>> CaptureDesktopAsync { get; set; }

        public IDialogViewModel HowToAddUserGroupMemberDialogViewModel
        {
            get { return _howToAddUserGroupMemberDialogViewModel; }
        }

        public IServerCapabilitiesViewModel ServerCapabilities
        {
            get { return _serverCapabilitiesViewModel; }
        }

        /// <inheritdoc />
        public void OnBeginPrinting()
        {
            // Printing is refused by throwing PrintNoItemException while no note is open, so the
            // print flow stops before any page is requested.
            if (!IsOpened)
            {
                throw new PrintNoItemException();
            }
        }

        /// <inheritdoc />
        public PrintTargetInformaion QueryTargetInformation()
        {
            // Returns the same fixed values on every call, whatever note is open.
            return new PrintTargetInformaion(1, 0);
        }

        /// <inheritdoc />
        public async Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            // Builds the print context from the cards on every call and logs through the file
            // services logger. A null context gives a null page instead of an exception.
            var printContext = await PreparePrintContentForCardsAsync(desc, cancellationToken, QuataTixLogging.FileServices);
            if (printContext == null)
            {
                return null;
            }
            else
            {
                return CreatePageForTaskPrinting(printContext, page);
            }
        }

        /// <inheritdoc />
        public async Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            // Printed pages go through the same path as preview pages, so the output for a given
            // page index matches its preview.
            return await GetPrintPreviewPageAsync(page, desc, isContentLayoutAdjusting, cancellationToken);
        }

        /// <inheritdoc />
        public void OnEndPrinting()
        {
        }

        /// <inheritdoc />
        public async override void OnNavigatedFrom(Dictionary<string, object> viewModelState, bool suspending)
        {
            // The base handler runs first. Because this override is async void, navigation does
            // not wait for the session to close.
            base.OnNavigatedFrom(viewModelState, suspending);
            try
            {
                NoteSessionViewModel noteSessionViewModel = NoteSessionViewModel;
                if (noteSessionViewModel != null)
                {
                    // Only closes the session here; disposing it and dropping the per-note
                    // subscriptions is left to CloseNoteAsync.
                    await noteSessionViewModel.CloseAsync();
                }
                SaveDrawingSettings();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // A true result from the exception handling service means the session cannot go
                // on, so the user is signed out by force.
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        /// <inheritdoc />
        public override void OnNavigatedTo(object navigationParameter, NavigationMode navigationMode, Dictionary<string, object> viewModelState)
        {
            base.OnNavigatedTo(navigationParameter, navigationMode, viewModelState);
            try
            {
                // Saved drawing and annotation settings are loaded before the note opens, so the
                // settings view models hold the user's values when the session reads the drawing
                // mode.
                RestoreDrawingSettings();
                SubscribePageEvents();
                // The handle returned by PushCallback is kept so the catch block below can dispose
                // it if setup fails part way.
                _printCallbackPeriod = _printService.PushCallback(this);
                // Each subscription token is kept in a field so CloseNoteAsync or the catch block
                // can dispose it later.
                _resetTaskEventSubscriptionToken = _resetTaskEvent.Subscribe(OnResetTaskEvent);
                _serverSettingChangedEventSubscriptionToken = _serverSettingChangedEvent.Subscribe(OnServerSettingChanged);
                _genericSignOutTaskEventSubscriptionToken = _genericSignOutTaskEvent.Subscribe(OnGenericSignOutTaskEvent);
                _notificationAcceralator.Activate();
                // Opening happens inside the UI thread dispatch, after all subscriptions above are
                // in place.
                OpenNoteWithDialog();
            }
            catch (Exception ex)
            {
                // Undoes what the try block set up before it failed. Each handle is checked for
                // null because the failure may happen before that handle was assigned.
                if (_printCallbackPeriod != null)
                {
                    _printCallbackPeriod.Dispose();
                    _printCallbackPeriod = null;
                }
                _notificationAcceralator.Deactivate();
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

                // Unsubscribes the view models subscribed in SubscribePageEvents and drops the
                // user session, the same as CloseNoteAsync does.
                _printProgressViewViewModel.Unsubscribe();
                _serverCapabilitiesViewModel.Unsubscribe();
                _courseManagementToolPanelViewModel.ResetUserSession();
                _userSession = null;
                _backgroundTaskMonitorService.NoteVersionConflictNotified -= _backgroundTaskMonitorService_NoteVersionConflictNotified;
                _backgroundTaskMonitorViewModel.Unsubscribe();
                _trajectoryPointerViewViewModel.Unsubscribe();

                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        /// <summary>
        /// A reset task closes the open session and saves drawing settings, like leaving the page,
        /// after first aborting child dialogs. Being async void, it has to catch its own
        /// exceptions.
        /// </summary>
        private async void OnResetTaskEvent(Payload obj)
        {
            try
            {
                AbortChildDialogs();
                var noteSessionViewModel = NoteSessionViewModel;
                if (noteSessionViewModel != null)
                {
                    await noteSessionViewModel.CloseAsync();
                }
                SaveDrawingSettings();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        private async void OnServerSettingChanged(Payload obj)
        {
            try
            {
                // Server capabilities are refreshed on every setting change. The canvas size is
                // sent again only while this page is presenting a shared screen, and never before
                // a note has opened, when the sync state is still null.
                _serverCapabilitiesViewModel.Refresh();
                if (ScreenSharingSyncState != null && ScreenSharingSyncState.IsPresenting)
                {
                    await ScreenSharingSyncState.PresenterState.SyncCanvasSizeAsync();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        /// <summary>
        /// Aborts child dialogs and runs ProcessSignOutAsync directly. This path skips
        /// PrepareSignOutAsync, so it makes no confirmation prompt and no SaveDirtyAsync call.
        /// </summary>
        private async void OnGenericSignOutTaskEvent(Payload obj)
        {
            try
            {
                AbortChildDialogs();
                bool result = await ProcessSignOutAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        /// <summary>
        /// Tears down everything tied to the open note. It can run when no note is open, because
        /// the nullable members are checked before use and the subscriptions are removed either
        /// way.
        /// </summary>
        private async Task CloseNoteAsync()
        {
            // OpenCompatibleNoteAsync activates the accelerator again only after the new session
            // has opened.
            _notificationAcceralator.Deactivate();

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
            _printProgressViewViewModel.Unsubscribe();
            // The receiver handler reads ScreenSharingSyncState without a null check, so it is
            // detached before the state is disposed and set to null.
            if (ScreenSharingSyncState != null)
            {
                ScreenSharingSyncState.ReceiverState.ReceiverStateChanged -= _screenSharingSyncState_ReceiverStateChanged;
                ScreenSharingSyncState.Dispose();
                ScreenSharingSyncState = null;
            }
            var noteSessionViewModel = NoteSessionViewModel;
            if (noteSessionViewModel != null)
            {
                // Disposes the session instead of awaiting CloseAsync, and clears the property so
                // later null checks see that no session exists.
                noteSessionViewModel.Dispose();
                NoteSessionViewModel = null;
            }
            _serverCapabilitiesViewModel.Unsubscribe();
            _courseManagementToolPanelViewModel.ScreenLocked -= _courseManagementToolPanelViewModel_ScreenLocked;
            _courseManagementToolPanelViewModel.ResetUserSession();
            // Set back to true in OpenCompatibleNoteAsync.
            _isOpened = false;
            _trajectoryPointerViewViewModel.ResetDataEvent();
            // Zeroes width and color for both drawing and annotation settings; mode and tool keep
            // their values.
            _drawingSettingsViewModel.SelectedWidth = 0;
            _drawingSettingsViewModel.SelectedColor = 0;
            _annotationSettingsViewModel.SelectedColor = 0;
            _annotationSettingsViewModel.SelectedWidth = 0;
            // SubscribePageEvents fetches the user session again before the next note is opened.
            _userSession = null;
            // The conflict handler is also removed here, so it has to be added again before
            // another conflict is shown.
            _backgroundTaskMonitorService.NoteVersionConflictNotified -= _backgroundTaskMonitorService_NoteVersionConflictNotified;
            _backgroundTaskMonitorViewModel.Unsubscribe();
            _trajectoryPointerViewViewModel.Unsubscribe();
        }

        /// <summary>
        /// Cancels the current cancel context if there is one (the null-conditional skips a missing
        /// one), then clears the system popup context.
        /// </summary>
        private async Task AbortChildDialogsAsync()
        {
            CancelTokenContext?.Cancel();
            ClearSystemPopupCancelTokenContext();
        }

        /// <summary>
        /// 指定されたIDで識別されるノートを開きます。
        /// 開いているノートがあれば、それを閉じてから開きます。
        /// </summary>
        private async Task OpenNoteAsync(Guid localNoteId)
        {
            try
            {
                // The current note is closed first, so state from the old note cannot mix with the
                // new one.
                await CloseNoteAsync();

                // Uses a Loading message and a Download icon; OpenNoteWithDialog uses a sign-in
                // message for the first open instead.
                WaitingDialogViewModel waitingDialog = new WaitingDialogViewModel()
                {
                    Message = Resources.Loading,
                    Icon = SymbolIcon.Download
                };

                var result = await InternalOpenNoteAsync(localNoteId, waitingDialog);
                // Only the incompatible new format result gets a message here; other failures end
                // without notice unless they throw.
                if (result == OpenLocalNoteResult.ImcompatibleNewFormat)
                {
                    ShowImcompatibleNoteOpenedMessage();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        /// <summary>
        /// 非対応規格のノートを開いたことをユーザに通知します。
        /// </summary>
        private async void ShowImcompatibleNoteOpenedMessage()
        {
            // Shows the incompatibility notice; being async void, it catches and handles its own
            // exceptions.
            try
            {
                var dialog = new MessageDialog(@"このノートをコンバートしました。

.illsの旧規格ファイルでは、互換性に関する警告を表示し続ける状態になります。完全に解決するにはノートのバージョンアップが必要です。

その場合、開いているノートをバージョンアップしてから新規規格ファイルを開く形でバージョンアップしてください。")
                {
                    Title = "このノートは非対応規格です"
                };

                // Builds a new service provider from the page's services on every call, used here
                // only to reach the data visualization service.
                var serviceProvider = Factory.CreateServiceProvider(
                    this.navigationService,
                    this.sessionStateService,
                    this.uiResourceServices,
                    this.packageResourceServices,
                    this.cachingFileSourceProvider,
                    this.fileDialogService,
                    this.courseUiThemeSelector);

                // The dialog's ShowAsync is handed over as a callback with the Close command, so
                // the queue decides when the dialog appears.
                await serviceProvider.DataVisualizationService.SubmitForQueueingAsync(UICommand.Close, (cmd) => dialog.ShowAsync());
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        /// <summary>
        /// Can be called more than once: the conflict handler is removed before it is added, so it
        /// never ends up registered twice. Removing a handler that is not registered has no effect.
        /// </summary>
        private void SubscribePageEvents()
        {
            _trajectoryPointerViewViewModel.Subscribe();
            _backgroundTaskMonitorService.NoteVersionConflictNotified -= _backgroundTaskMonitorService_NoteVersionConflictNotified;
            _backgroundTaskMonitorService.NoteVersionConflictNotified += _backgroundTaskMonitorService_NoteVersionConflictNotified;
            _backgroundTaskMonitorViewModel.Subscribe();
            // The session fetched here is handed to the course management panel and is also read
            // later when the note history entry is added.
            _userSession = _userSessionService.GetUserSession();
            _courseManagementToolPanelViewModel.SetUserSession(_userSession);
            _serverCapabilitiesViewModel.Subscribe();
            _printProgressViewViewModel.Subscribe();
        }

        /// <summary>
        /// Builds all per-note state from scratch after CloseNoteAsync: subscriptions, the screen
        /// sharing sync state, the session view model and a notification request. The note id field
        /// changes only after the session opens.
        /// </summary>
        private async Task OpenCompatibleNoteAsync(Guid localNoteId, WaitingDialogViewModel waitingDialog)
        {
            await CloseNoteAsync();

            // CloseNoteAsync removed the page subscriptions and the user session, so they are
            // taken again for the note that opens next.
            SubscribePageEvents();
            _resetTaskEventSubscriptionToken = _resetTaskEvent.Subscribe(OnResetTaskEvent);
            _serverSettingChangedEventSubscriptionToken = _serverSettingChangedEvent.Subscribe(OnServerSettingChanged);

            LogHelper.LogRequestFeatureImprovementInceptionAsync(true);

            _isOpened = true;
            ShowProgressBar();
            // This factory also receives the auth service. It provides both the service provider
            // and the local note editing page view model for the session.
            Factory factory = Factory.CreateHttpComponentsFactory(
                this.navigationService,
                this.sessionStateService,
                this.authService,
                this.uiResourceServices,
                this.packageResourceServices,
                this.cachingFileSourceProvider,
                this.fileDialogService,
                this.courseUiThemeSelector);
            ServiceProvider serviceProvider = factory.CreateServiceProvider();
            // The storage delegate reads _noteId each time it runs, not when it is created. A call
            // made before the session finishes opening therefore uses the previous id, or
            // Guid.Empty.
            ScreenSharingSyncState = new ScreenSharingSyncState(
                _canvasSizeFactory, _screenSharingSettings, _viewSwitch, _trajectoryPointerViewViewModel, _cursorVisibility_PresenterStateFactory,
                (targetSer) =>
                {
                    return new HttpScreenLastImageStorage(_quataTixApiEntryPointProvider.EntryPoint.DataService,
                        new HttpScreenLastImageStorageSettings(_userSessionService.SignedInUser.UserID, _noteId, targetSer));
                },
                _secondaryScreenPointProvider);
            // The same handler is also passed to the session view model below, so receiver changes
            // reach it from both sources.
            ScreenSharingSyncState.ReceiverState.ReceiverStateChanged += _screenSharingSyncState_ReceiverStateChanged;
            // Kept inactive while the note loads; activated again once the session is open.
            _notificationAcceralator.Deactivate();
            // Removed before being added, so opening notes one after another never registers the
            // lock handler twice.
            _courseManagementToolPanelViewModel.ScreenLocked -= _courseManagementToolPanelViewModel_ScreenLocked;
            _courseManagementToolPanelViewModel.ScreenLocked += _courseManagementToolPanelViewModel_ScreenLocked;

            // The drawing mode is passed as a getter, so the session reads the current selection
            // each time instead of a copy taken at open time.
            NoteSessionViewModel newSessionViewModel = new NoteSessionViewModel(
                  factory.CreateLocalNoteEditingPageViewModel(this, this, localNoteId),
                  serviceProvider, OnPinStateChanged, () => _drawingSettingsViewModel.SelectedMode, _screenSharingSyncState_ReceiverStateChanged, _exceptionHandlingService);
            // Runs only when a conflict notification is pending: it is cancelled,
            // HandleConflictState goes back to None, and the accelerator queue is flushed. At this
            // point NoteSessionViewModel is still null, so SaveDirtyAsync only sets _noteId to
            // Guid.Empty; the new id is stored after OpenAsync.
            if (_conflictNotificationCancellationTokenSource != null)
            {
                _conflictNotificationCancellationTokenSource.Cancel();
                _conflictNotificationCancellationTokenSource = null;
                HandleConflictState = ProcessState.None;
                await SaveDirtyAsync(false);
                await _notificationAcceralator.FlushAsync();
            }
            // If the new session needs assets, the waiting dialog is shown; otherwise the progress
            // indicators are cleared. The check uses the waiting dialog's default cancel context.
            if (await newSessionViewModel.NeedsDownloadAssetsAsync(waitingDialog.DefaultCancelTokenContext))
            {
                ShowWaitingDialog();
            }
            else
            {
                _viewSwitch.SetNoneProgressState();
            }
            // OpenAsync is awaited before the property is assigned, so bindings see the session
            // only once it is open. If it throws, NoteSessionViewModel stays null and _noteId
            // keeps its old value.
            await newSessionViewModel.OpenAsync();
            NoteSessionViewModel = newSessionViewModel;
            _noteId = localNoteId;
            // The history entry uses the user session taken again after CloseNoteAsync above.
            _noteHistoryService.AddHistory(localNoteId, _userSession.User.Name);

            _notificationAcceralator.Activate();
            // Queues a request keyed by the note id string. The first callback creates a notifier
            // task and starts a delayed run for the intent, the second does nothing, and the third
            // logs the intent as an error.
            _notificationAcceralator.Enqueue(new GenericNotificationAccelerationRequest(
                new[] { localNoteId.ToString() }, (intent) =>
                {
                    InterestualIntentualNotifyingTaskBase taskBase = _backgroundTaskFactoryService.CreateInterestualIntentualNoteNotifier();
                    taskBase.TriggerDelayedRunAsync(intent);
                }, () => { }, intent =>
                {
                    try
                    {
                        Log.Error("_notificationAcceralator.Enqueue -> " + intent);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                        _exceptionHandlingService.HandleException(ex);
                    }
                }));
        }

        /// <summary>
        /// 旧規格ファイルと互換のために開く場合のダウンロードを行います。
        /// </summary>
        private async Task OpenIncompatibleNoteAsync(Guid localNoteId, WaitingDialogViewModel waitingDialog)
        {
            // The full compatible open runs first; it leaves NoteSessionViewModel set, and the
            // resource update then runs on that session with the waiting dialog's cancel context.
            await OpenCompatibleNoteAsync(localNoteId, waitingDialog);
            await NoteSessionViewModel.UpdateResourcesForIncompatibleNewFormatAsync(waitingDialog.DefaultCancelTokenContext);
        }

        private void _screenSharingSyncState_ReceiverStateChanged(object sender, EventArgs e)
        {
            // System popups are cancelled for only four receiver behaviors: observer full screen,
            // receiver comparison, receiver full screen and presenter full screen. Any other
            // behavior leaves popups open.
            var state = ScreenSharingSyncState.ReceiverState;
            if (state.Behavior == ScreenReceiverBehavior.AsObserverInFullscreen
                 || state.Behavior == ScreenReceiverBehavior.AsReceiverInComparison
                 || state.Behavior == ScreenReceiverBehavior.AsReceiverInFullscreen
                 || state.Behavior == ScreenReceiverBehavior.AsPresenterInFullscreen)
            {
                _systemPopupCancellationTokenContext.Cancel();
            }
        }

        private void _courseManagementToolPanelViewModel_ScreenLocked(object sender, EventArgs e)
        {
            // Locking the screen from the course management panel cancels any open system popups.
            _systemPopupCancellationTokenContext.Cancel();
        }

        /// <summary>
        /// ノートを開きます。
        /// </summary>
        private void OpenNoteWithDialog()
        {
            UIThreadDispatcher.Dispatch(async () =>
            {
                // ここのダイアログは、認証時のダイアログと同じDialogStateを流用する
                DialogState = ProcessState.Running;

                var waitingDialog = new WaitingDialogViewModel()
                {
                    Message = Resources.ExecutingSignIn,
                    Icon = SymbolIcon.Admin
                };

                // Opens whatever id _noteId holds when the dispatched callback runs.
                var result = await InternalOpenNoteAsync(_noteId, waitingDialog);

                DialogState = ProcessState.Finished;

                // The window content is made visible and the waiting dialog closed only when the
                // open did not succeed.
                if (result != OpenLocalNoteResult.Succeeded)
                {
                    (Window.Current.Content as FrameworkElement).Visibility = Visibility.Visible;
                    waitingDialog.Close();
                }

                // The splash screen is closed after every open, whatever the result.
                ViewManagerMT.CloseSplashScreen();

                if (result == OpenLocalNoteResult.ImcompatibleNewFormat)
                {
                    ShowImcompatibleNoteOpenedMessage();
                }
            });
        }

        private async void _backgroundTaskMonitorService_NoteVersionConflictNotified(object sender, NoteVersionConflictTaskEventData args)
        {
            try
            {
                // Shows the note and user resource bodies carried by the conflict event; as an
                // async void handler it catches its own exceptions.
                await Notification.NotifyAsync(args.NoteResourcesBody, args.UserResourcesBody);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        private async Task RemoveAsync(RemoveCardArgs args)
        {
            // Forwards the removal to the cards command proxy without touching the note session.
            _serveCardsCommandProxy.Remove(args);
        }

        private async Task UnlockScreenAsync()
        {
            // The accelerator is paused while its queue is flushed, and the finally block makes it
            // active again even when the flush throws.
            _notificationAcceralator.Deactivate();
            try
            {
                await _notificationAcceralator.FlushAsync();
            }
            finally
            {
                _notificationAcceralator.Activate();
            }
        }

        private async Task LaunchSupportPageAsync()
        {
            await _launcherService.LaunchUriAsync(new Uri(@"http://support.example/help/"));
        }

        private void SaveDrawingSettings()
        {
            // Content settings are saved before annotation settings. Each save catches its own
            // errors, so a failure in the first does not stop the second.
            SaveContentDrawingSettings();
            SaveAnnotationDrawingSettings();
        }

        private void SaveContentDrawingSettings()
        {
            // Nothing is saved unless the user is signed in and personalized. Repository errors
            // are logged and not rethrown.
            if (!_userSessionService.IsSignedIn || !_userSessionService.SignedInUser.IsPersonalized)
            {
                return;
            }
            try
            {
                DrawingSettings drawingSettings = new DrawingSettings(_drawingSettingsViewModel.SelectedMode, _drawingSettingsViewModel.SelectedTool,
                    _drawingSettingsViewModel.SelectedWidth, _drawingSettingsViewModel.SelectedColor);
                _userSettingsRepository.SaveDrawingSettings(_userSessionService.SignedInUser, drawingSettings);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void SaveAnnotationDrawingSettings()
        {
            if (!_userSessionService.IsSignedIn || !_userSessionService.SignedInUser.IsPersonalized)
            {
                return;
            }
            try
            {
                var drawingSettings = new DrawingSettings(_annotationSettingsViewModel.SelectedMode, _annotationSettingsViewModel.SelectedTool,
                    _annotationSettingsViewModel.SelectedWidth, _annotationSettingsViewModel.SelectedColor);
                _userSettingsRepository.SaveAnnotationSettings(_userSessionService.SignedInUser, drawingSettings);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Restores only for a signed-in, personalized user; a null result from the repository
        /// keeps the current values. Exceptions are not caught here and reach OnNavigatedTo's
        /// catch, which rolls back the setup.
        /// </summary>
        private void RestoreDrawingSettings()
        {
            if (_userSessionService.IsSignedIn && _userSessionService.SignedInUser.IsPersonalized)
            {
                DrawingSettings drawingSettings = _userSettingsRepository.RestoreDrawingSettings(_userSessionService.SignedInUser);
                if (drawingSettings != null)
                {
                    _drawingSettingsViewModel.SelectedMode = drawingSettings.DrawingTouchMode;
                    _drawingSettingsViewModel.SelectedTool = drawingSettings.SelectedTool;
                    _drawingSettingsViewModel.SelectedWidth = drawingSettings.SelectedWidth;
                    _drawingSettingsViewModel.SelectedColor = drawingSettings.SelectedColor;
                }
                DrawingSettings annotationSettings = _userSettingsRepository.RestoreAnnotationSettings(_userSessionService.SignedInUser);
                if (annotationSettings != null)
                {
                    _annotationSettingsViewModel.SelectedMode = annotationSettings.DrawingTouchMode;
                    _annotationSettingsViewModel.SelectedTool = annotationSettings.SelectedTool;
                    _annotationSettingsViewModel.SelectedWidth = annotationSettings.SelectedWidth;
                    _annotationSettingsViewModel.SelectedColor = annotationSettings.SelectedColor;
                }
            }
        }

        /// <summary>
        /// Does nothing while no note is open. Otherwise it stops dirty tracking and then waits for
        /// pending update fetches, so the save that follows sees settled content.
        /// ResumeDirtyHandler undoes the suspension.
        /// </summary>
        private async Task SuspendDirtyHandlerAsync()
        {
            if (!IsOpened)
            {
                return;
            }

            NoteSessionViewModel.SuspendDirtyHandler();

            await NoteSessionViewModel.WaitAllUpdateFetchingAsync();
        }

        private void ResumeDirtyHandler()
        {
            if (!IsOpened)
            {
                return;
            }

            NoteSessionViewModel.ResumeDirtyHandler();
        }

        /// <summary>
        /// プレビューのアップロードをバックグラウンドで実行します。
        /// </summary>
        /// <param name="immediateUpload">
        /// すぐにアップロードする場合にはtrue、プレビューの作成が完了して即時アップロードできる条件になっているのを待たずに　アップロードする場合はfalse。
        /// </param>
        private async Task SaveDirtyAsync(bool immediateUpload)
        {
            // With no session, the note id is reset to Guid.Empty and nothing is queued.
            var noteSessionViewModel = NoteSessionViewModel;
            if (noteSessionViewModel == null)
            {
                _noteId = Guid.Empty;
                return;
            }

            // Writes the note id, the upload flag and the background task context id to the debug
            // log before queueing.
            QuataTixLogging.FileServices.Recordable(
                $"_noteId={_noteId}, immediateUpload={immediateUpload}, id={noteSessionViewModel.BackgroundTaskContext.Id}",
                Severity.Debug);

            await noteSessionViewModel.QueueUpApplyingAllToFileAsync(immediateUpload);
        }

        /// <summary>
        /// 現在のノートのコンテンツ全部をアップロードするタスクを積みます。
        /// </summary>
        private async Task UploadAllChangeAsync()
        {
            // Only queues the upload and does not wait for it; it assumes a session is open.
            NoteSessionViewModel.QueueUploadChanges();
        }

        /// <summary>
        /// A confirmation is needed only when the last account operation was Personalizing;
        /// otherwise sign-out goes ahead. Dirty content is saved only when the result is true.
        /// </summary>
        private async Task<bool> PrepareSignOutAsync()
        {
            bool result = _userSessionService.LastAccountOperation != DravoNiaUserAccountOperation.Personalizing;
            if (!result)
            {

                result = await PrepareSignOutWithConfirmAsync();
            }

            if (result)
            {
                await SaveDirtyAsync(false);
            }
            return result;
        }

        private async Task<bool> PrepareSignOutWithConfirmAsync()
        {
            // The warning dialog is shown only when a note is open and the mind map card editor
            // could not be finished.
            if (IsOpened && !await NoteSessionViewModel.FinishEditingMindMapCardAsync(CancelTokenContext))
            {
                IsVisibleControl.IsTrue = true;
                HandleConflictState = ProcessState.Running;

                StatePausingDialog localDialog = null;
                // Confirm and cancel use the same handler: it closes the dialog, sets
                // HandleConflictState back to None and hides the control overlay.
                EventHandler cancel = (sndr, arg) =>
                {
                    if (localDialog != null)
                    {
                        ((CustomDialog)sndr).Close();
                        localDialog = null;
                        HandleConflictState = ProcessState.None;
                    }
                    IsVisibleControl.IsTrue = false;
                };

                localDialog = new StatePausingDialog(
                    message: Resources.CloseCardEditorWarning,
                    displayRequestId: nameof(_isOpened),
                    isStillPaused: () => HandleConflictState == ProcessState.Running,
                    confirm: cancel,
                    cancel: cancel);
                await localDialog.ShowAsync();

                // True when either button reset the state to None. It is false only if ShowAsync
                // returned while the state was still Running, and that stops sign-out.
                return HandleConflictState != ProcessState.Running;
            }
            return true;
        }

        /// <summary>
        /// Cancels pending work, closes the note, signs out of the access manager, removes the
        /// lifetime timer if one is found and hides the control overlay. It returns true on every
        /// path that does not throw.
        /// </summary>
        private async Task<bool> ProcessSignOutAsync()
        {
            CancelTokenContext?.Cancel();

            await CloseNoteAsync();
            _quataTixApiEntryPointProvider.EntryPoint.AccessManager.SignOut();
            if (_lifetimeExpireObserveTimer.SearchTimer())
            {
                _lifetimeExpireObserveTimer.RemoveTimer();
            }
            _viewSwitch.IsVisibleControl.IsTrue = false;
            return true;
        }

        private void NavigateToSignInPage()
        {
            _navigationService.ClearHistory();
            // History is cleared first, so back navigation cannot return to the note page. The
            // AutoSignIn page is chosen when quick login settings exist, and SignIn otherwise.
            _navigationService.Navigate(_userSettingsRepository.GetQuickLoginSettrings() != null ? @"AutoSignIn" : @"SignIn", null);
        }

        private void NavigateToImpersonatePage()
        {
            _navigationService.ClearHistory();
            _navigationService.Navigate(@"Impersonate", null);
        }

        private async Task SignOutAsync()
        {
            try
            {
                IsVisibleControl.IsTrue = false;
                ClearSystemPopupCancelTokenContext();
                _systemCursorService.Reset();

                _isCultivatingMode = false;
                _notificationAcceralator.Deactivate();

                // ProcessSignOutAsync always returns true, so the accelerator is activated again
                // only when PrepareSignOutAsync declines, for example when the editor warning
                // stays unresolved.
                if (await PrepareSignOutAsync() && await ProcessSignOutAsync())
                {
                    NavigateToSignInPage();
                }
                else
                {
                    _notificationAcceralator.Activate();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        /// <summary>
        /// Signs out without any confirmation. Pending work and popups are cancelled, dirty content
        /// is saved, and the user is sent to the impersonate page.
        /// </summary>
        private async void ForceSignOut()
        {
            IsVisibleControl.IsTrue = false;
            _systemCursorService.Reset();
            _isCultivatingMode = false;
            _notificationAcceralator.Deactivate();
            CancelTokenContext?.Cancel();
            ClearSystemPopupCancelTokenContext();

            await SaveDirtyAsync(false);
            await ProcessSignOutAsync();
            NavigateToImpersonatePage();
        }

        private async void GoToMenu()
        {
            try
            {
                // The session is kept in a local before the dirty handler is suspended, and its
                // material is read after saving; a null LabsMaterial becomes an empty string.
                NoteSessionViewModel sessionViewModel = NoteSessionViewModel;
                await SuspendDirtyHandlerAsync();
                await SaveDirtyAsync(false);
                NavigateToLabsMenuPage(LabsMode.Normalize, sessionViewModel.NoteDocument.Material.LabsMaterial ?? string.Empty);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
                else
                {
                    // When the exception does not lead to a forced sign-out, dirty tracking is
                    // resumed so editing goes on.
                    ResumeDirtyHandler();
                }
            }
        }

        /// <summary>
        /// 指定された引数でカードの編集を行います。
        /// </summary>
        private async Task EditAsync(EditCardFrameCommandArgs args)
        {
            // The card proxy receives the cards only when the edit succeeded and the action was
            // Preview.
            bool result = await NoteSessionViewModel.EditCardFrameAsync(args);
            if (result && args.ArgAction == EditCardFrameCommandArgs.Action.Preview)
            {
                _serveCardsCommandProxy.EditAll(args.Cards);
            }
        }

        /// <summary>
        /// ペイロード経由で学向けアップロードを要求します。
        /// </summary>
        private async Task ShareAsync(CardsUploadingArgs args)
        {
            // Submit runs first; if it throws, the share request is not sent.
            Submit(args);
            _serveCardsCommandProxy.Share(args.Cards);
        }

        /// <summary>
        /// ペイロード経由で保護者配布を要求します。
        /// </summary>
        private async Task DistributeAsync(CardsUploadingArgs args)
        {
            Submit(args);

            // The material name comes from the first card. The cards are then replaced with copies
            // built for publishing under that name before they are distributed.
            string name = EstimateMaterialName(args);
            args.MaterialName = name;
            args.Cards = MakeCopiedCardsForPublish(args.Cards, name);
            _serveCardsCommandProxy.Distribute(args.Cards);
        }

        /// <summary>
        /// 受け渡しのオブジェクトに入っているカードの状態をサーバに送信します。
        /// </summary>
        /// <param name="args"></param>
        private void Submit(CardsUploadingArgs args)
        {
            // With no note open, the request is marked cancelled and nothing is sent.
            if (!IsOpened)
            {
                args.IsCanceled = true;
                return;
            }

            try
            {
                NoteSessionViewModel.Submit(args.Cards.Select(item => (CardViewModel)item));
            }
            catch
            {
                // Marks the request cancelled and rethrows, so the caller sees both the flag and
                // the original exception.
                args.IsCanceled = true;
                throw;
            }
        }

        /// <summary>
        /// 先頭のカードの名前から教材名を取得します。
        /// </summary>
        private string EstimateMaterialName(CardsUploadingArgs args)
        {
            // Uses the first card's name, for example two cards named Algebra and Geometry give
            // Algebra. An empty card list makes First throw InvalidOperationException.
            return ((CardViewModel)args.Cards.First()).CardName;
        }
    }
}
