/*
 * Keeps an ordered list of cards together with an index from card Id to card, and every insert,
 * replace, remove and clear updates both. Cards form series: a top card has a null Socket, and
 * each card's Connector leads to the next. ReIds and Clone follow these chains to build a new clip
 * of new cards, linked again and added series by series. The same walk from each top card lists
 * annotation gadgets and renders one small JPEG thumbnail per card, grouped by series. From loads
 * given cards into a clip, clones it and sets the author on every copy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Thumbnails;
using QuataTix.Services.Remote;
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;

namespace QuataTix.Models.Cards
{
    public sealed class CardClip : Collection<ICard>
    {
        /// <summary>
        /// Dictionary.Add throws on a duplicate Id, so a clip can never hold two cards with the
        /// same Id.
        /// </summary>
        private readonly IDictionary<Guid, ICard> _index = new Dictionary<Guid, ICard>();

        public ICard this[Guid key]
        {
            // Throws KeyNotFoundException when no card in the clip has this Id.
            get { return _index[key]; }
        }

        protected override void ClearItems()
        {
            _index.Clear();
            base.ClearItems();
        }

        protected override void InsertItem(int index, ICard item)
        {
            // The index is updated first, so a duplicate Id throws before the list changes and the
            // two stay in step.
            _index.Add(item.Id, item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, ICard item)
        {
            var originItem = this[index];
            // The old Id is removed before the new one is added, so replacing a card with one that
            // has the same Id does not throw.
            _index.Remove(originItem.Id);
            _index.Add(item.Id, item);
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            _index.Remove(item.Id);
            base.RemoveItem(index);
        }

        public bool ContainsKey(Guid key)
        {
            return _index.ContainsKey(key);
        }

        public CardClip ReIds()
        {
            var clone = new CardClip();

            // A null Socket means no link comes into the card, so each match starts one series.
            var topCards = this.Where(entry => entry.Socket == null);
            foreach (var topCard in topCards)
            {
                var newTopCard = topCard.ReId();
                var origCard = topCard;
                var nowTopCard = newTopCard;
                while (origCard.Connector != null)
                {
                    // Each step makes a new card from the next original card, links it to the
                    // previous new card through a new Connection that keeps the AsDifferentGroup
                    // flag, and sets that Connection as both the Connector and the Socket.
                    var nextCard = origCard.Connector.Destination.ReId();

                    var newConnection = new Connection<ICard>(nowTopCard, nextCard, origCard.Connector.AsDifferentGroup);
                    nowTopCard.Connector = newConnection;
                    nextCard.Socket = newConnection;

                    // The walk moves along the original chain, not the new one, and stops at the
                    // first original card with no Connector.
                    origCard = origCard.Connector.Destination;
                    nowTopCard = nextCard;
                }

                // Adding goes through InsertItem, so the rebuilt series lands in chain order and a
                // repeated Id throws.
                foreach (var item in newTopCard.EnumerateUntilEndOfSeries())
                {
                    clone.Add(item);
                }
            }

            return clone;
        }

        /// <summary>
        /// Uses the same chain rebuild as ReIds but calls Clone on each card; From is its caller
        /// here.
        /// </summary>
        private CardClip Clone()
        {
            var clone = new CardClip();

            var topCards = this.Where(entry => entry.Socket == null);
            foreach (var topCard in topCards)
            {
                var newTopCard = topCard.Clone();
                var origCard = topCard;
                var nowTopCard = newTopCard;
                while (origCard.Connector != null)
                {
                    var nextCard = origCard.Connector.Destination.Clone();

                    var newConnection = new Connection<ICard>(nowTopCard, nextCard, origCard.Connector.AsDifferentGroup);
                    nowTopCard.Connector = newConnection;
                    nextCard.Socket = newConnection;

                    origCard = origCard.Connector.Destination;
                    nowTopCard = nextCard;
                }

                foreach (var item in newTopCard.EnumerateUntilEndOfSeries())
                {
                    clone.Add(item);
                }
            }

            return clone;
        }

        public List<List<DrawnGadget>> ListAnnotationGadgets()
        {
            var gadgets = new List<List<DrawnGadget>>();
            // An empty clip returns an empty outer list.
            if (Count <= 0) return gadgets;

            // For each top card (card series), traverse all series and enum all annotation gadgets.

            var topCards = this.Where(entry => entry.Socket == null);
            // Gives one inner list per series, with the gadgets in chain order from the top card.
            gadgets.AddRange(topCards.Select(top => top.EnumerateUntilEndOfSeries().Select(card => card.AnnotationGadget).ToList()));

            return gadgets;
        }

        public async Task<List<List<IStorageFile>>> GetStandaloneThumbnailFilesAsync(
            IResourceLoader resourceLoader,
            IUserTemporaryFileFactory userTemporaryFileFactory,
            IResourceResolver resourceResolver,
            AsyncDisposables disposables,
            bool withAnnotations, CancellationToken cancellationToken)
        {
            var thumbnailFiles = new List<List<IStorageFile>>();
            if (Count <= 0) return thumbnailFiles;

            // For each top card (card series), traverse all series and create thumbnails files.

            var topCards = this.Where(entry => entry.Socket == null);
            var thumbnailArea = ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Small);
            foreach (var topCard in topCards)
            {
                var thumbnails = new List<IStorageFile>();
                foreach (var card in topCard.EnumerateUntilEndOfSeries())
                {
                    var thumbnailSize = Math2D.ToPixelSize(
                        Math2D.FitWithinArea(thumbnailArea, card.Content.Size));

                    // A new renderer is made and disposed for each card, sized to that card's
                    // fitted thumbnail.
                    using var renderer = new DXImageRenderer(thumbnailSize.Width, thumbnailSize.Height);

                    var rendererResources = renderer.TakeResources();
                    IEnumerable<IDXLayerFactory> layerFactories;
                    try
                    {
                        // Only ServerResourceMissingException is caught, and the card then gets
                        // one plain color layer; any other error ends the whole call.
                        layerFactories = await (card
                            .GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver,
                                ThumbnailSize.Small, withAnnotations, false, cancellationToken,
                                new Progress<AmountOfDataTransferred>()));
                    }
                    catch (ServerResourceMissingException)
                    {
                        // Draw colored thumbnail due to invalid card thumbnail.
                        layerFactories = Enumerable.Repeat(new DXColorLayerFactory(
                            new Size(thumbnailSize.Width, thumbnailSize.Height),
                            ThumbnailSpecifications.InvalidCardBackgroundColor), 1);
                    }
                    foreach (var layerFactory in layerFactories)
                    {
                        var layerResource = await layerFactory.CreateLayerAsync(rendererResources, card.Content.Size,
                            new Size(renderer.Width, renderer.Height)
                        );
                        renderer.AddLayer(layerResource);
                    }

                    // Digest a image file for this card.
                    var temporaryFile = await userTemporaryFileFactory.CreateUserTemporaryFileAsync(".jpg", cancellationToken);
                    // The temporary file is wrapped so that it is disposed unless it was detached
                    // first.
                    var disposableTemporaryFile = AsyncDetachable.Attach(temporaryFile);
                    ExceptionDispatchInfo transferredException = null;
                    try
                    {
                        using (var file = await disposableTemporaryFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite))
                        {
                            await renderer.RenderToStreamAsync(DXImageContainerFormats.Jpeg, file);
                            await file.FlushAsync();
                        }
                        // Only after the image has been written and flushed is the file handed to
                        // the caller's disposables, which then own it.
                        var disposableFile = disposables.Add(disposableTemporaryFile.Detach());

                        thumbnails.Add(disposableFile.Ref);
                    }
                    catch (Exception ex)
                    {
                        // The exception is kept rather than thrown here, so the temporary file is
                        // still disposed first.
                        transferredException = ExceptionDispatchInfo.Capture(ex);
                    }
                    await disposableTemporaryFile.DisposeAsync();
                    // Rethrows with the original stack trace once the temporary file has been
                    // disposed.
                    transferredException?.Throw();
                }
                // Each series adds one inner list, in the same order as the top cards.
                thumbnailFiles.Add(thumbnails);
            }

            return thumbnailFiles;
        }

        public static CardClip From(IEnumerable<ICard> cards, UserTag author)
        {
            var cardList = cards as IList<ICard> ?? cards.ToList();

            var cardClip = new CardClip();
            foreach (var card in cardList)
            {
                // Adding the cards first lets Clone find the top cards through their Socket links;
                // a repeated Id throws here.
                cardClip.Add(card);
            }

            // Clone starts only from input cards with a null Socket and follows their Connector
            // links, so a connected card is copied even if it was not in the input, and a card
            // whose top card was not passed in is left out.
            var copiedClip = cardClip.Clone();
            foreach (var item in copiedClip)
            {
                // Author isn't replicated at Clone().
                item.Author = author;
            }

            return copiedClip;
        }
    }
}
