/*
 * Provides a ListView and its item container. Each container gets a reusable Order slot and a
 * z-index when it is prepared, and its selected and enabled state follow the item's view model
 * through bindings. The view keeps its own list of live containers: preparing a container assigns
 * the lowest free Order and appends it, and clearing removes it and may renumber the rest.
 * MeasureOverride records the padding-reduced available size and also lets the template-size and
 * minimum-width callbacks request a new measure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using DravoNia.Foundation;
using DravoNia.Logging;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;


namespace DravoNia.UI.Lite
{
    #region SelectableLayoutViewItem

    public sealed class SelectableLayoutViewItem : ListViewItem, ILayoutViewItem
    {
        public SelectableLayoutViewItem()
        {
            DataContextChanged += SelectableLayoutViewItem_DataContextChanged;
        }

        /// <summary>
        /// A view model that implements ISelectableViewModel gets a two-way IsSelected binding and
        /// a one-way binding from CanSelecting to IsEnabled. A null context clears both. A non-null
        /// context of any other type leaves earlier bindings as they were.
        /// </summary>
        private void SelectableLayoutViewItem_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
        {
            if (args.NewValue != null)
            {
                var model = args.NewValue as ISelectableViewModel;
                if (model != null)
                {
                    // binding to selected state
                    BindingOperations.SetBinding(this, ListViewItem.IsSelectedProperty, new Binding() { Source = model, Path = new PropertyPath("IsSelected"), Mode = BindingMode.TwoWay, });

                    // binding to enabled state
                    BindingOperations.SetBinding(this, ListViewItem.IsEnabledProperty, new Binding() { Source = model, Path = new PropertyPath("CanSelecting"), });
                }
            }
            else
            {
                this.SafeClearValue(ListViewItem.IsSelectedProperty);
                this.SafeClearValue(ListViewItem.IsEnabledProperty);
            }
        }

        #region Property

        public int Order { get; set; }

        #endregion

        /// <summary>
        /// Places the item exactly at the given bounds, with no animation.
        /// </summary>
        public void SetArrangeBounds(Rect finalBounds)
        {
            this.Arrange(finalBounds);
        }
    }

    #endregion

    #region SelectableLayoutView

    public sealed class SelectableLayoutView : ListView, ILayoutView
    {
        public static readonly DependencyProperty ItemTemplateSizeProperty = DependencyProperty.Register("ItemTemplateSize", typeof(Size), typeof(SelectableLayoutView), new PropertyMetadata(default(Size), OnItemTemplateSizePropertyChanged));

        public Size ItemTemplateSize
        {
            get { return (Size)this.GetValue(ItemTemplateSizeProperty); }
            set { this.SetValue(ItemTemplateSizeProperty, value); }
        }

        /// <summary>
        /// Changes that arrive before the first measure are ignored, because that measure will read
        /// the new value anyway.
        /// </summary>
        private static void OnItemTemplateSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SelectableLayoutView;
            if (view == null)
            {
                return;
            }

            if (!view._isMeasured)
            {
                return;
            }

            view.InvalidateMeasure();
        }

        public static readonly DependencyProperty MinimumItemWidthProperty = DependencyProperty.Register("MinimumItemWidth", typeof(double), typeof(SelectableLayoutView), new PropertyMetadata(0.0, OnMinimumItemWidthPropertyChanged));

        private static void OnMinimumItemWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as SelectableLayoutView;
            if (view == null)
            {
                return;
            }

            if (!view._isMeasured)
            {
                return;
            }

            view.InvalidateMeasure();
        }

        public double MinimumItemWidth
        {
            get { return (double)this.GetValue(MinimumItemWidthProperty); }
            set { this.SetValue(MinimumItemWidthProperty, value); }
        }

        /// <summary>
        /// Keeps the template's aspect ratio. For example, MinimumItemWidth 150 with a 300×200
        /// template gives 100. A zero template width falls back to the width itself.
        /// </summary>
        private double MinimumItemHeight
        {
            get
            {
                if (Math.Abs(this.ItemTemplateSize.Width) < double.Epsilon)
                {
                    return this.MinimumItemWidth;
                }
                return this.MinimumItemWidth / this.ItemTemplateSize.Width * this.ItemTemplateSize.Height;
            }
        }

        public Size MinimumItemSize
        {
            get
            {
                // Each side is clamped to at least 1.0, so the minimum size is never zero or
                // negative.
                return new Size(Math.Max(1.0, this.MinimumItemWidth), Math.Max(1.0, this.MinimumItemHeight));
            }
        }

        private ItemsLayoutPanel LayoutPanel
        {
            get
            {
                return this.ItemsPanelRoot as ItemsLayoutPanel;
            }
        }
        public Size AvailableSize { get; private set; }

        public void OnNotifyLayoutChanged()
        {
        }

        public SelectableLayoutView()
        {
            this.DefaultStyleKey = typeof(SelectableLayoutView);

            this._containers = new List<SelectableLayoutViewItem>();
        }

        bool _isMeasured;
        List<SelectableLayoutViewItem> _containers;
        ItemCollection _itemsCache;

        /// <summary>
        /// The first items collection seen is cached. If a different collection instance appears
        /// later, the tracked container list is emptied.
        /// </summary>
        protected override void OnItemsChanged(object e)
        {
            if (this._itemsCache == null)
            {
                this._itemsCache = this.Items;
            }
            else if (this._itemsCache != this.Items)
            {
                this._containers.Clear();
            }

            base.OnItemsChanged(e);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SelectableLayoutViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SelectableLayoutViewItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var container = (SelectableLayoutViewItem)element;

            // Containers created by the view need the item as DataContext, while an item that is
            // its own container keeps its own.
            if (element != item)
            {
                container.DataContext = item;
            }

            if (this._containers.Count == 0)
            {
                container.Order = 0;
            }
            else
            {
                // 空いているOrderプロパティを検索
                var set = new BitArray(this._containers.Count);
                // Marks every Order already used below the container count, then takes the first
                // unmarked one. With orders 0, 2 and 3 and a count of 3, Order 1 is free. With
                // orders 0, 1 and 2, none is free and the new container gets 3.
                foreach (var cont in this._containers)
                {
                    if (cont.Order < this._containers.Count)
                    {
                        set[cont.Order] = true;
                    }
                }

                var main = false;
                for (int i = 0; i < this._containers.Count; i++)
                {
                    if (set[i] == false)
                    {
                        container.Order = i;
                        main = true;
                        break;
                    }
                }

                if (main == false)
                {
                    container.Order = this._containers.Count;
                }
            }

            // ZIndexを設定
            Canvas.SetZIndex(container, this._containers.Count);
            // The z-index set just above equals the number of containers before this one was
            // added, so newer containers stack higher.
            this._containers.Add(container);
        }

        /// <summary>
        /// Takes the container out of the tracked list. If the panel reports that the grid size
        /// changes at the new count, Orders are renumbered 0..n-1, keeping their relative order.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            var container = (SelectableLayoutViewItem)element;
            this._containers.Remove(container);

            var lp = this.LayoutPanel;
            if (this._containers.Count > 0 && lp != null && lp.IsGridSizeChanging(this._containers.Count))
            {
                // Update Order
                var sorted = this._containers.OrderBy(entry => entry.Order).ToList();
                for (int i = 0; i < sorted.Count; i++)
                {
                    sorted[i].Order = i;
                }
            }

            // ZIndex
            if (this.Items != null && this._containers.Count == this.Items.Count)
            {
                // TrimZIndex is called on the container list only when it holds exactly one
                // container per item.
                this._containers.TrimZIndex();
            }
        }

        /// <summary>
        /// Flags that a measure has happened, which turns on the property-change callbacks, and
        /// records the available size minus padding.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            this._isMeasured = true;

            var width = availableSize.Width;
            var height = availableSize.Height;

            // Subtraction is skipped for NaN, infinite or zero sizes and never goes below zero.
            // For example, width 500 with padding 10+10 gives 480, and width 40 with 30+30 gives
            // 0.
            if (!Math2D.IsNaNOrInfinityOrZero(width))
            {
                width -= Math.Min(width, this.Padding.Left + this.Padding.Right);
            }
            if (!Math2D.IsNaNOrInfinityOrZero(height))
            {
                height -= Math.Min(height, this.Padding.Top + this.Padding.Bottom);
            }
            this.AvailableSize = new Size(width, height);

            // The base measure still receives the full size, so AvailableSize reflects the padding
            // but the base measure does not.
            return base.MeasureOverride(availableSize);
        }
    }
    #endregion
}
