/*
 * Creates web page and map cards in the loaded session, and refreshes the captured content of an
 * existing web page card. Each method gets a token from _semaphoreContext and awaits
 * ConcurrentRestrictor on that token's semaphore before touching the session. Card creation
 * returns null when no session is loaded. Otherwise, a dispenser prepared by Session pays out the
 * card, and AddCard registers it under the entrance spot.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using Prism.Mvvm;

namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        /// <summary>
        /// カードを作成します。
        /// </summary>
        /// <param name="capture">捕獲器。</param>
        /// <param name="entranceSpot">入り口のスポット名。</param>
        /// <param name="cancellationToken">中止トークン。</param>
        /// <returns>カードです。</returns>
        public async Task<CardViewModel> CaptureWebPageAsync(IWebViewCapture capture, string entranceSpot, CancellationToken cancellationToken)
        {
            // The nested usings unwind in reverse order, so the wait is released before the token
            // is disposed.
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // This check runs after the wait, so a session that unloads while waiting yields
                // null rather than a card.
                if (!IsSessionLoaded) return null;

                // The capture runs before the dispenser is prepared, so a cancelled or failed
                // capture never opens a dispenser.
                var content = await CreateWebPageContentAsync(capture, cancellationToken);
                using (var dispenser = await Session.PrepareWebPageCardAsync())
                {
                    var card = await dispenser.PayoutAsync(content);
                    return AddCard(card, entranceSpot,
                        entranceSpot == null); // 入り口を新規作成する場合だけ、セッションから変更を開始（スポットのタップは、セッションから編集を開始）
                }
            }
        }

        /// <summary>
        /// Webページカードにコンテンツを適用します。
        /// </summary>
        /// <param name="viewModel">Webページカードビューモデル。</param>
        /// <param name="capture">捕獲器。</param>
        /// <param name="cancellationToken">中止トークン。</param>
        public async Task ApplyCaptureWebPageContentAsync(WebPageCardViewModel viewModel, IWebViewCapture capture, CancellationToken cancellationToken)
        {
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // Nothing checks IsSessionLoaded here, so the content is assigned whatever the
                // session state.
                viewModel.Content = await CreateWebPageContentAsync(capture, cancellationToken);
            }
        }

        /// <summary>
        /// マップカードを作成します。
        /// </summary>
        /// <param name="mapView">マップビュー。</param>
        /// <param name="entranceSpot">入り口のスポット名。</param>
        /// <returns>カードです。</returns>
        public async Task<CardViewModel> CaptureMapAsync(Views.IMapView mapView, string entranceSpot)
        {
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!IsSessionLoaded) return null;

                // The map card is paid out with this window size rather than with any captured
                // content.
                var windowSize = _windowInformationService.GetCurrentWindowSize();

                using (var dispenser = await Session.PrepareMapCardAsync())
                {
                    var card = await dispenser.PayoutAsync(windowSize);
                    return AddCard(card, entranceSpot,
                        entranceSpot == null); // 入り口を新規作成する場合だけ、セッションから変更を開始（スポットのタップは、セッションから編集を開始）
                }
            }
        }

    }
}
