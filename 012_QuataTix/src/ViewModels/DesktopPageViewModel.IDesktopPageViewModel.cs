/*
 * Runs the desktop page's lifecycle: printing, navigation setup, note resets, sign-out and
 * persistence of drawing settings. OnNavigatedTo restores the saved pen and annotation settings
 * and subscribes the child view models and task events. It registers the page as the print
 * callback and opens a note if none is open; if any step throws, it unwinds those registrations.
 * The reset and server-setting events save, upload, close and reopen the open note, and the
 * sign-out event closes it and signs out. Subscription tokens and the print registration are
 * shared fields, null-checked so repeated navigation registers each only once.
 */
namespace QuataTix.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using DravoNia.Compat;
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using DravoNia.UI;
    using QuataTix.Events;
    using QuataTix.Events.BackgroundTasks;
    using QuataTix.Models.Cards;
    using QuataTix.Models.Cards.Gadgets;
    using QuataTix.Services.Print;
    using QuataTix.ViewModels.Cards;
    using QuataTix.ViewModels.Common;
    using QuataTix.ViewModels.Controls;
    using QuataTix.ViewModels.CourseManagement;
    using QuataTix.ViewModels.Desktop;
    using QuataTix.ViewModels.Print;
    using QuataTix.ViewModels.ScreenSharing;
    using QuataTix.ViewModels.SelectNote;
    using QuataTix.ViewModels.Trajectory;
    using Microsoft.Graphics.Canvas;
    using Prism.Windows.Mvvm;
    using Prism.Windows.Navigation;
    using Windows.Devices.Input;
    using Windows.Foundation;
    using Windows.Graphics.Imaging;
    using Windows.Graphics.Printing;
    using Windows.System.Threading;
    using Windows.UI;
    using Windows.UI.Text;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Media.Imaging;
    using DravoNia.UI.Desktop;

    public sealed partial class DesktopPageViewModel :
        ViewModelBase,
        IDesktopPageViewModel,
        ICurrentNoteProxy,
        IPrintCallback
    {
        #region IDesktopPageViewModel implementations

        /// <summary>
        /// Get-only, so each command is assigned once during construction and cannot be replaced
        /// afterwards.
        /// </summary>
        public ICommand WebCommand { get; }
        public ICommand MapCommand { get; }
        public ICommand TitleCommand { get; }
        public ICommand DrawCommand { get; }

        public IQueryTextDialogViewModel QueryMaterialNameDialogViewModel { get { return _queryMaterialNameDialogViewModel; } }

        /// <summary>
        /// These three forward to the view switch, so their values follow it rather than any state
        /// held here.
        /// </summary>
        public BooleanViewModel IsVisibleControl { get { return _viewSwitch.IsVisibleControl; } }
        public ProcessState ShowProgressBarState { get { return _viewSwitch.ShowProgressBarState; } }
        public ProcessState ShowProgressRingState { get { return _viewSwitch.ShowProgressRingState; } }

        /// <summary>
        /// SaveDirtyAsync sets this together with WaitingDialogViewModel: true while a dialog is
        /// assigned, false after it is cleared to null.
        /// </summary>
        public bool IsWaitingWithDialog
        {
            get { return _isWaitingWithDialog; }
            private set { this.SetProperty(ref _isWaitingWithDialog, value); }
        }

        public IWaitingDialogViewModel WaitingDialogViewModel
        {
            get { return _waitingDialogViewModel; }
            private set { this.SetProperty(ref _waitingDialogViewModel, value); }
        }

        public ProcessState DialogState { get; }

        public ICommand RequestUnlockScreenCommand { get; }

        public ProcessState HandleConflictState { get; }

        public NoteSessionViewModel NoteSessionViewModel
        {
            get { return _noteSessionViewModel; }
            private set { this.SetProperty(ref _noteSessionViewModel, value); }
        }

        public ConflictNotification Notification { get; }

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get { return _screenSharingStatusViewViewModel; } }

        public ITrajectoryPointerViewViewModel TrajectoryPointerViewViewModel { get { return _trajectoryPointerViewViewModel; } }

        public ScreenSharingSyncState ScreenSharingSyncState { get; }

        public IPrintProgressViewViewModel PrintProgressViewViewModel { get { return _printProgressViewViewModel; } }

        /// <summary>
        /// The print methods await this delegate directly, so it must be set before any print page
        /// is requested; its arguments are the capture size, the layout-adjusting flag and the
        /// cancellation token.
        /// </summary>
        public Func<Size, bool, CancellationToken, Task<BitmapImage>> CaptureDesktopAsync { get; set; }

        public IDialogViewModel HowToAddUserGroupMemberDialogViewModel { get { return _howToAddUserGroupMemberDialogViewModel; } }

        public IServerCapabilitiesViewModel ServerCapabilities { get { return _serverCapabilitiesViewModel; } }
        #endregion IDesktopPageViewModel implementations

        #region IPrintCallback implementations

        /// <summary>
        /// Throwing PrintNoItemException when no note is open tells the print service there is
        /// nothing to print before any page is requested.
        /// </summary>
        public void OnBeginPrinting()
        {
            if (!this.IsOpened)
            {
                throw new PrintNoItemException();
            }
        }

        /// <summary>
        /// Every call returns the same values, whatever note is open.
        /// </summary>
        public PrintTargetInformaion QueryTargetInformation()
        {
            // 特に印刷対象ページ数を変更しない。
            return new PrintTargetInformaion(1, 0);
        }

        /// <summary>
        /// The preview is the desktop captured at the page's imageable size, as the edit dialog
        /// previews a card.
        /// </summary>
        public async Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
            => PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, await CaptureDesktopAsync(Math2D.Size(desc.ImageableRect), isContentLayoutAdjusting, cancellationToken));

        /// <summary>
        /// The page index is not used; the printed page goes through CreatePrintContentAsync
        /// instead of capturing at the imageable rectangle as the preview does.
        /// </summary>
        public Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
            => CreatePrintContentAsync(desc, isContentLayoutAdjusting, cancellationToken);

		/// <summary>
		/// 印刷用のコンテンツを作成します。
		/// </summary>
		public async Task<UIElement> CreatePrintContentAsync( PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken )
		{
			// The render size comes from PrintSpecification rather than from the imageable
			// rectangle that the preview uses.
			var size = PrintSpecification.GetImageRenderSize( desc );
			// Cancellation is passed to the capture delegate, so a cancelled print job ends here
			// before any element is built.
			var image = await CaptureDesktopAsync( size, isContentLayoutAdjusting, cancellationToken );
			// Preview and printed page both go through the same factory, so they differ only in
			// the captured image.
			return PrintElementFactory.CreatePrintContent( desc, isContentLayoutAdjusting, image );
		}

        /// <summary>
        /// OnBeginPrinting acquires nothing, so there is nothing to release here.
        /// </summary>
        public void OnEndPrinting()
        {
            // nop
        }

        #endregion IPrintCallback implementations

        /// <summary>
        /// The base handler runs first; everything after it sits in one try block so a failure
        /// part-way can be unwound in the catch.
        /// </summary>
        public override void OnNavigatedTo(NavigatedToEventArgs e, Dictionary<string, object> viewModelState)
        {
            base.OnNavigatedTo(e, viewModelState);

            try
            {
                // 直前に使用した描画設定を復元する。
                this.RestoreDrawingSettings();

                _trajectoryPointerViewViewModel.Subscribe();
                // Removing before adding leaves exactly one handler even when the page is
                // navigated to again without unsubscribing, since removing an absent handler does
                // nothing.
                _backgroundTaskMonitorService.NoteVersionConflictNotified -= OnNoteVersionConflict;
                _backgroundTaskMonitorService.NoteVersionConflictNotified += OnNoteVersionConflict;
                _backgroundTaskMonitorViewModel.Subscribe();
                // The session is read once per navigation and handed to the course tool panel; the
                // catch block resets both.
                _userSession = _userSessionService.GetUserSession();
                _courseManagementToolPanelViewModel.SetUserSession(_userSession);
                _serverCapabilitiesViewModel.Subscribe();
                _printProgressViewViewModel.Subscribe();
                // The disposable returned by PushCallback is kept so the catch block can dispose
                // it; the null check stops a second push on repeated navigation.
                if (_printCallbackPeriod == null)
                {
                    _printCallbackPeriod = _printService.PushCallback(this);
                }
                // Each token is created only when null, so these task events keep one subscription
                // across navigations.
                if (_resetTaskEventSubscriptionToken == null)
                {
                    _resetTaskEventSubscriptionToken = _resetTaskEvent.Subscribe(OnResetTaskEvent);
                }
                if (_serverSettingChangedEventSubscriptionToken == null)
                {
                    _serverSettingChangedEventSubscriptionToken = this._serverSettingChangedEvent.Subscribe(OnServerSettingChanged);
                }
                if (_genericSignOutTaskEventSubscriptionToken == null)
                {
                    _genericSignOutTaskEventSubscriptionToken = this._genericSignOutTaskEvent.Subscribe(OnGenericSignOutTaskEvent);
                }
                _notificationAcceralator.Activate();

                // A note that is already open is kept; the open dialog runs only when none is
                // open.
                if (!IsOpened)
                {
                    OpenNoteWithDialog();
                }
            }
            catch (Exception ex)
            {
                // Undoes the setup made in the try block; the token fields are null-checked
                // because the exception may have occurred before they were assigned.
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
                _printProgressViewViewModel.Unsubscribe();
                _serverCapabilitiesViewModel.Unsubscribe();
                _courseManagementToolPanelViewModel.ResetUserSession();
                _userSession = null;
                _backgroundTaskMonitorService.NoteVersionConflictNotified -= OnNoteVersionConflict;
                _backgroundTaskMonitorViewModel.Unsubscribe();
                _trajectoryPointerViewViewModel.Unsubscribe();
                // Only when the exception service returns true is the user signed out and sent to
                // sign-in; otherwise the exception ends here.
                if (_exceptionHandlingService.HandleException(ex))
                {
                    ForceSignOut();
                }
            }
        }

        /// <summary>
        /// Does nothing without an open note; only the reopen is inside the try, so failures in
        /// saving, uploading or closing are not caught by this method.
        /// </summary>
        private async void OnResetTaskEvent(Payload obj)
        {
            if (this.IsOpened)
            {
                // Saving runs first with immediateUpload false, and uploading follows as its own
                // step before the note is closed.
                await this.SaveDirtyAsync(false);
                await this.UploadAllChangeAsync();

                // noteId is read before the note closes and used only in the log message.
                var noteId = this.NoteSessionViewModel.Header.LocalNoteId;

                // Closing the note also aborts its dialogs and releases the tool panel.
                await this.CloseNoteAsync();

                try
                {
                    {
                        // OpenNoteWithDialog is called without awaiting, after CloseNoteAsync has
                        // completed.
                        this.OpenNoteWithDialog();

                        Log.Debug($"The note {noteId} was reset for screen adjustion.");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"the note was canceled to reset for screen adjustion.");
                    this._exceptionHandlingService.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Same save, upload, close and reopen sequence as the reset handler; only the log messages
        /// differ.
        /// </summary>
        private async void OnServerSettingChanged(Payload obj)
        {
            if (this.IsOpened)
            {
                await this.SaveDirtyAsync(false);
                await this.UploadAllChangeAsync();

                var noteId = this.NoteSessionViewModel.Header.LocalNoteId;

                await this.CloseNoteAsync();

                try
                {
                    {
                        this.OpenNoteWithDialog();

                        Log.Debug($"The note {noteId} was reset for other reasons.");
                    }
                }
                catch (Exception ex)
                {
                    Log.Error($"the note was canceled to reset for other reasons.");
                    this._exceptionHandlingService.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Saves and uploads first; a failure while closing is ignored so that ForceSignOut still
        /// runs.
        /// </summary>
        private async void OnGenericSignOutTaskEvent(Payload obj)
        {
            if (this.IsOpened)
            {
                await this.SaveDirtyAsync(false);
                await this.UploadAllChangeAsync();

                try
                {
                    await this.CloseNoteAsync();
                }
                catch
                {
                    // nop
                }
            }

            // Runs whether or not a note was open.
            this.ForceSignOut();
        }

        #region Command handlers



        #endregion Command handlers

        #region Event subscribers

        private void _screenSharingSyncState_ReceiverStateChanged(object sender, EventArgs e)
        {
            // Idle resumes the camera dialog. The four participating behaviors cancel
            // system popups and interrupt the camera. Any other behavior changes nothing.
            var firstBehavior = this.ScreenSharingSyncState.ReceiverState.Behavior;

            switch (firstBehavior)
            {
                case ScreenReceiverBehavior.Idle:
                    _cameraDialogViewModel.Resume();
                    break;
                case ScreenReceiverBehavior.AsObserverInFullscreen:
                case ScreenReceiverBehavior.AsReceiverInComparison:
                case ScreenReceiverBehavior.AsReceiverInFullscreen:
                case ScreenReceiverBehavior.AsPresenterInFullscreen:
                    // The system-popup token context is cancelled before the camera is
                    // interrupted, the same pair of steps the screen-lock handler uses.
                    _systemPopupCancellationTokenContext.Cancel();
                    _cameraDialogViewModel.Interrupt();
                    break;
            }
        }

        /// <summary>
        /// Locking takes the same steps as the fullscreen and comparison sharing behaviors, and
        /// unlocking the same step as Idle.
        /// </summary>
        private void _courseManagementToolPanelViewModel_ScreenLockChanged(object sender, ScreenLockChangedEventArgs e)
        {
            if (e.IsLocked)
            {
                _systemPopupCancellationTokenContext.Cancel();
                _cameraDialogViewModel.Interrupt();
            }
            else
            {
                _cameraDialogViewModel.Resume();
            }
        }

        #region Observe incoming TaskEvents

        #endregion Observe incoming TaskEvents

        #endregion Event subscribers

        #region Miscellaneous


        #endregion Miscellaneous

        #region ready process

        /// <summary>
        /// Each half checks sign-in and personalization on its own, so one can return early without
        /// blocking the other.
        /// </summary>
        private void SaveDrawingSettings()
        {
            this.SaveContentDrawingSettings();
            this.SaveAnnotationDrawingSettings();
        }

        private void SaveContentDrawingSettings()
        {
            // The || short-circuits, so SignedInUser is read only when a user is signed in.
            if (!this._userSessionService.IsSignedIn || !this._userSessionService.SignedInUser.IsPersonalized)
            {
                return;
            }

            // Failures are logged, not rethrown, so a failed save never stops the caller.
            try
            {
                // Stores the same four values that RestoreDrawingSettings reads back: mode, tool,
                // width and color.
                var settings = new DrawingSettings(_drawingSettingsViewModel.SelectedMode, _drawingSettingsViewModel.SelectedTool,
                                                   _drawingSettingsViewModel.SelectedWidth, _drawingSettingsViewModel.SelectedColor);

                _userSettingsRepository.SaveDrawingSettings(this._userSessionService.SignedInUser, settings);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Same checks and logging as the content settings, but for the annotation pen, stored
        /// through SaveAnnotationSettings.
        /// </summary>
        private void SaveAnnotationDrawingSettings()
        {
            if (!this._userSessionService.IsSignedIn || !this._userSessionService.SignedInUser.IsPersonalized)
            {
                return;
            }

            try
            {
                var settings = new DrawingSettings(_annotationSettingsViewModel.SelectedMode, _annotationSettingsViewModel.SelectedTool,
                                                   _annotationSettingsViewModel.SelectedWidth, _annotationSettingsViewModel.SelectedColor);

                _userSettingsRepository.SaveAnnotationSettings(this._userSessionService.SignedInUser, settings);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Unlike the save methods, this has no try block, so a repository exception reaches
        /// OnNavigatedTo's catch and unwinds that navigation.
        /// </summary>
        private void RestoreDrawingSettings()
        {
            if (this._userSessionService.IsSignedIn && this._userSessionService.SignedInUser.IsPersonalized)
            {
                var settings = _userSettingsRepository.RestoreDrawingSettings(this._userSessionService.SignedInUser);
                // Null means nothing is stored for this user; the current selections are then left
                // unchanged, and the annotation settings are restored independently.
                if (settings != null)
                {
                    _drawingSettingsViewModel.SelectedMode = settings.DrawingTouchMode;
                    _drawingSettingsViewModel.SelectedTool = settings.SelectedTool;
                    _drawingSettingsViewModel.SelectedWidth = settings.SelectedWidth;
                    _drawingSettingsViewModel.SelectedColor = settings.SelectedColor;
                }

                var annotationSettings = _userSettingsRepository.RestoreAnnotationSettings(this._userSessionService.SignedInUser);
                if (annotationSettings != null)
                {
                    _annotationSettingsViewModel.SelectedMode = annotationSettings.DrawingTouchMode;
                    _annotationSettingsViewModel.SelectedTool = annotationSettings.SelectedTool;
                    _annotationSettingsViewModel.SelectedWidth = annotationSettings.SelectedWidth;
                    _annotationSettingsViewModel.SelectedColor = annotationSettings.SelectedColor;
                }
            }
        }

        #endregion ready process

        #region dirty process

        /// <summary>
        /// Without an open note there is no session to resume, so the call does nothing.
        /// </summary>
        private void ResumeDirtyHandler()
        {
            if (!IsOpened)
            {
                return;
            }

            this.NoteSessionViewModel.ResumeDirtyHandler();
        }

        /// <summary>
        /// Both branches show a waiting dialog: a dirty workspace is saved with progress reported
        /// into it, and a clean one only shows the completion message briefly.
        /// </summary>
        async private Task SaveDirtyAsync(bool immediateUpload)
        {
            if (!IsOpened)
            {
                return;
            }

            if (this.NoteSessionViewModel.Workspace.IsDirty)
            {
                var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, false, true)
                {
                    Message = this._resourceLoader.GetString("NoteLocalSaveStart"),
                };

                this.WaitingDialogViewModel = waitingDialog;
                this.IsWaitingWithDialog = true;

                try
                {
                    // The progress store is disposed when the using block ends, before the finally
                    // clears the dialog.
                    using (var uploadingWaitingDialog = new WaitingDialogProgressStore(waitingDialog))
                    {
                        // Passes true, the caller's immediateUpload flag, a five-second span, null
                        // and the progress store to the session's save.
                        await this.NoteSessionViewModel.SaveDirtyAsync(true, immediateUpload,
                                                                       TimeSpan.FromSeconds(5),
                                                                       null, uploadingWaitingDialog);
                    }
                }
                finally
                {
                    // Runs even when the save throws, so the dialog never stays open after a
                    // failed save.
                    this.IsWaitingWithDialog = false;
                    this.WaitingDialogViewModel = null;
                }
            }
            else
            {
                // With nothing to save, the completion message is shown at 99 percent for 500 ms
                // and then cleared.
                var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, false, true)
                {
                    Message = this._resourceLoader.GetString("NoteLocalSaveComplete"),
                    ProgressPercentage = 99,
                };

                this.WaitingDialogViewModel = waitingDialog;
                this.IsWaitingWithDialog = true;

                await Task.Delay(500);
                this.IsWaitingWithDialog = false;
                this.WaitingDialogViewModel = null;
            }
        }

        #endregion dirty process

        #region sign-out process

        /// <summary>
        /// Returns false with no message when PrepareSignOutAsync declines, or after showing
        /// SignOutFailed when preparing or saving throws; true only after both succeed.
        /// </summary>
        async private Task<bool> PrepareSignOutWithConfirmAsync()
        {
            // ダイアログは表示しない。

            try
            {
                if (!await this.PrepareSignOutAsync())
                {
                    return false;
                }

                // Unlike the task-event handlers, this save asks for an immediate upload.
                await this.SaveDirtyAsync(true);
            }
            catch
            {
                await _messageDialogService.ShowResourceAsync("SignOutFailed");
                return false;
            }

            return true;
        }

        private void NavigateToSignInPage()
        {
            // AutoSignIn is chosen when quick-login settings are stored, SignIn otherwise.
            _navigationService.Navigate(_userSettingsRepository.GetQuickLoginSettrings() != null ? "AutoSignIn" : "SignIn", null);
            // Clearing history after navigating leaves no back entry to this desktop page.
            _navigationService.ClearHistory();
        }

        private void NavigateToImpersonatePage()
        {
            _navigationService.Navigate("Impersonate", null);
            _navigationService.ClearHistory();
        }

        /// <summary>
        /// Navigation to sign-in happens only after SignOutAsync completes; any exception is logged
        /// and the page stays where it is.
        /// </summary>
        async private void ForceSignOut()
        {
            Log.Debug("begin");

            try
            {
                await _userSessionService.SignOutAsync();

                NavigateToSignInPage();

                Log.Debug("end");
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        #endregion sign-out process

        #region close process

        #endregion close process

        #region object process

        #endregion object process
    }
}
