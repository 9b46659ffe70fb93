/*
 * Turns a card's document-page layers into the card's own gadgets. It fetches the page's full
 * extension and annotation layer data, simplifies each, and writes the result to DrawnGadget or
 * AnnotationGadget through a session dispenser. Empty results clear the gadget. The page tag is
 * then cleared.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DravoNia.Foundation;
using DravoNiaDX;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.DataExchange
{
    internal static class QuickSendBackUtils
    {
        public static async Task PrepareCardFromDocumentAsync(INoteSession session, ICard card, CancellationToken cancellationToken)
        {
            // Without a page tag there is no page layer to read, so the card is left as it is.
            if (card.DocumentPageTag == null)
            {
                return;
            }

            // Both layers are fetched before either gadget is replaced, so each fetch is given the
            // card's gadget as it was on entry.
            var drawn = await session.TryGetFullsetDrawnLayerDataSetAsync(card.DrawnGadget, card.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, new Progress<AmountOfDataTransferred>());
            var annotation = await session.TryGetFullsetDrawnLayerDataSetAsync(card.AnnotationGadget, card.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, new Progress<AmountOfDataTransferred>());

            // A null result leaves DrawnGadget untouched.
            if (drawn != null)
            {
                var simplified = drawn.Simplify();
                if (simplified.Contents.Any())
                {
                    // Payout builds the gadget at the card content's size, and the dispenser is
                    // committed after it.
                    await Awaitables.Using(async () => await session.PrepareDrawnGadgetAsync()).ProcessAsync(async dispenser =>
                    {
                        card.DrawnGadget = await dispenser.PayoutAsync(card.Content.Size, simplified, cancellationToken);
                        await dispenser.CommitAsync();
                    });
                }
                else
                {
                    // Layer data that simplifies to nothing removes the gadget.
                    card.DrawnGadget = null;
                }
            }

            if (annotation != null)
            {
                var simplified = annotation.Simplify();
                if (simplified.Contents.Any())
                {
                    await Awaitables.Using(async () => await session.PrepareDrawnGadgetAsync()).ProcessAsync(async dispenser =>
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

            // The tag is cleared last. If an earlier await throws, the tag stays set and a later
            // call repeats the work.
            card.DocumentPageTag = null;
        }
    }
}
