/*
 * Handles the edit dialog's touch commands for the selected card: narration recording (start,
 * stop, undo, save), web page capture, title entry, drawing, and ending an edit. Nearly every
 * handler first pauses the selected card's playback. Most then persist pending changes through
 * SaveDirtyAsync before switching the card into a new mode. Longer recorder work is wrapped in the
 * progress state's BeginProcessing scope. Ending an edit runs from TouchEndEditSelectedCardAsync
 * through both EndEditAsync overloads into SaveChangedAsync, which flushes the card's content and
 * decides whether a session save is needed.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Services.Print;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// NoteSessionに対して処理される、編集画面表示にかかわるエントリポイント。
    /// </summary>
    public sealed partial class EditDialogViewModel : DravoNia.UI.DialogSource<EditDialogResult>, IEditDialogViewModel, IDialogSource, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback
    {
        /// <summary>
        /// 選択中のカードに対して音声録音を開始します。
        /// </summary>
        public async Task TouchNewCardAsync()
        {
            // Playback is paused before the overwrite prompt, so the card stays silent while the
            // user decides.
            if (this.SelectedCard != null && this._noteSessionViewModel != null)
            {
                // 登録されたカードに対してその他のアクション発生時に A/V レコーディングはリセットしたい
                this.SelectedCard.Pause();
            }
            if (this.SelectedCard != null && this._noteSessionViewModel != null)
            {
                // An existing narration must be explicitly replaced; declining the prompt returns
                // without starting the recorder.
                if (this.SelectedCard.HasNarrationFile)
                {
                    var applyOverwrite = await this.ShowSaveAlert("Code_ConfirmOverwriteAudioData");
                    if (applyOverwrite)
                    {
                        // The selection or session may be cleared while the prompt awaits the
                        // user, so both are checked again before the narration is removed.
                        if (this.SelectedCard == null || this._noteSessionViewModel == null)
                        {
                            return;
                        }

                        this.SelectedCard.RemoveNarrationGadget();

                        // Volume and mute are reset so the new recording plays at full volume; for
                        // example, a card muted at 0.3 becomes 1 and unmuted.
                        this.SelectedCard.NarrationVolume = 1;
                        this.SelectedCard.IsNarrationMuted = false;
                    }
                    else
                    {
                        // Cancel
                        return;
                    }
                }

                // Disposing the scope ends the progress display even if StartAsync throws.
                using (this._showProgressState.BeginProcessing())
                {
                    await this.AudioRecorder.StartAsync(this.SelectedCard, this._noteSessionViewModel);
                }
            }
        }

        public async Task TouchStopAsync()
        {
            if (this.SelectedCard != null)
            {
                // 登録されたカードに対してその他のアクション発生時に A/V レコーディングはリセットしたい
                this.SelectedCard.Pause();
            }
            // The recorder is stopped even when no card is selected.
            await this.AudioRecorder.StopAsync();
        }

        public async Task TouchUndoRecordingAsync()
        {
            this.SelectedCard?.Pause();

            // Unlike starting a recording, undo always asks for confirmation and does not check
            // for an existing narration file.
            var applyOverwrite = await this.ShowSaveAlert("Code_ConfirmUndoOverwriteAudioData");

            if (applyOverwrite)
            {
                // The selection may have been cleared while the dialog was open, so the card's
                // settings are reset only when a card is still selected.
                var selectedCard = this.SelectedCard;
                if (selectedCard != null)
                {
                    selectedCard.NarrationVolume = 1;
                    selectedCard.IsNarrationMuted = false;
                }

                using (this._showProgressState.BeginProcessing())
                {
                    await this.AudioRecorder.UndoRecordingAsync();
                }
            }
        }

        public async Task TouchSaveRecordingAsync()
        {
            if (this.SelectedCard != null)
            {
                // 登録されたカードに対してその他のアクション発生時に A/V レコーディングはリセットしたい
                this.SelectedCard.Pause();
                // The recording is written to the card before its edit mode is cleared. The
                // session save below runs whether or not a card was selected.
                await this.AudioRecorder.SaveAudioToCardAsync();
                this.SelectedCard.EditMode = Cards.CardEditMode.Nothing;
            }
            await this.SaveDirtyAsync(true);
        }

        public async Task TouchRenderWebOnCardAsync()
        {
            // Web capture does nothing while the trajectory pointer is on or when the selected
            // card is not a web page card.
            if (!this.TrajectoryPointerSwitch.IsTrajectoryPointerEnabled)
            {
                var webViewCard = this.SelectedCard as WebPageCardViewModel;
                if (webViewCard != null)
                {
                    // 登録されたカードに対してその他のアクション発生時に A/V レコーディングはリセットしたい
                    webViewCard.Pause();
                    // 保存してから始める
                    await this.SaveDirtyAsync(true);

                    // AddWebPageCardAsync lets the browser dialog add web cards. A true result
                    // means the card was changed, which triggers a second save.
                    var manipulated = await this._webCardBrowserDialogViewModel.ShowDialogAsync(this._noteSessionViewModel, webViewCard, AddWebPageCardAsync);
                    if (manipulated)
                    {
                        await this.SaveDirtyAsync(true);
                    }
                }
            }
        }

        public async Task TouchInputTitleAsync()
        {
            if (this.SelectedCard != null)
            {
                // The controls are shown and pending changes saved before title editing and focus
                // are switched on.
                this.IsVisibleControl.Value = true;
                // 登録されたカードに対してその他のアクション発生時に A/V レコーディングはリセットしたい
                this.SelectedCard.Pause();
                await this.SaveDirtyAsync(true);
                this.SelectedCard.IsTitleEditing = true;
                this.SelectedCard.IsFocusRequested = true;
            }
        }

        public async Task TouchDrawOnContentAsync()
        {
            if (this.SelectedCard != null)
            {
                this.IsVisibleControl.Value = true;
                // 登録されたカードに対してその他のアクション発生時に A/V レコーディングはリセットしたい
                this.SelectedCard.Pause();
                await this.SaveDirtyAsync(true);
                this.SelectedCard.IsContentDrawing = true;
                this.RetrieveDrawingToolSelection();
            }
        }

        /// <summary>
        /// カード編集を終了して、カード以外の描画に戻ります。
        /// </summary>
        /// <returns></returns>
        public async Task TouchEndEditSelectedCardAsync()
        {
            // If no cancellation token can be obtained, the edit stays open. The provider is
            // disposed once EndEditAsync finishes or throws.
            using (var tokenProvider = this.TryGetDialogCancellationToken())
            {
                if (tokenProvider != null)
                {
                    await this.EndEditAsync(tokenProvider.Token);
                }
            }
        }

        #region ポインターフォーカスシフトレスポンダ

        /// <summary>
        /// ダイアログ操作から開始されるポインターフォーカスシフトを終了させます。
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task EndEditAsync(CancellationToken cancellationToken)
        {
            await this.EndEditAsync(this.SelectedCard, cancellationToken);
            // The card's edit is saved and closed before the trajectory pointer ends and the
            // hidden card controls reappear.
            this._trajectoryPointerViewViewModel.EndTrajectoryPointer();

            // カードコントローラ類（ポインターフォーカスシフト、描画等）のスクリーンを不可視としているのを解除する
            this.IsVisibleControl.Value = true;
        }

        private async Task EndEditAsync(CardViewModel cardViewModel, CancellationToken cancellationToken)
        {
            // A null card or one already in Nothing mode is skipped, so repeated calls save only
            // once.
            if (cardViewModel != null && cardViewModel.EditMode != CardEditMode.Nothing)
            {
                // The mode is reset only after the save succeeds. A cancellation thrown while
                // saving leaves the card in its edit mode.
                await this.SaveChangedAsync(cardViewModel, true, cancellationToken);
                cardViewModel.EditMode = CardEditMode.Nothing;
            }
        }
        #endregion

        #region 保存関連メソッド

        private async Task SaveChangedAsync(CardViewModel cardViewModel, bool immediateUpload, CancellationToken cancellationToken)
        {
            // The drawn-dirty flag is cleared before flushing, so it stays cleared even if the
            // flush is cancelled or fails.
            this._drawnDitryHandler.ClearDirty();
            if (cardViewModel != null)
            {
                await this._noteSessionViewModel.FlushContentAsync(cardViewModel, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
            }

            // This is true when a different card is selected and still editing. In that case only
            // this card's changes are applied and the session save is skipped. When called from
            // EndEditAsync, the card is the selected one, so the save runs.
            var hasDrawn = this.SelectedCard != null && cardViewModel != this.SelectedCard && this.SelectedCard.IsEditing;
            if (hasDrawn)
            {
                cardViewModel?.ApplyChanged();
            }
            else
            {
                await this.SaveDirtyAsync(immediateUpload);
            }
        }

        public async Task SaveDirtyAsync(bool immediateUpload)
        {
            // Without a note session, the call completes immediately with nothing saved.
            if (this._noteSessionViewModel != null)
            {
                await this._noteSessionViewModel.SaveDirtyAsync(immediateUpload);
            }
        }
        #endregion
    }
}
