/*
 * Turns a stream of pinch and pan deltas on the desktop into a scale-and-translation transform,
 * and limits how far it can zoom and scroll. A gesture starts with BeginAccumulation, which stores
 * the screen size, viewport, content bounds and starting transform in fields. Repeated Accumulate
 * calls then compound each delta onto the stored transform and return a rubber-banded copy.
 * EndAccumulation finally snaps the result back inside the scale and translation limits. The
 * static Clip does the same snapping for a transform outside a gesture, zooming about the screen
 * centre. Scale limits come from the screen area, and translation limits come from the scaled
 * content bounds plus margins and the toolbar width.
 */
namespace DravoNia.UI.Desktop
{
    using DravoNia.Foundation;
    using System;
    using Windows.Foundation;

    /// <summary>
    /// Provides accumulation of scale and translation for the desktop.
    /// </summary>
    public class DesktopScaleTranslationAccumulator
    {
        /// <summary>
        /// Integer arithmetic makes this 7500; screen area divided by it gives the squared scale
        /// used in GetTouchSlop and GetMaxScale.
        /// </summary>
        const double CardAreaBase = 1500 * 1500 / 300;
        const double MaxScaleRatio = 0.85;
        const double ThresholdScaleRatio = 0.9;
        /// <summary>
        /// Subtracted from the usable width and added to the left translation limits, so content is
        /// laid out beside a strip of this width.
        /// </summary>
        public const double ToolbarWidth = 82;

        /// <summary>
        /// Hard scale limits applied during a gesture by ClipScaleDelta; the tighter screen-based
        /// limits are applied only at the end by Clip.
        /// </summary>
        const double LimitMinScale = 0.08;
        const double LimitMaxScale = 40;
        /// <summary>
        /// Floor for GetMinScale; it is a float literal, so the stored double is only close to
        /// 0.17.
        /// </summary>
        const double MinScale = 0.17f;
        const double MinViewportMargin = 50;
        const double ViewportMargin = 200;

        /// <summary>
        /// Gesture state set by BeginAccumulation; _prevTransform holds the unclipped transform
        /// compounded by every Accumulate call.
        /// </summary>
        Rect _contentBounds = Rect.Empty;
        double _initialScale;
        Rect _initialViewport = Rect.Empty;
        Point _lastFocus;
        ScaleTranslation _prevTransform = ScaleTranslation.Identity;
        double _screenHeight;
        double _screenWidth;

        /// <summary>
        /// Distance by which the latest accumulated translation lies past the allowed range, zero
        /// when inside it.
        /// </summary>
        public double OverX { get; private set; }

        public double OverY { get; private set; }

        public bool IsProcessing { get; private set; }

        public bool IsDetectReachLimitX { get; private set; }

        public bool IsDetectReachLimitY { get; private set; }

        /// <summary>
        /// Computes sqrt(0.81 * width * height / 7500) held in [1, 40]; for 1920x1080 this is about
        /// 14.97.
        /// </summary>
        public static double GetTouchSlop(double screenWidth, double screenHeight) =>
           Math.Max(1, Math.Min(LimitMaxScale, Math.Sqrt(screenWidth * ThresholdScaleRatio * screenHeight * ThresholdScaleRatio / CardAreaBase)));

        /// <summary>
        /// Same form with 0.85 squared; for 1920x1080 this is about 14.13.
        /// </summary>
        public static double GetMaxScale(double screenWidth, double screenHeight) =>
            Math.Max(1, Math.Min(LimitMaxScale, Math.Sqrt(screenWidth * MaxScaleRatio * screenHeight * MaxScaleRatio / CardAreaBase)));

        /// <summary>
        /// Smallest allowed scale: the scale at which the content plus a 200 margin on each side
        /// fits the width less the toolbar and the full height. It is capped at 1 and at prevScale,
        /// and never below MinScale.
        /// </summary>
        public static double GetMinScale(double screenWidth, double screenHeight, Rect contentBounds, double? prevScale)
        {
            var maxScale = 1.0;
            if (prevScale.HasValue)
            {
                maxScale = Math.Min(maxScale, prevScale.Value);
            }
            if (contentBounds.IsEmpty)
            {
                // With no content only the cap applies, so the result is min(1, prevScale) floored
                // at MinScale.
                return Math.Max(MinScale, maxScale);
            }

            var screenWidth2 = Math.Max(screenWidth * 0.5, screenWidth - DesktopScaleTranslationAccumulator.ToolbarWidth);
            // For a non-negative height this is the height itself.
            var screenHeight2 = Math.Max(screenHeight * 0.5, screenHeight);

            // Example: screen 1920x1080 and content 4000x2000 give min(1838/4400, 1080/2400) =
            // 0.418, which is above 0.17 and below 1.
            return Math.Max(MinScale, Math.Min(maxScale, Math.Min(screenWidth2 / (contentBounds.Width + ViewportMargin * 2), screenHeight2 / (contentBounds.Height + ViewportMargin * 2))));
        }

        /// <summary>
        /// Note: This function assumes that mass of remaining position of viewport are reflected to contentBounds.
        /// </summary>
        /// <param name="screenWidth">The screen width.</param>
        /// <param name="screenHeight">The screen height.</param>
        /// <param name="viewport">The initial viewport.</param>
        /// <param name="contentBounds">total area of the cards. contentBounds is in dest of transform</param>
        /// <param name="transform">The transform.</param>
        /// <returns>The clipped translation.</returns>
        private static Point ClipTranslation(double screenWidth, double screenHeight, Rect viewport, Rect contentBounds, ScaleTranslation transform)
        {
            // With no content, both limits on each axis work out to zero, so the translation is
            // pinned to the origin.
            if (contentBounds.IsEmpty)
            {
                var screen = new Rect(0, 0, screenWidth, screenHeight);
                var left = -screen.Left;
                var right = -(screen.Right - screenWidth);
                var leftLimit = Math.Min(left, right);
                var rightLimit = Math.Max(left, right);
                var clippedX = Math2D.Clamp(transform.TranslateX, leftLimit, rightLimit);
                var top = -screen.Top;
                var bottom = -(screen.Bottom - screenHeight);
                var topLimit = Math.Min(top, bottom);
                var bottomLimit = Math.Max(top, bottom);
                var clippedY = Math2D.Clamp(transform.TranslateY, topLimit, bottomLimit);
                return new Point(clippedX, clippedY);
            }

            // Do nothing when content is all in bounds.
            var screenWidthOnlyTransform = new ScaleTranslation(transform.ScaleX, transform.ScaleY, 0, 0);
            // Passing border margin at least
            var viewportMargin = Math2D.Clamp(ViewportMargin * screenWidthOnlyTransform.ScaleY, MinViewportMargin, Math.Min(screenWidth * 0.5, screenHeight * 0.5));
            var dest = screenWidthOnlyTransform.TransformRect(contentBounds);
            // First range spans from the content's right edge sitting a margin inside the screen's
            // right edge to its left edge sitting a margin right of the toolbar. Taking min and
            // max keeps it valid whether the content is wider or narrower than the screen.
            var xLimit0_0 = screenWidth - dest.Right - viewportMargin;
            var xLimit0_1 = -dest.Left + ToolbarWidth + viewportMargin;
            var xLimit0Min = Math.Min(xLimit0_0, xLimit0_1);
            var xLimit0Max = Math.Max(xLimit0_0, xLimit0_1);
            var yLimit0_0 = screenHeight - dest.Bottom - viewportMargin;
            var yLimit0_1 = -dest.Top + viewportMargin;
            var yLimit0Min = Math.Min(yLimit0_0, yLimit0_1);
            var yLimit0Max = Math.Max(yLimit0_0, yLimit0_1);

            // Do nothing when the number of cards is small
            var center = Math2D.Center(dest);
            // Second range grows the content to at least the usable screen size around its centre,
            // shifted left by the toolbar. It also includes the scaled initial viewport, so the
            // view can still reach where it started.
            var screenWidth2 = (screenWidth - ToolbarWidth) * 0.5;
            var screenHeight2 = screenHeight * 0.5;
            var dest2Left = Math.Min(dest.Left - ToolbarWidth, center.X - screenWidth2 - ToolbarWidth);
            var dest2Top = Math.Min(dest.Top, center.Y - screenHeight2);
            var dest2Right = Math.Max(dest.Right, center.X + screenWidth2);
            var dest2Bottom = Math.Max(dest.Bottom, center.Y + screenHeight2);
            var dest2 = new Rect(dest2Left, dest2Top, dest2Right - dest2Left, dest2Bottom - dest2Top);
            var viewRect = screenWidthOnlyTransform.TransformRect(viewport);
            // Rect is a struct, and Union widens dest2 in place.
            dest2.Union(viewRect);
            var xLimit1_0 = screenWidth - dest2.Right;
            var xLimit1_1 = -dest2.Left;
            var xLimit1Min = Math.Min(xLimit1_0, xLimit1_1);
            var xLimit1Max = Math.Max(xLimit1_0, xLimit1_1);
            var yLimit1_0 = screenHeight - dest2.Bottom;
            var yLimit1_1 = -dest2.Top;
            var yLimit1Min = Math.Min(yLimit1_0, yLimit1_1);
            var yLimit1Max = Math.Max(yLimit1_0, yLimit1_1);

            // The allowed range on each axis covers both ranges, so translation is pulled back
            // only when it lies outside both.
            var xLimitMin = Math.Min(xLimit1Min, xLimit0Min);
            var xLimitMax = Math.Max(xLimit1Max, xLimit0Max);
            var yLimitMin = Math.Min(yLimit1Min, yLimit0Min);
            var yLimitMax = Math.Max(yLimit1Max, yLimit0Max);
            var tx = Math2D.Clamp(transform.TranslateX, xLimitMin, xLimitMax);
            var ty = Math2D.Clamp(transform.TranslateY, yLimitMin, yLimitMax);
            return new Point(tx, ty);
        }

        /// <summary>
        /// Returns the factor that moves scale back into [minScale, maxScale], or 1 when it is
        /// already inside; scale 0.1 with minimum 0.17 gives 1.7. A near-zero scale yields 1 rather
        /// than dividing by it.
        /// </summary>
        static double GetClippingScaleDelta(double minScale, double maxScale, double scale)
        {
            if (scale < minScale)
            {
                if (!Math2D.IsAlmostZero(scale))
                {
                    return minScale / scale;
                }
                else
                {
                    // Move to highest priority.
                    return 1;
                }
            }
            if (scale > maxScale)
            {
                if (!Math2D.IsAlmostZero(scale))
                {
                    return maxScale / scale;
                }
                else
                {
                    // Move to highest priority.
                    return 1;
                }
            }
            return 1;
        }

        /// <summary>
        /// Clamps deltaScale so that currentScale times it stays within [minScale, maxScale]; at
        /// scale 30 with maximum 40, a delta of 2 becomes 1.33. A near-zero current scale forces
        /// the delta to 1.
        /// </summary>
        static double ClipScaleDelta(double minScale, double maxScale, double currentScale, double deltaScale)
        {
            var isAlmostZero = Math2D.IsAlmostZero(currentScale);
            var min = isAlmostZero ? 1 : minScale / currentScale;
            var max = isAlmostZero ? 1 : maxScale / currentScale;
            return Math2D.Clamp(deltaScale, min, max);
        }

        /// <summary>
        /// Must run before Accumulate; it resets the limit flags and keeps the starting scale,
        /// which EndAccumulation later passes as prevScale.
        /// </summary>
        public void BeginAccumulation(double screenWidth, double screenHeight, Rect viewport, Rect contentBounds, ScaleTranslation transform, Point focus)
        {
            _screenWidth = screenWidth;
            _screenHeight = screenHeight;
            _initialViewport = viewport;
            _contentBounds = contentBounds;
            _prevTransform = transform;
            _initialScale = _prevTransform.ScaleY;
            _lastFocus = focus;
            IsDetectReachLimitX = false;
            IsDetectReachLimitY = false;
            IsProcessing = true;
        }

        ScaleTranslation DetectLimitAndReport()
        {
            // Clipping works on a copy, and _prevTransform keeps the unclipped value, so later
            // deltas compound from the true finger position.
            var adjustedT = ClipTranslation(_screenWidth, _screenHeight, _initialViewport, _contentBounds, _prevTransform);
            OverX = _prevTransform.TranslateX - adjustedT.X;
            IsDetectReachLimitX = !Math2D.IsAlmostZero(OverX);
            // Showing the clipped position plus a tenth of the overshoot gives a rubber-band feel:
            // a limit of 200 and translation 300 show as 210.
            adjustedT.X += OverX * 0.1;
            OverY = _prevTransform.TranslateY - adjustedT.Y;
            IsDetectReachLimitY = !Math2D.IsAlmostZero(OverY);
            adjustedT.Y += OverY * 0.1;
            return new ScaleTranslation(_prevTransform.ScaleX, _prevTransform.ScaleY, adjustedT);
        }

        public ScaleTranslation Accumulate(Point focus, double scaleDelta, Point translationDelta)
        {
            // Delay scale and translation up to minScale and maxScale.
            var clippedScaleDelta = ClipScaleDelta(LimitMinScale, LimitMaxScale, _prevTransform.ScaleY, scaleDelta);

            var scaleX = _prevTransform.ScaleX * clippedScaleDelta;
            var scaleY = _prevTransform.ScaleY * clippedScaleDelta;
            // Equals focus + d * (T - focus) + delta, which keeps the point under the focus fixed
            // while scaling. With T 0, focus 100 and d 2 the result is -100, and content at 100
            // still lands at screen 100.
            var transX = _prevTransform.TranslateX * clippedScaleDelta - focus.X * clippedScaleDelta + translationDelta.X + focus.X;
            var transY = _prevTransform.TranslateY * clippedScaleDelta - focus.Y * clippedScaleDelta + translationDelta.Y + focus.Y;
            _prevTransform = new ScaleTranslation(scaleX, scaleY, transX, transY);
            _lastFocus = focus;
            return DetectLimitAndReport();
        }

        /// <summary>
        /// Snaps the accumulated transform into the screen-based limits, zooming about the last
        /// focus. Passing the starting scale caps the minimum, so a gesture that zoomed out past
        /// the fit scale comes back to no more than the starting scale.
        /// </summary>
        public ScaleTranslation EndAccumulation()
        {
            IsProcessing = false;
            return Clip(_screenWidth, _screenHeight, _initialViewport, _contentBounds, _prevTransform, _lastFocus.X, _lastFocus.Y, _initialScale);
        }

        /// <summary>
        /// Returns a clipped transform.
        /// </summary>
        /// <param name="screenWidth">The screen width.</param>
        /// <param name="screenHeight">The screen height.</param>
        /// <param name="initialViewport">Transformed viewport</param>
        /// <param name="contentBounds">total area of the cards</param>
        /// <param name="transform">The transform.</param>
        /// <returns>The clipped transform.</returns>
        public static ScaleTranslation Clip(double screenWidth, double screenHeight, Rect initialViewport, Rect contentBounds, ScaleTranslation transform) =>
            DesktopScaleTranslationAccumulator.Clip(
                screenWidth: screenWidth, screenHeight: screenHeight,
                initialViewport: initialViewport, contentBounds: contentBounds, transform: transform,
                focusX: screenWidth * 0.5f, focusY: screenHeight * 0.5f);

        /// <summary>
        /// With prevScale null the current scale caps the minimum, so only scales under MinScale
        /// are raised and larger ones are limited only from above; translation is clipped after
        /// scaling.
        /// </summary>
        static ScaleTranslation Clip(double screenWidth, double screenHeight, Rect initialViewport, Rect contentBounds, ScaleTranslation transform, double focusX, double focusY, double? prevScale = null)
        {
            var scaleDelta = GetClippingScaleDelta(
                minScale: GetMinScale(
                    screenWidth: screenWidth,
                    screenHeight: screenHeight,
                    contentBounds: contentBounds,
                    prevScale: prevScale ?? transform.ScaleY),
                maxScale: GetMaxScale(
                    screenWidth: screenWidth,
                    screenHeight: screenHeight),
                scale: transform.ScaleY);
            var scaleX = transform.ScaleX * scaleDelta;
            var scaleY = transform.ScaleY * scaleDelta;
            // Same focus-preserving form as in Accumulate, without a translation delta.
            var transX = (transform.TranslateX * scaleDelta) - focusX * scaleDelta + focusX;
            var transY = (transform.TranslateY * scaleDelta) - focusY * scaleDelta + focusY;
            var transformedTranslation = DesktopScaleTranslationAccumulator.ClipTranslation(
                screenWidth: screenWidth,
                screenHeight: screenHeight,
                viewport: initialViewport,
                contentBounds: contentBounds,
                transform: new ScaleTranslation(scaleX, scaleY, transX, transY));
            return new ScaleTranslation(scaleX, scaleY, transformedTranslation);
        }
    }
}
