/*
 * Lays out the items of a StaticLayoutView in a fixed grid. Both layout passes read ExtentSize and
 * GridSize from the owning view and divide the extent into equal cells. Each child is measured at
 * one cell's size and placed in the cell given by its Order. The panel reports the owner's
 * ExtentSize as its size, whatever space it is offered.
 */
using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// ReSorter 用のカスタム Panel です。固定レイアウトです。
    /// </summary>
    public class StaticLayoutPanel : Panel
    {
        /// <summary>
        /// <see cref="GridSize"/> におけるインデックスを指定して、<br />
        /// <see cref="GridSize.CellWidth"/> と <see cref="GridSize.CellHeight"/> により、<br />
        /// その「箱」に、アイテムを入れたときの絶対座標を取得します。
        /// </summary>
        static Rect GetContainerBounds(GridSize gridSize, Size cellSize, int index)
        {
            // A column count of zero or less is treated as one column. The remainder picks the
            // horizontal slot and the quotient the vertical one. With 3 columns and a 100 x 80
            // cell, index 7 gives remainder 1 and quotient 2, so the rect starts at (100, 160).
            // RowCount plays no part here, so an index past the last row lands below the extent.
            var columnCount = gridSize.ColumnCount <= 0 ? 1 : gridSize.ColumnCount;
            var r = index % columnCount;
            var c = index / columnCount;

            var left = cellSize.Width * r;
            var top = cellSize.Height * c;
            return new Rect(left, top, cellSize.Width, cellSize.Height);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Both passes throw unless the panel is an items host owned by a StaticLayoutView.
            if (!IsItemsHost)
            {
                throw new InvalidOperationException();
            }

            var owner = ItemsControl.GetItemsOwner(this) as StaticLayoutView;
            if (owner == null)
            {
                throw new InvalidOperationException();
            }

            var itemsExtent = owner.ExtentSize;
            var gridSize = owner.GridSize;

            // A count of zero or less uses the whole extent on that axis. An extent of 600 x 400
            // with 3 columns and 2 rows gives 200 x 200 cells.
            var cellSize = new Size(
                gridSize.ColumnCount <= 0 ? itemsExtent.Width : itemsExtent.Width / gridSize.ColumnCount,
                gridSize.RowCount <= 0 ? itemsExtent.Height : itemsExtent.Height / gridSize.RowCount);

            foreach (UIElement child in Children)
            {
                child.Measure(cellSize);
            }

            return itemsExtent;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (!IsItemsHost)
            {
                throw new InvalidOperationException();
            }

            var owner = ItemsControl.GetItemsOwner(this) as StaticLayoutView;
            if (owner == null)
            {
                throw new InvalidOperationException();
            }

            var itemsExtent = owner.ExtentSize;
            var gridSize = owner.GridSize;

            var cellSize = new Size(
                gridSize.ColumnCount <= 0 ? itemsExtent.Width : itemsExtent.Width / gridSize.ColumnCount,
                gridSize.RowCount <= 0 ? itemsExtent.Height : itemsExtent.Height / gridSize.RowCount);

            // Cast throws if a child does not implement ILayoutViewItem. Placement follows the
            // item's Order, not its position in Children, so items with the same Order share a
            // cell. Each item arranges itself through SetArrangeBounds.
            foreach (var item in Children.Cast<ILayoutViewItem>())
            {
                var bounds = GetContainerBounds(gridSize, cellSize, item.Order);

                item.SetArrangeBounds(bounds);
            }

            return itemsExtent;
        }
    }
}
