/*
 * Creates picture and video cards from storage files for the loaded note session. Each method
 * takes a token from the shared semaphore context and waits on its semaphore through
 * ConcurrentRestrictor before touching the session. If no session is loaded, the method returns
 * null. Otherwise a dispenser from PreparePictureCardAsync or PrepareVideoCardAsync builds the
 * card in PayoutAsync, and CommitAsync is the last step before the result is returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Services.Sessions;
using Prism.Mvvm;
using Windows.Storage;

namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        /// <summary>
        /// Builds a picture card and registers it through AddCard, returning the view model that
        /// AddCard gives back. No cancellation token is accepted, so the payout runs with
        /// CancellationToken.None.
        /// </summary>
        public async Task<CardViewModel> AddPictureCardAsync(StorageFile file, bool isTemporaryFile, string entranceSpot = null)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                // This check comes after the semaphore wait, so it reflects the session state once
                // the wait is over.
                if (!this.IsSessionLoaded)
                {
                    return null;
                }

                return await Awaitables
                    .Using(this.PreparePictureCardAsync)
                    .ProcessAsync(async dispenser =>
                    {
                        var card = await dispenser.PayoutAsync(file, isTemporaryFile, CancellationToken.None);

                        // The third argument is true exactly when no entrance spot was given. For
                        // example, a null entranceSpot passes null and true.
                        var result = this.AddCard(card, entranceSpot, entranceSpot == null);

                        // Commit comes after AddCard, so if AddCard throws, the dispenser is never
                        // committed.
                        await dispenser.CommitAsync();

                        return result;
                    });
            }
        }

        /// <summary>
        /// Follows the same flow as AddPictureCardAsync, but the dispenser comes from
        /// PrepareVideoCardAsync.
        /// </summary>
        public async Task<CardViewModel> AddVideoCardAsync(StorageFile file, bool isTemporaryFile, string entranceSpot = null)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!this.IsSessionLoaded)
                {
                    return null;
                }

                return await Awaitables
                    .Using(this.PrepareVideoCardAsync)
                    .ProcessAsync(async dispenser =>
                    {
                        var card = await dispenser.PayoutAsync(file, isTemporaryFile, CancellationToken.None);

                        var result = this.AddCard(card, entranceSpot, entranceSpot == null);

                        await dispenser.CommitAsync();

                        return result;
                    });
            }
        }

        /// <summary>
        /// Creates and commits a picture card without calling AddCard, and returns the model card
        /// itself rather than a view model. The cancellation token applies to both the semaphore
        /// wait and the payout.
        /// </summary>
        public async Task<ICard> AddDrawingCardAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                if (!this.IsSessionLoaded)
                {
                    return null;
                }

                return await Awaitables
                    .Using(this.PreparePictureCardAsync)
                    .ProcessAsync(async dispenser =>
                    {
                        var card = await dispenser.PayoutAsync(file, isTemporaryFile, cancellationToken);

                        // Commit runs only after the payout completes, so a cancelled or failed
                        // payout skips it.
                        await dispenser.CommitAsync();

                        return card;
                    });
            }
        }

        /// <summary>
        /// This is the video counterpart of AddDrawingCardAsync and returns the VideoCard produced
        /// by the video dispenser.
        /// </summary>
        public async Task<VideoCard> AddMovieCardAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                if (!this.IsSessionLoaded)
                {
                    return null;
                }

                return await Awaitables
                    .Using(this.PrepareVideoCardAsync)
                    .ProcessAsync(async dispenser =>
                    {
                        var card = await dispenser.PayoutAsync(file, isTemporaryFile, cancellationToken);

                        await dispenser.CommitAsync();

                        return card;
                    });
            }
        }
    }
}
