/*
 * Opens a locally stored note for the desktop page while a cancellable waiting dialog shows
 * progress. OpenNoteAsync sets the busy state and dialog, then tries OpenCompatibleNoteAsync. If
 * that raises IncompatibleNoteFormatException, it asks whether to open a copy, which
 * OpenIncompatibleNoteAsync obtains from the user session. Both paths get a note session, build
 * its view model, load the clip, hook events and subscribe the panels, and only then mark the note
 * opened; on any failure they close the note and rethrow.
 */
namespace QuataTix.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.UI.Xaml;
    using DravoNia.Foundation;
    using QuataTix.Exceptions;
    using QuataTix.Services;
    using QuataTix.Services.Print;
    using QuataTix.Services.Sessions;
    using QuataTix.ViewModels.Common;
    using QuataTix.ViewModels.SelectNote;
    using QuataTix.Models.Local.Views;

    public sealed partial class DesktopPageViewModel : Prism.Windows.Mvvm.ViewModelBase, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
    {
        public async Task OpenNoteAsync(Guid localNoteId)
        {
            // These scopes end in reverse order when the block exits, even on an exception, so the
            // dialog is disposed after the finally block has detached it.
            using (ProcessState.BeginProcessing())
            using (this._viewSwitch.ShowProgressBarState.BeginProcessing())
            using (var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, canCancel: true, hasProgressPercentage: true))
            {
                waitingDialog.CancelLabel = this._resourceLoader.GetString("Code_Cancel");
                waitingDialog.Message = this._resourceLoader.GetString("Code_OpeningNoteMessage");
                waitingDialog.ProgressPercentage = 0;
                // Publishing the dialog first gives the progress callbacks below a non-null
                // WaitingDialogViewModel to check.
                this.WaitingDialogViewModel = waitingDialog;
                this.IsWaitingWithDialog = true;

                try
                {
                    await this.OpenCompatibleNoteAsync(localNoteId, waitingDialog);
                }
                catch (IncompatibleNoteFormatException)
                {
                    var commands = new List<ResourceDialogCommand>()
                    {
                        new ResourceDialogCommand()
                        {
                            Id = true,
                            Label = new ResourceStringResolver("Code_CreateAndOpenCopy"),
                        },
                        new ResourceDialogCommand()
                        {
                            Id = false,
                            Label = new ResourceStringResolver("Code_Cancel"),
                        }
                    };
                    var confirmMessage = this._resourceLoader.GetString("Code_ConfirmCreateAndOpenCopyOfNote");
                    // ShowAsync returns the chosen command's Id. The 'as bool?' cast turns null or
                    // any non-boolean result into a decline, so only an explicit true starts the
                    // copy.
                    if ((await this._messageDialogService.ShowAsync(confirmMessage, commands)) as bool? == true)
                    {
                        // An exception from this call is not caught here; it leaves the method
                        // after the finally block has reset the dialog state.
                        await this.OpenIncompatibleNoteAsync(localNoteId, waitingDialog);
                    }
                    else
                    {
                        // Declining the copy shows the note picker again, because the original note
                        // cannot be opened in this format.
                        this.OpenNoteWithDialog();
                    }
                }
                finally
                {
                    // Once this is null, progress reports that still arrive are dropped by the
                    // callbacks' null checks.
                    this.IsWaitingWithDialog = false;
                    this.WaitingDialogViewModel = null;
                }
            }
        }

        private async Task OpenCompatibleNoteAsync(Guid localNoteId, WaitingDialogViewModel waitingDialog)
        {
            INoteSession noteSession;

            try
            {
                waitingDialog.ProgressPercentage = 0;

                var conflictState = await this._userSession.GetNoteConflictStateAsync(localNoteId, waitingDialog.CancellationToken);

                if (conflictState == NoteConflictState.VersionConflict)
                {
                    // Conflict handling uses CancellationToken.None, so Cancel cannot interrupt
                    // fetching and resolving once started. The notification shows only after both
                    // calls complete.
                    await this._userSession.GetCourseNoteAsync(localNoteId, CancellationToken.None);

                    await this._userSession.ResolveNoteVersionConflictAsync(localNoteId, CancellationToken.None);

                    this.Notification.Show();
                }

                // Progress<T> calls back through the synchronization context captured when it is
                // created. Each report switches to the download message and sets the percentage;
                // for example, a report of 40 shows 40.
                noteSession = await this._userSession.GetNoteSessionAsync(
                    localNoteId,
                    waitingDialog.CancellationToken,
                    new Progress<AmountOfDataTransferred>(amountOfData =>
                    {
                        if (this.WaitingDialogViewModel == null)
                            return;

                        waitingDialog.Message = this._resourceLoader.GetString("Code_DownloadingNoteMessage");
                        waitingDialog.ProgressPercentage = amountOfData.Percentage;
                    }));

                // Resetting to 0 lets the reading phase count its own progress after the download
                // phase.
                waitingDialog.Message = this._resourceLoader.GetString("Code_ReadingNoteMessage");
                waitingDialog.ProgressPercentage = 0;
                this.NoteSessionViewModel = this._noteSessionViewModelFactory.Create(noteSession, this._isScreenSharing);
                await this.NoteSessionViewModel.LoadClipAsync(waitingDialog.CancellationToken, new Progress<AmountOfData>(amountOfData =>
                {
                    if (this.WaitingDialogViewModel == null)
                        return;

                    waitingDialog.ProgressPercentage = amountOfData.Percentage;
                }));

                // Handlers attach only after the clip has loaded, so a failure while getting the
                // session or loading it leaves them unattached.
                this.ScreenSharingSyncState.ReceiverStateChanged += this._screenSharingSyncState_ReceiverStateChanged;
                this._courseManagementToolPanelViewModel.ScreenLockChanged += this._courseManagementToolPanelViewModel_ScreenLockChanged;

                await this._courseManagementToolPanelViewModel.SubscribeAsync(noteSession, waitingDialog.CancellationToken);

                await this._screenReceiverViewViewModel.SubscribeAsync(noteSession, waitingDialog.CancellationToken);

                await this._screenSharingStatusViewViewModel.SubscribeAsync(noteSession);

                // This is reached only after every subscription succeeds; an earlier exception
                // goes to the catch instead.
                this.IsOpened = true;
                noteSession = null;
            }
            catch (Exception ex)
            {
                // This runs for every exception type, including cancellation. The bare throw keeps
                // the original exception, so OpenNoteAsync can still catch
                // IncompatibleNoteFormatException.
                await this.CloseNoteAsync();

                throw;
            }
        }



        private async Task OpenIncompatibleNoteAsync(Guid localNoteId, WaitingDialogViewModel waitingDialog)
        {
            INoteSession noteSession;

            try
            {
                // This message stays until the first download report replaces it.
                waitingDialog.Message = this._resourceLoader.GetString("Code_IncompatibleNoteFormat");
                waitingDialog.ProgressPercentage = 0;

                // The returned session belongs to the copy, not the original. After this the steps
                // match the compatible path, with no conflict check.
                noteSession = await this._userSession.CopyIncompatibleNoteAsync(localNoteId, waitingDialog.CancellationToken, new Progress<AmountOfDataTransferred>(amountOfData =>
                {
                    if (this.WaitingDialogViewModel == null)
                        return;

                    waitingDialog.Message = this._resourceLoader.GetString("Code_DownloadingNoteMessage");
                    waitingDialog.ProgressPercentage = amountOfData.Percentage;
                }));

                waitingDialog.Message = this._resourceLoader.GetString("Code_ReadingNoteMessage");
                waitingDialog.ProgressPercentage = 0;
                this.NoteSessionViewModel = this._noteSessionViewModelFactory.Create(noteSession, this._isScreenSharing);
                await this.NoteSessionViewModel.LoadClipAsync(waitingDialog.CancellationToken, new Progress<AmountOfData>(amountOfData =>
                {
                    if (this.WaitingDialogViewModel == null)
                        return;

                    waitingDialog.ProgressPercentage = amountOfData.Percentage;
                }));

                this.ScreenSharingSyncState.ReceiverStateChanged += this._screenSharingSyncState_ReceiverStateChanged;
                this._courseManagementToolPanelViewModel.ScreenLockChanged += this._courseManagementToolPanelViewModel_ScreenLockChanged;

                await this._courseManagementToolPanelViewModel.SubscribeAsync(noteSession, waitingDialog.CancellationToken);

                await this._screenReceiverViewViewModel.SubscribeAsync(noteSession, waitingDialog.CancellationToken);

                await this._screenSharingStatusViewViewModel.SubscribeAsync(noteSession);

                this.IsOpened = true;
                noteSession = null;
            }
            catch (Exception ex)
            {
                // The rethrown exception leaves OpenNoteAsync, whose catch covers only the first
                // attempt.
                await this.CloseNoteAsync();

                throw;
            }
        }

    }
}
