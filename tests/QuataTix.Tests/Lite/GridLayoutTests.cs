/*
 * Tests the Lite grid layout. GridLayouter and GridSizeEvaluator choose the column and row counts,
 * and GridLayoutState turns a display size, item size and item count into cell sizes, cell
 * positions, hit tests, scroll limits, wheel zoom and pinch behaviour. Most state tests use the
 * Layout helper, which sets up a 1000 x 600 display with 200 x 150 items.
 */
using DravoNia.UI.Lite;
using Windows.Foundation;
using Xunit;

namespace QuataTix.Tests.Lite
{
    public class GridLayoutTests
    {
        [Fact]
        public void GridShapeFollowsTheDisplayOrientation()
        {
            // Twelve 200 x 200 items give a 4 x 3 grid on an 800 x 600 display, and 3 x 4 when the
            // width and height swap.
            var landscape = GridLayouter.GetLayoutSize(800, 600, 200, 200, 100, 12);
            Assert.Equal((4, 3), (landscape.ColumnCount, landscape.RowCount));
            var portrait = GridLayouter.GetLayoutSize(600, 800, 200, 200, 100, 12);
            Assert.Equal((3, 4), (portrait.ColumnCount, portrait.RowCount));
        }

        [Fact]
        public void GridNeverExceedsTheColumnsThatFitAndIsNeverEmpty()
        {
            // A 50-wide display fits no 200-wide column, yet one column is still used, so 5 items
            // take 5 rows. Zero items still give a 1 x 1 grid.
            var narrow = GridLayouter.GetLayoutSize(50, 600, 200, 200, 100, 5);
            Assert.Equal((1, 5), (narrow.ColumnCount, narrow.RowCount));
            var none = GridLayouter.GetLayoutSize(800, 600, 200, 200, 100, 0);
            Assert.Equal((1, 1), (none.ColumnCount, none.RowCount));
        }

        [Fact]
        public void EqualScoreKeepsTheEarlierCandidate()
        {
            var evaluator = new GridSizeEvaluator();
            // Evaluate returns true when a candidate becomes the current best. The second call
            // returns false, so (5, 4) stays; the third call replaces it, and GetSize reports 3
            // columns.
            Assert.True(evaluator.Evaluate(5, 4, 10));
            Assert.False(evaluator.Evaluate(4, 5, 10));
            Assert.True(evaluator.Evaluate(3, 7, 11));
            Assert.Equal(3, evaluator.GetSize().ColumnCount);
        }

        static GridLayoutState Layout(int itemCount)
        {
            var state = new GridLayoutState();
            state.NotifyTemplateAvailable();
            state.SetSpec(new Size(1000, 600), new Size(200, 150), new Size(200, 150), itemCount);
            return state;
        }

        [Fact]
        public void CellsSplitTheWidthAndKeepTheItemAspect()
        {
            var state = new GridLayoutState();
            // NotifyTemplateAvailable returns false here, and CanLayout becomes true only after
            // SetSpec.
            Assert.False(state.NotifyTemplateAvailable());
            Assert.False(state.CanLayout);
            state.SetSpec(new Size(1000, 600), new Size(200, 150), new Size(200, 150), 10);
            Assert.True(state.CanLayout);

            Assert.Equal((4, 3), (state.GridSize.ColumnCount, state.GridSize.RowCount));
            // Four columns split the 1000 width into cells 250 wide, and the expected height is
            // 200. Index 5 in four columns is column 1, row 1, which puts it at (250, 200).
            Assert.Equal(250, state.CellSize.Width, 6);
            Assert.Equal(200, state.CellSize.Height, 6);
            Assert.Equal(new Point(250, 200), state.GetCellPosition(5));
        }

        [Fact]
        public void PointsMapToTheCellUnderThemClampedToTheGrid()
        {
            // Hit testing returns -1 before any spec has been set.
            Assert.Equal(-1, new GridLayoutState().GetOrderIndex(new Point(10, 10)));
            var state = Layout(10);
            // (260, 210) falls in column 1, row 1 of the 250 x 200 cells, giving index 1 * 4 + 1 =
            // 5. A negative point is clamped to cell 0.
            Assert.Equal(5, state.GetOrderIndex(new Point(260, 210)));
            Assert.Equal(0, state.GetOrderIndex(new Point(-10, -10)));
        }

        [Fact]
        public void ScrollStaysBetweenTheLastRowAndTheTop()
        {
            var state = Layout(30); // 5 x 6 cells of 200 x 150 on a 600 high display
            state.Scroll(-120);
            Assert.Equal(-120, state.LayoutTranslation.Y);
            // Six rows of 150 make 900 of content on a 600 display, so scrolling stops at -300; at
            // the other end it stops at 0.
            state.Scroll(-1000);
            Assert.Equal(-300, state.LayoutTranslation.Y);
            state.Scroll(1000);
            Assert.Equal(0, state.LayoutTranslation.Y);
        }

        [Fact]
        public void WheelZoomChangesOneColumnWithinTheLimit()
        {
            var state = Layout(30);
            // A wheel delta of -120 moves to 5 columns and +120 moves back to 4, which restores
            // 250-wide cells.
            state.Zoom(-120);
            Assert.Equal(5, state.GridSize.ColumnCount);
            state.Zoom(120);
            Assert.Equal(4, state.GridSize.ColumnCount);
            Assert.Equal(250, state.CellSize.Width, 6);
            state.Zoom(-120);
            Assert.Equal(5, state.GridSize.ColumnCount);
        }

        [Fact]
        public void PanDuringTheRubberBandKeepsTheContentUnderTheFinger()
        {
            var state = Layout(30);
            state.UpdateLayout(10.0, new Point(0, 0), new Point(500, 300)); // past MaxScale: rubber band
            var before = state.LayoutTranslation;
            state.UpdateLayout(1.0, new Point(0, 0), new Point(200, 100)); // a pan step captures again
            // The pan step right after the rubber band must leave the translation unchanged, so
            // capturing again does not make the content jump.
            Assert.Equal(before.X, state.LayoutTranslation.X, 6);
            Assert.Equal(before.Y, state.LayoutTranslation.Y, 6);
        }
    }
}
