/*
 * Scales points between iPad coordinates at 163 dpi and Windows coordinates at 96 dpi, using the
 * same ratio on each axis.
 */
using Windows.Foundation;

namespace QuataTix.ViewModels.Cards
{
	public static class CompatibleIPadDpiConverter
	{
		private const double WindowsDpi = 96;
		private const double IPadDpi = 163;

		public static Point IPadToWindows(Point point)
		{
			// For example, (163, 326) becomes (96, 192), and WindowsToIPad maps it back.
			return new Point(point.X * (WindowsDpi / IPadDpi), point.Y * (WindowsDpi / IPadDpi));
		}

		public static Point WindowsToIPad(Point point)
		{
			return new Point(point.X * (IPadDpi / WindowsDpi), point.Y * (IPadDpi / WindowsDpi));
		}
	}
}
