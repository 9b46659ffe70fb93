/*
 * Keeps a list of card view models whose order is mirrored in the cards' connections. Inserting a
 * card links it between its neighbours, and removing one detaches it and lays it out apart.
 * CreateCardGroupViewModelList splits a card's series into one such list per top card. While
 * IsEditConnectionSuspending is set, inserts and removes change only the list.
 */
using QuataTix.ViewModels.Cards;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Windows.Foundation;
using DravoNia.Series;
using QuataTix.Models.Cards;
using DravoNia.UI.Desktop;
using NodeExtension = DravoNia.Series.NodeExtension;

namespace QuataTix.ViewModels.Cards
{
     /// <summary>
    /// このクラスのオブジェクトは、カードグループに対応する ViewModel です。
    /// </summary>
    public sealed class CardGroupViewModel : ObservableCollection<CardViewModel>
    {
        public bool IsEditConnectionSuspending { get; set; }

        /// <summary>
        /// Seeding through the base constructor does not run InsertItem, so the given cards keep
        /// their existing connections.
        /// </summary>
        public CardGroupViewModel(CardViewModel root)
            : base(Enumerable.Repeat(root,1))
        {
            _prevGetOutBounds = Rect.Empty;
        }
        public CardGroupViewModel(IEnumerable<CardViewModel> cards)
            : base(cards)
        {
            _prevGetOutBounds = Rect.Empty;
        }

        public static ObservableCollection<CardGroupViewModel> CreateCardGroupViewModelList(CardViewModel cardViewModel)
        {
            // Walks from the first card of the series to its end and starts a group at each top
            // card, holding that card and the rest of its group.
            return new ObservableCollection<CardGroupViewModel>(cardViewModel
                .GetTopOfSeries().EnumerateUntilEndOfSeries()
                .Where(it => it.Card.IsTopCard())
                .Select(it => new CardGroupViewModel(it.EnumerateUntilEndOfGroup())));
        }

        protected override void InsertItem(int index, CardViewModel item)
        {
            // The item is first cut from any connections it has, then linked in. An index of Count
            // or more means it goes after the last item; otherwise it goes in front of the item
            // now at that index.
            if (!IsEditConnectionSuspending)
            {
                item.GetOutOfConnection(false);
                if (index >= Count)
                {
                    InsertBack(index, item);
                }
                else
                {
                    InsertFront(index, item);
                }
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Only an item actually in the list is detached before the base removal.
            if (!IsEditConnectionSuspending && index >= 0 && index < Count)
            {
                CardViewModel existItem = Items[index];
                GetOutOfConnection(existItem);
            }
            base.RemoveItem(index);
        }

        private void InsertFront(int index, CardViewModel item)
        {
            CardViewModel existItem = Items[index];
            bool existFolded = existItem.IsFolded;

            // The card being pushed back passes its incoming link, with the same group option, to
            // the new item, and the new item then links to that card. A folded neighbour also
            // folds the new item's group.
            if (existItem.Socket != null)
            {
                var option = existItem.Socket.AsDifferentGroup
                    ? ConnectingOption.AsDifferentGroup
                    : ConnectingOption.AsSameGroup;
                existItem.Socket.Source.TryConnectTo(item, option, false);
            }
            item.TryConnectTo(existItem);

            if (existFolded)
            {
                item.FoldGroup();
            }
        }

        private void InsertBack(int index, CardViewModel item)
        {
            // Nothing is linked on an empty list. Otherwise the new item takes over the last
            // item's outgoing link, with the same option, and the last item then links to the new
            // one.
            if (Count > 0)
            {
                CardViewModel lastItem = Items[index - 1];
                bool existFolded = lastItem.IsFolded;

                if (lastItem.Connector != null)
                {
                    var option = lastItem.Connector.AsDifferentGroup
                        ? ConnectingOption.AsDifferentGroup
                        : ConnectingOption.AsSameGroup;
                    item.TryConnectTo(lastItem.Connector.Destination, option, false);
                }
                lastItem.TryConnectTo(item);

                if (existFolded)
                {
                    item.FoldGroup();
                }
            }
        }

        void GetOutOfConnection(CardViewModel item)
        {
            // Lays out the removed card using the bounds from the previous removal, which start as
            // Rect.Empty, and keeps the returned bounds for the next removal; the card is then
            // detached.
            _prevGetOutBounds = CardFrameAutoLayout.LayoutOutOfConnection(item, _prevGetOutBounds);
            item.GetOutOfConnection(false);
        }

        private Rect _prevGetOutBounds;
    }
}
