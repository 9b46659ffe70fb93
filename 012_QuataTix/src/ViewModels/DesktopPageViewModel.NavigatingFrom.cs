/*
 * Tears down the desktop page's view model when navigation leaves it, and runs the reset and
 * sign-out flows that lead away from it. On suspension only unsaved data is saved, with immediate
 * upload. On a real departure the note is also closed, open dialogs are aborted, and event
 * subscriptions and child view models are released. The three Process*Async handlers share one
 * pattern: each returns at once if ProcessState is already processing, holds a busy scope while it
 * aborts child dialogs and signs out, and passes any exception to the exception handling service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.Logging;
using QuataTix.Services.Print;
using QuataTix.ViewModels.SelectNote;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;

namespace QuataTix.ViewModels
{
    public sealed partial class DesktopPageViewModel : ViewModelBase, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
    {
        /// <summary>
        /// Because this is async void, the navigation code that calls it regains control at the
        /// first incomplete await, so the teardown below can finish after the page has already been
        /// left.
        /// </summary>
        public override async void OnNavigatingFrom(NavigatingFromEventArgs e, Dictionary<string, object> viewModelState, bool suspending)
        {
            this._isScreenSharing.Value = false;

            // When suspending, nothing is unsubscribed or closed here; only dirty data is saved.
            if (suspending)
            {
                // Save failures are logged and swallowed so the rest of the teardown still runs.
                try
                {
                    await this.SaveDirtyAsync(immediateUpload: true);
                }
                catch (Exception error)
                {
                    Log.Error(error);
                }
            }
            else
            {
                this.IsDeparted = true;
                try
                {
                    await this.SaveDirtyAsync(immediateUpload: true);
                }
                catch (Exception error)
                {
                    Log.Error(error);
                }
                // The note is closed only after the save attempt, so pending changes are saved
                // before the note session is suspended and cleared.
                await this.CloseNoteAsync();
                await this._selectNoteDialogViewModel.AbortDialogAsync();

                // Each token is disposed and then nulled, so a later departure skips tokens that
                // were already released.
                if (this._genericSignOutTaskEventSubscriptionToken != null)
                {
                    this._genericSignOutTaskEventSubscriptionToken.Dispose();
                    this._genericSignOutTaskEventSubscriptionToken = null;
                }

                if (this._resetTaskEventSubscriptionToken != null)
                {
                    this._resetTaskEventSubscriptionToken.Dispose();
                    this._resetTaskEventSubscriptionToken = null;
                }

                if (this._serverSettingChangedEventSubscriptionToken != null)
                {
                    this._serverSettingChangedEventSubscriptionToken.Dispose();
                    this._serverSettingChangedEventSubscriptionToken = null;
                }

                if (this._printCallbackPeriod != null)
                {
                    this._printCallbackPeriod.Dispose();
                    this._printCallbackPeriod = null;
                }

                this._notificationAcceralator.Deactivate();
                this._printProgressViewViewModel.Unsubscribe();
                this._serverCapabilitiesViewModel.Unsubscribe();

                this._courseManagementToolPanelViewModel.ResetUserSession();
                this._userSession = null;
                this._backgroundTaskMonitorService.NoteVersionConflictNotified -= this.OnNoteVersionConflict;
                this._backgroundTaskMonitorViewModel.Unsubscribe();
                this._trajectoryPointerViewViewModel.Unsubscribe();
            }

            // Drawing settings are saved on both the suspending and the departing path.
            this.SaveDrawingSettings();
            base.OnNavigatingFrom(e, viewModelState, suspending);
        }

        /// <summary>
        /// Unlike the sign-out variants, reset does not call _userSessionService.SignOutAsync, and
        /// it navigates to "Reset" only when PrepareSignOutWithConfirmAsync returns true.
        /// </summary>
        async void ProcessResetWithConfirmAsync()
        {
            if (this.ProcessState.IsProcessing)
            {
                return;
            }

            try
            {
                // The using block disposes the busy scope on every exit, including when an
                // exception is thrown and caught below.
                using (var controlBusy = this.ProcessState.BeginProcessing())
                {
                    await this.AbortChildDialogsAsync();

                    bool runReset = await this.PrepareSignOutWithConfirmAsync();
                    if (runReset)
                    {
                        await this.ProcessSignOutAsync();

                        _navigationService.Navigate("Reset", null);
                        // History is cleared after navigating, so the back stack no longer holds
                        // this page.
                        _navigationService.ClearHistory();
                    }
                }
            }
            catch (Exception error)
            {
                _exceptionHandlingService.HandleException(error);
            }
        }

        async void ProcessSignOutWithoutConfirmAsync()
        {
            if (this.ProcessState.IsProcessing)
            {
                return;
            }

            try
            {
                using (var controlBusy = this.ProcessState.BeginProcessing())
                {
                    await this.AbortChildDialogsAsync();

                    await this.ProcessSignOutAsync();
                    await _userSessionService.SignOutAsync();

                    // The target page depends on the quick-login settings: a non-null result gives
                    // "AutoSignIn", null gives "SignIn".
                    _navigationService.Navigate(_userSettingsRepository.GetQuickLoginSettrings() != null ? "AutoSignIn" : "SignIn", null);
                    _navigationService.ClearHistory();
                }
            }
            catch (Exception error)
            {
                _exceptionHandlingService.HandleException(error);
            }
        }

        async void ProcessSignOutWithConfirmAsync()
        {
            if (this.ProcessState.IsProcessing)
            {
                return;
            }

            try
            {
                using (var controlBusy = this.ProcessState.BeginProcessing())
                {
                    await this.AbortChildDialogsAsync();

                    // If the user does not confirm, nothing is signed out and no navigation
                    // happens; only the dialogs aborted above stay closed.
                    bool runSignOut = await this.PrepareSignOutAsync();
                    if (runSignOut)
                    {
                        runSignOut = await this.ProcessSignOutAsync();
                        await _userSessionService.SignOutAsync();

                        _navigationService.Navigate(_userSettingsRepository.GetQuickLoginSettrings() != null ? "AutoSignIn" : "SignIn", null);
                        _navigationService.ClearHistory();
                    }
                }
            }
            catch (Exception error)
            {
                _exceptionHandlingService.HandleException(error);
            }
        }

        /// <summary>
        /// Stops screen sharing, aborts dialogs, detaches handlers, unsubscribes child view models
        /// and then suspends and drops the note session; the null check lets it run when no note
        /// session is set.
        /// </summary>
        async Task CloseNoteAsync()
        {
            this._isScreenSharing.Value = false;

            await this.AbortChildDialogsAsync();

            this.IsOpened = false;
            this.ScreenSharingSyncState.ReceiverStateChanged -= this._screenSharingSyncState_ReceiverStateChanged;
            this._courseManagementToolPanelViewModel.ScreenLockChanged -= this._courseManagementToolPanelViewModel_ScreenLockChanged;
            this._courseManagementToolPanelViewModel.Unsubscribe();

            await this._screenReceiverViewViewModel.UnsubscribeAsync();
            await this._screenSharingStatusViewViewModel.UnsubscribeAsync();

            if (this.NoteSessionViewModel != null)
            {
                this.NoteSessionViewModel.SuspendNotepages();
                this.NoteSessionViewModel = null;
            }
        }

        /// <summary>
        /// Dialogs are aborted one at a time in this order, each awaited before the next; an
        /// exception from one skips the rest and propagates to the caller.
        /// </summary>
        async Task AbortChildDialogsAsync()
        {
            await this._courseManagementToolPanelViewModel.AbortAttendanceListDialogAsync();
            await this._editDialogViewModel.AbortDialogAsync();
            await this._sendToDialogViewModel.AbortDialogAsync();
            await this._shareTimelineDialogViewModel.AbortDialogAsync();
            await this._submissionTimelineDialogViewModel.AbortDialogAsync();
            await this._submissionDialogViewModel.AbortDialogAsync();
            await this._materialBoxDialogViewModel.AbortDialogAsync();
            await this._selectMaterialBoxFolderDialogViewModel.AbortDialogAsync();
            await this._queryMaterialNameDialogViewModel.AbortDialogAsync();
        }
    }
}
