/*
 * Turns incoming distribute, share and reply notifications into cards on this note session, and
 * hands out media and gadget dispensers prepared by the session. Each notification handler does
 * nothing until the session is loaded. It then raises a pending counter, fetches the document
 * through Session.GetDocumentDataAsync and passes the cards to AddDocumentAsync to be enqueued.
 * The share and reply handlers share one counter, so ShareWillComingSoon covers both kinds of
 * fetch while they run. A failure other than cancellation refreshes a count or badge and is passed
 * to _exceptionHandlingService.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Communications;
using QuataTix.Logic.Models.Communications.Presences;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Notes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Sessions.Dispensers;


namespace QuataTix.Logic.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel : BindableBase
    {
        private async Task AddDistributedDocumentAsync(DocumentNotifiedEventArgs distributeNotifiedEventArgs)
        {
            if (!IsSessionLoaded)
            {
                return;
            }
            // A counter rather than a flag lets fetches overlap: two arrivals take it 0→1→2, and
            // each finally block takes it back down one step whether the add succeeds, is
            // cancelled or throws.
            _distributeWillComingSoonCount++;
            OnPropertyChanged(nameof(DistributeWillComingSoon));
            try
            {
                // The Progress instance has no handler attached, so transfer reports are not
                // observed here; the attachment is always Static for distributed documents.
                var card = await Session.GetDocumentDataAsync(distributeNotifiedEventArgs.Document, distributeNotifiedEventArgs.Publisher, DocumentAttachment.Static, CancellationToken.None, new Progress<AmountOfDataTransferred>());
                // The cards are queued with DistributedCardEntranceSpot as their entrance, and the
                // owner is not added as a writer.
                await AddDocumentAsync(card, addOwnerAsWriter: false, entranceSpot: DistributedCardEntranceSpot, enqueue: true, cancellationToken: CancellationToken.None);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // The unread distributed count is recomputed before the exception is reported, so
                // it reflects a document that failed to arrive.
                UpdateUnreadDistributedCount();
                _exceptionHandlingService.HandleException(ex);
            }
            finally
            {
                _distributeWillComingSoonCount--;
                OnPropertyChanged(nameof(DistributeWillComingSoon));
            }

        }
        private async Task AddSharedDocumentAsync(ShareNotifiedEventArgs shareNotifiedEventArgs)
        {
            if (!IsSessionLoaded)
            {
                return;
            }
            _shareWillComingSoonCount++;
            OnPropertyChanged(nameof(ShareWillComingSoon));
                            
            try
            {
                var card = await Session.GetDocumentDataAsync(shareNotifiedEventArgs.Document, shareNotifiedEventArgs.Publisher, DocumentAttachment.Static, CancellationToken.None, new Progress<AmountOfDataTransferred>());
                // Shared documents enter through the literal "Share" spot, the same spot the reply
                // handler uses.
                await AddDocumentAsync(card, addOwnerAsWriter: false, entranceSpot: "Share", enqueue: true, cancellationToken: CancellationToken.None);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Share and reply failures refresh the timeline badge rather than the distributed
                // count.
                UpdateTimelineBadge();
                _exceptionHandlingService.HandleException(ex);
            }
            finally
            {
                _shareWillComingSoonCount--;
                OnPropertyChanged(nameof(ShareWillComingSoon));
            }
        }
        private async Task AddReceivedDocumentAsync(ReplyNotifiedEventArgs e)
        {
            if (!IsSessionLoaded)
            {
                return;
            }
            // This handler raises the share counter, not a separate one, so replies also show up
            // through ShareWillComingSoon.
            _shareWillComingSoonCount++;
            OnPropertyChanged(nameof(ShareWillComingSoon));
            try
            {
                // Unlike the other two handlers, this one uses the attachment kind carried by the
                // notification.
                var received = await Session.GetDocumentDataAsync(e.Document, e.Publisher, e.Attachment, CancellationToken.None, new Progress<AmountOfDataTransferred>());

                var sender = await Session.RetrieveUserAsync(e.Publisher, CancellationToken.None);
                // If the sender lookup returns null, the cards keep whatever author the fetched
                // data already had.
                if (sender != null)
                {
                    var tag = sender.ToTag();
                    // カード作者情報の更新
                    foreach (var card in received)
                    {
                        // Every card in the reply gets the same sender tag before it is added.
                        card.Author = tag;
                    }
                }
            
                await AddDocumentAsync(received, addOwnerAsWriter: false, entranceSpot: "Share", enqueue: true, cancellationToken: CancellationToken.None);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                UpdateTimelineBadge();
                _exceptionHandlingService.HandleException(ex);
            }
            finally
            {
                _shareWillComingSoonCount--;
                OnPropertyChanged(nameof(ShareWillComingSoon));
            }
        }
        #region ガジェット生成
        /// <summary>
        /// Each getter awaits the matching Session.Prepare call. Unlike the handlers above, none of
        /// them checks IsSessionLoaded.
        /// </summary>
        public async Task<PictureCardDispenser> GetPictureCardDispenserAsync()
        {
            return await Session.PreparePictureCardAsync();
        }
        public async Task<VideoCardDispenser> GetVideoCardDispenserAsync()
        {
            return await Session.PrepareVideoCardAsync();
        }
        public async Task<AudioCardDispenser> GetAudioCardDispenserAsync()
        {
            return await Session.PrepareAudioCardAsync();
        }
        public async Task<DrawnGadgetDispenser> GetDrawnPathGadgetDispenserAsync()
        {
            return await Session.PrepareDrawnGadgetAsync();        
        }
        /// <summary>
        /// Returns the result of the same PrepareDrawnGadgetAsync call as the path variant above.
        /// </summary>
        public async Task<DrawnGadgetDispenser> GetDrawnFreeGadgetDispenserAsync()
        {
            return await Session.PrepareDrawnGadgetAsync();        
        }
        public async Task<NarrationGadgetDispenser> GetNarrationGadgetDispenserAsync()
        {
            return await Session.PrepareNarrationGadgetAsync();        
        }
        #endregion
    }
}
