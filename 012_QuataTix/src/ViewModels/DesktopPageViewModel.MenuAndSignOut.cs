/*
 * Handles the desktop page's menu actions: choosing and opening a note, editing a card's content
 * with optional copying of a card series, and signing out. Both note-opening paths show a
 * selection dialog, save pending edits, then close the current note before opening the chosen one.
 * Sign-out closes the note first and reports whether a full sign-out happened or only
 * impersonation ended, which picks the next page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Windows.Mvvm;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Services.Print;
using DravoNia.UI.Desktop;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.SelectNote;

namespace QuataTix.ViewModels
{
	public sealed partial class DesktopPageViewModel : ViewModelBase, IDesktopPageViewModel, ICurrentNoteProxy, IPrintCallback
	{
		/// <summary>
		/// Shows the note selection dialog for localNoteId; a cancelled choice leaves the current
		/// note untouched.
		/// </summary>
		async void OpenNote(Guid localNoteId)
		{
			using (DialogState.BeginProcessing())
			{
				try
				{
					var option = await _selectNoteDialogViewModel.ShowDialogWithNotesAsync(_userSession, localNoteId);

					if (option.IsCancelled)
						return;

					// Pending edits are saved before the close below so the current note's changes
					// are kept.
					await SaveDirtyAsync(true);

					using (_viewSwitch.ShowProgressBarState.BeginProcessing())
					{
						await CloseNoteAsync();
						await OpenNoteAsync(option.Data);
					}
				}
				catch (DialogAbortedException)
				{
				}
				catch (OperationCanceledException)
				{
					// A cancelled open only clears the in-progress flag, on the UI thread; no
					// error is reported.
					UIThreadDispatcher.Post(() => IsOpenNoteInProgress = false);
				}
				catch (Exception ex)
				{
					var handled = _exceptionHandlingService.HandleException(ex);
					if (handled)
					{
						// When the handler accepts the error, the opening mode returns to Default.
						UIThreadDispatcher.Post(() => NoteOpeningMode = SelectNoteViewMode.Default);
					}
				}
			}
		}

		async void OpenNote()
		{
			using (DialogState.BeginProcessing())
			{
				try
				{
					// With a note open the dialog lists notes and receives this proxy; otherwise
					// it starts from the course list.
					var option = IsOpened ? await _selectNoteDialogViewModel.ShowDialogWithNotesAsync(_userSession, this) : await _selectNoteDialogViewModel.ShowDialogWithCoursesAsync(_userSession);

					if (option.IsCancelled)
						return;

					await SaveDirtyAsync(true);

					using (_viewSwitch.ShowProgressBarState.BeginProcessing())
					{
						await CloseNoteAsync();
						await OpenNoteAsync(option.Data);
					}
				}
				catch (DialogAbortedException)
				{
				}
				catch (OperationCanceledException)
				{
					UIThreadDispatcher.Post(() => IsOpenNoteInProgress = false);
				}
				catch (Exception ex)
				{
					var handled = _exceptionHandlingService.HandleException(ex);
					if (handled)
					{
						UIThreadDispatcher.Post(() => NoteOpeningMode = SelectNoteViewMode.Default);
					}
				}
			}
		}

		async Task OpenContent(EditCardFrameCommandArgs args)
		{
			if (IsOpened == false)
				return;

			// The settings save and desktop refresh below run even when this dialog is cancelled.
			var dialogResult = await _editDialogViewModel.ShowDialogAsync(NoteSessionViewModel, (CardViewModel)args.ViewModel, args);

			SaveContentDrawingSettings();

			args.UpdateDesktop();

			if (dialogResult.IsCancelled == false && dialogResult.Data.IsCopyCardsRequested && dialogResult.Data.CopyCardRoot != null)
			{
				var cards = new List<CardViewModel>();
				CardViewModel prevCard = null;
				// Copies the series from its top card to its end, e.g. A→B→C becomes A'→B'→C',
				// each with a new identity, reset author and its source socket's group choice.
				foreach (var item in dialogResult.Data.CopyCardRoot.GetTopOfSeries().EnumerateUntilEndOfSeries())
				{
					var card = item.ReId();
					card.ResetAuthor();

					if (prevCard != null)
						prevCard.TryConnectTo(card, item.Socket.AsDifferentGroup ? ConnectingOption.AsDifferentGroup : ConnectingOption.AsSameGroup, false);

					cards.Add(card);
					prevCard = card;
				}

				await NoteSessionViewModel.ApplyClip(cards);
			}
		}

		async Task SignOut()
		{
			if (await PrepareSignOutWithConfirmAsync())
			{
				ForceSignOut();
			}
		}

		/// <summary>
		/// Returns false for a generic user, where only impersonation is finished; true after a
		/// real sign-out.
		/// </summary>
		async Task<bool> ProcessSignOutAsync()
		{
			await CloseNoteAsync();

			using (_viewSwitch.ShowProgressBarState.BeginProcessing())
			using (var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, false, false))
			{
				waitingDialog.Message = _resourceLoader.GetString("Code_LoggingOut");
				WaitingDialogViewModel = waitingDialog;
				IsWaitingWithDialog = true;

				try
				{
					if (_userSessionService.SignedInUser.IsGenericUser)
					{
						await _userSessionService.FinishImpersonationAsync();
						return false;
					}

					await _userSessionService.SignOutAsync();
					return true;
				}
				finally
				{
					// Clears the waiting dialog whether sign-out succeeds or throws.
					IsWaitingWithDialog = false;
					WaitingDialogViewModel = null;
				}
			}
		}

		async void SignOutOnError()
		{
			// A full sign-out leads to the sign-in page; an ended impersonation leads to the
			// impersonation page.
			if (await ProcessSignOutAsync())
			{
				NavigateToSignInPage();
			}
			else
			{
				NavigateToImpersonatePage();
			}
		}
	}
}
