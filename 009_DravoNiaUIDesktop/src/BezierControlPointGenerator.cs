/*
 * Computes a Bezier control point by moving the start point along the given normal, with the move
 * on each axis scaled from the gap between start and end.
 */
using Windows.Foundation;
using Math = System.Math;

namespace DravoNia.UI.Desktop
{
    public static class BezierControlPointGenerator
    {
        public static Point GenerateControlPoint(
            Point normal,
            Point startPoint,
            Point endPoint,
            double auxOffset = 40.0
            )
        {
            const double coef = 0.5;
            var dx = endPoint.X - startPoint.X;
            var dy = endPoint.Y - startPoint.Y;
            var dd = Math.Sqrt(dx * dx + dy * dy) * coef;
            // Each axis offset is at least auxOffset but never more than half the distance. E.g.
            // start (0,0) and end (20,0) give dd 10, so offsetX is 10 rather than 40.
            var offsetX = Math.Min(dd, Math.Max(auxOffset, Math.Abs(dx) * coef));
            var offsetY = Math.Min(dd, Math.Max(auxOffset, Math.Abs(dy) * coef));

            var controlX = startPoint.X + offsetX * normal.X;
            var controlY = startPoint.Y + offsetY * normal.Y;

            return new Point(controlX, controlY);
        }
    }
}
