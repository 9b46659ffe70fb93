/*
 * Builds the view-model that matches a card's runtime type and gives every view-model it builds
 * the one container passed in at construction. It also defines a small event-args type that
 * carries a draw target. Create tests the card against eight card types in a fixed order, and the
 * first match decides the view-model. Each private helper only calls the matching view-model
 * constructor.
 */
using System;
using QuataTix.Models.Cards;

namespace QuataTix.ViewModels.Cards
{
	/// <summary>
	/// Immutable holder for a draw target, which is set once in the constructor and exposed
	/// read-only.
	/// </summary>
	public sealed class DrawnChangedEventArgs
	{
		public DrawnChangedEventArgs(DravoNia.UI.DX.DXDrawTarget target)
		{
			this.Target = target;
		}

		public DravoNia.UI.DX.DXDrawTarget Target { get; }
	}

	public sealed class CardViewModelFactory
	{
		/// <summary>
		/// Shared by every view-model this factory creates; it is stored as given, with no null
		/// check.
		/// </summary>
		private readonly ICardContainer _container;
		public CardViewModelFactory(ICardContainer container)
		{
			_container = container;
		}

		public CardViewModel Create(ICard card)
		{
			// The first type that matches wins, so a card that is an instance of two listed types
			// gets the earlier view-model.
			if (card as PictureCard != null) return CreatePicture((PictureCard)card, _container);
			if (card as VideoCard != null) return CreateVideo((VideoCard)card, _container);
			if (card as PdfPageCard != null) return CreatePdfPage((PdfPageCard)card, _container);
			if (card as WebPageCard != null) return CreateWebPage((WebPageCard)card, _container);
			if (card as MapCard != null) return CreateMap((MapCard)card, _container);
			if (card as TitleCard != null) return CreateTitle((TitleCard)card, _container);
			if (card as DrawnCard != null) return CreateDrawn((DrawnCard)card, _container);
			if (card as AudioCard != null) return CreateAudio((AudioCard)card, _container);

			// A null card also lands here, because `null as T` is null for every test above.
			throw new ArgumentOutOfRangeException();
		}

		private CardViewModel CreateAudio(AudioCard card, ICardContainer cardContainer)
		{
			return new AudioCardViewModel(card, cardContainer);
		}

		private DrawnCardViewModel CreateDrawn(DrawnCard card, ICardContainer cardContainer)
		{
			return new DrawnCardViewModel(card, cardContainer);
		}

		private TitleCardViewModel CreateTitle(TitleCard card, ICardContainer cardContainer)
		{
			return new TitleCardViewModel(card, cardContainer);
		}

		private PictureCardViewModel CreatePicture(PictureCard card, ICardContainer cardContainer)
		{
			return new PictureCardViewModel(card, cardContainer);
		}

		private VideoCardViewModel CreateVideo(VideoCard card, ICardContainer cardContainer)
		{
			return new VideoCardViewModel(card, cardContainer);
		}

		private PdfPageCardViewModel CreatePdfPage(PdfPageCard card, ICardContainer cardContainer)
		{
			return new PdfPageCardViewModel(card, cardContainer);
		}

		private WebPageCardViewModel CreateWebPage(WebPageCard card, ICardContainer cardContainer)
		{
			return new WebPageCardViewModel(card, cardContainer);
		}

		private MapCardViewModel CreateMap(MapCard card, ICardContainer cardContainer)
		{
			return new MapCardViewModel(card, cardContainer);
		}
	}

}
