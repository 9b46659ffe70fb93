using System.Collections.Generic;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed partial class VirtualFlipView
    {
        /// <summary>
        /// A new source drops every item and container of the old one, then takes the items of the
        /// new collection view in order and follows its changes and its current item. Containers
        /// are made by UpdateDisplayItems, around the current item.
        /// </summary>
        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldView = _collectionViewProxy.CollectionView;
            if (oldView != null)
            {
                oldView.VectorChanged -= CollectionView_VectorChanged;
                oldView.CurrentChanging -= CollectionView_CurrentChanging;
                oldView.CurrentChanged -= CollectionView_CurrentChanged;
            }
            if (e.NewValue == null)
            {
                _collectionViewProxy.ResetSource();
            }
            else
            {
                _collectionViewProxy.SetSource(e.NewValue);
            }

            var view = _collectionViewProxy.CollectionView;
            ReloadItems(view);
            if (view != null)
            {
                view.VectorChanged += CollectionView_VectorChanged;
                view.CurrentChanging += CollectionView_CurrentChanging;
                view.CurrentChanged += CollectionView_CurrentChanged;
            }

            ItemsPanel.InvalidateMeasure();
            UpdateDisplayItems(false);
        }

        /// <summary>
        /// Drops every item and container, then takes the given items in order.
        /// </summary>
        private void ReloadItems(IEnumerable<object> source)
        {
            foreach (var viewItem in _itemIndex.Keys)
            {
                ResetContainer(viewItem);
                ItemsPanel.Children.Remove(viewItem);
            }
            _containerIndex.Clear();
            _itemIndex.Clear();
            _items.Clear();

            if (source != null)
            {
                foreach (var value in source)
                {
                    _items.Add(new VirtualFlipItem(value));
                }
            }
        }
    }
}
