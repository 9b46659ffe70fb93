/*
 * Public commands of the card-editing dialog: cancel, copy, creating temporary image files, and
 * adding map or web-page cards. Cancel and copy both await PrepareSubmitAsync and then return the
 * result the dialog hands back to its caller. Cancel first stops the selected card and detaches
 * the handlers that update play-button, thumbnail and seek-slider visibility. Each add operation
 * creates a card through the note session view model, inserts it into the current series and then
 * saves pending changes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using DravoNia.Series.Players;
using QuataTix.Logic.Services.Audios.Recorders;
using QuataTix.Logic.Services.Executes;
using QuataTix.Logic.Services.Images;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions.Data;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Notes;
using DravoNia;
using QuataTix.Logic.Views;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.ViewModels.Edit
{
    /// <summary>
    /// カード編集画面 ViewModel。
    /// </summary>
    public sealed partial class EditDialogViewModel
        : DialogSource<EditDialogResult>
        , IEditDialogViewModel
    {
        /// <summary>
        /// 取消を実行します。
        /// </summary>
        /// <returns>非同期操作。</returns>
        public async Task<EditDialogResult> CancelAsync(CancellationToken cancellationToken)
        {
            // Playback is paused before anything else; the null-conditional call covers the case
            // where no card is selected.
            SelectedCard?.Pause();

            if (SelectedCard != null)
            {
                // Detaching these handlers stops visibility updates from reaching this dialog once
                // it is closed.
                SelectedCard.NarrationFileChanged -= PlayButton_OnVisibilitySourceChanged;
                SelectedCard.EditModeChanged -= PlayButton_OnVisibilitySourceChanged;
            }
            // The recorder state handler is detached even when no card is selected, since it is
            // not tied to a card.
            AudioRecorder.State.PropertyChanged -= PlayButton_OnVisibilitySourceChanged;
            if (SelectedCard != null)
            {
                SelectedCard.EditModeChanged -= Thumbnails_OnVisibilitySourceChanged;
                SelectedCard.EditModeChanged -= SeekSlider_OnVisibilitySourceChanged;
                SelectedCard.NarrationFileChanged -= SeekSlider_OnVisibilitySourceChanged;
            }
            AudioRecorder.State.PropertyChanged -= SeekSlider_OnVisibilitySourceChanged;

            // Awaited before the result is returned, so preparation is finished by the time the
            // caller receives Default.
            await PrepareSubmitAsync(cancellationToken);

            return EditDialogResult.Default;
        }

        /// <summary>
        /// カードの複写を実行します。
        /// </summary>
        /// <returns>非同期操作。</returns>
        public async Task<EditDialogResult> CopyCardAsync(CancellationToken cancellationToken)
        {
            await PrepareSubmitAsync(cancellationToken);

            // The result carries SelectedCard as is, so the caller receives null if nothing is
            // selected.
            return EditDialogResult.RequestCopyCards(SelectedCard);
        }

        /// <summary>
        /// 一時ファイルを作成します。
        /// </summary>
        /// <param name="filePath">ファイルのパス。</param>
        /// <returns>非同期操作。</returns>
        public async Task<TemporaryFile> ExecuteOcrAsync(string filePath)
        {
            return await _noteSessionViewModel.CreateUserTemporaryFileAsync(".jpg");
        }

        /// <summary>
        /// 印刷に使用する一時ファイルを作成します。
        /// </summary>
        /// <returns>非同期操作。</returns>
        public async Task<TemporaryFile> CreatePrintTemporaryFileAsync()
        {
            // The file is always created with a .jpg extension through the note session view
            // model.
            return await _noteSessionViewModel.CreateUserTemporaryFileAsync(".jpg");
        }

        /// <summary>
        /// 新規地図カードの追加を実行します。
        /// </summary>
        /// <param name="view">追加に使用するビュー。</param>
        /// <returns>非同期操作。</returns>
        public async Task AddMapCardAsync(IMapView view, CancellationToken token)
        {
            var card = await _noteSessionViewModel.AddMapCardAsync(null, view, token);

            // Insertion happens before the save below, so the saved state already includes the new
            // card.
            InsertToCurrentSeries(card);

            await SaveDirtyAsync(false);
        }

        /// <summary>
        /// 新規 Web ページカードの追加を実行します。
        /// </summary>
        /// <param name="capture">追加に使用するキャプチャの取得先。</param>
        /// <returns>非同期操作。</returns>
        public async Task AddWebpageCardAsync(IWebViewCapture capture, CancellationToken token)
        {
            var card = await _noteSessionViewModel.AddWebPageCardAsync(null, capture, token);

            // As with map cards, the card joins the current series before the save.
            InsertToCurrentSeries(card);

            await SaveDirtyAsync(false);
        }

    }
}
