/*
 * Provides the web page operations of the note session view model. ShareUriAsync takes the session
 * semaphore, checks that a session is loaded, and asks the session for a web page card sized to
 * the current window before adding it. CreateWebPageContentAsync captures a web view into three
 * temporary PNG files, passes them to a content dispenser and commits, then detaches the files
 * before the outer finally disposes the collection that holds them.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Services.Sessions.Dispensers;
using Prism.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Search;

namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        #region Part of client interactions

        public async Task<CardViewModel> ShareUriAsync(string entranceSpot)
        {
            // The semaphore is awaited before the loaded check, so the check and the card creation
            // run under the same lock.
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                // Callers must handle a null result when no session is loaded.
                if (!this.IsSessionLoaded) return null;

                var size = this._windowInformationService.GetCurrentWindowSize();
                var dispenser = await this.Session.PrepareWebPageCardAsync();
                using (dispenser)
                {
                    var card = await dispenser.PayoutAsync(null, size);
                    // A null entranceSpot sets the third argument to true.
                    return this.AddCard(card, entranceSpot, entranceSpot == null);
                }
            }
        }

        public async Task<WebPageContent> CreateWebPageContentAsync(
            IWebViewCapture capture,
            CancellationToken cancellationToken)
        {
            // The temporary files are gathered here so the finally below disposes this collection
            // on every path, including failures before the detach calls.
            var disposables = new AsyncDisposables();
            try
            {
                var imageFile   = disposables.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));
                var contentFile = disposables.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));
                var faviconFile = disposables.Add(await this.Session.CreateUserTemporaryFileAsync(".png"));

                using (var imageStream   = await imageFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
                using (var contentStream = await contentFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
                using (var faviconStream = await faviconFile.Ref.OpenAsync(FileAccessMode.ReadWrite))
                {
                    // The capture writes the page image, the content image and the favicon, each
                    // encoded as PNG.
                    await capture.CaptureWebPageAsync(
                        imageStream,   BitmapEncoder.PngEncoderId,
                        contentStream, BitmapEncoder.PngEncoderId,
                        faviconStream, BitmapEncoder.PngEncoderId,
                        cancellationToken);

                    // The streams are flushed in parallel before they close, so the dispenser
                    // reads complete files.
                    await Task.WhenAll(
                        imageStream.FlushAsync().AsTask(cancellationToken),
                        contentStream.FlushAsync().AsTask(cancellationToken),
                        faviconStream.FlushAsync().AsTask(cancellationToken));
                }

                var dispenser = await this.Session.PrepareWebPageContentAsync();
                try
                {
                    var content = await dispenser.PayoutAsync(
                        capture.Uri, capture.Title,
                        imageFile.Ref, contentFile.Ref, faviconFile.Ref,
                        cancellationToken);

                    // If PayoutAsync or CommitAsync throws, the detach calls below are skipped.
                    await dispenser.CommitAsync();

                    imageFile.Detach();
                    contentFile.Detach();
                    faviconFile.Detach();
                    return (content);
                }
                finally
                {
                    // The dispenser is disposed whether or not the commit ran.
                    await dispenser.DisposeAsync();
                }
            }
            finally
            {
                await disposables.DisposeAsync();
            }
        }

        #endregion
    }
}
