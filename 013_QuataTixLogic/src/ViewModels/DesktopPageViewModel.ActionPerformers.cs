/*
 * Handles the desktop page's user and background actions against the open note session: resolving
 * note version conflicts reported by a background task, confirming and removing cards, asking for
 * a screen unlock, launching the support page and suspending dirty handling. Most actions first
 * check IsOpened, because NoteSessionViewModel is only used while a note is open. ProcessState
 * acts as a busy flag. Conflict resolution bails out while it is held, and holds it itself while
 * it works.
 */
namespace QuataTix.Logic.ViewModels {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Practices.Prism.Mvvm;
    using Windows.System;
    using QuataTix.Logic.Models.Local.Views;
    using QuataTix.Logic.Services;
    using QuataTix.Logic.Services.Print;
    using QuataTix.Logic.Services.Sessions;
    using QuataTix.Logic.ViewModels.Cards;
    using QuataTix.Logic.ViewModels.Desktop;
    using QuataTix.Logic.ViewModels.SelectNote;

    public sealed partial class DesktopPageViewModel : ViewModel, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback {
        #region Methods
        #region Action perfomers
        /// <summary>
        /// Returns at once if another process or a message dialog is active. For the open note, it
        /// saves and then branches on the DB conflict state: a VersionConflict turns the note into
        /// a backup and reports it, NewVersionAvailable reopens the note, and any other state is
        /// skipped. For other notes, only a VersionConflict is resolved, and that happens silently
        /// behind a notification.
        /// </summary>
        async void ResolveConflictAsync ( Events.BackgroundTasks.NoteVersionConflictTaskEventData args ) {
            if (this.ProcessState.IsProcessing || this._messageDialogService.IsShowing) {
                return;
            }

            foreach (var id in args.NoteIds) {
                // Checked on every id because awaits in earlier iterations let other actions start
                // processing. When that happens, all remaining ids are dropped, not just the
                // current one.
                if (this.ProcessState.IsProcessing) {
                    return;
                }

                if (this.IsOpened && id == this.NoteSessionViewModel.Header.LocalNoteId) {
                    using (this.ProcessState.BeginProcessing ()) {
                        try {
                            using (this.HandleConflictState.BeginProcessing ()) {
                                // The header is captured before resolution so the message can show
                                // the old note name next to the name of the header that replaces
                                // it.
                                LocalCourseNoteView oldVersion = this.NoteSessionViewModel.Header;
                                // Dirty edits are saved first so the conflict state queried next
                                // reflects local changes.
                                await this.NoteSessionViewModel.SaveDirtyAsync ( false );

                                // DB 上の状態がこちらの期待通りかチェック
                                NoteConflictState state = await this._userSession.GetNoteConflictStateAsync ( id, CancellationToken.None );

                                switch (state) {
                                    case NoteConflictState.VersionConflict:
                                        using (this._viewSwitch.ShowProgressBarState.BeginProcessing ()) {
                                            // 退避版とする
                                            await this.NoteSessionViewModel.ResolveNoteVersionConflictAsync ( CancellationToken.None );
                                        }

                                        await this._messageDialogService
                                            .ShowResourceAsync ( "Code_ConflictedNoteBackupMessageFormat", oldVersion.NoteName, this.NoteSessionViewModel.Header.NoteName );

                                        // Dialog Header を更新する。
                                        await this._selectNoteDialogViewModel.RefreshNotesAsync ( oldVersion.LocalCourseId );
                                        // This continue leaves both using blocks and releases
                                        // ProcessState, so the reopen step below runs only for
                                        // NewVersionAvailable.
                                        continue;
                                    case NoteConflictState.NewVersionAvailable:
                                        // The break exits only the switch and the
                                        // HandleConflictState scope. ProcessState stays held
                                        // through the reopen step.
                                        break;
                                    default:
                                        continue;
                                }
                            }
                        }
                        catch (OperationCanceledException) {
                            // A cancelled save or query skips this id and moves on to the next
                            // one.
                            continue;
                        }
                        catch (Exception e) {
                            this._exceptionHandlingService.HandleException ( e );
                            continue;
                        }

                        // The note is closed and the select-note dialog aborted before the same id
                        // is reopened, so the newer version replaces the current session.
                        try {
                            await this._messageDialogService.ShowResourceAsync ( "Code_NewNoteVersionDetected" );
                            await this.CloseNoteAsync ();
                            await this._selectNoteDialogViewModel.AbortDialogAsync ();
                            await this.OpenNoteAsync ( id );
                        }
                        catch (OperationCanceledException) {
                            // ダイアログからの復帰の道すら失ったので、起動しなおす。
                            this.OpenNoteWithDialog ();
                        }
                        catch (Exception e) {
                            // Reopening through the dialog happens only when the exception service
                            // reports true for the error.
                            if (this._exceptionHandlingService.HandleException ( e )) {
                                this.OpenNoteWithDialog ();
                            }
                        }
                    }
                }
                else {
                    // Every id other than the open note takes this path. The conflict check, note
                    // lookup and resolution all run under the progress bar.
                    try {
                        using (this.ProcessState.BeginProcessing ())
                        using (this.HandleConflictState.BeginProcessing ()) {
                            LocalCourseNoteView conflictedNote;
                            using (this._viewSwitch.ShowProgressBarState.BeginProcessing ()) {
                                NoteConflictState state = await this._userSession.GetNoteConflictStateAsync ( id, CancellationToken.None );
                                if (state != NoteConflictState.VersionConflict) {
                                    // The continue disposes the three using scopes, so notes that
                                    // are not in conflict leave no busy state behind.
                                    continue;
                                }

                                // The note is fetched before resolution so that its course id is
                                // still known for the refresh below.
                                conflictedNote = await this._userSession.GetCourseNoteAsync ( id, CancellationToken.None );
                                await this._userSession.ResolveNoteVersionConflictAsync ( id, CancellationToken.None );
                            }

                            this.Notification.Show ();
                            await this._selectNoteDialogViewModel.RefreshNotesAsync ( conflictedNote.LocalCourseId );
                        }
                    }
                    catch (OperationCanceledException) {
                    }
                    catch (Exception e) {
                        this._exceptionHandlingService.HandleException ( e );
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Marks args.IsCanceled when no note is open, when the dialog returns null, or when the
        /// Cancel command is chosen. Otherwise it removes the items under the progress bar.
        /// </summary>
        internal async Task RemoveCard ( RemoveCardArgs args ) {
            if (this.IsOpened == false) {
                args.IsCanceled = true;
                return;
            }

            List<ResourceDialogCommand> resourceDialogCommands =
                new List<ResourceDialogCommand> ()
                {
                    new ResourceDialogCommand ()
                    {
                        // Boolean command ids let the dialog result be cast straight to bool
                        // below. The false id is tied to the Cancel command type.
                        Id = false,
                        Label = new ResourceStringResolver ( "Code_Cancel" ),
                        CommandType = DialogCommandType.Cancel
                    },
                    new ResourceDialogCommand ()
                    {
                        Id = true,
                        Label = new ResourceStringResolver ( "Code_Ok" )
                    }
                };

            var result = await this._messageDialogService
                          .ShowResourceAsync (
                              new ResourceStringResolver ( "Code_RemoveCardMessage" ),
                              new ResourceStringResolver ( "Code_RemoveCardTitle" ),
                              resourceDialogCommands );
            // A null result carries no command id, so it is treated the same as Cancel.
            if (result == null) {
                args.IsCanceled = true;
                return;
            }

            bool dialogReault = ( bool ) result;

            if (dialogReault == false) {
                args.IsCanceled = true;
                return;
            }

            using (this.ShowProgressBarState.BeginProcessing ()) {
                // Each item is cast to CardViewModel, so any other item type raises
                // InvalidCastException here.
                await this.NoteSessionViewModel.RemoveCardsAsync (
                     args.Items
                         .Select ( entry => ( CardViewModel ) entry )
                         .ToList () );
            }
        }

        /// <summary>
        /// Does nothing without an open note. When the session refuses the unlock request, a
        /// teacher-lock message is shown instead.
        /// </summary>
        private async Task CheckScreenUnlockAsync () {
            if (this.IsOpened == false) { return; }
            if (await this.NoteSessionViewModel.RequestUnlockScreenAsync () == false) {
                await this._messageDialogService.ShowResourceAsync ( "Code_ScreenLockedByTeacher" );
            }
        }

        /// <summary>
        /// The URI comes from the resource string Code_SupportPageUri. ProcessState is held during
        /// the launch, so conflict resolution returns early until it ends.
        /// </summary>
        private async Task ShowSupportPageAsync () {
            using (this.ProcessState.BeginProcessing()) {
                await Launcher.LaunchUriAsync ( new Uri ( this._resourceLoader.GetString ( "Code_SupportPageUri" ) ) );
            }
        }

        /// <summary>
        /// Does nothing without an open note. Otherwise it passes the call on to the note session.
        /// </summary>
        private async Task SuspendDirtyHandling () {
            if (this.IsOpened == false) { return; }
            await this.NoteSessionViewModel.SuspendDirtyHandlerAsync();
        }
        #endregion
    }
}
