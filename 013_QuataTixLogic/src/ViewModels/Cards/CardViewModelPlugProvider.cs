/*
 * Turns a card's previous and next links into CardViewModel neighbours through the container, by
 * id. Each provider keeps one wrapper per card and returns it only while the link exists and the
 * linked id is present in the container; otherwise it returns null. The wrappers read the card and
 * look up the container on every access, so a held instance follows later link changes.
 */
using DravoNia.Series;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Gadgets;

namespace QuataTix.Logic.ViewModels.Cards
{
    internal sealed class CardViewModelSocketProvider
    {
        private readonly CardViewModelSocket _socket;

        public CardViewModelSocketProvider(ICard card, ICardContainer cardContainer)
        {
            _socket = new CardViewModelSocket(card, cardContainer);
        }

        public ISocket<CardViewModel> GetSocket()
        {
            // Returns the same socket instance every time it is available; null means there is no
            // next link, or its target is not in the container.
            return _socket.IsAvailable ? _socket : null;
        }

        private sealed class CardViewModelSocket : ISocket<CardViewModel>
        {
            private readonly ICard _card;
            private readonly ICardContainer _cardContainer;

            public CardViewModelSocket(ICard card, ICardContainer cardContainer)
            {
                _card = card;
                _cardContainer = cardContainer;
            }

            public bool IsAvailable
            {
                // A link whose target is missing from the container counts as unavailable, not as
                // an error.
                get { return _card.Next != null && _cardContainer != null && _cardContainer.ContainsKey(_card.Next.Outlet.Id); }
            }

            public bool AsDifferentGroup
            {
                get { return _card.Next != null && _card.Next.AsDifferentGroup; }
            }

            public CardViewModel Outlet
            {
                // Indexes the container directly, so it depends on IsAvailable having been true,
                // which GetSocket checks.
                get { return _cardContainer[_card.Next.Outlet.Id]; }
            }
        }
    }

    internal sealed class CardViewModelPlugProvider
    {
        private readonly CardViewModelPlug _plug;

        public CardViewModelPlugProvider(ICard card, ICardContainer cardContainer)
        {
            _plug = new CardViewModelPlug(card, cardContainer);
        }

        public IPlug<CardViewModel> GetPlug()
        {
            // Returns the same plug instance while available; null means there is no previous
            // link, or its source is not in the container.
            return _plug.IsAvailable ? _plug : null;
        }

        private sealed class CardViewModelPlug : IPlug<CardViewModel>
        {
            private readonly ICard _card;
            private readonly ICardContainer _cardContainer;

            public CardViewModelPlug(ICard card, ICardContainer cardContainer)
            {
                _card = card;
                _cardContainer = cardContainer;
            }

            public bool IsAvailable
            {
                // As with the socket, a source missing from the container makes the plug
                // unavailable.
                get { return _card.Prev != null && _cardContainer != null && _cardContainer.ContainsKey(_card.Prev.Source.Id); }
            }

            public bool AsDifferentGroup
            {
                get { return _card.Prev != null && _card.Prev.AsDifferentGroup; }
            }

            public CardViewModel Source
            {
                // Indexes the container directly, so it depends on IsAvailable having been true,
                // which GetPlug checks.
                get { return _cardContainer[_card.Prev.Source.Id]; }
            }
        }
    }
}
