/*
 * Converts points between the 163-DPI space stored on cards and the 96-DPI Windows space by
 * scaling both axes; for example, (163, 326) becomes (96, 192) and back.
 */
using Windows.Foundation;

namespace QuataTix.Logic.ViewModels.Cards
{
    public static class CompatibleIPadDpiConverter
    {
        private const double WindowsDpi = 96.0;
        private const double IPadDpi = 163.0;

        public static Point IPadToWindows(Point point)
        {
            return new Point(point.X * (WindowsDpi / IPadDpi), point.Y * (WindowsDpi / IPadDpi));
        }

        public static Point WindowsToIPad(Point point)
        {
            return new Point(point.X * (IPadDpi / WindowsDpi), point.Y * (IPadDpi / WindowsDpi));
        }
    }
}
