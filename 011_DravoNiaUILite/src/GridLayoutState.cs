/*
 * Holds the geometry of a zoomable, vertically scrolling grid: from a display size, a minimum cell
 * size and an item count it derives scale limits, column and row counts, cell sizes and a vertical
 * offset. SetSpec supplies those inputs, and together with NotifyTemplateAvailable it decides when
 * CanLayout turns true. A manipulation calls UpdateLayout for each step with a scale factor,
 * translation and focus, then FixLayout at its end; UpdateLayout keeps the captured cell under the
 * focus and damps overshoot into OverTransform, which FixLayout drops while snapping cells to
 * whole columns. Zoom and Scroll take wheel deltas, and IsLayoutDirty tells callers when cell
 * sizes or grid shape may have changed.
 */
using DravoNia.Foundation;
using System;
using Windows.Foundation;
using Windows.UI.Xaml;

namespace DravoNia.UI.Lite
{
    sealed class GridLayoutState
    {
        /// <summary>
        /// One unit on every side, taken off the scaled cell in ContentSize.
        /// </summary>
        public static readonly Thickness ContainerPadding = new Thickness(1.0);
        /// <summary>
        /// Absolute bounds on Scale during a manipulation; the upper one rises to MaxScale when
        /// that is larger.
        /// </summary>
        const double LimitMinScale = 0.01;
        const double LimitMaxScale = 40.0;

        bool _isTemplateAvailable;

        /// <summary>
        /// Only ever set to true here; clearing it is left to callers.
        /// </summary>
        public bool IsLayoutDirty { get; set; }

        public GridLayoutState()
        {
            this.DisplaySize = SizeD.Empty;
            this.MinCellSize = SizeD.Empty;
            this.ItemCount = 0;
            this.Scale = 1.0;
            this.TranslateX = 0.0;
            this.TranslateY = 0.0;
            this.OverTransform = ScaleTranslation.Identity;
        }

        public bool CanLayout
        {
            // Needs the template applied and a finite spec; SetSpec with a NaN or infinite size
            // empties both sizes and turns this false.
            get { return (_isTemplateAvailable) && (false == this.DisplaySize.IsEmpty) && (false == this.MinCellSize.IsEmpty); }
        }

        public SizeD DisplaySize { get; private set; }

        SizeD MinCellSize { get; set; }

        int ItemCount { get; set; }

        double MinScaleX { get; set; }

        double MinScaleY { get; set; }

        double MinScale
        {
            get { return Math.Min(this.MinScaleX, this.MinScaleY); }
        }

        double MaxScaleX { get; set; }

        double MaxScaleY { get; set; }

        double MaxScale
        {
            get { return Math.Max(this.MaxScaleX, this.MaxScaleY); }
        }

        /// <summary>
        /// Column count at the smallest allowed scale, the upper bound for Zoom. The 0.5 absorbs
        /// rounding: width 999.7 with scaled cells of 100 gives floor(10.002) = 10. A near-zero
        /// cell width falls back to one column per item.
        /// </summary>
        int MaxColumnCount
        {
            get
            {
                var scaledWidth = (this.MinCellSize.Width * this.MinScale);

                if (Math2D.IsAlmostZero(scaledWidth))
                {
                    return this.ItemCount;
                }

                return Math.Max(1, (int)Math.Floor((this.DisplaySize.Width + 0.5) / scaledWidth));
            }
        }

        public GridSize GridSize { get; private set; }

        /// <summary>
        /// Requested scale shared by both axes; ScaleX and ScaleY clamp it per axis, and during a
        /// manipulation it may lie outside MinScale..MaxScale until FixLayout clamps it.
        /// </summary>
        double Scale { get; set; }

        double ScaleX
        {
            get { return Math2D.Clamp(this.Scale, this.MinScaleX, this.MaxScaleX); }
        }

        double ScaleY
        {
            get { return Math2D.Clamp(this.Scale, this.MinScaleY, this.MaxScaleY); }
        }

        /// <summary>
        /// Lowest allowed TranslateY: display height minus total grid height. Display 600 with 5
        /// rows of 200 gives -400, so the offset is kept between -400 and 0.
        /// </summary>
        double MinY
        {
            get
            {
                var scaledHeight = (this.MinCellSize.Height * this.ScaleY);
                return (this.DisplaySize.Height - (scaledHeight * this.GridSize.RowCount));
            }
        }

        double TranslateX { get; set; }

        double TranslateY { get; set; }

        public Point LayoutTranslation
        {
            get { return new Point(this.TranslateX, this.TranslateY); }
        }

        /// <summary>
        /// Cell width always splits the display evenly across columns, while height follows ScaleY,
        /// so a cell can be wider than the content it holds.
        /// </summary>
        public SizeD CellSize
        {
            get
            {
                var width = (this.DisplaySize.Width / this.GridSize.ColumnCount);
                var height = (this.MinCellSize.Height * this.ScaleY);

                return new SizeD(width, height);
            }
        }

        /// <summary>
        /// Scaled minimum cell minus ContainerPadding on both sides: 100×80 with both scales at 2.5
        /// gives 250×200, then 248×198.
        /// </summary>
        public SizeD ContentSize
        {
            get
            {
                var width = (this.MinCellSize.Width * this.ScaleX);
                var height = (this.MinCellSize.Height * this.ScaleY);

                return new SizeD(width - (ContainerPadding.Left + ContainerPadding.Right), height - (ContainerPadding.Top + ContainerPadding.Bottom));
            }
        }

        bool IsManipulating { get; set; }

        bool IsCaptured { get; set; }

        /// <summary>
        /// Cell index and in-cell fractions under the focus when it was captured; later steps move
        /// the layout so this point stays under the focus.
        /// </summary>
        GridPoint CapturedPoint { get; set; }

        /// <summary>
        /// Visual scale and offset for overshoot past the scale limits; identity outside a
        /// manipulation.
        /// </summary>
        public ScaleTranslation OverTransform { get; private set; }

        public bool IsReachLimit { get; private set; }

        /// <summary>
        /// Acts once; later calls return false. The first marks the layout dirty and reports
        /// whether a spec is already present.
        /// </summary>
        public bool NotifyTemplateAvailable()
        {
            if (_isTemplateAvailable)
            {
               return false;
            }

            _isTemplateAvailable = true;
            this.IsLayoutDirty = true;
            return this.CanLayout;
        }

        public void SetSpec(Size displaySize, Size templateSize, Size minCellSize, int itemCount)
        {
            if (Math2D.IsNaNOrInfinity(displaySize.Width) ||
                Math2D.IsNaNOrInfinity(displaySize.Height) ||
                Math2D.IsNaNOrInfinity(minCellSize.Width) ||
                Math2D.IsNaNOrInfinity(minCellSize.Height))
            {
                this.DisplaySize = SizeD.Empty;
                this.MinCellSize = SizeD.Empty;
                this.ItemCount = 0;
                this.IsLayoutDirty = true;
                return;
            }

            // A spec almost equal to the current one leaves scale and offset untouched and does
            // not mark the layout dirty.
            if ((false == this.DisplaySize.IsEmpty) &&
                 this.DisplaySize.Width.AlmostEquals(displaySize.Width) &&
                 this.DisplaySize.Height.AlmostEquals(displaySize.Height) &&
                 (false == this.MinCellSize.IsEmpty) &&
                 this.MinCellSize.Width.AlmostEquals(minCellSize.Width) &&
                 this.MinCellSize.Height.AlmostEquals(minCellSize.Height) &&
                 (this.ItemCount == itemCount))
            {
                return;
            }

            this.IsLayoutDirty = true;

            // Scale and offset restart from the minimum and the top on the first spec, or when
            // display width, minimum cell width or item count changed; a change of heights only
            // clamps them to the new limits.
            var isReset = ((this.DisplaySize.IsEmpty && this.MinCellSize.IsEmpty && (this.ItemCount == 0)) || (false == this.DisplaySize.Width.AlmostEquals(displaySize.Width) || (false == this.MinCellSize.Width.AlmostEquals(minCellSize.Width))) || (this.ItemCount != itemCount));

            this.DisplaySize = new SizeD(displaySize);
            this.MinCellSize = new SizeD(minCellSize);
            this.ItemCount = itemCount;

            // templateSize is used only here, for GridLayouter to pick the starting column and row
            // counts.
            var layoutSize = GridLayouter.GetLayoutSize(displaySize.Width, displaySize.Height, templateSize.Width, templateSize.Height, minCellSize.Width, itemCount);

            // Minimum scale fits the layout's columns across the width and rows down the height,
            // never below the minimum cell. Width 1000, minimum cell width 100 and 4 columns give
            // 250, so MinScaleX is 2.5.
            var scaledCellWidth = Math.Max(minCellSize.Width, (displaySize.Width / layoutSize.ColumnCount));
            var scaledCellHeight = Math.Max(minCellSize.Height, (displaySize.Height / layoutSize.RowCount));

            this.MinScaleX = (scaledCellWidth / minCellSize.Width);
            this.MinScaleY = (scaledCellHeight / minCellSize.Height);

            // Largest scale makes one cell span the width; vertically it is also capped by one
            // cell filling the height. Width 1000, height 600, minimum cell 100×80: MaxScaleX 10,
            // MaxScaleY min(10, 7.5) = 7.5.
            this.MaxScaleX = (displaySize.Width / minCellSize.Width);
            this.MaxScaleY = Math.Min(this.MaxScaleX, displaySize.Height / minCellSize.Height);

            this.Scale = (isReset) ? this.MinScale : Math2D.Clamp(this.Scale, this.MinScale, this.MaxScale);

            var scaledWidth = (this.MinCellSize.Width * this.ScaleX);

            this.GridSize = this.GetGridSize(scaledWidth);
            // Only vertical scrolling carries over; TranslateX always restarts at zero.
            this.TranslateY = (isReset) ? 0.0 : Math2D.Clamp(this.TranslateY, this.MinY, 0.0);
            this.TranslateX = 0.0;

            this.IsReachLimit = false;
            this.IsLayoutDirty = true;
        }

        public void UpdateLayout(double scaleDelta, Point translation, Point focus)
        {
            // Without layout, gesture state is dropped so the next call captures afresh.
            if (false == this.CanLayout)
            {
                this.IsManipulating = false;
                this.IsCaptured = false;
                return;
            }

            if (false == this.IsManipulating)
            {
                this.IsManipulating = true;
                this.IsCaptured = false;
            }

            this.IsReachLimit = false;

            // The incoming focus includes OverTransform; mapping it through that transform gives
            // layout coordinates.
            var correctedFocus = this.OverTransform.TransformPoint(focus);

            // The anchor is taken on the first step and again on any step whose scale factor has
            // magnitude about 1, which does not zoom, so panning moves the anchor while zooming
            // keeps it.
            if ((false == this.IsCaptured) || Math2D.IsAlmostZero(Math.Abs(scaleDelta) - 1.0))
            {
                this.CapturedPoint = this.GetGridPoint(correctedFocus);
                this.IsCaptured = true;
            }

            // New scale is the old one times scaleDelta, held between 0.01 and the larger of 40
            // and MaxScale.
            var scale = Math.Max(LimitMinScale, Math.Min(Math.Max(LimitMaxScale, this.MaxScale), this.Scale * scaleDelta));

            double clippedScale;
            double overScale;
            // Layout follows the clipped scale; the part beyond the limits becomes overScale,
            // shown only through OverTransform.
            this.ClipScale(scale, out clippedScale, out overScale);

            var scaleX = Math2D.Clamp(clippedScale, this.MinScaleX, this.MaxScaleX);
            var scaledWidth = this.MinCellSize.Width * scaleX;

            var scaleY = Math2D.Clamp(clippedScale, this.MinScaleY, this.MaxScaleY);
            var scaledHeight = this.MinCellSize.Height * scaleY;

            var gridSize = this.GetGridSize(scaledWidth);
            // A change in column or row count counts as a reset, which frees the offsets from the
            // limits applied below.
            var isReset = (this.GridSize.IsEmpty || (this.GridSize.ColumnCount != gridSize.ColumnCount) || (this.GridSize.RowCount != gridSize.RowCount));

            this.GridSize = gridSize;

            var width = (this.DisplaySize.Width / this.GridSize.ColumnCount);
            var height = scaledHeight;

            // Anchor position in the new layout; subtracting it from focus plus translation keeps
            // the anchor under the focus.
            var p0 = GetCellPosition(this.GridSize, new SizeD(width, height), this.CapturedPoint.Index);
            p0.X += (width * this.CapturedPoint.FractionX);

            var x = -p0.X + (correctedFocus.X + translation.X);

            // With the grid shape unchanged, a positive x is capped at the current TranslateX and
            // a negative x floored at it.
            if (false == isReset)
            {
                if (x > 0)
                {
                    x = Math.Min(x, this.TranslateX);
                }
                else if (x < 0)
                {
                    x = Math.Max(x, this.TranslateX);
                }
            }

            p0.Y += (height * this.CapturedPoint.FractionY);
            var y = -p0.Y + (correctedFocus.Y + translation.Y);

            if (false == isReset)
            {
                // Past the top, y up to max(0, TranslateY) is kept and the excess damped to a
                // tenth: TranslateY -20 and y 50 keep 0, excess 50, so y becomes 5.
                if (y > 0)
                {
                    var availableTranslateY = Math.Min(y, Math.Max(0.0, this.TranslateY));
                    var overTranslateY = (y - availableTranslateY);
                    y = (availableTranslateY + (overTranslateY * 0.1));
                    this.IsReachLimit = true;
                }
                else
                {
                    // Below this step's lowest offset the same tenth-damping applies.
                    var minY = (this.DisplaySize.Height - (height * this.GridSize.RowCount));

                    if (y < minY)
                    {
                        var availableTranslateY = Math.Max(y, Math.Min(minY, this.TranslateY));
                        var overTranslateY = (y - availableTranslateY);
                        y = (availableTranslateY + (overTranslateY * 0.1));
                        this.IsReachLimit = true;
                    }
                }
            }

            var scaleXClipped = Math2D.Clamp(scale, this.MinScaleX, this.MaxScaleX);
            var scaleYClipped = Math2D.Clamp(scale, this.MinScaleY, this.MaxScaleY);
            // Dirty only when the grid shape changed or a per-axis scale moves; a change that
            // stays clamped on both axes needs no relayout.
            if (isReset || (false == this.ScaleX.AlmostEquals(scaleXClipped)) || (false == this.ScaleY.AlmostEquals(scaleYClipped)))
            {
                this.IsLayoutDirty = true;
            }

            // The unclipped scale is stored, so overshoot accumulates across steps; FixLayout
            // clamps it.
            this.Scale = scale;

            this.TranslateX = x;
            this.TranslateY = y;

            // Ratio of new to previous overshoot, applied about the raw focus and composed with
            // the previous offset.
            var scaleOverClipped = overScale / this.OverTransform.ScaleY;
            var tx = (this.OverTransform.TranslateX * scaleOverClipped) + (-focus.X * scaleOverClipped) + focus.X;
            var ty = (this.OverTransform.TranslateY * scaleOverClipped) + (-focus.Y * scaleOverClipped) + focus.Y;
            this.OverTransform = new ScaleTranslation(overScale, overScale, tx, ty);
        }

        public void FixLayout()
        {
            this.IsManipulating = false;
            this.OverTransform = ScaleTranslation.Identity;

            var scale = Math2D.Clamp(this.Scale, this.MinScale, this.MaxScale);

            // Without an anchor, or below MinScaleX, scale and offset are only clamped.
            if ((this.IsCaptured == false) || (scale < this.MinScaleX))
            {
                var scaleXClipped = Math2D.Clamp(scale, this.MinScaleX, this.MaxScaleX);
                var scaleYClipped = Math2D.Clamp(scale, this.MinScaleY, this.MaxScaleY);
                if ((false == this.ScaleX.AlmostEquals(scaleXClipped)) || (false == this.ScaleY.AlmostEquals(scaleYClipped)))
                {
                    this.IsLayoutDirty = true;
                }

                this.Scale = scale;

                this.TranslateX = 0.0;
                this.TranslateY = Math2D.Clamp(this.TranslateY, this.MinY, 0.0);
            }
            else
            {
                // Otherwise the scale snaps so a cell exactly fills its column, and the offset
                // keeps the anchor at the height it had in the old cell rectangle. Width 1000, 3
                // columns, minimum width 100: scale0 is 3.33.
                var capturedRect = this.GetCellRect(this.CapturedPoint.Index);
                var y1 = (capturedRect.Top + this.TranslateY + (capturedRect.Height * this.CapturedPoint.FractionY));

                var width = (this.DisplaySize.Width / this.GridSize.ColumnCount);
                var scale0 = (width / this.MinCellSize.Width);
                var scaleY = Math2D.Clamp(scale0, this.MinScaleY, this.MaxScaleY);
                var height = (this.MinCellSize.Height * scaleY);

                var p0 = GetCellPosition(this.GridSize, new SizeD(width, height), this.CapturedPoint.Index);
                p0.Y += (height * this.CapturedPoint.FractionY);

                var scaleXClipped = Math2D.Clamp(scale0, this.MinScaleX, this.MaxScaleX);
                var scaleYClipped = Math2D.Clamp(scale0, this.MinScaleY, this.MaxScaleY);
                if ((false == this.ScaleX.AlmostEquals(scaleXClipped)) || (false == this.ScaleY.AlmostEquals(scaleYClipped)))
                {
                    this.IsLayoutDirty = true;
                }

                this.Scale = scale0;

                this.TranslateX = 0.0;
                this.TranslateY = Math2D.Clamp((-p0.Y + y1), this.MinY, 0.0);
            }

            this.IsCaptured = false;
        }

        public void Zoom(int wheelDelta)
        {
            if (false == this.CanLayout)
            {
                return;
            }

            // A positive delta removes a column, a negative one adds one, within
            // 1..MaxColumnCount.
            var columnCount = Math.Max(1, Math.Min(this.MaxColumnCount, this.GridSize.ColumnCount - Math.Sign(wheelDelta)));

            if (columnCount == this.GridSize.ColumnCount)
            {
                return;
            }

            var cellWidth = (this.DisplaySize.Width / columnCount);

            // Factor taking the current scale to cells one column wide: width 1000, minimum width
            // 100, scale 2.5, 3 columns gives 333.3/100/2.5 ≈ 1.33.
            var delta = (cellWidth / this.MinCellSize.Width / this.Scale);
            // Focus at the origin anchors the top-left cell; FixLayout then snaps and clamps.
            this.UpdateLayout(delta, new Point(0, 0), new Point(0, 0));
            this.FixLayout();
        }

        public void Scroll(int wheelDelta)
        {
            // Moves the offset by the raw delta, clamped to MinY..0, without marking the layout
            // dirty.
            this.TranslateY = Math2D.Clamp(this.TranslateY + wheelDelta, this.MinY, 0.0);
        }

        /// <summary>
        /// Returns -1 without a display size. Points outside the grid resolve to the nearest edge
        /// cell, and an empty slot in the last row can return an index at or above ItemCount.
        /// </summary>
        public int GetOrderIndex(Point displayLocation)
        {
            if (this.DisplaySize.IsEmpty)
            {
                return -1;
            }

            var location = this.OverTransform.TransformPoint(displayLocation);
            var p = this.GetGridPoint(location);
            return p.Index;
        }

        GridSize GetGridSize(double scaledCellWidth)
        {
            // 1000 wide with cells of 250 gives 4 columns; 10 items then need ceil(2.5) = 3 rows,
            // and zero items still give 1 row.
            var columnCount = Math2D.IsAlmostZero(scaledCellWidth) ? this.ItemCount : Math.Max(1, (int)Math.Floor((this.DisplaySize.Width + 0.5) / scaledCellWidth));
            var rowCount = Math.Max(1, (int)Math.Ceiling(((double)this.ItemCount / columnCount)));
            return new GridSize(columnCount, rowCount);
        }

        /// <summary>
        /// Row and column are clamped to the grid, so outside it the fractions fall outside 0..1.
        /// Row-major index: 4 columns, row 2, column 1 gives 9.
        /// </summary>
        GridPoint GetGridPoint(Point focus)
        {
            var cellWidth = (this.DisplaySize.Width / this.GridSize.ColumnCount);
            var cellHeight = (this.MinCellSize.Height * this.ScaleY);

            var px = (focus.X - this.TranslateX) / cellWidth;
            var py = (focus.Y - this.TranslateY) / cellHeight;

            var x0 = Math2D.Clamp((int)Math.Floor(px), 0, this.GridSize.ColumnCount - 1);
            var y0 = Math2D.Clamp((int)Math.Floor(py), 0, this.GridSize.RowCount - 1);
            var index = (this.GridSize.ColumnCount * y0) + x0;

            var fx = (px - x0);
            var fy = (py - y0);

            return new GridPoint(index, fx, fy);
        }

        /// <summary>
        /// Inside the limits overScale is 1. Outside, a tenth of the overflow is kept as a ratio:
        /// minimum 2 and scale 1 give (2 - 0.1)/2 = 0.95; maximum 10 and scale 12 give (10 +
        /// 0.2)/10 = 1.02.
        /// </summary>
        void ClipScale(double currentScale, out double clipScale, out double overScale)
        {
            var minScale = this.MinScale;
            if (minScale > currentScale)
            {
                overScale = (minScale - (minScale - currentScale) * 0.1) / minScale;
                clipScale = minScale;
                return;
            }
            var maxScale = this.MaxScale;
            if (maxScale < currentScale)
            {
                overScale = (maxScale - (maxScale - currentScale) * 0.1) / maxScale;
                clipScale = maxScale;
                return;
            }
            clipScale = currentScale;
            overScale = 1.0;
        }

        /// <summary>
        /// Column is index % ColumnCount, row index / ColumnCount; with no columns it returns the
        /// origin.
        /// </summary>
        static Point GetCellPosition(GridSize gridSize, SizeD cellSize, int index)
        {
            if (gridSize.ColumnCount <= 0)
            {
                return new Point(0.0, 0.0);
            }

            var cx = (index % gridSize.ColumnCount);
            var cy = (index / gridSize.ColumnCount);

            var x = (cellSize.Width * cx);
            var y = (cellSize.Height * cy);

            return new Point(x, y);
        }

        /// <summary>
        /// Top-left of a cell in the current layout, before LayoutTranslation.
        /// </summary>
        public Point GetCellPosition(int index)
        {
            var width = (this.DisplaySize.Width / this.GridSize.ColumnCount);
            var height = (this.MinCellSize.Height * this.ScaleY);
            return GetCellPosition(this.GridSize, new SizeD(width, height), index);
        }

        /// <summary>
        /// The scaled cell width is handed to Math2D.CreateUniformRect together with the
        /// column-wide slot.
        /// </summary>
        Rect GetCellRect(int index)
        {
            var width = (this.DisplaySize.Width / this.GridSize.ColumnCount);
            var scaledCellWidth = (this.MinCellSize.Width * this.ScaleX);

            var height = (this.MinCellSize.Height * this.ScaleY);

            var pt = GetCellPosition(this.GridSize, new SizeD(width, height), index);
            var scaledRect = Math2D.CreateUniformRect(new Size(scaledCellWidth, height), new Rect(pt.X, pt.Y, width, height));
            return scaledRect;
        }
    }
}
