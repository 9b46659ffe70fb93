/*
 * Reacts to screen-sharing events and runs the submit, map-browser and audio-recording actions for
 * the selected card of the edit dialog. When the receiver switches to a fullscreen or comparison
 * behavior, the handler cancels system-popup operations, pauses the card, stops any running
 * recording and aborts the web and map child dialogs. AbortChildDialogsAsync does the same
 * cancellation and aborts without touching the card or recorder. Submission first ends screen
 * sharing and flushes the monitor, then ends editing. Recording actions pause the selected card
 * before calling AudioRecorder, and ending a recording or changing the map saves through
 * SaveDirtyAsync(true).
 */
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Lite;
using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.Views;

namespace QuataTix.Logic.ViewModels.Edit
{
    /// <summary>
    /// ノートに対する編集ダイアログの ViewModel です。
    /// </summary>
    public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IDialogSource, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback
    {
        /// <summary>
        /// 画面共有の受信状態の変更について応答します。
        /// </summary>
        private async void OnScreenReceiverStateChanged()
        {
            // The processing scope covers the awaited stop and dialog aborts, so it stays active
            // until all of them finish.
            using (_processState.BeginProcessing())
            {
                var state = _screenSharingStatusViewViewModel.SyncState.ReceiverState;
                var behavior = state.Behavior;
                // Only these four behaviors trigger the shutdown; any other receiver behavior
                // leaves the card, recorder and dialogs as they are.
                if (behavior == ScreenReceiverBehavior.AsObserverInFullscreen ||
                    behavior == ScreenReceiverBehavior.AsReceiverInComparison ||
                    behavior == ScreenReceiverBehavior.AsReceiverInFullscreen ||
                    behavior == ScreenReceiverBehavior.AsPresenterInFullscreen)
                {
                    // システムポップアップを使う操作をキャンセル.
                    _systemPopupCancellationTokenContext.Cancel();

                    // A recording is stopped only if the recorder has started; otherwise the card
                    // is just paused.
                    if (AudioRecorder.State.IsStarted)
                    {
                        SelectedCard.Pause();
                        await AudioRecorder.StopAsync();
                    }
                    else
                    {
                        SelectedCard?.Pause();
                    }

                    // The two browser dialogs are aborted one after the other, web first, then
                    // map.
                    await _webCardBrowserDialogViewModel.AbortDialogAsync();
                    await _mapCardBrowserDialogViewModel.AbortDialogAsync();
                }
            }
        }

        /// <summary>
        /// 画面共有の切断について応答します。
        /// </summary>
        private async void OnScreenSharingDisconnected()
        {
            // When the view model is disabled, a disconnect is ignored; the offline message
            // appears only if sharing was active, after sharing is ended.
            if (!IsEnabled) return;

            if (IsScreenSharing.Value)
            {
                EndScreenSharing();
                await _messageDialogService.ShowResourceAsync("Code_ScreenSharingOfflineErrorMessage");
            }
        }

        /// <summary>
        /// 開いている子ダイアログを中止します。
        /// </summary>
        private async Task AbortChildDialogsAsync()
        {
            // システムポップアップを使う操作をキャンセル.
            _systemPopupCancellationTokenContext.Cancel();

            await _webCardBrowserDialogViewModel.AbortDialogAsync();
            await _mapCardBrowserDialogViewModel.AbortDialogAsync();
        }

        /// <summary>
        /// カード編集内容の処理の準備を行います。
        /// </summary>
        private async Task PrepareSubmitAsync(CancellationToken cancellationToken)
        {
            // Two separate try blocks: an error while ending sharing or flushing is logged but
            // still lets EndEditAsync run; cancellation is swallowed without logging in both.
            try
            {
                // 入力デバイスの取得を止めます。
                if (_isScreenSharing.Value)
                {
                    EndScreenSharing();
                }

                // With no monitor, the flush step is skipped.
                if (_opMonitor != null)
                {
                    await _opMonitor.FlushAsync();
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e) { Log.Error(e); }

            try
            {
                await EndEditAsync(cancellationToken);
            }
            catch (OperationCanceledException) { }
            catch (Exception e) { Log.Error(e); }
        }

        /// <summary>
        /// カード編集内容の送信を行います。
        /// </summary>
        public async Task SubmitAsync()
        {
            // Passes CreateDialogResultAsync to the SubmitAsync overload as the producer of the
            // dialog result.
            await SubmitAsync(CreateDialogResultAsync);
        }

        /// <summary>
        /// 前の画面に戻ります。
        /// </summary>
        public async void GoBackCard()
        {
            await GoBackAsync();
        }

        /// <summary>
        /// 選択中の地図カードのブラウザを表示します。
        /// </summary>
        private async Task ShowMapCardBrowserAsync()
        {
            var mapCard = SelectedCard as MapCardViewModel;
            // Only a map card opens the browser; a null card or any other card type returns
            // without pausing.
            if (mapCard == null) return;

            mapCard.Pause();

            // The note is saved only when the dialog returns true; ApplyMapViewAsync is handed to
            // the dialog as its apply callback.
            if (await _mapCardBrowserDialogViewModel.ShowDialogAsync(_noteSessionViewModel, mapCard, ApplyMapViewAsync))
            {
                await SaveDirtyAsync(true);
            }
        }

        /// <summary>
        /// 録音の準備を行います。
        /// </summary>
        private async Task ReadyAudioRecordingAsync()
        {
            // Both a selected card and a note session are required; otherwise nothing is prepared.
            if (SelectedCard == null || _noteSessionViewModel == null) return;

            SelectedCard.Pause();
            SelectedCard.IsAudioCapturing = true;

            await AudioRecorder.ReadyAsync();
        }

        /// <summary>
        /// 録音を終了して保存します。
        /// </summary>
        private async Task EndAudioRecordingAsync()
        {
            SelectedCard?.Pause();

            // The card's edit mode is reset only after the recorder has ended, and the save runs
            // even when no card is selected.
            await AudioRecorder.EndAsync();

            if (SelectedCard != null)
            {
                SelectedCard.EditMode = CardEditMode.Nothing;
            }

            await SaveDirtyAsync(true);
        }

        /// <summary>
        /// 確認のうえ録音データを削除します。
        /// </summary>
        private async Task DeleteAudioDataAsync()
        {
            SelectedCard?.Pause();

            // The narration is removed only if the user confirms.
            if (await ShowConfirmationDialogAsync("Code_ConfirmDeleteAudioData"))
            {
                SelectedCard?.RemoveNarrationGadget();
            }
        }

        /// <summary>
        /// 録音を開始します。既存の録音データがあれば上書きの確認を行います。
        /// </summary>
        private async Task StartAudioRecordingAsync()
        {
            if (SelectedCard == null || _noteSessionViewModel == null) return;

            SelectedCard.Pause();

            // An existing narration must be confirmed for overwrite; declining returns without
            // recording and keeps the old audio.
            if (SelectedCard.HasNarrationFile)
            {
                if (!await ShowConfirmationDialogAsync("Code_ConfirmOverwriteAudioData")) return;
                // The card or session may have changed while the dialog was open, so both are
                // checked again before the old narration is removed.
                if (SelectedCard == null || _noteSessionViewModel == null) return;

                SelectedCard?.RemoveNarrationGadget();
            }

            // The progress state stays active until StartAsync completes.
            using (_showProgressState.BeginProcessing())
            {
                await AudioRecorder.StartAsync(SelectedCard, _noteSessionViewModel);
            }
        }
    }
}
