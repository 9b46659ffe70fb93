/*
 * Pins down the numeric helpers in Math2D and its extension methods on Rect, Point, Matrix, Size
 * and SizeD. They cover invalid-value checks, tolerant equality, clamping, aspect-keeping fits and
 * resizes, pixel rounding, segment crossing, inflation, scaling about a pivot, and matrix
 * composition. Each data row gives inputs with an exact expected output, so each row is a worked
 * example of the rule.
 */
using System;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Xunit;

namespace QuataTix.Tests.Foundation
{
    public class Math2DTests
    {
        /// <summary>
        /// 1e-11 counts as zero while 1e-9 does not, so the zero tolerance lies between them. A
        /// negative value is not zero.
        /// </summary>
        [Theory]
        [InlineData(double.NaN, true, true)]
        [InlineData(double.NegativeInfinity, true, true)]
        [InlineData(1e-11, false, true)]
        [InlineData(1e-9, false, false)]
        [InlineData(-3.0, false, false)]
        public void InvalidValueChecks(double value, bool nanOrInfinity, bool nanOrInfinityOrZero)
        {
            Assert.Equal(nanOrInfinity, Math2D.IsNaNOrInfinity(value));
            Assert.Equal(nanOrInfinityOrZero, Math2D.IsNaNOrInfinityOrZero(value));
        }

        /// <summary>
        /// NaN equals NaN here, unlike the == operator. Infinities match only with the same sign. A
        /// 1e-11 gap is equal and a 1e-6 gap is not.
        /// </summary>
        [Theory]
        [InlineData(double.NaN, double.NaN, true)]
        [InlineData(double.NaN, 1.0, false)]
        [InlineData(double.PositiveInfinity, double.PositiveInfinity, true)]
        [InlineData(double.NegativeInfinity, double.PositiveInfinity, false)]
        [InlineData(1.0, 1.0 + 1e-11, true)]
        [InlineData(1.0, 1.000001, false)]
        public void AlmostEqualsToleratesTinyDifferences(double left, double right, bool expected)
        {
            Assert.Equal(expected, Math2D.AlmostEquals(left, right));
        }

        /// <summary>
        /// When min is above max, max wins, so 5 clamped to [10, 3] gives 3. The int and double
        /// overloads must agree.
        /// </summary>
        [Theory]
        [InlineData(5, 0, 10, 5)]
        [InlineData(-1, 0, 10, 0)]
        [InlineData(11, 0, 10, 10)]
        [InlineData(5, 10, 3, 3)]
        public void ClampKeepsValueInRangeMaxWinning(int value, int min, int max, int expected)
        {
            Assert.Equal(expected, Math2D.Clamp(value, min, max));
            Assert.Equal(expected, Math2D.Clamp((double)value, min, max));
        }

        // Fits the source inside the screen keeping its aspect, centred.
        [Theory]
        [InlineData(200, 100, 100, 100, 0, 25, 100, 50)]
        [InlineData(100, 200, 100, 100, 25, 0, 50, 100)]
        [InlineData(10, 10, 40, 20, 10, 0, 20, 20)]
        [InlineData(0, 100, 100, 100, 0, 0, 0, 0)]
        public void UniformRectLetterboxesSource(double sw, double sh, double w, double h, double x, double y, double rw, double rh)
        {
            var expected = new Rect(x, y, rw, rh);
            // Row one: 200x100 into 100x100 scales by 0.5 to 100x50 and is centred, y = (100 - 50)
            // / 2 = 25. A zero source side yields the empty rect 0,0,0,0.
            Assert.Equal(expected, Math2D.CreateUniformRect(sw, sh, w, h));
            Assert.Equal(expected, Math2D.CreateUniformRect(new Size(sw, sh), new Size(w, h)));
            Assert.Equal(new Size(rw, rh), Math2D.CreateUniformSize(new Size(sw, sh), new Size(w, h)));
            // The Rect overload shifts the fitted rect by the target origin (7,9). An empty fit
            // stays at 0,0.
            var shifted = rw == 0 ? expected : new Rect(x + 7, y + 9, rw, rh);
            Assert.Equal(shifted, Math2D.CreateUniformRect(new Size(sw, sh), new Rect(7, 9, w, h)));
        }

        /// <summary>
        /// The larger bound goes to the longer side, so 200x100 gives 80x40 whichever order the
        /// bounds come in. In the 1000x1 row the short side stays 1 rather than 0.1.
        /// </summary>
        [Theory]
        [InlineData(100, 200, 50, 80, 40, 80)]
        [InlineData(200, 100, 80, 50, 80, 40)]
        [InlineData(200, 100, 50, 80, 80, 40)]
        [InlineData(1000, 1, 100, 100, 100, 1)]
        [InlineData(0, 100, 50, 50, 0, 0)]
        public void ResizeFitsBothBounds(double w, double h, double bound1, double bound2, double ew, double eh)
        {
            Assert.Equal(new Size(ew, eh), Math2D.Resize(w, h, bound1, bound2));
        }

        /// <summary>
        /// The longer side becomes longLength and the other scales with it: 300x600 at 1000 gives
        /// 500x1000. The 1x1000 row keeps a short side of 1, and a zero side gives 0x0.
        /// </summary>
        [Theory]
        [InlineData(300, 600, 1000, 500, 1000)]
        [InlineData(600, 300, 1000, 1000, 500)]
        [InlineData(1, 1000, 100, 1, 100)]
        [InlineData(100, 0, 100, 0, 0)]
        [InlineData(0, 100, 100, 0, 0)]
        public void ResizeSetsLongSide(double w, double h, double longLength, double ew, double eh)
        {
            Assert.Equal(new Size(ew, eh), Math2D.Resize(w, h, longLength));
        }

        [Theory]
        [InlineData(2.5, 2.4, 3u, 2u)]
        [InlineData(0.0, 99.5, 0u, 100u)]
        public void PixelSizeRoundsHalfUp(double w, double h, uint ew, uint eh)
        {
            // Rounds half up: 2.5 gives 3, 2.4 gives 2, 99.5 gives 100.
            var size = Math2D.ToPixelSize(new Size(w, h));
            Assert.Equal((ew, eh), (size.Width, size.Height));
        }

        [Theory]
        [InlineData(0, 2, 2, 0, true)]
        [InlineData(0, 1, 2, 3, false)]
        [InlineData(3, 0, 3, 2, false)]
        public void CrossPointOnlyWithinBothSegments(double x1, double y1, double x2, double y2, bool crosses)
        {
            // The segment (0,2)-(2,0) crosses the diagonal at (1,1). (0,1)-(2,3) runs parallel to
            // it. The lines through (3,0)-(3,2) and the diagonal meet at (3,3), which lies outside
            // both segments, so the result is null.
            var cross = Math2D.GetCrossPoint(new Point(0, 0), new Point(2, 2), new Point(x1, y1), new Point(x2, y2));
            Assert.Equal(crosses ? new Point(1, 1) : null, cross);
        }

        [Theory]
        [InlineData(-8, 0, 5, 0, 0, 10)]
        [InlineData(2, 3, -2, -3, 14, 16)]
        public void InflateCollapsesOverDeflatedAxis(double dx, double dy, double x, double y, double w, double h)
        {
            // Each side moves out by dx and dy: with (2,3), 10x10 becomes (-2,-3,14,16). With dx =
            // -8 the width would be 10 - 16 = -6, so it collapses to 0 at the centre x = 5.
            Assert.Equal(new Rect(x, y, w, h), Math2D.Inflate(new Rect(0, 0, 10, 10), new Point(dx, dy)));
        }

        [Fact]
        public void EmptyRectYieldsOriginAndNoArea()
        {
            // An empty rect has centre (0,0) and area 0, and inflating it leaves it empty.
            Assert.Equal(new Point(0, 0), Rect.Empty.Center());
            Assert.Equal(0.0, Rect.Empty.Area());
            Assert.True(Math2D.Inflate(Rect.Empty, new Point(5, 5)).IsEmpty);
            Assert.Equal(new Point(60, 45), new Rect(10, 20, 100, 50).Center());
            // Thickness is left, top, right, bottom: x = -1, y = -2, width 10 + 1 + 2 = 13, height
            // 10 + 2 + 3 = 15.
            Assert.Equal(new Rect(-1, -2, 13, 15), new Rect(0, 0, 10, 10).Inflate(new Thickness(1, 2, 2, 3)));
        }

        [Fact]
        public void TransformsScaleAboutPivotAndComposeInOrder()
        {
            // The pivot is a fraction of the size, so (0.5,0.5) is the centre (5,5). Doubling
            // about it gives (-5,-5,20,20).
            Assert.Equal(new Rect(-5, -5, 20, 20), new Rect(0, 0, 10, 10).Scale(2, 2, new Point(0.5, 0.5)));
            // The left matrix applies first: (1,0) moves to (6,0), then scales to (12,0).
            var translateThenScale = new Matrix(1, 0, 0, 1, 5, 0).Multiply(new Matrix(2, 0, 0, 2, 0, 0));
            Assert.Equal(new Point(12, 0), translateThenScale.Transform(new Point(1, 0)));
            Assert.Equal(new Rect(12, 0, 2, 2), translateThenScale.TransformRect(new Rect(1, 0, 1, 1)));
        }

        [Theory]
        [InlineData(3, 4, 0.6, 0.8)]
        [InlineData(0, 0, 0, 0)]
        public void NormalizeKeepsZeroVector(double x, double y, double ex, double ey)
        {
            // The zero vector comes back as zero rather than NaN.
            Assert.Equal(new Point(ex, ey), new Point(x, y).Normalize());
        }

        [Theory]
        [InlineData(16, 4, 1, 8, 2)]
        [InlineData(16, 0, 1, 0, 0)]
        public void FitWithinAreaKeepsAspect(double area, double w, double h, double ew, double eh)
        {
            // Area 16 at a 4:1 aspect gives 8x2, and a zero side gives 0x0.
            Assert.Equal(new Size(ew, eh), Math2D.FitWithinArea(area, new Size(w, h)));
        }

        [Theory]
        [InlineData(0, 5, true)]
        [InlineData(double.NaN, 1, true)]
        [InlineData(2, 3, false)]
        public void SizeDIsEmptyWhenAnySideIsZeroOrInvalid(double w, double h, bool expected)
        {
            // A SizeD is empty when either side is zero or NaN.
            Assert.Equal(expected, new SizeD(w, h).IsEmpty);
        }
    }
}
