/*
 * Handlers for the enlarged edit dialog: they stop, discard or finalize audio recording on the
 * selected card, open the web card browser, and start or stop the trajectory pointer. Most
 * handlers pause the selected card first. Saves end in the parameterless SaveDirtyAsync, which
 * passes the work to the note session. The per-card overload saves only cards that are in an edit
 * mode, then marks them as no longer editing.
 */
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.ViewModels.Cards;

namespace QuataTix.Logic.ViewModels.Edit {

	/// <summary>
	/// 拡大編集画面に対応する ViewModel です。
	/// </summary>
	public sealed partial class EditDialogViewModel : DialogSource<Results.EditDialogResult>, IEditDialogViewModel, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, Services.Print.IPrintCallback {

		/// <summary>
		/// カードの録音停止を行います。
		/// </summary>
		public async Task OnStopRecordingCardAsync() {
			// The null-conditional call lets this run with no card selected.
			this.SelectedCard?.Pause();
			await this.AudioRecorder.StopAsync();
		}

		/// <summary>
		/// カードの録音を破棄を行います。
		/// </summary>
		public async Task OnUndoRecordingCardAsync() {
			this.SelectedCard?.Pause();

			// The recording is discarded only after the user confirms, and the progress state is
			// held only while the undo runs.
			var isDone = await this.ShowConfirmationDialogAsync("Code_ConfirmUndoOverwriteAudioData");
			if (isDone) {
				using (this._showProgressState.BeginProcessing()) {
					await this.AudioRecorder.UndoRecordingAsync();
				}
			}
		}

		/// <summary>
		/// カードの録音を停止します。
		/// </summary>
		public async Task OnFinalizeRecordingCardAsync() {
			this.SelectedCard?.Pause();
			await this.AudioRecorder.SaveAudioToCardAsync();

			// Edit mode is reset after the audio is saved, and the save then uploads immediately.
			if (this.SelectedCard != null) {
				this.SelectedCard.EditMode = Cards.CardEditMode.Nothing;
			}
			await this.SaveDirtyAsync(true);
		}

		/// <summary>
		/// ウェブカードを編集する
		/// </summary>
		public async Task OnEditBrowserCardAsync() {
			// While the trajectory pointer is on, editing is ignored, as it is for any card that
			// is not a web page card.
			if (this.TrajectoryPointerSwitch.IsTrajectoryPointerEnabled == false) {
				var card = this.SelectedCard as WebPageCardViewModel;
				if (card != null) {
					card.Pause();
					var isOpenedDialog = await this._webCardBrowserDialogViewModel.ShowDialogAsync(this._noteSessionViewModel, card, this.OnEditBrowserCallbackAsync);
					// A save runs only when the dialog actually opened.
					if (isOpenedDialog) {
						await this.SaveDirtyAsync(true);
					}
				}
			}
		}

		/// <summary>
		/// 軌跡ポインターの開始行います。
		/// </summary>
		public async Task OnStartTrajectoryPointerAsync() {
			using (var token = this.TryGetDialogCancellationToken()) {
				// With no token available, the edit is not ended.
				if (token != null) {
					await this.EndEditAsync(token.Token);
				}
			}
		}

		/// <summary>
		/// 軌跡ポインターを終了します。
		/// </summary>
		public async Task OnStopTrajectoryPointerAsync(CancellationToken cancellationToken) {
			// The selected card's edit ends before the pointer view closes and the controls are
			// shown again.
			await this.EndEditAsync(this.SelectedCard, cancellationToken);
			this._trajectoryPointerViewViewModel.EndTrajectoryPointer();
			this.IsVisibleControl.Value = true;
		}

		/// <summary>
		/// 指定のカードの編集を終了し、保存されていない編集があれば保存処理を行います。
		/// </summary>
		/// <returns>The changed async.</returns>
		/// <param name="cardViewModel">Card view model.</param>
		async Task SaveDirtyAsync(Cards.CardViewModel cardViewModel, CancellationToken cancellationToken) {
			if (cardViewModel != null) {
				// Resetting to Nothing after saving makes a repeat call a no-op.
				if (cardViewModel.EditMode != Cards.CardEditMode.Nothing) {
					await this.SaveChangedAsync(cardViewModel, true, cancellationToken);
					cardViewModel.EditMode = Cards.CardEditMode.Nothing;
				}
			}
		}

		/// <summary>
		/// 保存されていない編集の保存処理を行います。
		/// </summary>
		/// <returns>The dirty async.</returns>
		/// <param name="immediateUpload">If set to <c>true</c> immediate upload.</param>
		async Task SaveDirtyAsync(bool immediateUpload = false) {
			// Without a note session, nothing is saved.
			if (this._noteSessionViewModel != null) {
				await this._noteSessionViewModel.SaveDirtyAsync(immediateUpload);
			}
		}

		/// <summary>
		/// 指定のカードに保存されていない編集があれば、保存処理を行います。
		/// </summary>
		/// <returns>The changed async.</returns>
		/// <param name="cardViewModel">Card view model.</param>
		async Task SaveChangedAsync(Cards.CardViewModel cardViewModel, bool immediateUpload, CancellationToken cancellationToken) {
			this._drawnDitryHandler.ClearDirty();

			if (cardViewModel != null) {
				await this._noteSessionViewModel.UpdateDrawnGadgetAsync(cardViewModel, cancellationToken);
				cancellationToken.ThrowIfCancellationRequested();
			}

			{
				if (this.SelectedCard != null) {
					// If a different card is selected and still editing, only this card's changes
					// are applied and the session save is skipped.
					if ((!ReferenceEquals(cardViewModel, this.SelectedCard)) && this.SelectedCard.IsEditing) {
						cardViewModel?.ApplyChanged();
						return;
					}
				}
			}

			await this.SaveDirtyAsync(immediateUpload);
		}

	}

}
