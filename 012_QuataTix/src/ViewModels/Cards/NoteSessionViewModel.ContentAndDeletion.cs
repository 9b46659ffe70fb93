/*
 * Turns card ink and narration into session gadgets and detaches cards from the session. Each
 * gadget write goes through a dispenser: it is prepared, PayoutAsync builds the gadget from the
 * source data, and CommitAsync finalizes it before the result is assigned or handed on.
 * FlushContentAsync, InjectNarrationAsync, DeleteManyAsync and DeleteAsync first take a token from
 * the shared semaphore context and wait on its semaphore, so they are serialized against one
 * another. PrepareDrawnDataAsync takes no such lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Unity;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI.DX;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Documents;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel
    {
        /// <summary>
        /// Converts a card's page-tagged drawn and annotation layer data into gadgets, then drops
        /// the tag. A card whose DocumentPageTag is null is left unchanged.
        /// </summary>
        public async Task PrepareDrawnDataAsync(
            ICard card,
            CancellationToken cancellationToken)
        {
            if (card.DocumentPageTag != null)
            {
                // Both layers are fetched before either gadget is replaced. Each call gets a new
                // Progress with no handler, so transfer reports are not observed.
                var drawnDataSet = await this.Session.TryGetFullsetDrawnLayerDataSetAsync(card.DrawnGadget, card.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, new Progress<AmountOfDataTransferred>());
                var annotationDataSet = await this.Session.TryGetFullsetDrawnLayerDataSetAsync(card.AnnotationGadget, card.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, new Progress<AmountOfDataTransferred>());

                // A null data set keeps the existing gadget, while a set that simplifies to no
                // contents clears the gadget to null.
                if (drawnDataSet != null)
                {
                    var simplified = drawnDataSet.Simplify();
                    if (simplified.Contents.Any())
                    {
                        await Awaitables.Using(() => this.PrepareDrawnGadgetAsync()).ProcessAsync(async (dispenser) =>
                        {
                            // The new gadget is sized to the card's content size.
                            card.DrawnGadget = await dispenser.PayoutAsync(card.Content.Size, simplified, cancellationToken);
                            await dispenser.CommitAsync();
                        });
                    }
                    else
                    {
                        card.DrawnGadget = null;
                    }
                }
                if (annotationDataSet != null)
                {
                    var simplified = annotationDataSet.Simplify();
                    if (simplified.Contents.Any())
                    {
                        await Awaitables.Using(() => this.PrepareDrawnGadgetAsync()).ProcessAsync(async (dispenser) =>
                        {
                            card.AnnotationGadget = await dispenser.PayoutAsync(card.Content.Size, simplified, cancellationToken);
                            await dispenser.CommitAsync();
                        });
                    }
                    else
                    {
                        card.AnnotationGadget = null;
                    }
                }
                // The tag is cleared even when both data sets were null, so a later call skips
                // this card and does not fetch again.
                card.DocumentPageTag = null;
            }
        }


        public async Task FlushContentAsync(
            CardViewModel cardViewModel,
            CancellationToken cancellationToken)
        {
            using (var token = this._semaphoreContext.GetToken())
            {
                // Waiting honours the cancellation token; the using block releases the semaphore
                // when the flush ends or throws.
                using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
                {
                    // Flushing happens only while content drawing is active, the presenter is
                    // loaded and content ink is dirty; in any other case the method returns
                    // without work.
                    if (cardViewModel.IsContentDrawing &&
                        cardViewModel.Presenter != null &&
                        cardViewModel.Presenter.IsLoaded &&
                        cardViewModel.Presenter.IsDrawnDirty(DXDrawTarget.Content))
                    {
                        // payout
                        await cardViewModel.Presenter.FlushAsync(DXDrawTarget.Content);
                        // The snapshot is taken after FlushAsync, so strokes still pending in the
                        // presenter are included in the saved data.
                        var inkObjectContentDataSet = cardViewModel.Presenter.SaveDrawnData(DXDrawTarget.Content);
                        var dispenser = await this.Session.PrepareDrawnGadgetAsync();
                        // The failure is held rather than left to propagate, so the dispenser is
                        // disposed on both the success and failure paths before the error is
                        // raised again.
                        Exception exception = null;
                        try
                        {
                            cardViewModel.ContentDrawnGadget = await dispenser.PayoutAsync(cardViewModel.ContentSize, inkObjectContentDataSet, cancellationToken);
                            await dispenser.CommitAsync();
                            // The dirty flag is cleared only after the commit, so ink whose payout
                            // or commit throws stays flagged for the next flush.
                            cardViewModel.Presenter.ClearDrawnDirty(DXDrawTarget.Content);
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                        await dispenser.DisposeAsync();
                        if (exception != null)
                        {
                            // Rethrowing through ExceptionDispatchInfo keeps the original stack
                            // trace instead of starting a new one here.
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds a narration gadget from an audio file, using the card's duration, volume and mute
        /// state. The gadget reaches the view model only after the commit has completed.
        /// </summary>
        public async Task InjectNarrationAsync(CardViewModel viewModel, StorageFile file, CancellationToken cancellationToken)
        {
            using (var token = this._semaphoreContext.GetToken())
            {
                using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
                {
                    await Awaitables.Using(() => this.PrepareNarrationGadgetAsync()).ProcessAsync(async (dispenser) =>
                    {
                        var narration = await dispenser.PayoutAsync(viewModel.InSeconds, viewModel.NarrationVolume, viewModel.IsNarrationMuted, file, cancellationToken);
                        await dispenser.CommitAsync();

                        viewModel.SubmitNarrationRecording(narration);
                    });
                }
            }
        }

        /// <summary>
        /// Takes no cancellation token, so the wait for the semaphore cannot be abandoned.
        /// IsDataLoading stays true for the whole removal and is reset in the finally block even if
        /// a step throws.
        /// </summary>
        public async Task DeleteManyAsync(List<CardViewModel> viewModels)
        {
            using (var token = this._semaphoreContext.GetToken())
            {
                using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
                {
                    this.IsDataLoading = true;
                    try
                    {
                        foreach (var viewModel in viewModels)
                        {
                            // Every card is disconnected before any card is removed from Data.
                            viewModel.GetOutOfConnection(true);
                        }
                        foreach (var viewModel in viewModels)
                        {
                            this.Data.Remove(viewModel);
                        }
                    }
                    finally
                    {
                        this.IsDataLoading = false;
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects one card but leaves it in Data, and returns the same instance to the caller.
        /// When clearEditing is true, EditingCard is cleared no matter which card is being deleted.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2202:IDisposableオブジェクトを複数回破棄しないようにします。")]
        public async Task<CardViewModel> DeleteAsync(
            CardViewModel card,
            bool clearEditing)
        {
            using (var token = this._semaphoreContext.GetToken())
            {
                using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
                {
                    if (clearEditing == true)
                    {
                        this.EditingCard = null;
                    }
                    card.GetOutOfConnection(true);


                    return card;
                }
            }
        }
    }
}
