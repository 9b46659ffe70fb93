/*
 * Picks, from candidate colors, the one with the most or least contrast against a base color, and
 * tests whether a pair has enough contrast. Each pair is scored by Difference as two normalised
 * numbers, one for brightness and one for summed channel difference. DifferenceComparer orders
 * those scores for the LINQ sorts. Since OrderBy and OrderByDescending are stable, tied candidates
 * keep their input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI;

namespace DravoNia.Foundation
{
    public static class ColorSelector
    {
        #region High contrast colors

        /// <summary>
        /// First throws InvalidOperationException when candidates is empty. The same holds for the
        /// other three selectors.
        /// </summary>
        public static Color SelectHighContrastColor(Color baseColor, IEnumerable<Color> candidates)
        {
            var maxColor = candidates.OrderByDescending(entry => new Difference(baseColor, entry), new DifferenceComparer()).First();
            return maxColor;
        }

        public static int SelectHighContrastIndex(Color baseColor, IEnumerable<Color> candidates)
        {
            // Pairs each color with its input position so the index survives the sort.
            var maxColor = candidates
                .Select((entry, i) => new KeyValuePair<int, Color>(i, entry))
                .OrderByDescending(entry => new Difference(baseColor, entry.Value), new DifferenceComparer())
                .First();
            return maxColor.Key;
        }

        #endregion High contrast colors

        #region Low contrast colors

        public static Color SelectLowContrastColor(Color baseColor, IEnumerable<Color> candidates)
        {
            var minColor = candidates.OrderBy(entry => new Difference(baseColor, entry), new DifferenceComparer()).First();
            return minColor;
        }

        public static int SelectLowContrastIndex(Color baseColor, IEnumerable<Color> candidates)
        {
            var minColor = candidates
                .Select((entry, i) => new KeyValuePair<int, Color>(i, entry))
                .OrderBy(entry => new Difference(baseColor, entry.Value), new DifferenceComparer())
                .First();
            return minColor.Key;
        }

        #endregion Low contrast colors

        #region Determin sufficient for CID 21

        /// <summary>
        /// True only when both scores are at least 0, meaning a brightness difference of at least
        /// 125 and a color difference of at least 500.
        /// </summary>
        public static bool IsSufficientContrast(Color foreColor, Color backColor)
        {
            return new Difference(foreColor, backColor).IsSufficient;
        }

        #endregion Determin sufficient for CID 21

        #region Class Difference

        private class Difference
        {
            /// <summary>
            /// Each score is (raw - base) / range, where range is max - base, so the base maps to 0
            /// and the max to 1: brightness 125 gives 0 and 255 gives 1.
            /// </summary>
            private const double BrightnessDifferenceBaseValue = 125;
            private const double BrightnessDifferenceMaxValue = 255;
            private const double BrightnessDifferenceEnableRange = 130;

            /// <summary>
            /// Color difference 500 gives 0 and 765 gives 1.
            /// </summary>
            private const double ColorDifferenceBaseValue = 500;
            private const double ColorDifferenceMaxValue = 765;
            private const double ColorDifferenceEnableRange = 265;

            public double Brightness { get; }
            public double Color { get; }

            public double Eval => Brightness + Color;
            public bool IsSufficient => Brightness >= 0 && Color >= 0;

            private static double GetBrightness(Color color)
            {
                // Weighted brightness in 0..255, so white gives 255 and black gives 0.
                return (color.R * 299.0 + color.G * 587.0 + color.B * 114.0) / 1000.0;
            }

            private static double GetBrightnessDifference(Color color1, Color color2)
            {
                var color1Brightness = GetBrightness(color1);
                var color2Brightness = GetBrightness(color2);
                return Math.Abs(color1Brightness - color2Brightness);
            }

            private static double GetColorDifference(Color color1, Color color2)
            {
                // Sum of per-channel distances, in 0..765.
                return Math.Abs(color1.R - color2.R) + Math.Abs(color1.G - color2.G) + Math.Abs(color1.B - color2.B);
            }

            public Difference(Color color1, Color color2)
            {
                // Black against white gives (255 - 125) / 130 = 1 and (765 - 500) / 265 = 1. Gray
                // (128,128,128) against black gives about 0.023 and (384 - 500) / 265 ≈ -0.44, so
                // that pair is not sufficient.
                Brightness = (GetBrightnessDifference(color1, color2) - BrightnessDifferenceBaseValue) / BrightnessDifferenceEnableRange;
                Color = (GetColorDifference(color1, color2) - ColorDifferenceBaseValue) / ColorDifferenceEnableRange;
            }
        }

        private class DifferenceComparer : IComparer<Difference>
        {
            #region IComparer members

            public int Compare(Difference x, Difference y)
            {
                // Double.Epsilon is the smallest positive double, so in effect this tests exact
                // equality.
                if (Math.Abs(x.Brightness - y.Brightness) < Double.Epsilon &&
                    Math.Abs(x.Color - y.Color) < Double.Epsilon)
                {
                    return 0;
                }
                if (x.Brightness > y.Brightness && x.Color > y.Color)
                {
                    return 1;
                }
                if (x.Brightness < y.Brightness && x.Color < y.Color)
                {
                    return -1;
                }
                // Reached when the two scores disagree in direction, and then their sum decides:
                // brightness 0.5 with color -0.2 (sum 0.3) ranks above 0.1 with 0.1 (sum 0.2).
                return x.Eval.CompareTo(y.Eval);
            }

            #endregion IComparer members
        }

        #endregion Class Difference
    }
}
