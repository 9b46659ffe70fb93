/*
 * Turns a PortLocation into the outward unit vector of that side. Y grows downward, so Top gives
 * (0, -1).
 */
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
	public static class PortLocationExtension
	{
		public static Point ToUnitNormal(this PortLocation socketPlace)
		{
			switch (socketPlace)
			{
				case PortLocation.Nowhere:
					return new Point(0, 0);
				case PortLocation.Left:
					return new Point(-1, 0);
				case PortLocation.Top:
					return new Point(0, -1);
				case PortLocation.Right:
					return new Point(1, 0);
				case PortLocation.Bottom:
					return new Point(0, 1);
				// Unlisted enum values fall back to the zero vector, the same as Nowhere.
				default:
					return new Point(0, 0);
			}
		}
	}
}
