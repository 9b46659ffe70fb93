using System.Collections.Generic;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    public sealed partial class GridLayoutView
    {
        /// <summary>
        /// A new source drops every item and container of the old one, then takes the items of the
        /// new collection view in order and follows its changes. Containers are made by the next
        /// layout, for the items it finds in the viewport.
        /// </summary>
        private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            var oldView = _collectionViewProxy.CollectionView;
            if (oldView != null)
            {
                oldView.VectorChanged -= CollectionView_VectorChanged;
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
            }
        }

        /// <summary>
        /// Drops every item and container, then takes the given items in order. Containers are
        /// made by the next layout.
        /// </summary>
        private void ReloadItems(IEnumerable<object> source)
        {
            foreach (var item in _items)
            {
                if (item.Container != null)
                {
                    ResetContainer(item.Container);
                    ItemsPanel.Children.Remove(item.Container);
                    item.Container = null;
                }
            }
            _items.Clear();

            if (source != null)
            {
                foreach (var data in source)
                {
                    _items.Add(new GridLayoutItem(data));
                }
                UpdateItemOrders();
            }

            _layoutState.IsLayoutDirty = true;
            InvalidateMeasure();
        }

        /// <summary>
        /// An insert or a removal moves the items after it, so every order is taken again.
        /// </summary>
        private void UpdateItemOrders()
        {
            for (var i = 0; i < _items.Count; i++)
            {
                _items[i].Order = GetItemOrder(i, _items[i].Data);
            }
        }
    }
}
