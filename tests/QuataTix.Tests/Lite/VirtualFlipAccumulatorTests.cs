/*
 * Tests VirtualFlipAccumulator, which adds drag offsets to a start position and then snaps or
 * scales the sum against an extent of 900 and a page of 300, so pages sit at 0, -300 and -600.
 */
using DravoNia.UI.Lite;
using Xunit;

namespace QuataTix.Tests.Lite
{
    public class VirtualFlipAccumulatorTests
    {
        [Theory]
        [InlineData(-750, -600)]   // truncates toward the page it started from
        [InlineData(100, 0)]       // before the first page
        [InlineData(-5000, -600)]  // past the last page of 900 / 300
        public void FlipEndsOnAWholePage(double moved, double expected)
        {
            var accumulator = new VirtualFlipAccumulator();
            accumulator.BeginAccumulation(0);
            accumulator.Accumulate(moved);
            Assert.Equal(expected, accumulator.EndAccumulation(900, 300));
        }

        [Fact]
        public void DragPastTheEdgeIsScaledByOverScale()
        {
            var accumulator = new VirtualFlipAccumulator();
            accumulator.BeginAccumulation(-600);
            accumulator.Accumulate(-100);
            // Starting on the last page at -600, a further -100 goes past the edge; an over scale
            // of 0.5 reports -650, and with no over scale the report stays at -600.
            Assert.Equal(-650, accumulator.Report(900, 300, 0.5));
            Assert.Equal(-600, accumulator.Report(900, 300));
        }
    }
}
