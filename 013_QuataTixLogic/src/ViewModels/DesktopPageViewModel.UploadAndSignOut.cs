/*
 * Saves pending edits, uploads dirty notes behind a waiting dialog, resolves notes whose revisions
 * conflict, and handles confirming and performing sign-out. The upload path saves the open note,
 * uploads every dirty note, resolves each conflicting note, and then uploads again. The sign-out
 * path asks for confirmation, pauses the dirty handler and the synchronizer, and uploads
 * everything. If that fails, it asks whether to force the logout, and resumes both services if the
 * user declines. WaitingDialogViewModel and IsWaitingWithDialog are shared state: they are set
 * while a dialog is active and always cleared in a finally block.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using QuataTix.Logic.Globalization;
using QuataTix.Logic.Services;
using System.Threading.Tasks;
using Windows.UI.Xaml.Controls;
using System.Threading;
using QuataTix.Logic.Services.Helpers;
using QuataTix.Logic.Reflections;
using DravoNia.Foundation.Functional;
using QuataTix.Logic.Services.Database;
using QuataTix.Logic.ViewModels.SelectNote;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Services.Print;
using QuataTix.CanvasControl;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Domain;
using QuataTix.Logic.ViewModels.PageClassification;

namespace QuataTix.Logic.ViewModels
{
    public sealed partial class DesktopPageViewModel
        : ViewModel, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
    {
        /// <param name="immediateUpload">アップロードキューに追加するのではなく、
        /// ここで直接アップロードを開始するならtrue。</param>
        public async Task SaveDirtyAsync(bool immediateUpload)
        {
            // Only an opened note has a session with edits to save; otherwise the call does
            // nothing.
            if (IsOpened)
                await NoteSessionViewModel.SaveDirtyAsync(immediateUpload);
        }

        /// <summary>
        /// すべての変更をアップロードし、リビジョン不一致のノートを解決します。
        /// </summary>
        public async Task UploadWithWaitingDialogWithSkipHandlingAsync()
        {
            // Passing false queues the open note's edits instead of uploading them here, so the
            // bulk upload below picks them up with everything else.
            await SaveDirtyAsync(false);
            SaveDrawingSettings();

            using (var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true))
            {
                // The cancel button is relabelled as a skip action, and the dialog's cancellation
                // token is what the upload and the conflict listing observe.
                waitingDialog.CancelLabel = _resourceLoader.GetString("Code_Skip");
                waitingDialog.Message = _resourceLoader.GetString("Code_UploadingNoteMessage");
                // Publishing the dialog through this property lets the progress callbacks below
                // check whether it is still the active dialog.
                WaitingDialogViewModel = waitingDialog;
                try
                {
                    //process upload all changes
                    waitingDialog.ProgressPercentage = 0;
                    await _userSessionService.UploadAllDirtyNotesAsync(waitingDialog.CancellationToken,
                        new Progress<ProgressMessage>(message =>
                        {
                            // Progress<T> posts callbacks to the captured context, so a report can
                            // arrive after the finally block has cleared the property; returning
                            // here stops a late report from turning the dialog back on.
                            if (WaitingDialogViewModel == null)
                            {
                                return;
                            }
                            // The dialog is flagged visible only once progress is actually
                            // reported, and every report sets the flag again.
                            IsWaitingWithDialog = true;
                            waitingDialog.ProgressPercentage = message.Percentage;
                        }));

                    //リビジョン不一致のものを解決
                    var conflicts = await _userSessionService.ListVersionConflictNotesAsync(waitingDialog.CancellationToken);
                    // An empty list skips both conflict resolution and the second upload pass.
                    if (conflicts.Count > 0)
                    {
                        waitingDialog.ProgressPercentage = 0;
                        foreach (var note in conflicts)
                        {
                            //開いているノートが解決対象になったときは
                            //開いているノート側で解決させる（これをやらないと
                            //ファイルアクセス中になってしまい、あとでエラーになる）
                            if (IsOpened && note.LocalId == NoteSessionViewModel.Header.LocalNoteId)
                            {
                                // CancellationToken.None means the skip button cannot interrupt a
                                // resolution once it has started.
                                await NoteSessionViewModel.ResolveNoteVersionConflictAsync(CancellationToken.None);
                            }
                            else
                            {
                                await _userSession.ResolveNoteVersionConflictAsync(note.LocalId, CancellationToken.None);
                            }
                            // Each resolved note's course is refreshed so the note selection list
                            // reflects the result; a course is refreshed once per conflicting
                            // note, even when several notes share it.
                            await _selectNoteDialogViewModel.RefreshNotesAsync(note.LocalCourseId);
                        }
                        // Progress restarts at 0 for a second upload pass, which sends notes that
                        // are still dirty after resolution.
                        waitingDialog.ProgressPercentage = 0;
                        await _userSessionService.UploadAllDirtyNotesAsync(waitingDialog.CancellationToken,
                            new Progress<ProgressMessage>(message =>
                            {
                                if (WaitingDialogViewModel == null)
                                {
                                    return;
                                }
                                IsWaitingWithDialog = true;
                                waitingDialog.ProgressPercentage = message.Percentage;
                            }));
                    }
                }
                finally
                {
                    // This runs after success, skip or failure, and clearing the property turns
                    // any remaining progress callbacks into no-ops.
                    IsWaitingWithDialog = false;
                    WaitingDialogViewModel = null;
                }
            }
        }

        /// <summary>
        /// サインアウトの確認をユーザーに求め、
        /// 確認された場合はアップロードしていない変更をアップロードします
        /// </summary>
        /// <returns>サインアウトを続行する場合はtrue、中止した場合はfalse。</returns>
        public async Task<bool> ConfirmSignOutAsync()
        {
            // The dialog yields the Id of the chosen command, which is false for Cancel and true
            // for Log out.
            var result = await _messageDialogService.ShowResourceAsync(
                                new ResourceStringResolver("Code_ConfirmLogOut"),
                                new List<ResourceDialogCommand>
                                    {
                                        new ResourceDialogCommand
                                            {
                                                Id =  false,
                                                Label = new ResourceStringResolver ("Code_Cancel"),
                                                CommandType = DialogCommandType.Cancel,
                                            },
                                        new ResourceDialogCommand
                                            {
                                                Id =  true,
                                                Label = new ResourceStringResolver ("Code_LogOut"),
                                            },
                                    });
            // A null result, such as a dialog dismissed without a choice, is treated the same as
            // choosing Cancel.
            if (result == null
            || ((bool)result) != true)
            {
                return false;
            }

            // Returns true when the upload succeeded or the user chose to force the logout, and
            // false when the user backed out.
            return await PrepareSignOutAsync();
        }

        /// <summary>
        /// ノートを閉じてサインアウトします
        /// </summary>
        /// <returns>未ログイン状態に移った場合はtrue、代行ログインを解除しただけの場合は
        /// false。</returns>
        public async Task<bool> SignOutAsync()
        {
            // The note is closed before the progress bar and dialog appear, so it is not held open
            // while the session ends.
            await CloseNoteAsync();

            using (_viewSwitch.ShowProgressBarState.BeginProcessing())
            using (var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, false, false))
            {
                waitingDialog.Message = _resourceLoader.GetString("Code_LoggingOut");
                WaitingDialogViewModel = waitingDialog;
                IsWaitingWithDialog = true;
                try
                {
                    // A generic signed-in user marks an impersonation session, so only the
                    // impersonation is ended.
                    if (_userSessionService.SignedInUser.IsGenericUser)
                    {
                        //ゲストユーザー = これは代行ログインなのでサインアウトはせず、
                        //代行ログインをやめるだけ
                        await _userSessionService.FinishImpersonationAsync();
                        return false; //代行ログインを解除した場合はやめて現在画面を残す
                    }
                    else
                    {
                        await _userSessionService.SignOutAsync();
                    }

                    // True is returned only after a real sign-out; the finally block still runs
                    // after either return.
                    return true;
                }
                finally
                {
                    // Both disposables are released after this block, so the dialog and the
                    // progress bar disappear together.
                    IsWaitingWithDialog = false;
                    WaitingDialogViewModel = null;
                }
            }
        }

        /// <summary>
        /// アップロードをForceLogOut前に行います。
        /// </summary>
        private async Task<bool> PrepareSignOutAsync()
        {
            try
            {
                // Because an exception leaves this using block first, the progress bar is already
                // gone when the error dialogs below appear.
                using (_viewSwitch.ShowProgressBarState.BeginProcessing())
                {
                    // The dirty handler and the synchronizer are suspended before uploading so
                    // that no background save or sync runs during the final upload.
                    await SuspendDirtyHandlerAsync();
                    await _userSessionService.SuspendSynchronizerAsync();
                    await UploadAllChangeAsync();
                }
            }
            catch (Exception ex)
            {
                // A cancellation shows no error message but still leads to the force-logout
                // question.
                if (!(ex is OperationCanceledException))
                {
                    await _messageDialogService.ShowResourceAsync(
                        "Code_FailedToUploadNotesOnLogoutFormat",
                        ex.Message);
                }
                var resume = await _messageDialogService.ShowResourceAsync(
                    new ResourceStringResolver("Code_ConfirmForceLogout"),
                    new List<ResourceDialogCommand>
                        {
                            new ResourceDialogCommand
                                {
                                    Id =  false,
                                    Label = new ResourceStringResolver ("Code_Cancel"),
                                    CommandType = DialogCommandType.Cancel,
                                },
                            new ResourceDialogCommand
                                {
                                    Id =  true,
                                    Label = new ResourceStringResolver ("Code_ForceLogOut"),
                                },
                        });
                // Declining resumes the synchronizer and then the dirty handler, the reverse of
                // the order they were suspended in, and returns false so the user stays signed in.
                if (resume == null
                || ((bool)resume) != true)
                {
                    _userSessionService.ResumeSynchronizer();
                    ResumeDirtyHandler();
                    return false;
                }
            }

            // Reached either when the upload succeeded or when the user agreed to force the logout
            // after a failure.
            return true;
        }
    }
}
