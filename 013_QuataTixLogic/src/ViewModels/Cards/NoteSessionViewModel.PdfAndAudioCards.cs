/*
 * Imports a PDF as one card per page and an audio file as a single card, both through dispensers
 * prepared by the session. CreatePdfCardsAsync builds the page cards, and AddPdfCardsAsync turns
 * them into view models. Both public add paths take the token semaphore from _semaphoreContext and
 * do nothing while IsSessionLoaded is false.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using DravoNiaDX;
using QuataTix.Logic.Animations;
using QuataTix.Logic.Gadgets.InkCanvasGadget;
using QuataTix.Logic.Gadgets.TeacherModels;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Sessions.CardTransformation;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.Sessions.UndoRedo;
using QuataTix.Logic.ViewModels.Cards.Navigations;
using DravoNiaPdf;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        /// <summary>
        /// Returns the cards in page order, or an empty list when the PDF has no pages.
        /// </summary>
        public async Task<IList<ICard>> CreatePdfCardsAsync(StorageFile file)
        {
            var cards = new List<ICard>();

            // （ページ単位に分割したカードを）生成する
            using (var cardsDispenser = await this.Session.PreparePdfPageCardAsync()) {
                // The page dispenser is released in the finally block even if a page fails; the
                // outer dispenser is released by the using block.
                var cardDispenser = await cardsDispenser.PrepareAsync(file, CancellationToken.None);
                try {
                    // ページが１枚以上存在するなら
                    var pageCount = cardDispenser.PageCount;
                    if (pageCount > 0) {
                        // すべてのページについて次の処理をおこなう
                        for (uint index = 0; index < pageCount; index++) {
                            // １ページ分のカードを生成する
                            var card = await cardDispenser.PayoutAsync(index, CancellationToken.None);

                            // カードとカードの連結をおこなう
                            if (cards.Count > 0) {
                                // Each new page card is connected to the one before it, so pages
                                // 0, 1 and 2 form a chain; the first page has nothing to connect
                                // to.
                                var c1 = cards[cards.Count - 1];
                                var c2 = card;
                                c1.TryConnectTo(c2, false);
                            }

                            // カードをセットする
                            if (index == pageCount - 1) {
                                // The last page commits plainly, and earlier pages open a new
                                // transaction for the next page. With 3 pages, indexes 0 and 1
                                // call CommitAndNewTransactionAsync and index 2 calls CommitAsync.
                                await cardDispenser.CommitAsync();
                            }
                            else {
                                await cardDispenser.CommitAndNewTransactionAsync(CancellationToken.None);
                            }

                            cards.Add(card);
                        }

                        // Reached only when pageCount is above zero, so cards[0] exists.
                        cards[0].FoldSeries();
                    }
                }
                finally {
                    await cardDispenser.DisposeAsync();
                }
            }

            return cards;
        }

        public async Task<IList<CardViewModel>> AddPdfCardsAsync(StorageFile file, string entranceSpot)
        {
            // The semaphore keeps this method and CreateAudioCardAsync from running at the same
            // time; the session check runs only after the semaphore is acquired.
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore)) {
                if (!this.IsSessionLoaded) {
                    // Without a session nothing is read and IsDataLoading is left untouched.
                    return new List<CardViewModel>();
                }

                // IsDataLoading is reset in the finally block even when the PDF fails to load.
                this.IsDataLoading = true;
                try {
                    var cards = await this.CreatePdfCardsAsync(file);
                    var viewModels = new List<CardViewModel>();
                    foreach (var card in cards) {
                        var viewModel = this.Data.CreateViewModel(card);
                        // A null entranceSpot suspends viewport adjusting; otherwise the card
                        // enters from the named spot.
                        viewModel.SuspendViewportAdjusting = entranceSpot == null;
                        if (entranceSpot != null) {
                            viewModel.EntranceTransition = CardEntranceTransition.FromSpot;
                            viewModel.EntranceSpot = entranceSpot;
                        }
                        viewModels.Add(viewModel);
                        // Every view model is indexed in this loop before any is added to Data in
                        // the next one.
                        this.Data.AddToIndex(viewModel);
                    }

                    foreach (var viewModel in viewModels) {
                        this.Data.Add(viewModel);
                    }

                    return viewModels;
                }
                finally {
                    this.IsDataLoading = false;
                }
            }
        }

        public async Task<CardViewModel> CreateAudioCardAsync(StorageFile file, string entranceSpot)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore)) {
                if (!this.IsSessionLoaded) {
                    // Returns null instead of a card when no session is loaded.
                    return null;
                }

                // The window size is read once and passed to PayoutAsync.
                var window = this._windowInformationService.GetCurrentWindowSize();
                return await Awaitables.Using<AudioCardDispenser>(this.PrepareAudioCardDispenserAsync).ProcessAsync(async dispenser => {
                    var card = await dispenser.PayoutAsync(file, Colors.White, window, CancellationToken.None);
                    // The card is added through AddCard before the dispenser commits; the third
                    // argument is true when no entrance spot is given.
                    var actualized = this.AddCard(card, entranceSpot, entranceSpot == null);
                    await dispenser.CommitAsync();
                    return actualized;
                });
            }
        }
    }
}
