/*
 * Builds cards from media files inside a note session and turns cards into view models that are
 * shown in `Data`. Most methods first get a token from `_semaphoreContext` and wait on
 * `ConcurrentRestrictor` with its semaphore. After the wait they return an empty result if
 * `IsSessionLoaded` is false. Video and audio cards each come from a dispenser prepared by
 * `Session`, which pays out one card and commits it inside `Awaitables.Using`. PDF cards are paid
 * out page by page, with each page committed in its own transaction. `LoadCardsCoreAsync` wraps
 * cards in view models, indexes each one, and only then adds them all to `Data`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Sessions.Dispensers;
using Prism.Mvvm;
using Windows.Storage;
using Windows.UI;
using DravoNia.UI.Desktop;

namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        /// <summary>
        /// Returns only the view models created by this call. `IsDataLoading` stays true while they
        /// are built and is reset in the finally block, even if creation throws.
        /// </summary>
        private async Task<IList<CardViewModel>> LoadCardsCoreAsync(List<ICard> cards, string entranceSpot, CancellationToken cancellationToken)
        {
            using (var token = _semaphoreContext.GetToken())
            using (var resource = await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // The check runs after the wait. A session unloaded while this call was queued
                // therefore yields an empty list and leaves `Data` untouched.
                if (IsSessionLoaded == false) return new List<CardViewModel>();

                IsDataLoading = true;
                try
                {
                    var viewModels = new List<CardViewModel>();
                    foreach (var card in cards)
                    {
                        CardViewModel viewModel = Data.CreateViewModel(card);
                        // With no entrance spot, viewport adjusting is suspended. With a spot,
                        // viewport adjusting is left on, and the card enters with the
                        // `Tradisional` transition from that spot.
                        viewModel.SuspendViewportAdjusting = entranceSpot == null;
                        if (entranceSpot != null)
                        {
                            viewModel.EntranceTransition = CardEntranceTransition.Tradisional;
                            viewModel.EntranceSpot = entranceSpot;
                        }

                        viewModels.Add(viewModel);
                        // Every view model is indexed in this loop before any of them is passed to
                        // `Data.Add` in the next loop.
                        Data.AddToIndex(viewModel);
                    }
                    foreach (var viewModel in viewModels)
                    {
                        Data.Add(viewModel);
                    }
                    return viewModels;
                }
                finally
                {
                    IsDataLoading = false;
                }
            }
        }

        private async Task<ICard> CreateVideoCardAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            using (var token = _semaphoreContext.GetToken())
            using (var resource = await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // An unloaded session is reported as a null card, not as an exception.
                if (IsSessionLoaded == false) return null;

                async Task<VideoCard> ProcessAsync(VideoCardDispenser dispenser)
                {
                    var card = await dispenser.PayoutAsync(file, isTemporaryFile, cancellationToken);
                    // The card is returned only after its commit has finished.
                    await dispenser.CommitAsync();
                    return card;
                }

                return await Awaitables.Using(() => Session.PrepareVideoCardAsync())
                    .ProcessAsync(ProcessAsync);
            }
        }

        private async Task<ICard> CreateAudioCardAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            using (var token = _semaphoreContext.GetToken())
            using (var resource = await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                if (IsSessionLoaded == false) return null;

                // The window size is read once, before the dispenser is prepared, and captured by
                // the local function. Each audio card is paid out with white and this size.
                var windowSize = _windowInformationService.GetCurrentWindowSize();
                async Task<AudioCard> ProcessAsync(AudioCardDispenser dispenser)
                {
                    var card = await dispenser.PayoutAsync(file, Colors.White, windowSize, cancellationToken);
                    await dispenser.CommitAsync();
                    return card;
                }

                return await Awaitables.Using(() => Session.PrepareAudioCardAsync())
                    .ProcessAsync(ProcessAsync);
            }
        }

        private async Task<IList<ICard>> CreatePdfPageCardsAsync(StorageFile file, bool isTemporaryFile, IProgress<double> progress, CancellationToken cancellationToken)
        {
            var cards = new List<ICard>();
            using (var dispenser = await Session.PreparePdfPageCardAsync())
            {
                var dispanserCore = await dispenser.PrepareAsync(file, cancellationToken);
                try
                {
                    uint pageCount = dispanserCore.PageCount;
                    // A file with zero pages returns the empty list with nothing paid out or
                    // committed, though the finally block still disposes the core.
                    if (pageCount == 0u) return cards;

                    for (uint i = 0u; i < pageCount; i++)
                    {
                        var pdfPageCard = await dispanserCore.PayoutAsync(i, cancellationToken);
                        // Every page but the last is committed with a new transaction opened for
                        // the next page. The last page gets a plain commit. For 3 pages, pages 0
                        // and 1 use `CommitAndNewTransactionAsync` and page 2 uses `CommitAsync`.
                        if (i == pageCount - 1u)
                        {
                            await dispanserCore.CommitAsync();
                        }
                        else
                        {
                            await dispanserCore.CommitAndNewTransactionAsync(cancellationToken);
                        }
                        cards.Add(pdfPageCard);

                        // Each call reports one page's share, not a running total. For 4 pages
                        // every report is 25.0, so the receiver must add them up to reach 100.
                        progress.Report((double)100.0 / pageCount);
                    }
                    return cards;
                }
                finally
                {
                    // The core is disposed here, before the outer `using` disposes the dispenser.
                    await dispanserCore.DisposeAsync();
                }
            }
        }
    }
}
