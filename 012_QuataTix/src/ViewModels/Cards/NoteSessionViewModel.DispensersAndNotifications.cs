/*
 * This part of the note session view model passes card and drawn-gadget preparation requests
 * through to the Session and returns the dispensers it produces, and creates temporary ".jpg"
 * files for pictures. It also handles share and reply notifications. Once the session is loaded,
 * each handler raises a pending-share counter, fetches the document's clips from the publisher and
 * appends them to the note. Replies also stamp each incoming clip with the publisher's author tag.
 * The counter is lowered in a finally block, so ShareWillComingSoon listeners are notified again
 * even on failure or cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Core;
using Windows.Globalization;
using DravoNia.Foundation;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Devices.Geolocation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media;
using Windows.Graphics.Display;
using QuataTix.Models.Remote;
using QuataTix.Models.Cards.Metadata;

namespace QuataTix.ViewModels.Cards
{
    public partial class NoteSessionViewModel
    {
        async Task<PictureCardDispenser> PreparePictureCardAsync()
        {
            return await Session.PreparePictureCardAsync();
        }

        async Task<VideoCardDispenser> PrepareVideoCardAsync()
        {
            return await Session.PrepareVideoCardAsync();
        }

        /// <summary>
        /// The quick variant calls the same Session method as PreparePictureCardAsync, so both
        /// return a dispenser prepared the same way.
        /// </summary>
        async Task<PictureCardDispenser> PrepareQuickPictureCardAsync()
        {
            return await Session.PreparePictureCardAsync();
        }

        async Task<VideoCardDispenser> PrepareQuickVideoCardAsync()
        {
            return await Session.PrepareVideoCardAsync();
        }

        async Task<AudioCardDispenser> PrepareAudioCardAsync()
        {
            return await Session.PrepareAudioCardAsync();
        }

        async Task<TemporaryFile> CreatePictureTemporaryFileAsync()
        {
            return await this.CreateUserTemporaryFileAsync(".jpg");
        }

        async Task<DrawnGadgetDispenser> PrepareDrawnGadgetAsync()
        {
            return await Session.PrepareDrawnGadgetAsync();
        }

        async Task<DrawnGadgetDispenser> PrepareQuickDrawnGadgetAsync()
        {
            return await Session.PrepareDrawnGadgetAsync();
        }

        /// <summary>
        /// Because this handler is async void, no exception can reach the caller. Cancellation is
        /// swallowed silently, and any other error refreshes the timeline badge and is passed to
        /// the exception handling service.
        /// </summary>
        async void OnShareNotified(ShareNotifiedEventArgs shareNotifiedEventArgs)
        {
            if (!IsSessionLoaded)
                return;
            // The increment happens before the first await and the decrement in finally, so
            // overlapping notifications stay balanced: two in flight bring the count to 2, and it
            // returns to 0 once both finish.
            this._shareWillComingSoonCount++;
            this.OnPropertyChanged("ShareWillComingSoon");
            try
            {
                // Shares always request the Static attachment, while replies use the attachment
                // carried by their event args.
                var incomingClips = await this.Session.GetDocumentDataAsync(shareNotifiedEventArgs.Document, shareNotifiedEventArgs.Publisher, DocumentAttachment.Static, CancellationToken.None, new Progress<DravoNia.Foundation.AmountOfDataTransferred>());
                await this.AppendClipAsync(incomingClips, false, true, "Share", CancellationToken.None);
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                this.UpdateTimelineBadge();
                this._exceptionHandlingService.HandleException(e);
            }
            finally
            {
                this._shareWillComingSoonCount--;
                this.OnPropertyChanged("ShareWillComingSoon");
            }
        }

        async void OnReplyNotified(ReplyNotifiedEventArgs e)
        {
            if (!IsSessionLoaded)
                return;
            this._shareWillComingSoonCount++;
            this.OnPropertyChanged("ShareWillComingSoon");
            try
            {
                var incomingClips = await this.Session.GetDocumentDataAsync(e.Document, e.Publisher, e.Attachment, CancellationToken.None, new Progress<DravoNia.Foundation.AmountOfDataTransferred>());
                var publisher = await this.Session.RetrieveUserAsync(e.Publisher, CancellationToken.None);
                // When the publisher cannot be retrieved, the clips keep whatever author they
                // arrived with.
                if (publisher != null)
                {
                    var publisherAuthor = publisher.ToTag();
                    foreach (var clip in incomingClips)
                        clip.Author = publisherAuthor;
                }
                // Replies are appended with the same "Share" label that shares use.
                await this.AppendClipAsync(incomingClips, false, true, "Share", CancellationToken.None);
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                this.UpdateTimelineBadge();
                this._exceptionHandlingService.HandleException(ex);
            }
            finally
            {
                this._shareWillComingSoonCount--;
                this.OnPropertyChanged("ShareWillComingSoon");
            }
        }
    }
}
