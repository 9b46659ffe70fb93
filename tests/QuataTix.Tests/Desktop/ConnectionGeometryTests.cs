/*
 * Checks the geometry used to draw links between cards. It covers the outward unit normal of each
 * port, that the index functions undo the source and destination port lookup tables, and where a
 * Bezier control point lands. Every test calls pure static helpers, so no state is shared between
 * tests.
 */
using DravoNia.UI.Desktop;
using Windows.Foundation;
using Xunit;

namespace QuataTix.Tests.Desktop
{
    public class ConnectionGeometryTests
    {
        [Theory]
        [InlineData(PortLocation.Left, -1, 0)]
        [InlineData(PortLocation.Top, 0, -1)]
        [InlineData(PortLocation.Right, 1, 0)]
        [InlineData(PortLocation.Bottom, 0, 1)]
        [InlineData(PortLocation.Nowhere, 0, 0)]
        public void PortsPointOutwardInScreenCoordinates(PortLocation port, double x, double y)
        {
            // Screen y grows downward, so Top maps to y = -1 and Bottom to y = +1. Nowhere has no
            // direction and yields the zero vector.
            Assert.Equal(new Point(x, y), port.ToUnitNormal());
        }

        [Fact]
        public void PortIndexesInvertTheLookupTables()
        {
            // Each table has four entries, one per real port. Looking an entry up and turning it
            // back into an index must give the same position.
            for (var i = 0; i < 4; i++)
            {
                Assert.Equal(i, CardConnectionPortLookupTables.SourcePortToIndex(CardConnectionPortLookupTables.SourcePortLookupTable[i]));
                Assert.Equal(i, CardConnectionPortLookupTables.DestinationPortToIndex(CardConnectionPortLookupTables.DestinationPortLookupTable[i]));
            }
            // Nowhere appears in neither table, and both index functions report it as -1.
            Assert.Equal(-1, CardConnectionPortLookupTables.SourcePortToIndex(PortLocation.Nowhere));
            Assert.Equal(-1, CardConnectionPortLookupTables.DestinationPortToIndex(PortLocation.Nowhere));
        }

        /// <summary>
        /// The arguments are the port's unit normal, the port point and the far end of the link. In
        /// both expected results the control point sits on the normal out of the port, at (0,0).
        /// </summary>
        [Fact]
        public void ControlPointBendsAtLeastTheAuxOffsetButNoMoreThanHalfTheDistance()
        {
            // Leaving a right port over 100: 50 along the link; the cross axis is not pushed.
            Assert.Equal(new Point(50, 0), BezierControlPointGenerator.GenerateControlPoint(new Point(1, 0), new Point(0, 0), new Point(100, 0)));
            // Leaving a top port over 10: the 40 minimum is capped at half the distance.
            Assert.Equal(new Point(0, -5), BezierControlPointGenerator.GenerateControlPoint(new Point(0, -1), new Point(0, 0), new Point(10, 0)));
        }
    }
}
