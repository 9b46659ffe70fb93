/*
 * Models a card with typed content, optional gadgets in six fixed slots, placement, author,
 * duration and connector/socket links to other cards. Assets gathers files from the content first
 * and then from each present gadget, in the order Gadgets yields them. Subclasses supply Clone and
 * ReId and can use CopyTo to fill a new instance. CopyTo clones the content and gadgets but
 * assigns the other values directly. Id is fixed when the card is constructed, and CopyTo leaves
 * Connector and Socket unset.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Documents;
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;
using Windows.Foundation;

namespace QuataTix.Models.Cards
{
	public abstract class Card<TContent> : ICard, INode<ICard>, IAssetHolder
		where TContent : class, IContent
	{
		/// <summary>
		/// Readonly and set only by a constructor, so CopyTo cannot carry it over; a copy keeps
		/// whatever id its own constructor gave it.
		/// </summary>
		private readonly Guid _id;
		public Guid Id { get { return _id; } }
		public abstract bool IsDurationFixed { get; }
		public DocumentPageTag DocumentPageTag { get; set; }
		public Point Position { get; set; }
		public UserTag Author { get; set; }
		public double DurationSeconds { get; set; }
		// わりと無理矢理キャストしている…。
		IContent ICard.Content { get { return Content; } set { Content = (TContent)value; } }
		/// <summary>
		/// The explicit ICard.Content implementation reads and writes this same value, casting to
		/// TContent on assignment.
		/// </summary>
		public TContent Content { get; set; }
		public virtual IEnumerable<AssetFile> Assets
		{
			get
			{
				// Lazy: nothing is read until enumeration, and a null Content is skipped instead
				// of dereferenced.
				if (Content != null) foreach (var item in Content.Assets) yield return item;
				foreach (var gadget in Gadgets) foreach (var item in gadget.Assets) yield return item;
			}
		}
		public TitleGadget TitleGadget { get; set; }
		public DrawnGadget DrawnGadget { get; set; }
		public DrawnGadget AnnotationGadget { get; set; }
		public BgmGadget BgmGadget { get; set; }
		public NarrationGadget NarrationGadget { get; set; }
		public TransitionGadget TransitionGadget { get; set; }
		/// <summary>
		/// Yields only the non-null slots in a fixed order. For example, with just TitleGadget and
		/// BgmGadget set, it yields two items: Title first, then Bgm. DrawnGadget and
		/// AnnotationGadget share a type but are separate slots.
		/// </summary>
		public IEnumerable<IGadget> Gadgets
		{
			get
			{
				if (TitleGadget != null) yield return TitleGadget;
				if (DrawnGadget != null) yield return DrawnGadget;
				if (AnnotationGadget != null) yield return AnnotationGadget;
				if (BgmGadget != null) yield return BgmGadget;
				if (NarrationGadget != null) yield return NarrationGadget;
				if (TransitionGadget != null) yield return TransitionGadget;
			}
		}
		public bool IsFolded { get; set; }
		public IConnector<ICard> Connector { get; set; }
		public ISocket<ICard> Socket { get; set; }

		/// <summary>
		/// Gives a fresh card a new random id; the other overload keeps an existing id.
		/// </summary>
		protected Card() { _id = Guid.NewGuid(); }
		protected Card(Guid id) { _id = id; }
		public void NotifyGroupConnectionChanged()
		{
		}
		public abstract ICard ReId();
		public abstract ICard Clone();
		/// <summary>
		/// Clones content and every gadget slot so the target shares none of them with this card,
		/// while Position, Author, DocumentPageTag and the other plain values are assigned
		/// directly.
		/// </summary>
		protected void CopyTo(Card<TContent> card)
		{
			card.Position         = Position;
			card.DurationSeconds  = DurationSeconds;
			card.Author           = Author;
			// The clone is cast back to TContent, so Content.Clone must return an instance of the
			// same content type.
			card.Content          = Content == null ? null : (TContent)Content.Clone();
			card.TitleGadget      = TitleGadget == null ? null : TitleGadget.Clone();
			card.DrawnGadget      = DrawnGadget == null ? null : DrawnGadget.Clone();
			card.AnnotationGadget = AnnotationGadget == null ? null : AnnotationGadget.Clone();
			card.BgmGadget        = BgmGadget == null ? null : BgmGadget.Clone();
			card.NarrationGadget  = NarrationGadget == null ? null : NarrationGadget.Clone();
			card.TransitionGadget = TransitionGadget == null ? null : TransitionGadget.Clone();
			card.IsFolded         = IsFolded;
			card.DocumentPageTag  = DocumentPageTag;
		}

		public abstract Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
		public abstract Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
		public abstract Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
		public abstract Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
	}
}
