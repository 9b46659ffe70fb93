/*
 * Prepares the user to sign out. ConfirmSignOutAsync asks for confirmation, then
 * PrepareSignOutAsync stops change tracking and the synchronizer and calls UploadAllChangeAsync.
 * That method saves local state and uploads dirty notes behind a waiting dialog. It then resolves
 * notes whose version conflicts with the server and uploads again. If preparation fails, the user
 * can cancel, which resumes tracking and synchronization, or force the sign-out anyway.
 */
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Publishes;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote;
using Prism.Windows.Mvvm;
using Prism.Windows.Navigation;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Input;
using Windows.System;
using Windows.UI.Xaml.Navigation;

namespace QuataTix.ViewModels
{
    public sealed partial class DesktopPageViewModel : ViewModelBase
        , IDesktopPageViewModel
        , ICurrentNoteProxy
        , IPrintCallback
    {
        /// <summary>
        /// This overload only saves through the note session, and only while a note is open;
        /// otherwise it does nothing. The sign-out path uses the parameterless overload instead.
        /// </summary>
        private async Task UploadAllChangeAsync(bool immediateUpload)
        {
            if (this.IsOpened)
            {
                await NoteSessionViewModel.SaveDirtyAsync(immediateUpload);
            }
        }

        private async Task OpenServicePageAsync()
        {
            // The processing scope is disposed once the launch returns or throws, so the busy
            // state cannot stay set.
            using (ProcessState.BeginProcessing())
            {
                await Launcher.LaunchUriAsync(
                    uri: new Uri(_resourceLoader.GetString("Code_ServiceStatusPageUri"))
                );
            }
        }

        private async Task SuspendDirtyHandlerAsync()
        {
            // With no note open there is no note session whose dirty handler could be suspended.
            if (IsOpened)
            {
                await NoteSessionViewModel.SuspendDirtyHandlerAsync();
            }
        }

        /// <summary>
        /// Runs local saves first so the dirty-note upload below sees the latest edits. Exceptions,
        /// including cancellation by the Skip button, propagate to PrepareSignOutAsync.
        /// </summary>
        private async Task UploadAllChangeAsync()
        {
            await SaveDirtyAsync(false);
            SaveDrawingSettings();

            using (var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true))
            {
                waitingDialog.CancelLabel = _resourceLoader.GetString("Code_Skip");
                waitingDialog.Message = _resourceLoader.GetString("Code_UploadingNoteMessage");
                // Publishing the dialog here lets progress callbacks check whether it is still
                // active.
                WaitingDialogViewModel = waitingDialog;
                try
                {
                    // すべてのノートをアップロードする
                    waitingDialog.ProgressPercentage = 0.0;
                    await _userSessionService.UploadAllDirtyNotesAsync(
                        waitingDialog.CancellationToken,
                        new Progress<ProgressMessage>((message) =>
                        {
                            // Progress<T> posts reports through the captured context, so a report
                            // can run after the finally block has cleared the dialog. This guard
                            // stops such a late report from setting IsWaitingWithDialog back to
                            // true.
                            if (WaitingDialogViewModel == null)
                            {
                                return;
                            }
                            // The dialog becomes visible only when the first progress report
                            // arrives.
                            IsWaitingWithDialog = true;
                            waitingDialog.ProgressPercentage = message.Percentage;
                        })
                    );

                    // サーバー側の改稿によって発生するコンフリクトを解決する
                    var versionConflictedNotes = await _userSessionService.ListVersionConflictNotesAsync(waitingDialog.CancellationToken);
                    if (versionConflictedNotes.Count > 0)
                    {
                        // 一件一件の進捗を表す値ではないので、例外的に 0.0 にしておく
                        waitingDialog.ProgressPercentage = 0.0;
                        foreach (var note in versionConflictedNotes)
                        {
                            // The open note is resolved through its session, so the displayed
                            // content and the stored data stay consistent.
                            if (IsOpened && note.LocalId == NoteSessionViewModel.Header.LocalNoteId)
                            {
                                // 今表示しているノートが改稿対象になっている場合、よからぬ事になりそうなので
                                // 表示しているノートを優先して、コンフリクト解消
                                await NoteSessionViewModel.ResolveNoteVersionConflictAsync(CancellationToken.None);
                            }
                            else
                            {
                                // 表示されていないノートがコンフリクトしている場合
                                var resolved = await _userSession.ResolveNoteVersionConflictAsync(note.LocalId, CancellationToken.None);
                            }

                            // ノートの差し替えが終った後、現在の本文が必要になるため
                            await _selectNoteDialogViewModel.RefreshNotesAsync(note.LocalCourseId);
                        }
                        // 一件一件の進捗を表す値ではないので、例外的に 0.0 にしておく
                        waitingDialog.ProgressPercentage = 0.0;
                        // 改稿でコンフリクトしたノートローカルデータを 差し替えるためのコードが走ったので
                        // 改ためてダーティ検査を走らせる。
                        await _userSessionService.UploadAllDirtyNotesAsync(
                            waitingDialog.CancellationToken,
                            new Progress<ProgressMessage>((message) =>
                            {
                                if (WaitingDialogViewModel == null)
                                {
                                    return;
                                }
                                IsWaitingWithDialog = true;
                                waitingDialog.ProgressPercentage = message.Percentage;
                            })
                        );
                    }
                }
                finally
                {
                    // Runs on success, cancel or failure, so the dialog is always taken down
                    // before the exception reaches the caller.
                    IsWaitingWithDialog = false;
                    WaitingDialogViewModel = null;
                }
            }
        }

        private async Task<bool> PrepareSignOutAsync()
        {
            try
            {
                // The progress bar covers the suspend, upload and conflict steps, and is released
                // before any error dialog appears.
                using (_viewSwitch.ShowProgressBarState.BeginProcessing())
                {
                    await SuspendDirtyHandlerAsync();
                    await _userSessionService.SuspendSynchronizerAsync();
                    await UploadAllChangeAsync();
                }
            }
            catch (Exception catched)
            {
                // A cancellation, such as pressing Skip, shows no error message but still offers
                // the force-logout choice below.
                if (!(catched is OperationCanceledException))
                {
                    await _messageDialogService.ShowResourceAsync(
                        "Code_FailedToUploadNotesOnLogoutFormat",
                        catched.Message
                    );
                }

                var commands = new List<ResourceDialogCommand>();
                commands.Add(new ResourceDialogCommand
                {
                    Id = false,
                    Label = new ResourceStringResolver("Code_Cancel"),
                    CommandType = DialogCommandType.Cancel,
                });
                commands.Add(new ResourceDialogCommand
                {
                    Id = true,
                    Label = new ResourceStringResolver("Code_ForceLogOut"),
                });
                var resolveResponse = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmForceLogout"), commands);

                // A dismissal without a command, or an Id that is not a bool, gives null and
                // counts as cancel.
                var proceed = resolveResponse as bool?;
                if (proceed == null || proceed == false)
                {
                    // Undoes the two suspensions in reverse order, so the session continues as
                    // before. On the true paths both stay suspended.
                    _userSessionService.ResumeSynchronizer();
                    ResumeDirtyHandler();
                    return false;
                }
            }
            // Returned both when everything uploaded and when the user chose to force the logout
            // despite the failure.
            return true;
        }

        /// <summary>
        /// サーバーから切断するしたい場合 true が返る
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ConfirmSignOutAsync()
        {
            var commands = new List<ResourceDialogCommand>();
            commands.Add(new ResourceDialogCommand
            {
                Id = false,
                Label = new ResourceStringResolver("Code_Cancel"),
                CommandType = DialogCommandType.Cancel,
            });
            commands.Add(new ResourceDialogCommand
            {
                Id = true,
                Label = new ResourceStringResolver("Code_LogOut"),
            });
            var commandChoised = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmLogOut"), commands);

            // As in PrepareSignOutAsync, a null or false choice means the user declined.
            var proceed = commandChoised as bool?;
            if (proceed == null || proceed == false)
            {
                // ログアウトはキャンセルされた
                return false;
            }

            // Only reached after the user confirmed. The final result depends on whether
            // preparation succeeds or is forced.
            return await PrepareSignOutAsync();
        }

        // view states
        private bool IsDesktopViewState
        {
            get
            {
                // The desktop state is the fallback: it holds only when none of the four other
                // view-state flags is set.
                return !IsSessionViewState
                    && !IsSettingsViewState
                    && !IsManualViewState
                    && !IsLungerViewState
                    ;
            }
        }
    }
}
