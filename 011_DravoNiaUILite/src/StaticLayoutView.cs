/*
 * An ItemsControl whose items StaticLayoutPanel places in a fixed grid, reading GridSize and
 * ExtentSize from this control during layout. Layout is recomputed when GridSize, ExtentSize or
 * LayoutTimestamp changes, and when a container is prepared or cleared, because each of these
 * invalidates the items panel's measure. Each data item is wrapped in a StaticLayoutViewItem whose
 * DataContext is that item, which is how the container finds its Order and content size. The
 * viewport and offset properties are only stored and trigger no layout.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// コンテンツをグリッドに表示する ReSorter コントロールです。
    /// </summary>
    public sealed class StaticLayoutView : ItemsControl
    {
        /// <summary>
        /// <see cref="LayoutTimestampProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty LayoutTimestampProperty = DependencyProperty.Register(
            "LayoutTimestamp", typeof(DateTime), typeof(StaticLayoutView),
            new PropertyMetadata(default(DateTime), OnLayoutPropertyChanged));

        /// <summary>
        /// <see cref="GridSizeProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty GridSizeProperty = DependencyProperty.Register(
            "GridSize", typeof(GridSize), typeof(StaticLayoutView),
            new PropertyMetadata(default(GridSize), OnLayoutPropertyChanged));

        /// <summary>
        /// <see cref="ExtentSizeProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty ExtentSizeProperty = DependencyProperty.Register(
            "ExtentSize", typeof(Size), typeof(StaticLayoutView),
            new PropertyMetadata(default(Size), OnLayoutPropertyChanged));

        /// <summary>
        /// <see cref="ViewportWidthProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register(
            "ViewportWidth", typeof(double), typeof(StaticLayoutView), new PropertyMetadata(0.0));

        /// <summary>
        /// <see cref="ViewportHeightProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register(
            "ViewportHeight", typeof(double), typeof(StaticLayoutView), new PropertyMetadata(0.0));

        /// <summary>
        /// <see cref="VerticalOffsetProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(
            "VerticalOffset", typeof(double), typeof(StaticLayoutView), new PropertyMetadata(0.0));

        /// <summary>
        /// Shared callback of the three layout properties. It does nothing until the template has
        /// created the items panel. After that, InvalidateMeasure makes the panel run measure and
        /// arrange again with the new values.
        /// </summary>
        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as StaticLayoutView;
            if (view == null)
            {
                return;
            }

            if (view.ItemsPanelRoot == null)
            {
                return;
            }

            view.ItemsPanelRoot.InvalidateMeasure();
        }


        /// <summary>
        /// レイアウトの更新日時を取得または設定します。
        /// </summary>
        public DateTime LayoutTimestamp
        {
            // StaticLayoutPanel does not read this value. Assigning a different timestamp just
            // forces a re-layout through OnLayoutPropertyChanged, while assigning an equal one
            // raises no change.
            get { return (DateTime) GetValue(LayoutTimestampProperty); }
            set { SetValue(LayoutTimestampProperty, value); }
        }

        /// <summary>
        /// グリッドのサイズ感を取得または設定します。
        /// </summary>
        public GridSize GridSize
        {
            // The panel splits ExtentSize into cells by ColumnCount and RowCount, using the whole
            // extent on an axis whose count is zero or less. It also uses ColumnCount to place
            // items by Order.
            get { return (GridSize) GetValue(GridSizeProperty); }
            set { SetValue(GridSizeProperty, value); }
        }

        /// <summary>
        /// 拡張サイズを取得または設定します。
        /// </summary>
        public Size ExtentSize
        {
            // Returned by the panel as its size in both passes, and divided into the grid cells.
            get { return (Size) GetValue(ExtentSizeProperty); }
            set { SetValue(ExtentSizeProperty, value); }
        }

        /// <summary>
        /// ビューポートの幅を取得または設定します。
        /// </summary>
        public double ViewportWidth
        {
            // This property and the next two have no change callback, so setting them does not
            // re-layout the items.
            get { return (double) GetValue(ViewportWidthProperty); }
            set { SetValue(ViewportWidthProperty, value); }
        }

        /// <summary>
        /// ビューポートの高さを取得または設定します。
        /// </summary>
        public double ViewportHeight
        {
            get { return (double) GetValue(ViewportHeightProperty); }
            set { SetValue(ViewportHeightProperty, value); }
        }

        /// <summary>
        /// 縦方向へのスクロール位置を取得または設定します。
        /// </summary>
        public double VerticalOffset
        {
            get { return (double) GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        /// <summary>
        /// <see cref="StaticLayoutView"/> クラスのインスタンスを生成します。
        /// </summary>
        public StaticLayoutView()
        {
            // Selects the default style keyed by this type as the control's template.
            DefaultStyleKey = typeof (StaticLayoutView);
        }

        /// <summary>
        /// A StaticLayoutViewItem in the items is used as its own container; any other item gets a
        /// new StaticLayoutViewItem.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is StaticLayoutViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new StaticLayoutViewItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var layoutViewItem = (StaticLayoutViewItem) element;
            // Only a wrapped data item is put into DataContext. The container's Order and
            // SetArrangeBounds read ILayoutItemSource and IContentViewData from it.
            if (element != item)
            {
                layoutViewItem.DataContext = item;
            }

            if (ItemsPanelRoot == null)
            {
                return;
            }

            // A new container changes the panel's children, so the grid has to be measured and
            // arranged again.
            ItemsPanelRoot.InvalidateMeasure();
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            if (ItemsPanelRoot == null)
            {
                return;
            }

            // Removing a container also re-runs layout, so the remaining items are placed again.
            ItemsPanelRoot.InvalidateMeasure();
        }
    }
}
