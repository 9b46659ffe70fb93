/*
 * Adds new cards to the card series being edited in the dialog. Map, web page, drawn and title
 * cards come from the note session view model, and file import turns picked files into cards. Each
 * command does nothing unless a card is selected and the series view exists. After adding the
 * result through AddToCurrentSeries, it saves dirty state. Import shows a waiting dialog through
 * ExportProgressDialog, chains all imported cards into one series, folds it and adds it as a
 * group. A finally block clears the dialog and saves before the current item moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Print;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.DataExchange;
using Windows.Foundation;
using Windows.Storage;
using DravoNia.UI.Desktop;

namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel
        : DialogSource<EditDialogResult>, IEditDialogViewModel, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback
    {
        #region コマンド

        async Task AddMapCard()
        {
            // Same guard as every add command here: without a selected card and a series view,
            // nothing is created and nothing is saved.
            if (this.SelectedCard == null || this.CardSeriesView == null)
                return;

            var cardVM = await this._noteSessionViewModel.AddMapCardAsync();
            this.AddToCurrentSeries(cardVM);

            await this.SaveDirtyAsync();
        }

        async Task AddWebPageCard()
        {
            if (this.SelectedCard == null || this.CardSeriesView == null)
                return;

            var cardVM = await this._noteSessionViewModel.ShareUriAsync(null);
            this.AddToCurrentSeries(cardVM);

            await this.SaveDirtyAsync();
        }

        async Task AddDrawnCard()
        {
            if (this.SelectedCard == null || this.CardSeriesView == null)
                return;

            // The size stays null, so no explicit size is passed for the drawn card.
            Size? size = null;

            var cardVM = await this._noteSessionViewModel.AddDrawnCardAsync(size);
            this.AddToCurrentSeries(cardVM);

            await this.SaveDirtyAsync();
        }

        async Task AddTitleCard()
        {
            if (this.SelectedCard == null || this.CardSeriesView == null)
                return;

            // Takes the first title card that the enumeration yields from the selected card toward
            // the top of its series.
            var titleCard = this.SelectedCard
                .EnumerateUntilTopOfSeries()
                .FirstOrDefault(entry => entry is TitleCardViewModel) as TitleCardViewModel;

            CardViewModel cardVM;
            // When such a title card exists, the new one copies its background, text color,
            // alignments and font size; otherwise it gets the default style.
            if (titleCard != null)
            {
                cardVM = await this._noteSessionViewModel.AddTitleCardAsync(
                    titleCard.Background,
                    titleCard.TitleGadget.Foreground,
                    titleCard.TitleGadget.TextAlignment,
                    titleCard.TitleGadget.VerticalAlignment,
                    titleCard.TitleGadget.FontSize);
            }
            else
            {
                cardVM = await this._noteSessionViewModel.AddTitleCardAsync();
            }

            this.AddToCurrentSeries(cardVM);

            await this.SaveDirtyAsync();
        }

        async Task ImportFromFile()
        {
            if (this.SelectedCard == null || this.CardSeriesView == null)
                return;

            IReadOnlyList<StorageFile> materialFileList;
            // The token provider lives only while the picker is open and is disposed once the
            // picker returns.
            using (var cancellationTokenProvider = this._systemPopupCancellationTokenContext
                .GetTokenProvider())
            {
                materialFileList = await FilePickerLauncher.PickMultipleFilesAsync(
                    this._userSessionService.SignedInUser,
                    cancellationTokenProvider.Token);
            }
            // A null or empty list means nothing was picked, so the command ends without saving.
            if (materialFileList == null || materialFileList.Count <= 0)
                return;

            // A single unusable file is enough to stop the whole import; the full list goes to
            // AddMaterialBoxAsync instead.
            if (materialFileList.Any(DravoNia.Foundation.FileExtensions.IsUnusable))
            {
                // アップロードできないファイル形式があった場合は、それがいくつあっても置いておけないので、その旨を通知して終わる。
                await this.AddMaterialBoxAsync(materialFileList);
                return;
            }

            using (this._showProgressState.BeginProcessing())
            using (var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, true, true))
            {
                // The progress variable counts finished files, and the message format takes the
                // file number and the total, such as 2 and 3 for the second of three files.
                var fileCount = materialFileList.Count;
                var progress = 0.0;
                var format = this._resourceLoader.GetString("Code_Importing");
                waitingDialog.Message = string.Format(format, progress, fileCount);
                waitingDialog.CancelLabel = this._resourceLoader.GetString("Code_Cancel");
                waitingDialog.ProgressPercentage = 0;
                this.ExportProgressDialog = waitingDialog;

                // Per-file deltas are divided by the file count, so with 4 files a delta of 50
                // adds 12.5 percent. Updates stop once ExportProgressDialog has been cleared.
                Action<double> handler = delta =>
                {
                    if (this.ExportProgressDialog == null) return;
                    waitingDialog.ProgressPercentage += delta / fileCount;
                };

                // The card selected at the start is kept so that the final move works from it,
                // even if the selection changes during the awaits.
                var focusCard = this.SelectedCard;
                if (focusCard == null)
                    return;

                try
                {
                    // If the focus card has no group location in the series view, the import
                    // stops; the finally block still runs.
                    if (CollectionViewHelper.GroupLocationFromItem(this.CardSeriesView, focusCard) == null)
                        return;

                    var cardsFromAllFiles = new List<ICard>();
                    foreach (var materialFile in materialFileList)
                    {
                        waitingDialog.Message = string.Format(format, progress + 1, fileCount);

                        var cardsFromOneFile = await this._noteSessionViewModel.CreateCardsFromFileAsync(
                            materialFile,
                            new Progress<double>(handler),
                            this._userSessionService,
                            this._messageDialogService,
                            waitingDialog.CancellationToken);
                        cardsFromAllFiles.AddRange(cardsFromOneFile);
                        progress += 1;
                        // After each file, the overall percentage is reset to the exact share of
                        // finished files, replacing the accumulated deltas; for example, 1 of 4
                        // gives 25.
                        waitingDialog.ProgressPercentage = 100.0 * progress / fileCount;
                    }

                    // インポートされた複数のファイルを、一つのシリーズにまとめる
                    for (var i = 0; i < cardsFromAllFiles.Count - 1; i++)
                    {
                        var thisCardVM = cardsFromAllFiles[i];
                        var nextCardVM = cardsFromAllFiles[i + 1];

                        // Each card links to the next one in pick order, so the cards from all
                        // files form one chain.
                        thisCardVM.TryConnectTo(nextCardVM, dealingTogetherFoldedGroup: false);
                    }

                    // Runs only after the loop has linked every imported card into one chain, so
                    // folding the first card folds the whole import. If every file produced no
                    // cards, the import stops here; the finally block still hides
                    // the dialog and saves.
                    if (cardsFromAllFiles.Count == 0)
                        return;
                    cardsFromAllFiles[0].FoldSeries();

                    // A single head uses the single-card overload and several heads use the list
                    // overload; with no heads, nothing is added.
                    var seriesHeads = await this._noteSessionViewModel.AddVariousCardsAsGroupAsync(
                        cardsFromAllFiles,
                        null,
                        waitingDialog.CancellationToken);

                    if (seriesHeads.Count == 1)
                    {
                        this.AddToCurrentSeries(seriesHeads.First());
                    }
                    else if (seriesHeads.Count > 1)
                    {
                        this.AddToCurrentSeries(seriesHeads);
                    }

                    cardsFromAllFiles = null;
                }
                finally
                {
                    // Runs on every exit from the try, including early returns and exceptions such
                    // as cancellation: the dialog is cleared, the control is shown again and the
                    // work is saved.
                    this.ExportProgressDialog = null;
                    this.IsVisibleControl.Value = true;

                    await this.SaveDirtyAsync(true);
                }

                // Only reached after a full import. The view's current item moves to whatever the
                // focus card's connector now points to.
                var nextCard = focusCard.GetConnectorDestination();
                CardSeriesView.MoveCurrentTo(nextCard);
            }
        }

        #endregion
    }
}
