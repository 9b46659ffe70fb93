/*
 * Handles desktop-page reactions to background and user events: note version conflicts reported by
 * a background task, confirmed card removal, playback errors and opening the support page.
 * Conflict handling branches on whether a reported note is the one currently open. Other notes are
 * resolved quietly, followed by a notification and a note-list refresh. The open note is saved,
 * then either resolved with a backup message or closed and reopened when a newer version exists.
 * ProcessState gates the steps so overlapping work is skipped, and progress-bar states wrap the
 * slow session calls.
 */
using Faye;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Local.Views;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Desktop;
using QuataTix.ViewModels.SelectNote;
using Unity;
using Prism.Mvvm;
using Prism.Windows.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Media;
using Windows.Networking.Proximity;
using Windows.Networking.Sockets;
using Windows.Storage;
using Windows.UI.Notifications;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using Object = System.Object;
using Point = Windows.Foundation.Point;

namespace QuataTix.ViewModels
{
	public sealed partial class DesktopPageViewModel : ViewModelBase, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
	{
		/// <summary>
		/// This is an async void event handler, so failures are caught per note inside the loop. A
		/// conflict event that arrives while processing or while a dialog is showing is dropped.
		/// </summary>
		private async void OnNoteVersionConflict(object sender, NoteVersionConflictTaskEventData args)
		{
			if (ProcessState.IsProcessing)
				return;

			if (_messageDialogService.IsShowing)
				return;

			foreach (var noteId in args.NoteIds)
			{
				// This is checked again on each pass because awaits in earlier passes let other
				// work start.
				if (ProcessState.IsProcessing)
					return;

				// A note that is not the open one is resolved in the background, with only a
				// notification and a refresh.
				if (!IsOpened || noteId != NoteSessionViewModel.Header.LocalNoteId)
				{
					try
					{
						using (ProcessState.BeginProcessing())
						using (HandleConflictState.BeginProcessing())
						{
							LocalCourseNoteView courseNote;
							using (_viewSwitch.ShowProgressBarState.BeginProcessing())
							{
								var backgroundConflictState = await _userSession.GetNoteConflictStateAsync(noteId, CancellationToken.None);
								// Leaving by continue disposes all three processing states before
								// the next note.
								if (backgroundConflictState != NoteConflictState.VersionConflict)
									continue;

								// The course note is read before resolving so its course id is
								// available for the refresh.
								courseNote = await _userSession.GetCourseNoteAsync(noteId, CancellationToken.None);
								await _userSession.ResolveNoteVersionConflictAsync(noteId, CancellationToken.None);
							}

							Notification.Show();
							await _selectNoteDialogViewModel.RefreshNotesAsync(courseNote.LocalCourseId);
						}
					}
					catch (OperationCanceledException)
					{
					}
					catch (Exception ex)
					{
						_exceptionHandlingService.HandleException(ex);
					}
					continue;
				}

				using (ProcessState.BeginProcessing())
				{
					var isNewVersionAvailable = false;
					try
					{
						using (HandleConflictState.BeginProcessing())
						{
							// The header is captured before saving and resolving, so the message
							// below can show the old name beside the name after resolution.
							var localCourseNote = NoteSessionViewModel.Header;
							await NoteSessionViewModel.SaveDirtyAsync(false);

							var conflictState = await _userSession.GetNoteConflictStateAsync(noteId, CancellationToken.None);
							switch (conflictState)
							{
								case NoteConflictState.VersionConflict:
									{
										using (_viewSwitch.ShowProgressBarState.BeginProcessing())
										{
											await NoteSessionViewModel.ResolveNoteVersionConflictAsync(CancellationToken.None);
										}

										await _messageDialogService.ShowResourceAsync("Code_ConflictedNoteBackupMessageFormat", localCourseNote.NoteName, NoteSessionViewModel.Header.NoteName);

										// サーバーとの競合を解消したので、選択ノートをリフレッシュして表示を最新に保つ
										await _selectNoteDialogViewModel.RefreshNotesAsync(localCourseNote.LocalCourseId);
									}
									break;
								// A newer version is only flagged here; the reopen happens after
								// HandleConflictState is released but while ProcessState is still
								// held.
								case NoteConflictState.NewVersionAvailable:
									isNewVersionAvailable = true;
									break;
							}
						}
					}
					catch (OperationCanceledException)
					{
						continue;
					}
					catch (Exception ex)
					{
						_exceptionHandlingService.HandleException(ex);
						continue;
					}

					// Only the newer-version case goes on to close and reopen the note.
					if (!isNewVersionAvailable)
						continue;

					try
					{
						await _messageDialogService.ShowResourceAsync("Code_NewNoteVersionDetected");

						// ProcessStateの影響を受けるコマンドは使えないので、このままのインスタンスで継続して扱う

						await CloseNoteAsync();
						await _selectNoteDialogViewModel.AbortDialogAsync();
						await OpenNoteAsync(noteId);
					}
					catch (OperationCanceledException)
					{
						// If reopening is cancelled, the note selection dialog is shown instead.
						OpenNoteWithDialog();
					}
					catch (Exception ex)
					{
						// 例外が発生した場合でも、選択ノートは開いておきたい
						if (_exceptionHandlingService.HandleException(ex))
							OpenNoteWithDialog();
					}
				}
			}
		}
		/// <summary>
		/// This sets args.IsCanceled when no note is open or the user does not confirm, so the
		/// caller knows the cards stay.
		/// </summary>
		private async Task OnRemoveCards(RemoveCardArgs args)
		{
			if (!IsOpened)
			{
				args.IsCanceled = true;
				return;
			}

			var sel = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_RemoveCardMessage"), new ResourceStringResolver("Code_RemoveCardTitle"),
				new List<ResourceDialogCommand>()
				{
					new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Cancel"), CommandType = DialogCommandType.Cancel },
					new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_Ok") },
				}
			);

			// A null result means the dialog closed without either command.
			if (sel == null)
			{
				args.IsCanceled = true;
				return;
			}

			var ok = (bool)sel;
			if (!ok)
			{
				args.IsCanceled = true;
				return;
			}

			using (ShowProgressBarState.BeginProcessing())
			{
				// Each item is cast to CardViewModel, so an item of another type throws
				// InvalidCastException.
				var entries = args.Items.Select(entry => (CardViewModel)entry).ToList();
				await NoteSessionViewModel.RemoveCardsAsync(entries);
			}
		}
		private async Task OnPlaybackErrorOccurred()
		{
			if (!IsOpened)
				return;

			// The unlock request runs first, and the teacher-lock message appears only when the
			// request returns false.
			var isUnlocked = await NoteSessionViewModel.RequestUnlockScreenAsync();
			if (!isUnlocked)
			{
				await _messageDialogService.ShowResourceAsync("Code_ScreenLockedByTeacher");
			}
		}
		private async Task ExecuteShowSupportPageCommand(object args)
		{
			// ProcessState is held during the launch so the launch counts as processing for
			// anything gated on it.
			using (ProcessState.BeginProcessing())
			{
				await Windows.System.Launcher.LaunchUriAsync(new Uri(_resourceLoader.GetString("Code_SupportPageUri")));
			}
		}
	}
}
