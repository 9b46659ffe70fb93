/*
 * Abstract base for a card whose content type is fixed by the type parameter. It holds an
 * identity, placement, timing and author data, one content object, six optional gadget slots, and
 * links to a previous and next node. Assets and Gadgets are lazy views over that state, so they
 * reflect whatever is set at the time they are enumerated. Subclasses supply ReId, Clone and the
 * layer-factory methods, and can call CopyTo to move the shared state into a new instance.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Services.Sessions;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Models.Cards
{
    /// <summary>
    /// Abstract CARD.
    /// </summary>
    public abstract class Card<TContent> : ICard, INode<ICard>, IAssetHolder where TContent : class, IContent
    {
        // Properties -----------------------------------------------------------------------------

        readonly Guid _id;
        /// <summary>
        /// Gets id.
        /// </summary>
        public Guid Id
        {
            // The id is assigned once by a constructor and cannot change afterwards.
            get { return this._id; }
        }

        public DocumentPageTag DocumentPageTag { get; set; }
        public Point Position { get; set; }
        public UserTag Author { get; set; }

        public double DurationSeconds { get; set; }

        /// <summary>
        /// Each subclass decides this; the DurationSeconds setter here does not consult it, so any
        /// value can still be assigned.
        /// </summary>
        abstract public bool IsDurationFixed { get; }

        IContent ICard.Content
        {
            get { return this.Content; }
            // The cast means a content object of another IContent type throws InvalidCastException
            // here, while null passes through and clears Content.
            set { this.Content = (TContent)value; }
        }
        public TContent Content { get; set; }

        virtual public IEnumerable<AssetFile> Assets
        {
            get
            {
                // When Content is null, only gadget assets are yielded.
                if (this.Content != null)
                {
                    foreach (var asset in this.Content.Assets)
                    {
                        yield return asset;
                    }
                }

                // Gadget assets come after content assets, in the slot order fixed by Gadgets.
                foreach (var gadget in this.Gadgets)
                {
                    foreach (var asset in gadget.Assets)
                    {
                        yield return asset;
                    }
                }
            }
        }

        public TitleGadget TitleGadget { get; set; }
        public DrawnGadget DrawnGadget { get; set; }
        public DrawnGadget AnnotationGadget { get; set; }
        public BgmGadget BgmGadget { get; set; }
        public NarrationGadget NarrationGadget { get; set; }
        public TransitionGadget TransitionGadget { get; set; }

        public IEnumerable<IGadget> Gadgets
        {
            get
            {
                // Slots are visited in a fixed order (Title, Drawn, Annotation, Bgm, Narration,
                // Transition) and empty ones are skipped; with only DrawnGadget and BgmGadget set,
                // the sequence is those two, Drawn first.
                if (this.TitleGadget != null)
                {
                    yield return this.TitleGadget;
                }
                if (this.DrawnGadget != null)
                {
                    yield return this.DrawnGadget;
                }
                if (this.AnnotationGadget != null)
                {
                    yield return this.AnnotationGadget;
                }
                if (this.BgmGadget != null)
                {
                    yield return this.BgmGadget;
                }
                if (this.NarrationGadget != null)
                {
                    yield return this.NarrationGadget;
                }
                if (this.TransitionGadget != null)
                {
                    yield return this.TransitionGadget;
                }
            }
        }

        // ----------------------------------------------------------------------------------------


        /// <summary>
        /// Gets or sets isFolded.
        /// </summary>
        public bool IsFolded { get; set; } = false;

        // ISocket<ICard> -------------------------------------------------------------------------
        /// <summary>
        /// 下流のソケット。
        /// </summary>
        public ISocket<ICard> Next { get; set; }

        // IPlug<ICard> ---------------------------------------------------------------------------
        /// <summary>
        /// 上流のプラグ。
        /// </summary>
        public IPlug<ICard> Prev { get; set; }

        // Constructors ---------------------------------------------------------------------------

        protected Card()
        {
            // Each card built this way gets a fresh random id.
            this._id = Guid.NewGuid();
        }
        /// <summary>
        /// This overload lets a subclass keep an id it already has instead of generating one.
        /// </summary>
        protected Card(Guid id)
        {
            this._id = id;
        }

        // Methods --------------------------------------------------------------------------------

        /// <summary>
        /// 手動で接続状態が変化した際に呼び出される。
        /// </summary>
        public void NotifyGroupConnectionChanged()
        {
        }

        abstract public ICard ReId();

        /// <summary>
        /// コンテンツデータを空にした、同じIDのカードを作成して返します。
        /// </summary>
        /// <returns></returns>
        abstract public ICard Clone();


        /// <summary>
        /// Copies shared state into another card but leaves the target's Id, Next and Prev
        /// untouched, so the copy keeps its own identity and starts unconnected unless the caller
        /// links it.
        /// </summary>
        protected void CopyTo(Card<TContent> card)
        {
            card.Position = this.Position;
            card.DurationSeconds = this.DurationSeconds;
            card.Author = this.Author;
            // Content and gadgets are copied through their own Clone methods, and the
            // null-conditional keeps an empty slot empty. The content clone is cast back to
            // TContent, so a Clone that returns another type throws here.
            card.Content = (TContent)this.Content?.Clone();
            card.TitleGadget = this.TitleGadget?.Clone();
            card.DrawnGadget = this.DrawnGadget?.Clone();
            card.AnnotationGadget = this.AnnotationGadget?.Clone();
            card.BgmGadget = this.BgmGadget?.Clone();
            card.NarrationGadget = this.NarrationGadget?.Clone();
            card.TransitionGadget = this.TransitionGadget?.Clone();
            card.IsFolded = this.IsFolded;
            // Position, Author and DocumentPageTag are assigned directly rather than cloned.
            card.DocumentPageTag = this.DocumentPageTag;

        }

        // PLAYBACK RELATED -----------------------------------------------------------------------

        abstract public Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, 
            ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// Unlike the thumbnail method above, this one takes no annotation or printing flags; the
        /// caller instead passes a layer factory to use in place of the drawn layer.
        /// </summary>
        abstract public Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver,
            ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, 
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// Same inputs as the thumbnail method except the thumbnail size, so the result is not tied
        /// to a thumbnail dimension.
        /// </summary>
        abstract public Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// The video variant takes an annotation flag but no printing flag.
        /// </summary>
        abstract public Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

    }
}
