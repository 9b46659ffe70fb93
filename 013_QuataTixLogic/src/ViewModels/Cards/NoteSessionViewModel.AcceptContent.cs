/*
 * Turns a card's pending drawn content, annotations and narration recordings into committed
 * gadgets through session dispensers. Each method prepares a dispenser, pays out a gadget from the
 * captured data, commits it, and only then stores the result on the card or view model. The
 * drawing, narration and batch-stroke paths first wait on a semaphore from the shared semaphore
 * context, so they run one at a time against each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Windows.UI.Xaml;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.Foundation;
using DravoNiaDX;

using Microsoft.Practices.Prism.PubSubEvents;

using QuataTix.Logic;
using QuataTix.Logic.Utility;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Sessions.Dispensers;

using StorageFile = Windows.Storage.StorageFile;

namespace QuataTix.Logic.ViewModels.Cards
{
	public sealed partial class NoteSessionViewModel : BindableBase
	{
		/// <summary>
		/// Converts layer data tied to a document page into standalone gadgets, then detaches the
		/// card from that page.
		/// </summary>
		async Task AcceptAnnotationAsync(ICard card, System.Threading.CancellationToken cancellationToken)
		{
			// Cards without a page tag have nothing to convert, so this method leaves them
			// unchanged.
			if (null != card.DocumentPageTag)
			{
				// Both layers are fetched before either gadget is replaced, because each fetch
				// reads the current gadget for its layer.
				var contentDataSet = await Session.TryGetFullsetDrawnLayerDataSetAsync(card.DrawnGadget, card.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, new Progress<AmountOfDataTransferred>());
				var annotationDataSet = await Session.TryGetFullsetDrawnLayerDataSetAsync(card.AnnotationGadget, card.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, new Progress<AmountOfDataTransferred>());
				// A null data set leaves the existing drawn gadget untouched, while a non-null but
				// empty one clears it below.
				if (null != contentDataSet)
				{
					// Simplify may leave no contents; for example, a layer whose strokes all drop
					// out ends with DrawnGadget set to null instead of an empty gadget.
					var simplified = contentDataSet.Simplify();
					if (simplified.Contents.Any())
						await Awaitables.Using(() => PrepareExtensionLayerDispenserAsync()).ProcessAsync(async dispenser =>
						{
							card.DrawnGadget = await dispenser.PayoutAsync(card.Content.Size, simplified, cancellationToken);
							await dispenser.CommitAsync();
						});
					else
						card.DrawnGadget = null;
				}
				// The annotation layer follows the same rules as the extension layer, using its
				// own dispenser.
				if (null != annotationDataSet)
				{
					var simplified = annotationDataSet.Simplify();
					if (simplified.Contents.Any())
						await Awaitables.Using(() => PrepareAnnotationLayerDispenserAsync()).ProcessAsync(async dispenser =>
						{
							card.AnnotationGadget = await dispenser.PayoutAsync(card.Content.Size, simplified, cancellationToken);
							await dispenser.CommitAsync();
						});
					else
						card.AnnotationGadget = null;
				}
				// Clearing the tag only after both layers are handled makes a second call exit at
				// the null check.
				card.DocumentPageTag = null;
			}
		}
		/// <summary>
		/// Saves one card's background strokes as a new drawn gadget, but only when something has
		/// changed since the last save.
		/// </summary>
		async Task AcceptDrawingAsync(CardViewModel cardViewModel, System.Threading.CancellationToken cancellationToken)
		{
			using (var semaphoreToken = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken))
			{
				// Skips cards that are not drawing, have no loaded presenter, or have no unsaved
				// background strokes.
				if (cardViewModel.IsContentDrawing && null != cardViewModel.Presenter && cardViewModel.Presenter.IsLoaded && cardViewModel.Presenter.IsDrawnDirty(DXDrawTarget.Background))
				{
					// Flushing before SaveDrawnData makes sure strokes still pending in the
					// presenter end up in the saved data set.
					await cardViewModel.Presenter.FlushAsync(DXDrawTarget.Background);
					IInkObjectDataSet presentationInkObjectDataSet = cardViewModel.Presenter.SaveDrawnData(DXDrawTarget.Background);
					{
						var dispenser = await Session.PrepareDrawnGadgetAsync();
						try
						{
							cardViewModel.ContentDrawnGadget = await dispenser.PayoutAsync(cardViewModel.ContentSize, presentationInkObjectDataSet, cancellationToken);
							await dispenser.CommitAsync();
							// The dirty flag is cleared only after the commit, so strokes whose
							// payout or commit throws stay dirty for the next save.
							cardViewModel.Presenter.ClearDrawnDirty(DXDrawTarget.Background);
						}
						finally
						{
							// The dispenser is disposed even when payout or commit throws.
							await dispenser.DisposeAsync();
						}
					}
				}
			}
		}
		/// <summary>
		/// Stores a recorded audio file as a narration gadget sized by the view model's seconds
		/// value.
		/// </summary>
		async Task AcceptNarrationAsync(CardViewModel viewModel, StorageFile file, System.Threading.CancellationToken cancellationToken)
		{
			using (var semaphoreToken = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken))
			{
				await Awaitables.Using(() => PrepareNarrationDispenserAsync()).ProcessAsync(async dispenser =>
				{
					var narrationGadget = await dispenser.PayoutAsync(viewModel.InSeconds, file, cancellationToken);
					await dispenser.CommitAsync();
					// The gadget reaches the view model only after the commit succeeds.
					viewModel.SubmitNarrationRecording(narrationGadget);
				});
			}
		}
		/// <summary>
		/// Saves drawings for a batch of cards while holding the semaphore once for the whole batch
		/// rather than once per card.
		/// </summary>
		async Task AcceptStrokeCardAsync(List<CardViewModel> viewModels, System.Threading.CancellationToken cancellationToken)
		{
			using (var semaphoreToken = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken))
			{
				await viewModels.ParallelForEachAsync(async viewModel =>
				{
					// Applies the same dirty and loaded checks as AcceptDrawingAsync to each card
					// independently, so one clean card does not stop the others.
					if (viewModel.IsContentDrawing && null != viewModel.Presenter && viewModel.Presenter.IsLoaded && viewModel.Presenter.IsDrawnDirty(DXDrawTarget.Background))
					{
						await viewModel.Presenter.FlushAsync(DXDrawTarget.Background);
						IInkObjectDataSet presentationInkObjectDataSet = viewModel.Presenter.SaveDrawnData(DXDrawTarget.Background);
						{
							var dispenser = await Session.PrepareDrawnGadgetAsync();
							try
							{
								viewModel.ContentDrawnGadget = await dispenser.PayoutAsync(viewModel.ContentSize, presentationInkObjectDataSet, cancellationToken);
								await dispenser.CommitAsync();
								viewModel.Presenter.ClearDrawnDirty(DXDrawTarget.Background);
							}
							finally
							{
								await dispenser.DisposeAsync();
							}
						}
					}
				}, int.MaxValue);
			}
		}
	}
}
