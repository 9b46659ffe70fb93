/*
 * Exercises the pan-and-zoom accumulator behind the desktop view. GetMaxScale and GetMinScale give
 * scale limits from the screen and content sizes. A gesture runs BeginAccumulation once, then
 * Accumulate per update, then EndAccumulation. While a pan is past its limit, Accumulate returns a
 * damped overshoot; EndAccumulation returns the pulled-back transform and ends processing. Clip
 * corrects an out-of-range transform in a single call.
 */
using DravoNia.UI;
using DravoNia.UI.Desktop;
using Windows.Foundation;
using Xunit;

namespace QuataTix.Tests.Desktop
{
    public class DesktopScaleTranslationAccumulatorTests
    {
        [Fact]
        public void ScaleLimitsFollowScreenAndContent()
        {
            Assert.Equal(14.1335, DesktopScaleTranslationAccumulator.GetMaxScale(1920, 1080), 4);
            // On a small screen the maximum scale does not drop below 1.
            Assert.Equal(1.0, DesktopScaleTranslationAccumulator.GetMaxScale(100, 100));

            var content = new Rect(0, 0, 2000, 1000);
            Assert.Equal(1838.0 / 2400.0, DesktopScaleTranslationAccumulator.GetMinScale(1920, 1080, content, null), 6);
            // Never above the scale the gesture began at, never below 0.17.
            Assert.Equal(0.5, DesktopScaleTranslationAccumulator.GetMinScale(1920, 1080, content, 0.5));
            Assert.Equal(0.17, DesktopScaleTranslationAccumulator.GetMinScale(1920, 1080, new Rect(0, 0, 100000, 100000), null), 6);
            // An empty content rect gives nothing to fit, so the minimum scale falls back to 1.
            Assert.Equal(1.0, DesktopScaleTranslationAccumulator.GetMinScale(1920, 1080, Rect.Empty, null));
        }

        [Fact]
        public void PinchKeepsTheFocusedContentUnderTheFingers()
        {
            var accumulator = new DesktopScaleTranslationAccumulator();
            var screen = new Rect(0, 0, 1000, 800);
            // The content rect is far larger than the screen, so this pinch reaches no limit. The
            // last argument is the gesture's focus point.
            accumulator.BeginAccumulation(1000, 800, screen, new Rect(-5000, -5000, 10000, 10000), ScaleTranslation.Identity, new Point(100, 100));

            var result = accumulator.Accumulate(new Point(100, 100), 2.0, new Point(0, 0));

            Assert.Equal(2.0, result.ScaleY);
            // Scaling by 2 about the focus point must leave (100,100) where it was on screen.
            Assert.Equal(new Point(100, 100), result.TransformPoint(new Point(100, 100)));
            Assert.False(accumulator.IsDetectReachLimitX);
        }

        [Fact]
        public void PanPastTheLimitIsDampedThenPulledBack()
        {
            var accumulator = new DesktopScaleTranslationAccumulator();
            var screen = new Rect(0, 0, 1000, 800);
            accumulator.BeginAccumulation(1000, 800, screen, new Rect(0, 0, 100, 100), ScaleTranslation.Identity, new Point(0, 0));

            // Panning 5000 to the right with 100-wide content goes far past the horizontal limit.
            // Y is not moved, so only the X limit flags.
            var during = accumulator.Accumulate(new Point(0, 0), 1.0, new Point(5000, 0));

            Assert.True(accumulator.IsDetectReachLimitX);
            Assert.False(accumulator.IsDetectReachLimitY);
            // From these numbers the limit is at 700 and the overshoot is 5000 - 700 = 4300.
            // During the gesture only a tenth of it, 430, is applied.
            Assert.Equal(4300, accumulator.OverX, 6);
            Assert.Equal(700 + 430, during.TranslateX, 6);
            // Ending the gesture drops the overshoot, so the translation returns to the 700 limit.
            Assert.Equal(700, accumulator.EndAccumulation().TranslateX, 6);
            Assert.False(accumulator.IsProcessing);
        }

        [Fact]
        public void ClipBringsAnOverZoomBackToTheMaximum()
        {
            var screen = new Rect(0, 0, 1000, 800);
            // A scale of 20 is above GetMaxScale(1000, 800), so Clip brings it down to exactly
            // that maximum.
            var clipped = DesktopScaleTranslationAccumulator.Clip(1000, 800, screen, new Rect(0, 0, 500, 500), new ScaleTranslation(20, 20, 0, 0));
            Assert.Equal(DesktopScaleTranslationAccumulator.GetMaxScale(1000, 800), clipped.ScaleY, 6);
        }
    }
}
