/*
 * Wraps a card's upstream link (Socket to Source) and downstream link (Connector to Destination)
 * as adapters. Each adapter resolves the linked card id to a view-model through the container.
 * Each provider builds its adapter once, and the getter returns it only while the link exists and
 * its id is in the container; otherwise it returns null. The adapters read the card and the
 * container on every access, so the result of a later call can differ from an earlier one.
 */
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

		/// <summary>
		/// Returns the same adapter instance on each call, or null, so callers must check for null.
		/// </summary>
		public ISocket<CardViewModel> GetPlug()
		{
			if (_plug.IsAvailable) return _plug;
			return null;
		}

		#region sub class
		private sealed class CardViewModelPlug : ISocket<CardViewModel>, IEndPoint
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
					// The null tests short-circuit before ContainsKey, which checks the same id
					// that Source later uses as an index.
					return _card.Socket != null && _cardContainer != null && _cardContainer.ContainsKey(_card.Socket.Source.Id);
				}
			}

			public bool AsDifferentGroup
			{
				get
				{
					// A card with no link reports false instead of throwing.
					if (_card.Socket == null) return false;
					return _card.Socket.AsDifferentGroup;
				}
			}

			public CardViewModel Source
			{
				get
				{
					// No checks here, so a caller must have seen IsAvailable true first or this
					// may throw.
					return _cardContainer[_card.Socket.Source.Id];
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

		public IConnector<CardViewModel> GetSocket()
		{
			// Returns the same adapter instance on each call, or null, following the same rule as
			// GetPlug.
			if (_socket.IsAvailable) return _socket;
			return null;
		}

		#region sub class
		private sealed class CardViewModelSocket : IConnector<CardViewModel>, IEndPoint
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
					// Checks the outlet id is present before Destination indexes the container by it.
					return _card.Connector != null && _cardContainer != null && _cardContainer.ContainsKey(_card.Connector.Destination.Id);
				}
			}

			public bool AsDifferentGroup
			{
				get
				{
					if (_card.Connector == null) return false;
					return _card.Connector.AsDifferentGroup;
				}
			}

			public CardViewModel Destination
			{
				get
				{
					// This relies on IsAvailable, because a missing Connector or an absent id is
					// not handled here.
					return _cardContainer[_card.Connector.Destination.Id];
				}
			}
		}
		#endregion
	}

}
