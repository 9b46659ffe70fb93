/*
 * Partial view-model members that react to screen-sharing changes, run audio recording and
 * narration deletion, open the map card browser and prepare a submit. Most handlers first pause
 * the selected card and call SaveDirtyAsync(immediate: true), so edits are persisted before a
 * dialog opens or the recording state changes. When this device becomes an observer, receiver or
 * presenter, pending popups and both browser dialogs are aborted. PrepareSubmitAsync stops screen
 * sharing and flushes the monitor before ending the edit.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.System;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Services.Print;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.Views;
using Prism.Windows.Mvvm;
using QuataTix.Services;

namespace QuataTix.ViewModels.Edit
{
	public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IDialogSource, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback
	{
		async void OnScreenReceiverStateChanged() {
			// The processing scope is disposed in finally, so it is released even if stopping the
			// recorder or aborting a dialog throws.
			var processState = _processState.BeginProcessing();
			try {
				var screenSharingInfo = _screenSharingStatusViewViewModel.SyncState.ReceiverState;
				switch(screenSharingInfo.Behavior) {
				case ScreenReceiverBehavior.AsObserverInFullscreen:
				case ScreenReceiverBehavior.AsReceiverInComparison:
				case ScreenReceiverBehavior.AsReceiverInFullscreen:
				case ScreenReceiverBehavior.AsPresenterInFullscreen:
					_systemPopupCancellationTokenContext.Cancel();
					// A running recording is stopped as well as paused; otherwise the card is only
					// paused.
					if (AudioRecorder.State.IsStarted) {
						SelectedCard.Pause();
						await AudioRecorder.StopAsync();
					} else {
						SelectedCard?.Pause();
					}
					await _webCardBrowserDialogViewModel.AbortDialogAsync();
					await _mapCardBrowserDialogViewModel.AbortDialogAsync();
					break;
				}
			} finally {
				processState?.Dispose();
			}
		}

		async void OnScreenSharingOffline() {
			// While the dialog is disabled the offline notice is ignored, and the message appears
			// only if sharing was active.
			if (!IsEnabled) return;
			if (IsScreenSharing.Value) {
				EndScreenSharing();
				await _messageDialogService.ShowResourceAsync("Code_ScreenSharingOfflineErrorMessage");
			}
		}

		async Task AbortBrowserDialogsAsync() {
			_systemPopupCancellationTokenContext.Cancel();
			await _webCardBrowserDialogViewModel.AbortDialogAsync();
			await _mapCardBrowserDialogViewModel.AbortDialogAsync();
		}

		async Task PrepareSubmitAsync(CancellationToken cancellationToken) {
			try {
				if (_isScreenSharing.Value)
					EndScreenSharing();
				if (_opMonitor != null)
					await _opMonitor.FlushAsync();
			} catch (OperationCanceledException) {
			} catch (Exception ex) {
				Log.Error(ex);
			}

			// A separate try lets EndEditAsync run even when flushing failed; cancellation is
			// swallowed and other errors are only logged.
			try {
				await EndEditAsync(cancellationToken);
			} catch (OperationCanceledException) {
			} catch (Exception ex) {
				Log.Error(ex);
			}
		}

		async Task SubmitEditAsync() {
			await SubmitAsync(SubmitCore1Async);
		}

		async void OnGoBack() {
			await SubmitEditAsync();
		}

		async Task ShowMapCardBrowserAsync() {
			var card = SelectedCard as MapCardViewModel;
			if (card == null) return;
			card.Pause();
			await SaveDirtyAsync(immediate: true);

			// AddMapCardAsync is passed to the dialog as a callback, and a second save happens
			// only when the dialog reports a commit.
			var committed = await _mapCardBrowserDialogViewModel.ShowDialogAsync(_noteSessionViewModel, card, AddMapCardAsync);
			if (committed) {
				await SaveDirtyAsync(immediate: true);
			}
		}

		async Task StartAudioRecordingAsync() {
			if (SelectedCard != null && _noteSessionViewModel != null) {
				SelectedCard.Pause();
				await SaveDirtyAsync(immediate: true);
				SelectedCard.IsAudioCapturing = true;
				await AudioRecorder.ReadyAsync();
			}
		}

		async Task EndAudioRecordingAsync() {
			SelectedCard?.Pause();
			await AudioRecorder.EndAsync();
			// EditMode is reset after the recorder ends and before the save, so the saved card is
			// no longer in an edit mode.
			if (SelectedCard != null) SelectedCard.EditMode = CardEditMode.Nothing;
			await SaveDirtyAsync(immediate: true);
		}

		async Task DeleteNarrationAsync() {
			SelectedCard?.Pause();
			var dr = await ShowSaveAlert("Code_ConfirmDeleteAudioData");
			// Only on confirmation is the narration removed and its volume and mute reset to 1 and
			// unmuted; declining changes nothing.
			if (dr) {
				if (SelectedCard != null) {
					SelectedCard.RemoveNarrationGadget();
					SelectedCard.NarrationVolume = 1f;
					SelectedCard.IsNarrationMuted = false;
				}
			}
		}
	}
}
