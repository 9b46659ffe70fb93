/*
 * Lays out an ItemsControl's containers in a grid of equal cells. Measure and arrange both take
 * the template size and minimum item size from the owning ILayoutView and get column and row
 * counts from GridLayouter.GetLayoutSize. Arrange also stores the resulting GridSize and CellSize,
 * which GetContainerIndex and GetContainerBounds then use to map a point to a slot index and a
 * slot index back to a rectangle. Each container's Order, not its position in Children, picks its
 * cell.
 */
using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.Lite
{
    public sealed class ItemsLayoutPanel : Panel
    {
        /// <summary>
        /// Only ArrangeOverride assigns this, so the query methods treat an empty value as no
        /// layout having happened yet.
        /// </summary>
        internal GridSize GridSize { get; private set; }

        /// <summary>
        /// Defaults to a 0x0 Size until the first arrange, which makes the query methods return -1
        /// or Rect.Empty.
        /// </summary>
        private Size CellSize { get; set; }

        /// <summary>
        /// Checks whether a given item count would reshape the grid by recomputing it from the
        /// current RenderSize and comparing column and row counts with the last arranged GridSize;
        /// returns false before any arrange.
        /// </summary>
        internal bool IsGridSizeChanging(int itemCount)
        {
            if (GridSize.IsEmpty)
            {
                return false;
            }
            // Throws if the panel is not the items host or its owner does not implement
            // ILayoutView.
            if (IsItemsHost == false)
            {
                throw new InvalidOperationException();
            }
            var itemOwner = ItemsControl.GetItemsOwner(this) as ILayoutView;
            if (itemOwner == null)
            {
                throw new InvalidOperationException();
            }
            var itemTemplateSize = itemOwner.ItemTemplateSize;
            var minimumItemSize = itemOwner.MinimumItemSize;
            var gridSize = GridLayouter.GetLayoutSize(RenderSize.Width, RenderSize.Height, itemTemplateSize.Width, itemTemplateSize.Height, minimumItemSize.Width, itemCount);
            if (gridSize.ColumnCount != GridSize.ColumnCount)
            {
                return true;
            }
            return gridSize.RowCount != GridSize.RowCount;
        }

        internal int GetContainerIndex(Point location)
        {
            if (GridSize.IsEmpty)
            {
                return -1;
            }
            if (GridSize.ColumnCount <= 0 || GridSize.RowCount <= 0)
            {
                return -1;
            }
            if (CellSize.Width <= 0 || CellSize.Height <= 0)
            {
                return -1;
            }
            // With 100x50 cells in a 3x2 grid, point (250,70) gives col (int)2.5 = 2, row (int)1.4
            // = 1, index 1*3+2 = 5; points past the edges clamp to the last column or row, and
            // negative ones to 0.
            var col = Math.Max(0, Math.Min(GridSize.ColumnCount - 1, (int)(location.X / CellSize.Width)));
            var row = Math.Max(0, Math.Min(GridSize.RowCount - 1, (int)(location.Y / CellSize.Height)));
            return row * GridSize.ColumnCount + col;
        }

        internal Rect GetContainerBounds(int index)
        {
            if (GridSize.IsEmpty)
            {
                return Rect.Empty;
            }
            if (GridSize.ColumnCount <= 0 || GridSize.RowCount <= 0)
            {
                return Rect.Empty;
            }
            if (CellSize.Width <= 0 || CellSize.Height <= 0)
            {
                return Rect.Empty;
            }
            // Inverse of GetContainerIndex using the stored CellSize: index 5 with 3 columns gives
            // col 2, row 1, so bounds (200,50,100,50) for 100x50 cells.
            var col = index % GridSize.ColumnCount;
            var row = index / GridSize.ColumnCount;
            var left = CellSize.Width * col;
            var top = CellSize.Height * row;
            return new Rect(left, top, CellSize.Width, CellSize.Height);
        }

        private static Size GetCellSize(Size canvasSize, Size minimumItemSize, GridSize gridSize)
        {
            // Cells split the canvas evenly but never go below the minimum item size: a 300-wide
            // canvas with 4 columns and minimum 100 gives max(100, 75) = 100, so the grid can be
            // wider than the canvas.
            var width = Math.Max(minimumItemSize.Width, canvasSize.Width / gridSize.ColumnCount);
            var height = Math.Max(minimumItemSize.Height, canvasSize.Height / gridSize.RowCount);
            return new Size(width, height);
        }

        /// <summary>
        /// Works from explicit inputs because ArrangeOverride places containers before it updates
        /// the stored CellSize.
        /// </summary>
        private static Rect GetContainerBounds(Size canvasSize, Size minimumItemSize, GridSize gridSize, int index)
        {
            var cellSize = GetCellSize(canvasSize, minimumItemSize, gridSize);
            var col = index % gridSize.ColumnCount;
            var row = index / gridSize.ColumnCount;
            var left = cellSize.Width * col;
            var top = cellSize.Height * row;
            return new Rect(left, top, cellSize.Width, cellSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (IsItemsHost == false)
            {
                throw new InvalidOperationException();
            }
            var itemOwner = ItemsControl.GetItemsOwner(this) as ILayoutView;
            if (itemOwner == null)
            {
                throw new InvalidOperationException();
            }
            var itemTemplateSize = itemOwner.ItemTemplateSize;
            var minimumItemSize = itemOwner.MinimumItemSize;
            // Arrange sizes the grid from finalSize, while MeasureOverride uses the owner's
            // AvailableSize.
            this.GridSize = GridLayouter.GetLayoutSize(finalSize.Width, finalSize.Height, itemTemplateSize.Width, itemTemplateSize.Height, minimumItemSize.Width, this.Children.Count);
            if (this.Children.Any())
            {
                // Every child must implement ILayoutViewItem or Cast throws. If the highest Order
                // falls outside the grid, all orders are compacted in sorted order: a 2x3 grid has
                // 6 slots, so orders {0,2,7} become {0,1,2}. Gaps stay when every order fits.
                var orderCount = this.Children.Cast<ILayoutViewItem>().Max(entry => entry.Order);
                if (orderCount >= (this.GridSize.RowCount * this.GridSize.ColumnCount))
                {
                    var orderedList = this.Children.Cast<ILayoutViewItem>().OrderBy(entry => entry.Order).ToList();
                    var order = 0;
                    foreach (var entry in orderedList)
                    {
                        entry.Order = order;
                        order++;
                    }
                }
            }
            foreach (ILayoutViewItem container in this.Children)
            {
                // Cell position comes from Order, so two containers with equal Order share one
                // rectangle.
                var bounds = GetContainerBounds(finalSize, minimumItemSize, this.GridSize, container.Order);
                container.SetArrangeBounds(bounds);
            }
            // Stored only after placement; GetContainerIndex and GetContainerBounds use this
            // value.
            this.CellSize = GetCellSize(finalSize, minimumItemSize, this.GridSize);
            // The owner is notified after both GridSize and CellSize are updated, so handlers see
            // the new layout.
            itemOwner.OnNotifyLayoutChanged();
            // Can be larger than finalSize when the minimum item size widens or heightens cells.
            return new Size(CellSize.Width * GridSize.ColumnCount, CellSize.Height * GridSize.RowCount);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (IsItemsHost == false)
            {
                throw new InvalidOperationException();
            }
            var itemOwner = ItemsControl.GetItemsOwner(this) as ILayoutView;
            if (itemOwner == null)
            {
                throw new InvalidOperationException();
            }
            // The owner's AvailableSize is used instead of the availableSize argument, and every
            // child is measured with the same cell size.
            var layoutSize = itemOwner.AvailableSize;
            var itemTemplateSize = itemOwner.ItemTemplateSize;
            var minimumItemSize = itemOwner.MinimumItemSize;
            GridSize gridSize = GridLayouter.GetLayoutSize(layoutSize.Width, layoutSize.Height, itemTemplateSize.Width, itemTemplateSize.Height, minimumItemSize.Width, this.Children.Count);
            var cellSize = GetCellSize(layoutSize, minimumItemSize, gridSize);
            foreach (UIElement item in this.Children)
            {
                item.Measure(cellSize);
            }
            return new Size(cellSize.Width * gridSize.ColumnCount, cellSize.Height * gridSize.RowCount);
        }
    }
}
