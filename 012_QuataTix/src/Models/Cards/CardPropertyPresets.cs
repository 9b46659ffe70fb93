/*
 * Supplies the fixed choices offered for card properties: opaque ARGB colors for text and
 * background, font sizes paired with localized labels, horizontal and vertical text alignments,
 * and display durations in seconds. Each list method is an iterator, so its values are produced
 * lazily and a new sequence is built on every enumeration, with nothing cached or shared between
 * callers. The default title colors are chosen from these lists: the default background is the
 * fourth background preset, and the default foreground is the first foreground preset.
 */
namespace QuataTix.Models.Cards
{
    using Prism.Windows.AppModel;
    using System.Collections.Generic;
    using DravoNia.UI;
    using Windows.UI.Xaml;

    public static class CardPropertyPresets
    {
        /// <summary>
        /// Builds a new opaque color on each read, equal to the fourth entry yielded by
        /// GetBackgroundPreset.
        /// </summary>
        public static Windows.UI.Color DefaultTitleBackcolor
        {
            get
            {
                return Windows.UI.Color.FromArgb(255, 202, 231, 241);
            }
        }

        /// <summary>
        /// Opaque black, the same value as the first entry of GetForegroundPreset.
        /// </summary>
        public static Windows.UI.Color DefaultTitleForecolor
        {
            get
            {
                return Windows.UI.Color.FromArgb(255, 0, 0, 0);
            }
        }

        /// <summary>
        /// Yields fifteen colors, all with alpha 255, in a fixed order that callers receive
        /// unchanged; black and white come first.
        /// </summary>
        public static IEnumerable<Windows.UI.Color> GetForegroundPreset()
        {
            yield return Windows.UI.Color.FromArgb(255, 0, 0, 0);
            yield return Windows.UI.Color.FromArgb(255, 255, 255, 255);
            yield return Windows.UI.Color.FromArgb(255, 209, 46, 31);
            yield return Windows.UI.Color.FromArgb(255, 228, 131, 56);
            yield return Windows.UI.Color.FromArgb(255, 255, 230, 0);
            yield return Windows.UI.Color.FromArgb(255, 243, 192, 8);
            yield return Windows.UI.Color.FromArgb(255, 164, 197, 32);
            yield return Windows.UI.Color.FromArgb(255, 9, 163, 24);
            yield return Windows.UI.Color.FromArgb(255, 110, 183, 219);
            yield return Windows.UI.Color.FromArgb(255, 0, 121, 183);
            yield return Windows.UI.Color.FromArgb(255, 255, 159, 171);
            yield return Windows.UI.Color.FromArgb(255, 206, 87, 155);
            yield return Windows.UI.Color.FromArgb(255, 250, 228, 212);
            yield return Windows.UI.Color.FromArgb(255, 112, 65, 27);
            yield return Windows.UI.Color.FromArgb(255, 170, 170, 170);
        }

        /// <summary>
        /// Yields ten opaque colors; the pale tints come first and white and black come last.
        /// </summary>
        public static IEnumerable<Windows.UI.Color> GetBackgroundPreset()
        {
            yield return Windows.UI.Color.FromArgb(255, 255, 212, 220);
            yield return Windows.UI.Color.FromArgb(255, 255, 241, 128);
            yield return Windows.UI.Color.FromArgb(255, 202, 238, 209);
            yield return Windows.UI.Color.FromArgb(255, 202, 231, 241);
            yield return Windows.UI.Color.FromArgb(255, 159, 28, 47);
            yield return Windows.UI.Color.FromArgb(255, 255, 246, 0);
            yield return Windows.UI.Color.FromArgb(255, 0, 121, 87);
            yield return Windows.UI.Color.FromArgb(255, 0, 97, 146);
            yield return Windows.UI.Color.FromArgb(255, 255, 255, 255);
            yield return Windows.UI.Color.FromArgb(255, 0, 0, 0);
        }

        /// <summary>
        /// GetString runs only when the sequence is enumerated, not when this method is called, so
        /// a null loader fails on the first MoveNext. Sizes rise strictly: 15, 30, 40, 50, 80.
        /// </summary>
        public static IEnumerable<TextValuePair<double>> GetFontSizePreset(IResourceLoader resourceLoader)
        {
            yield return new TextValuePair<double> { Value = 15, Text = resourceLoader.GetString("TextSizeAbbreviation_ExtraSmall") };
            yield return new TextValuePair<double> { Value = 30, Text = resourceLoader.GetString("TextSizeAbbreviation_Small") };
            yield return new TextValuePair<double> { Value = 40, Text = resourceLoader.GetString("TextSizeAbbreviation_Medium") };
            yield return new TextValuePair<double> { Value = 50, Text = resourceLoader.GetString("TextSizeAbbreviation_Large") };
            yield return new TextValuePair<double> { Value = 80, Text = resourceLoader.GetString("TextSizeAbbreviation_ExtraLarge") };
        }

        /// <summary>
        /// Left, center, right in that order; Justify is not offered.
        /// </summary>
        public static IEnumerable<TextAlignment> GetHorizontalAlignmentPreset()
        {
            yield return TextAlignment.Left;
            yield return TextAlignment.Center;
            yield return TextAlignment.Right;
        }

        /// <summary>
        /// Top, center, bottom in that order; Stretch is not offered.
        /// </summary>
        public static IEnumerable<VerticalAlignment> GetVerticalAlignmentPreset()
        {
            yield return VerticalAlignment.Top;
            yield return VerticalAlignment.Center;
            yield return VerticalAlignment.Bottom;
        }

        /// <summary>
        /// Yields 159 strictly ascending values, with steps that widen as durations grow: 9 tenths,
        /// 60 whole seconds, 30 values at step 2, 24 at step 5 and 36 at step 10.
        /// </summary>
        public static IEnumerable<double> GetDurationSecondsPreset()
        {
            // Computed as index * 0.1, so 3 gives 0.30000000000000004 rather than exactly 0.3, and
            // exact comparisons against such literals may not match.
            for (var index = 1; index <= 9; index++)
                yield return index * 0.1;
            for (var index = 1; index <= 60; index++)
                yield return index;
            // Starts at 62 because 61 would repeat the step-1 range's spacing; for example 62, 64,
            // ..., 120 gives 30 values.
            for (var index = 62; index <= 120; index += 2)
                yield return index;
            // 125 to 240 in steps of 5 gives 24 values.
            for (var index = 125; index <= 240; index += 5)
                yield return index;
            // 250 to 600 in steps of 10 gives 36 values, ending the sequence at ten minutes.
            for (var index = 250; index <= 600; index += 10)
                yield return index;
        }
    }
}
