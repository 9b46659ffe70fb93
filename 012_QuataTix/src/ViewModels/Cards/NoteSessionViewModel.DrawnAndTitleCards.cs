/*
 * Loads cards from a clip into the note session and creates new drawing and title cards. Every
 * public method here takes a token from _semaphoreContext and waits on its semaphore through
 * ConcurrentRestrictor before touching session data, so loads and additions run one at a time.
 * Each method returns early, with null from the adders, when IsSessionLoaded is false.
 * LoadFromDocumentsAsync walks each root series of the clip and wraps every entry in a
 * CardViewModel, then indexes and adds them in two passes. The adders get a dispenser from
 * Session, pay out one window-sized card and hand it to AddCard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.ViewModels.Edit;
using Prism.Mvvm;
using Prism.Windows.Navigation;
using DravoNia.UI.Desktop;

namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        /// <summary>
        /// hideAuthor clears each entry's Author, received picks the receive entrance and suspends
        /// viewport adjusting, and entranceSpot is copied onto every created view model.
        /// </summary>
        public async Task LoadFromDocumentsAsync(CardClip documents, CancellationToken cancellationToken, bool hideAuthor, bool received = false, string entranceSpot = null)
        {
            // The using blocks release in reverse order, so the semaphore handle is disposed
            // before the token. cancellationToken can end this wait and is also passed to each
            // PrepareDrawnDataAsync call.
            using (ISemaphoreToken token = _semaphoreContext.GetToken())
            using (IDisposable handle = await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // Checked only once the semaphore is held, so the state read is the one current
                // when this call gets its turn.
                if (!IsSessionLoaded)
                {
                    return;
                }

                // The finally block resets IsDataLoading to false even when preparation throws or
                // is cancelled.
                IsDataLoading = true;

                try
                {
                    // Only entries whose Socket is null start a walk below. The query is lazy and
                    // runs when the foreach begins.
                    var roots = documents.ReIds().Where(entry => entry.Socket == null);

                    var delayed = new List<CardViewModel>();

                    foreach (ICard card in roots)
                    {
                        // FoldSeries runs on each root before its series is enumerated.
                        card.FoldSeries();

                        foreach (ICard entry in card.EnumerateUntilEndOfSeries())
                        {
                            // Entries are prepared one after another. An exception or cancellation
                            // here leaves delayed unindexed and unadded.
                            await PrepareDrawnDataAsync(entry, cancellationToken);
                            // Author is cleared on the card model after its drawn data is prepared
                            // and before its view model is created.
                            if (hideAuthor)
                            {
                                entry.Author = null;
                            }
                            var cvm = Data.CreateViewModel(entry);
                            delayed.Add(cvm);

                            // For example, received = true gives SuspendViewportAdjusting = true
                            // and the Receive transition, while false gives false and the
                            // Tradisional transition.
                            cvm.SuspendViewportAdjusting = received;
                            cvm.EntranceTransition = received ? CardEntranceTransition.Receive : CardEntranceTransition.Tradisional;
                            cvm.EntranceSpot = entranceSpot;
                        }
                    }

                    // Cards are added to the visible collection only after every series has been
                    // prepared and indexed, so nothing appears while the rest of the clip is still
                    // loading or when a later entry fails. Indexing happens here, ahead of the
                    // add, so every card of the clip is already in the index by the time any of
                    // them is added.
                    foreach (var cvm in delayed)
                    {
                        Data.AddToIndex(cvm);
                    }
                    foreach (var cvm in delayed)
                    {
                        Data.Add(cvm);
                    }
                }
                finally
                {
                    IsDataLoading = false;
                }
            }
        }

        /// <summary>
        /// Creates a blank drawing card on a white background of <paramref name="size" />, or sized
        /// from the current window when null, and adds it to the session.
        /// </summary>
        public async Task<CardViewModel> AddDrawnCardAsync(string entranceSpot = null, Size? size = null)
        {
            // Unlike the load, this wait takes no cancellation token.
            using (ISemaphoreToken token = _semaphoreContext.GetToken())
            using (IDisposable handle = await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!IsSessionLoaded)
                {
                    return null;
                }

                // A passed size of 800×600 is used as is; only a null size falls back to the
                // window.
                var windowSize = size ?? _windowInformationService.GetCurrentWindowSize();

                // The dispenser stays alive until AddCard returns and is disposed while the
                // semaphore is still held.
                using (DrawnCardDispenser dispenser = await Session.PrepareDrawnCardAsync())
                {
                    // AddCard's third argument is true exactly when no entranceSpot was given.
                    var card = await dispenser.PayoutAsync(CardBrushes.GetBrush(Windows.UI.Colors.White), windowSize);

                    // カードをセッションに追加。
                    return AddCard(card, entranceSpot, entranceSpot == null);
                }
            }
        }

        /// <summary>
        /// Uses the preset default title background and foreground colours on a card sized to the
        /// current window.
        /// </summary>
        public async Task<CardViewModel> AddTitleCardAsync(string entranceSpot = null)
        {
            using (ISemaphoreToken token = _semaphoreContext.GetToken())
            using (IDisposable handle = await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!IsSessionLoaded)
                {
                    return null;
                }

                // Title cards always take the current window size, since no size can be passed in.
                var windowSize = _windowInformationService.GetCurrentWindowSize();

                using (TitleCardDispenser dispenser = await Session.PrepareTitleCardAsync())
                {
                    var card = await dispenser.PayoutAsync(
                        CardBrushes.GetBrush(CardPropertyPresets.DefaultTitleBackcolor),
                        CardBrushes.GetBrush(CardPropertyPresets.DefaultTitleForecolor),
                        windowSize);

                    // カードをセッションに追加。
                    return AddCard(card, entranceSpot, entranceSpot == null);
                }
            }
        }

        /// <summary>
        /// The brushes come from the template's Background and Foreground, so textCardTemplate is
        /// dereferenced and must not be null.
        /// </summary>
        public async Task<CardViewModel> AddTitleCardAsync(TextCardTemplate textCardTemplate, string entranceSpot = null)
        {
            using (ISemaphoreToken token = _semaphoreContext.GetToken())
            using (IDisposable handle = await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!IsSessionLoaded)
                {
                    return null;
                }

                var windowSize = _windowInformationService.GetCurrentWindowSize();

                using (TitleCardDispenser dispenser = await Session.PrepareTitleCardAsync())
                {
                    var card = await dispenser.PayoutAsync(
                        textCardTemplate.Background,
                        textCardTemplate.Foreground,
                        windowSize);

                    // カードをセッションに追加。
                    return AddCard(card, entranceSpot, entranceSpot == null);
                }
            }
        }

        /// <summary>
        /// The brushes, text alignments and font size are passed straight to the dispenser along
        /// with the current window size.
        /// </summary>
        public async Task<CardViewModel> AddTitleCardAsync(SolidColorBrush background, SolidColorBrush foreground, TextAlignment horizontalAlignment, VerticalAlignment verticalAlignment, double fontSize, string entranceSpot = null)
        {
            using (ISemaphoreToken token = _semaphoreContext.GetToken())
            using (IDisposable handle = await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!IsSessionLoaded)
                {
                    return null;
                }

                var windowSize = _windowInformationService.GetCurrentWindowSize();

                using (TitleCardDispenser dispenser = await Session.PrepareTitleCardAsync())
                {
                    var card = await dispenser.PayoutAsync(
                        background,
                        foreground,
                        horizontalAlignment,
                        verticalAlignment,
                        fontSize,
                        windowSize);

                    // カードをセッションに追加。
                    return AddCard(card, entranceSpot, entranceSpot == null);
                }
            }
        }
    }
}
