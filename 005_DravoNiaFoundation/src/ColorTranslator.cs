/*
 * Converts a Color to and from an "#AARRGGBB" hex string, formatting and parsing with the
 * invariant culture.
 */
using System;
using System.Globalization;
using Windows.UI;

namespace DravoNia.Foundation
{
    public static class ColorTranslator
    {
        public static string ToColorString(this Color value)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", value.A, value.R, value.G, value.B);
        }

        public static Color FromColorString(string color)
        {
            // A null or empty string yields Transparent.
            if (String.IsNullOrEmpty(color))
            {
                return Colors.Transparent;
            }
            byte a = 0, r = 0, g = 0, b = 0;
            // Only 9-character strings are parsed, and the leading character is not checked. Any
            // other length returns all channels 0, and an unparsable pair leaves just that channel
            // 0. For example, "#FF102030" gives A=255, R=16, G=32, B=48.
            if (color.Length == 9)
            {
                byte.TryParse(color.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a);
                byte.TryParse(color.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r);
                byte.TryParse(color.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g);
                byte.TryParse(color.Substring(7, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);
            }
            return Color.FromArgb(a, r, g, b);
        }
    }
}
