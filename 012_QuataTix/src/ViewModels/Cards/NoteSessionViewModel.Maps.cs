/*
 * Captures a map view into three temporary PNG files (a whole image and two silhouettes), then
 * hands them to a session dispenser with the current layout to build map content. That content
 * either goes into a new card or replaces the content of an existing card view model. Both public
 * methods take a token from the shared semaphore context and wait on it before touching the
 * session, so these steps do not interleave with other guarded work. The temporary files stay in a
 * disposal group and are detached from it only after the content dispenser commits.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.Views;
using Prism.Mvvm;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        #region Public methods

        /// <summary>
        /// Returns null when no session is loaded. Otherwise it builds the content first, pays out
        /// a card from it, and adds that card at the given spot.
        /// </summary>
        public async Task<CardViewModel> AddMapAsync(
            IMapView mapView,
            string entranceSpot,
            CancellationToken cancellationToken)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(
                token.Semaphore, cancellationToken))
            {
                if (IsSessionLoaded)
                {
                    var content = await CreateMapContentAsync(mapView, cancellationToken);

                    MapCard card;
                    using (var mapCardDispenser = await this.Session.PrepareMapCardAsync())
                    {
                        card = await mapCardDispenser.PayoutAsync(content);

                        // The third argument is true only when entranceSpot is null.
                        return AddCard(card, entranceSpot, entranceSpot == null);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Replaces the content of the existing view model in place, so no new card is created or
        /// added.
        /// </summary>
        public async Task UpdateMapAsync(MapCardViewModel cardViewModel, IMapView mapView, CancellationToken cancellationToken)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(
                token.Semaphore, cancellationToken))
            {
                var card = cardViewModel;

                card.Content = await this.CreateMapContentAsync(mapView, cancellationToken);
            }
        }

        #endregion // Public methods

        #region Private methods

        private async Task<MapContent> CreateMapContentAsync(
            IMapView mapView,
            CancellationToken cancellationToken)
        {
            // The layout is read before capture, so the stored layout and the images describe the
            // same view.
            var layout = mapView.GetCurrentLayout();

            await using (var disposables = new AsyncDisposables())
            {
                var thumbnailFile = disposables.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));
                var outputSilhouetteFile = disposables.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));
                var obstaclesSilhouetteFile = disposables.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));

                using (var rasWhole = await thumbnailFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
                using (var rasOutputSilhouette = await outputSilhouetteFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
                using (var rasObstaclesSilhoulette = await obstaclesSilhouetteFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
                {
                    await mapView.CaptureMapAsync(
                        rasWhole,
                        BitmapEncoder.PngEncoderId,
                        rasOutputSilhouette,
                        BitmapEncoder.PngEncoderId,
                        rasObstaclesSilhoulette,
                        BitmapEncoder.PngEncoderId,
                        cancellationToken);

                    // Flushing all three streams before they are closed ensures the encoded PNG
                    // bytes are in the files when the dispenser reads them.
                    await Task.WhenAll(
                        rasWhole.FlushAsync().AsTask(cancellationToken),
                        rasOutputSilhouette.FlushAsync().AsTask(cancellationToken),
                        rasObstaclesSilhoulette.FlushAsync().AsTask(cancellationToken));
                }

                MapContent content;
                await using (var mapContentDispenser = await this.Session.PrepareMapContentAsync())
                {
                    content = await mapContentDispenser.PayoutAsync(
                        layout, thumbnailFile.Ref, outputSilhouetteFile.Ref, obstaclesSilhouetteFile.Ref, cancellationToken);

                    // Committing comes before detaching, so the files leave the group only once
                    // the content is committed.
                    await mapContentDispenser.CommitAsync();

                    // If PayoutAsync or CommitAsync throws, these lines are never reached, and the
                    // files stay in the group to be disposed with it.
                    thumbnailFile.Detach();
                    outputSilhouetteFile.Detach();
                    obstaclesSilhouetteFile.Detach();
                }

                return content;
            }
        }

        #endregion // Private methods
    }
}
