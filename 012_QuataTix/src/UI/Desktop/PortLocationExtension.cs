/*
 * Converts a PortLocation into a unit vector that points out of the matching side.
 */
namespace QuataTix.UI.Desktop
{
    using Windows.Foundation;

    public static class PortLocationExtension
    {
        public static Point ToUnitNormal(this PortLocation socketPlace)
        {
            // Y grows downward in XAML coordinates, so Top is (0, -1) and Bottom is (0, 1).
            // Nowhere and any unlisted value give the zero vector.
            switch (socketPlace)
            {
                case PortLocation.Nowhere:
                    return new Point( 0.0,  0.0);
                case PortLocation.Left:
                    return new Point(-1.0,  0.0);
                case PortLocation.Top:
                    return new Point( 0.0, -1.0);
                case PortLocation.Right:
                    return new Point( 1.0,  0.0);
                case PortLocation.Bottom:
                    return new Point( 0.0,  1.0);
                default:
                    return new Point( 0.0,  0.0);
            }
        }
    }
}
