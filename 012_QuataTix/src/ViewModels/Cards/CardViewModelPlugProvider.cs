using DravoNia.Series;
using QuataTix.Models.Cards;

namespace QuataTix.ViewModels.Cards
{
	// Source〜Prevに対応
	internal sealed class CardViewModelPlugProvider
	{
		private readonly CardViewModelPlug _plug;
		public CardViewModelPlugProvider(ICard card, ICardContainer cardContainer)
		{
			_plug = new CardViewModelPlug(card, cardContainer);
		}

		public IPlug<CardViewModel> GetPlug()
		{
			// Callers get null instead of a plug whose Source lookup would fail for a missing id.
			if (_plug.IsAvailable) return _plug;
			return null;
		}

		#region sub class
		private sealed class CardViewModelPlug : IPlug<CardViewModel>, IEndPoint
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
				get
				{
					// Checks that Prev exists, the container is set and holds the source id, in
					// that order, so the indexer in Source cannot miss.
					return _card.Prev != null && _cardContainer != null && _cardContainer.ContainsKey(_card.Prev.Source.Id);
				}
			}

			public bool AsDifferentGroup
			{
				get
				{
					if (_card.Prev == null) return false;
					// A card with no Prev counts as the same group.
					return ((IEndPoint)_card.Prev).AsDifferentGroup;
				}
			}

			public CardViewModel Source
			{
				get
				{
					return _cardContainer[_card.Prev.Source.Id];
				}
			}
		}
		#endregion

	}

	// Next〜Socketに対応
	internal sealed class CardViewModelSocketProvider
	{
		private readonly CardViewModelSocket _socket;
		public CardViewModelSocketProvider(ICard card, ICardContainer cardContainer)
		{
			_socket = new CardViewModelSocket(card, cardContainer);
		}

		public ISocket<CardViewModel> GetSocket()
		{
			if (_socket.IsAvailable) return _socket;
			return null;
		}

		#region sub class
		private sealed class CardViewModelSocket : ISocket<CardViewModel>, IEndPoint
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
				get
				{
					// Checks the outlet id is present before Outlet indexes the container by it.
					return _card.Next != null && _cardContainer != null && _cardContainer.ContainsKey(_card.Next.Outlet.Id);
				}
			}

			public bool AsDifferentGroup
			{
				get
				{
					if (_card.Next == null) return false;
					return ((IEndPoint)_card.Next).AsDifferentGroup;
				}
			}

			public CardViewModel Outlet
			{
				get
				{
					return _cardContainer[_card.Next.Outlet.Id];
				}
			}
		}
		#endregion
	}

}
