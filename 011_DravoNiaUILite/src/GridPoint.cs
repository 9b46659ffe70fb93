/*
 * Holds an integer index with X and Y fractions. The constructor sets all three values, and they
 * are read-only after that.
 */
namespace DravoNia.UI.Lite
{
    public class GridPoint
    {
        public GridPoint(int index, double fractionX, double fractionY)
        {
            Index = index;
            FractionX = fractionX;
            FractionY = fractionY;
        }

        public int Index { get; }

        public double FractionX { get; }

        public double FractionY { get; }
    }
}
