using System;
using System.IO;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Series.Notes.Flows;
using DravoNia.Series.Notes.Layouts;
using DravoNia.UI;
using DravoNiaDX.Events;
using QuataTix.Logic.ExtensionMethods;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.Lois;
using QuataTix.Logic.Services.Sessions;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Card = DravoNia.Series.Notes.Cards.Card;
using LayoutContent = DravoNia.Series.Notes.Layouts.Content;

namespace QuataTix.Logic.ViewModels.Cards
{
	public sealed partial class NoteSessionViewModel : BindableBase
	{

		#region Creation

        /// <summary>
        /// Create a new title card.
        /// </summary>
        /// <param name="background">Bakcground color.</param>
        /// <param name="foreground">Foreground color.</param>
        /// <param name="entranceSpot">Key of the spot to be passed the entrance of new loi.</param>
        /// <returns>View model of the new title card.</returns>
        public async Task<CardViewModel> CreateTitleCardAsync(SolidColorBrush background, SolidColorBrush foreground, TextAlignment horizontalAlignment, VerticalAlignment verticalAlignment, double fontSize, string entranceSpot = null)
        {
            // The token is taken before waiting so the semaphore it names is the one released when
            // both usings unwind, after the card has been added.
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                // Returns null instead of throwing when no session is loaded, so callers must
                // handle a null view model.
                if (!this.IsSessionLoaded)
                    return null;

                // The window size is read once before preparing the card, so the payout lays out
                // against the size at the time of the call.
                var windowSize = this._windowInformationService.GetCurrentWindowSize();
                using (var dispenser = await this.Session.PrepareTitleCardAsync())
                {
                    var cardInfo = await dispenser.PayoutAsync(background, foreground, horizontalAlignment, verticalAlignment, fontSize, windowSize);
                    // Passing true when no entrance spot was given lets AddCard treat the card as
                    // having no explicit entrance.
                    return this.AddCard(cardInfo, entranceSpot, entranceSpot == null);
                }
            }
        }

        /// <summary>
        /// Create a new web page card.
        /// </summary>
        /// <param name="entranceSpot">Key of the spot to be passed the entrance of new loi.</param>
        /// <returns>View model of the new web page card.</returns>
        public async Task<CardViewModel> CreateWebPageCardAsync(string entranceSpot = null)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!this.IsSessionLoaded)
                    return null;

                var windowSize = this._windowInformationService.GetCurrentWindowSize();
                using (var dispenser = await this.Session.PrepareWebPageCardAsync())
                {
                    var cardInfo = await dispenser.PayoutAsync(onUriResolved: null, declaredWindowSize: windowSize);
                    return this.AddCard(cardInfo, entranceSpot, entranceSpot == null);
                }
            }
        }

        /// <summary>
        /// Create a new web page content.
        /// </summary>
        /// <param name="capture">QuataTix.Logic.View.WebView implementation.</param>
        /// <returns>Content of the new web page card.</returns>
        public async Task<WebPageContent> CreateWebPageContentAsync(Services.Sessions.Dispensers.IWebViewCapture capture, System.Threading.CancellationToken cancellationToken)
        {
            // The three temporary files and both opened streams are registered here so they are
            // disposed together when this block ends, even if the dispenser throws or the token
            // cancels.
            using (var disposables = new AsyncDisposables())
            {
                // Unlike the card methods, this one takes no semaphore token and does not check
                // IsSessionLoaded before using Session.
                var bitmapBytesFile = disposables.Add( await this._semaphoreContext.CreateTemporaryFileAsync() );
                var wholeSnapshotPngFile = disposables.Add(await this._semaphoreContext.CreateTemporaryFileAsync());
                var selectedSnapshotPngFile = disposables.Add(await this._semaphoreContext.CreateTemporaryFileAsync());

                // The dispenser writes into these streams and the bitmap file path, so they must
                // stay open until PayoutAsync completes; the using blocks close the streams first,
                // then the disposables release the files.
                using (var stream = disposables.Add( await wholeSnapshotPngFile.OpenAsync() ))
                using (var streamA = disposables.Add( await selectedSnapshotPngFile.OpenAsync()) )
                using (var dispenser = await this.Session.PrepareWebPageContentDispenserAsync(capture, stream, streamA, bitmapBytesFile.Path, cancellationToken))
                    return await dispenser.PayoutAsync();
            }
        }

		#endregion

	}
}
