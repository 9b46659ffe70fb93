/*
 * Adds map, picture and video cards to the note session and rebuilds map content for an existing
 * card. Each public method takes a token from _semaphoreContext and waits on its semaphore through
 * ConcurrentRestrictor before touching the session, releasing both when the using blocks end. New
 * cards come from a dispenser prepared by the session and are then registered through AddCard.
 * Picture and video dispensers are committed only after AddCard returns.
 */
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.Views;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        public async Task<CardViewModel> AddMapCardAsync(IMapView mapView, string entranceSpot, CancellationToken cancellationToken)
        {
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // Returns null instead of throwing when no session is loaded, so callers must
                // handle a null card view model.
                if (!IsSessionLoaded)
                    return null;

                // Content is built before the dispenser is prepared, so a failure or cancellation
                // here happens before any dispenser exists.
                var content = await CreateMapContentAsync(mapView, cancellationToken);
                using (var dispenser = await Session.PrepareMapCardAsync())
                {
                    var card = await dispenser.PayoutAsync(content);
                    // The last argument is true only when no entrance spot was given: a null spot
                    // passes true, while a spot such as "a" passes false.
                    return AddCard(card, entranceSpot, entranceSpot == null);
                }
            }
        }

        /// <summary>
        /// Replaces the content of an existing map card in place rather than creating a new card
        /// through a dispenser.
        /// </summary>
        public async Task CreateMapContentAsync(MapCardViewModel cardViewModel, IMapView mapView, CancellationToken cancellationToken)
        {
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                var content = await CreateMapContentAsync(mapView, cancellationToken);
                cardViewModel.Content = content;
            }
        }

        public async Task<CardViewModel> AddPictureCardAsync(StorageFile file, bool isTemporaryFile, string entranceSpot)
        {
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!IsSessionLoaded)
                    return null;

                return await Awaitables.Using(() => PreparePictureCardDispenserAsync())
                    .ProcessAsync(async dispenser =>
                    {
                        // Payout cannot be cancelled by the caller, because CancellationToken.None
                        // is passed and this method takes no token.
                        var card = await dispenser.PayoutAsync(file, isTemporaryFile, CancellationToken.None);
                        var cardViewModel = AddCard(card, entranceSpot, entranceSpot == null);
                        // Commit follows AddCard, so the card is already registered when the
                        // dispenser commits, and an exception from AddCard skips the commit.
                        await dispenser.CommitAsync();
                        return cardViewModel;
                    });
            }
        }

        /// <summary>
        /// Follows the same flow as AddPictureCardAsync, using the video card dispenser instead.
        /// </summary>
        public async Task<CardViewModel> AddVideoCardAsync(StorageFile file, bool isTemporaryFile, string entranceSpot)
        {
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!IsSessionLoaded)
                    return null;

                return await Awaitables.Using(() => PrepareVideoCardDispenserAsync())
                    .ProcessAsync(async dispenser =>
                    {
                        var card = await dispenser.PayoutAsync(file, isTemporaryFile, CancellationToken.None);
                        var cardViewModel = AddCard(card, entranceSpot, entranceSpot == null);
                        await dispenser.CommitAsync();
                        return cardViewModel;
                    });
            }
        }
    }
}
