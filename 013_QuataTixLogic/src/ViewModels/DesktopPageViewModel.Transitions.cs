/*
 * Handles the page's exit paths: three sign-out variants, closing the page when screen sharing
 * ends, and opening a note with a fallback for incompatible formats. Every sign-out variant and
 * the note opener hold ProcessState while they run, so a sign-out requested during another
 * operation is dropped. Each sign-out first aborts every child dialog, then runs the shared
 * sign-out work, then clears navigation history and navigates. Opening a note shows a waiting
 * dialog and reopens the note by a second route when its format is rejected.
 */
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.SelectNote;
using System;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class DesktopPageViewModel : Microsoft.Practices.Prism.Mvvm.ViewModel, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
    {
        #region Transitions

        /// <summary>
        /// Because the method is async void, every exception is caught here and passed to the
        /// exception handling service instead of reaching the caller. The user session service is
        /// not called here, and the target is "Reset".
        /// </summary>
        public async void TransitionToSignOut()
        {
            try
            {
                // This is a re-entrancy guard: a request made while ProcessState is busy returns
                // silently and is not queued.
                if (ProcessState.IsProcessing)
                {
                    return;
                }

                using (ProcessState.BeginProcessing())
                {
                    // Child dialogs are aborted before the confirmation result is known, so they
                    // stay closed even if the user declines.
                    await AbortChildDialogsAsync();

                    // Only a true result continues. Any other result leaves the page in place with
                    // its dialogs already aborted.
                    if (await PrepareSignOutWithConfirmAsync() == true)
                    {
                        await ProcessSignOutAsync();

                        // サインアウトしたら画面をスタックから全クリアして、戻るで画面を進められないようにする
                        _navigationService.ClearHistory();
                        _navigationService.Navigate("Reset", null);
                    }
                }
            }
            catch (Exception e)
            {
                _exceptionHandlingService.HandleException(e);
            }
        }

        /// <summary>
        /// This variant uses the preparation step without a confirmation prompt. It also ends the
        /// user session and lands on a sign-in screen instead of "Reset".
        /// </summary>
        public async void TransitionToSignOutWithoutConfirm()
        {
            try
            {
                if (ProcessState.IsProcessing)
                {
                    return;
                }

                using (ProcessState.BeginProcessing())
                {
                    await AbortChildDialogsAsync();

                    if (await PrepareSignOutAsync() == true)
                    {
                        await ProcessSignOutAsync();
                        await _userSessionService.SignOutAsync();

                        // サインアウトしたら画面をスタックから全クリアして、戻るで画面を進められないようにする
                        _navigationService.ClearHistory();
                        // If quick login settings exist, the target is "AutoSignIn". If the
                        // settings are null, it is "SignIn".
                        _navigationService.Navigate(_userSettingsRepository.GetQuickLoginSettrings() != null ? "AutoSignIn" : "SignIn", null);
                    }
                }
            }
            catch (Exception e)
            {
                _exceptionHandlingService.HandleException(e);
            }
        }

        /// <summary>
        /// There is no preparation step, so once the guard passes, sign-out always runs.
        /// </summary>
        public async void TransitionToSignOutAndBackToLoginWithoutConfirm()
        {
            try
            {
                if (ProcessState.IsProcessing)
                {
                    return;
                }

                using (ProcessState.BeginProcessing())
                {
                    await AbortChildDialogsAsync();

                    await ProcessSignOutAsync();
                    await _userSessionService.SignOutAsync();

                    // サインアウトしたら画面をスタックから全クリアして、戻るで画面を進められないようにする
                    _navigationService.ClearHistory();
                    _navigationService.Navigate(_userSettingsRepository.GetQuickLoginSettrings() != null ? "AutoSignIn" : "SignIn", null);
                }
            }
            catch (Exception e)
            {
                _exceptionHandlingService.HandleException(e);
            }
        }

        /// <summary>
        /// ProcessState does not guard this method, so it can run while another operation is in
        /// progress.
        /// </summary>
        public async Task CloseOnScreenSharing()
        {
            // 画面共有中フラグをオフにする
            _isScreenSharing.Value = false;

            await AbortChildDialogsAsync();
            IsOpened = false;
            // Detaching the handlers stops this view model from reacting to receiver state changes
            // and screen locks after it closes.
            ScreenSharingSyncState.ReceiverStateChanged -= _screenSharingSyncState_ReceiverStateChanged;

            _courseManagementToolPanelViewModel.ScreenLocked -= _courseManagementToolPanelViewModel_ScreenLocked;
            _courseManagementToolPanelViewModel.Unsubscribe();
            await _screenReceiverViewViewModel.UnsubscribeAsync();
            await _screenSharingStatusViewViewModel.UnsubscribeAsync();

            // 既にノートを開いた後だった場合は強制的に閉じてしまう
            if (NoteSessionViewModel != null)
            {
                // The session is unloaded before the reference is dropped, so an open note is
                // closed even in the middle of a session.
                NoteSessionViewModel.UnloadSession();
                NoteSessionViewModel = null;
            }
        }

        /// <summary>
        /// The aborts are awaited one at a time in a fixed order. An exception from one skips the
        /// rest and propagates to the caller.
        /// </summary>
        private async Task AbortChildDialogsAsync()
        {
            await _courseManagementToolPanelViewModel.AbortAttendanceListDialogAsync();
            await _editDialogViewModel.AbortDialogAsync();
            await _sendToDialogViewModel.AbortDialogAsync();
            await _shareTimelineDialogViewModel.AbortDialogAsync();
            await _submissionTimelineDialogViewModel.AbortDialogAsync();
            await _submissionDialogViewModel.AbortDialogAsync();
            await _materialBoxDialogViewModel.AbortDialogAsync();
            await _selectMaterialBoxFolderDialogViewModel.AbortDialogAsync();
            await _queryMaterialNameDialogViewModel.AbortDialogAsync();
        }

        #endregion

        #region Methods

        private async Task OpenNoteAsync(Guid localNoteId)
        {
            // ProcessState, the progress bar state and the waiting dialog all stay active until
            // the open finishes or fails.
            using (ProcessState.BeginProcessing())
            using (_viewSwitch.ShowProgressBarState.BeginProcessing())
            using (var waitingDialogViewModel = new WaitingDialogViewModel(_safeCommandFactory, true, true))
            {
                waitingDialogViewModel.CancelLabel = _resourceLoader.GetString("Code_Cancel");
                waitingDialogViewModel.Message = _resourceLoader.GetString("Code_OpeningNoteMessage");
                waitingDialogViewModel.ProgressPercentage = 0d;
                WaitingDialogViewModel = waitingDialogViewModel;
                IsWaitingWithDialog = true;

                try
                {
                    var isIncompatible = false;
                    // Only IncompatibleNoteFormatException triggers the fallback. The fallback is
                    // awaited outside the catch block, and other exceptions propagate.
                    try
                    {
                        await OpenCompatibleNoteAsync(localNoteId, waitingDialogViewModel);
                    }
                    catch (IncompatibleNoteFormatException)
                    {
                        isIncompatible = true;
                    }

                    if (isIncompatible)
                    {
                        await OpenIncompatibleNoteAsync(localNoteId, waitingDialogViewModel);
                        // This call is not awaited, so the waiting dialog clears without waiting
                        // for the user to dismiss the message.
                        ShowImcompatibleNoteOpenedMessage();
                    }
                }
                finally
                {
                    // Both values are cleared before the using block disposes the dialog view
                    // model.
                    IsWaitingWithDialog = false;
                    WaitingDialogViewModel = null;
                }
            }
        }

        /// <summary>
        /// Being async void, any failure of the message dialog is not caught here.
        /// </summary>
        private async void ShowImcompatibleNoteOpenedMessage()
        {
            await _messageDialogService.ShowResourceAsync("Code_CopiedBecauseIncompatibleNoteFormat", new object[0]);
        }


        #endregion
    }
}
