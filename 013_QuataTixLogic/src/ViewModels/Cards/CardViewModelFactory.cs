/*
 * Builds the view model that matches a card's runtime type: Create tests the card against each
 * known card class in a fixed order and hands the first match, together with the container passed
 * in when the factory was built, to the matching view model constructor. The same container
 * instance is shared by every view model one factory produces. The file also defines a small
 * read-only event-args type that carries one draw target.
 */
using System;
using QuataTix.Logic.Models.Cards;

namespace QuataTix.Logic.ViewModels.Cards
{
    /// <summary>
    /// Wraps a single draw target, which is set once in the constructor and cannot be changed
    /// afterwards.
    /// </summary>
    public sealed class DrawnChangedEventArgs
    {
        public DrawnChangedEventArgs(DravoNia.UI.DX.DXDrawTarget target)
        {
            Target = target;
        }
        public DravoNia.UI.DX.DXDrawTarget Target { get; }
    }
    public sealed class CardViewModelFactory
    {
        private readonly ICardContainer _container;
        public CardViewModelFactory(ICardContainer container)
        {
            _container = container;
        }
        /// <summary>
        /// The checks use "as", so an instance of a subclass of a listed card type also matches,
        /// and the first check in the list that fits decides the view model. For example, a card
        /// deriving from VideoCard gets a VideoCardViewModel.
        /// </summary>
        public CardViewModel Create(ICard card)
        {
            var picture = card as PictureCard;
            if (picture != null)
                return CreatePicture(picture, _container);
            var video = card as VideoCard;
            if (video != null)
                return CreateVideo(video, _container);
            var pdf = card as PdfPageCard;
            if (pdf != null)
                return CreatePdfPage(pdf, _container);
            var web = card as WebPageCard;
            if (web != null)
                return CreateWebPage(web, _container);
            var map = card as MapCard;
            if (map != null)
                return CreateMap(map, _container);            
            var title = card as TitleCard;
            if (title != null)
                return CreateTitle(title, _container);
            var drawn = card as DrawnCard;
            if (drawn != null)
                return CreateDrawn(drawn, _container);
            var audio = card as AudioCard;
            if (audio != null)
                return CreateAudio(audio, _container);
            // Reached for a null card, because every "as" test yields null, and for any card type
            // not listed above.
            throw new ArgumentOutOfRangeException();
        }
        /// <summary>
        /// Each helper only forwards the card and the shared container to the constructor of the
        /// matching view model.
        /// </summary>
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
