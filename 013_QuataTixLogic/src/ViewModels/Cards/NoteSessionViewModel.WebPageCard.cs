/*
 * Adds a web-page card to the loaded session, or refreshes the content of an existing web-page
 * card view model, both from an IWebViewCapture. Each path takes a token from _semaphoreContext
 * and awaits its semaphore, so it does not overlap other work guarded by the same context. The add
 * path builds content, gets a dispenser from the session, pays out a card and adds it; the prepare
 * path only replaces viewModel.Content.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Extensions;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Sessions.Dispensers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel
    {
        private async Task<CardViewModel> AddWebPageCardCoreAsync(IWebViewCapture capture, string entranceSpot, CancellationToken cancellationToken)
        {
            using (var semaphoreToken = this._semaphoreContext.GetToken())
            {
                // The wait observes cancellationToken, and disposing its result releases the
                // semaphore before the token itself is disposed.
                using (await DravoNia.Foundation.ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken))
                {
                    // Returns null with no capture or session work when no session is loaded, so
                    // callers must accept a null result.
                    if (this.IsSessionLoaded == false) { return null; }

                    //キャプチャCardと同じようにWeb情報をCardに記録する
                    var webPageContent = await this.CreateWebPageContentAsync(capture, cancellationToken);

                    //Cardビルダー
                    WebPageCardDispenser builder = (await this.Session.PrepareWebPageCardAsync());

                    using (builder)
                    {
                        var card = await builder.PayoutAsync(webPageContent);
                        // The third argument is true exactly when no entranceSpot was given.
                        return this.AddCard(card, entranceSpot, (entranceSpot == null));
                    }
                }
            }
        }

        public async Task PrepareWebPageCardCoreAsync(WebPageCardViewModel viewModel, IWebViewCapture capture, CancellationToken cancellationToken)
        {
            using (var semaphoreToken = this._semaphoreContext.GetToken())
            {
                using (await DravoNia.Foundation.ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken))
                {
                    // Unlike the add path, this does not check IsSessionLoaded before using the
                    // session.
                    viewModel.Content = await this.CreateWebPageContentAsync(capture, cancellationToken);
                }
            }
        }
    }
}
