/*
 * Computes zoom limits, touch slop and allowed pan ranges for a scaled and translated canvas, and
 * runs a pinch/pan gesture through them. A gesture calls BeginAccumulation, then Accumulate once
 * per input step, then EndAccumulation. The instance fields carry the screen size, viewport,
 * content bounds and running transform between those calls. During the gesture, scale stays within
 * the hard limits and overshooting translation is damped rather than stopped. EndAccumulation, and
 * the public static Clip, snap the transform back inside the screen-dependent scale range and the
 * allowed pan range.
 */
using System;
using DravoNia.UI;
using DravoNia.Foundation;

namespace QuataTix.UI.Desktop
{
	using Windows.Foundation;

	public class DesktopScaleTranslationAccumulator
	{
		/// <summary>
		/// Divisor in the area-based touch-slop and max-scale formulas: sqrt of (scaled screen area
		/// / 7500).
		/// </summary>
		private const double CardAreaBase = 7500;
		private const double MaxScaleRatio = 0.85;
		private const double ThresholdScaleRatio = 0.9;
		public const double ToolbarWidth = 82.0;
		/// <summary>
		/// Hard scale bounds enforced on every Accumulate step; the tighter screen-dependent bounds
		/// are applied only when clipping.
		/// </summary>
		private const double LimitMinScale = 0.08;
		private const double LimitMaxScale = 40;
		/// <summary>
		/// Lowest scale the clip step allows, even if the starting scale was lower.
		/// </summary>
		private const double MinScale = 0.17f;
		private const double MinViewportMargin = 50;
		private const double ViewportMargin = 200;

		/// <summary>
		/// 1920x1080 gives sqrt(1920*0.9*1080*0.9/7500) ≈ 14.96; the result is kept within [1, 40].
		/// </summary>
		public static double GetTouchSlop(double screenWidth, double screenHeight)
		{
			return Math.Max(1, Math.Min(40, Math.Sqrt((screenWidth * ThresholdScaleRatio * screenHeight * ThresholdScaleRatio) / CardAreaBase)));
		}

		/// <summary>
		/// 1920x1080 gives sqrt(2073600*0.7225/7500) ≈ 14.13, kept within [1, LimitMaxScale].
		/// </summary>
		public static double GetMaxScale(double screenWidth, double screenHeight)
		{
			return Math.Max(1, Math.Min(LimitMaxScale, Math.Sqrt((screenWidth * MaxScaleRatio * screenHeight * MaxScaleRatio) / CardAreaBase)));
		}

		/// <summary>
		/// The result never exceeds 1 or prevScale, so clipping never zooms in past the starting
		/// scale. The one exception is that it never returns less than MinScale. With content, it
		/// is the scale that fits the content plus 400 units of padding per axis into the screen,
		/// less the toolbar.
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
				return Math.Max(MinScale, maxScale);
			}
			var contentExtentWidth = Math.Max(screenWidth * 0.5, screenWidth - ToolbarWidth);
			// For non-negative heights this is simply screenHeight.
			var contentExtentHeight = Math.Max(screenHeight * 0.5, screenHeight);
			// 1920x1080 screen with 2000x1000 content: min(1838/2400 ≈ 0.766, 1080/1400 ≈ 0.771) =
			// 0.766, then capped by maxScale and floored at 0.17.
			return Math.Max(MinScale, Math.Min(maxScale, Math.Min((contentExtentWidth / (contentBounds.Width + 400)), (contentExtentHeight / (contentBounds.Height + 400)))));
		}

		/// <summary>
		/// How far the raw translation went past the allowed range on the last Accumulate; zero
		/// when inside it.
		/// </summary>
		public double OverX { get; private set; }

		public double OverY { get; private set; }

		public bool IsProcessing { get; private set; }

		public bool IsDetectReachLimitX { get; private set; }

		public bool IsDetectReachLimitY { get; private set; }

		/// <summary>
		/// Must be called before Accumulate, which reads every field stored here. It clears the
		/// limit flags and records the starting ScaleY, which EndAccumulation uses as the upper
		/// bound for the minimum scale.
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

		/// <summary>
		/// Scale is not clipped here, only translation. The overshoot is stored in OverX/OverY and
		/// the flags, and only 10% of it is kept, which gives rubber-band resistance. For example,
		/// raw X 300 with clipped X 200 gives OverX 100, and X 210 is returned.
		/// </summary>
		private ScaleTranslation DetectLimitAndReport()
		{
			var clipped = ClipTranslation(_screenWidth, _screenHeight, _initialViewport, _contentBounds, _prevTransform);
			this.OverX = _prevTransform.TranslateX - clipped.X;
			this.IsDetectReachLimitX = !Math2D.IsAlmostZero(OverX);
			clipped.X += (OverX * 0.1);
			this.OverY = _prevTransform.TranslateY - clipped.Y;
			this.IsDetectReachLimitY = !Math2D.IsAlmostZero(OverY);
			clipped.Y += (OverY * 0.1);
			return new ScaleTranslation(_prevTransform.ScaleX, _prevTransform.ScaleY, clipped);
		}

		/// <summary>
		/// Updates the running transform with one gesture step and returns the damped, reportable
		/// transform; the stored transform keeps the undamped values.
		/// </summary>
		public ScaleTranslation Accumulate(Point focus, double scaleDelta, Point translationDelta)
		{
			var clippedScaleDelta = ClipScaleDelta(LimitMinScale, LimitMaxScale, _prevTransform.ScaleY, scaleDelta);
			var nextScaleX = (_prevTransform.ScaleX * clippedScaleDelta);
			var nextScaleY = (_prevTransform.ScaleY * clippedScaleDelta);
			// Scales about the focus point so that the content under the finger stays put, then
			// adds the pan. For example, T=0, focus=100, delta=2 gives T'=-100, so content x=100
			// maps to 2*100-100=100.
			var nextTranslateX = ((_prevTransform.TranslateX * clippedScaleDelta) + ((-focus.X) * clippedScaleDelta) + translationDelta.X + focus.X);
			var nextTranslateY = ((_prevTransform.TranslateY * clippedScaleDelta) + ((-focus.Y) * clippedScaleDelta) + translationDelta.Y + focus.Y);
			_prevTransform = new ScaleTranslation(nextScaleX, nextScaleY, nextTranslateX, nextTranslateY);

			_lastFocus = focus;

			return DetectLimitAndReport();
		}

		public ScaleTranslation EndAccumulation()
		{
			IsProcessing = false;
			// Passes the starting scale as prevScale so that the end snap does not zoom in beyond
			// where the gesture began.
			return Clip(_screenWidth, _screenHeight, _initialViewport, _contentBounds, _prevTransform, _lastFocus.X, _lastFocus.Y, _initialScale);
		}

		#region Math

		/// <summary>
		/// Returns the factor that moves scale onto the nearer bound, or 1 when scale is already in
		/// range or near zero. For example, scale 0.1 with min 0.17 gives 1.7.
		/// </summary>
		static double GetClippingScaleDelta(double minScale, double maxScale, double scale)
		{
			if (scale < minScale)
			{
				if (!Math2D.IsAlmostZero(scale))
				{
					return (minScale / scale);
				}
				else
				{
					return 1.0;
				}
			}
			else if (scale > maxScale)
			{
				if (!Math2D.IsAlmostZero(scale))
				{
					return (maxScale / scale);
				}
				else
				{
					return 1.0;
				}
			}
			return 1.0;
		}

		/// <summary>
		/// Bounds the multiplier so that currentScale*delta stays within [minScale, maxScale]. For
		/// example, current 20 and max 40 cap delta at 2.
		/// </summary>
		static double ClipScaleDelta(double minScale, double maxScale, double currentScale, double deltaScale)
		{
			var isNearZero = Math2D.IsAlmostZero(currentScale);
			var min = (isNearZero ? 1 : (minScale / currentScale));
			var max = (isNearZero ? 1 : (maxScale / currentScale));
			return Math2D.Clamp(deltaScale, min, max);
		}

		static Point ClipTranslation(double screenWidth, double screenHeight, Rect viewport, Rect contentBounds, ScaleTranslation transform)
		{
			// With no content the rectangle equals the screen, so both ends of each range are 0
			// and translation is pinned to (0, 0).
			if (contentBounds.IsEmpty)
			{
				var boundsToScreenBounds = new Rect(0, 0, screenWidth, screenHeight);
				var minTranslationX0 = (-boundsToScreenBounds.Left);
				var minTranslationX1 = (-(boundsToScreenBounds.Right - screenWidth));
				var minTranslationXMin = Math.Min(minTranslationX0, minTranslationX1);
				var minTranslationXMax = Math.Max(minTranslationX0, minTranslationX1);

				var translationX = Math2D.Clamp(transform.TranslateX, minTranslationXMin, minTranslationXMax);

				var minTranslationY0 = (-boundsToScreenBounds.Top);
				var minTranslationY1 = (-(boundsToScreenBounds.Bottom - screenHeight));
				var minTranslationYMin = Math.Min(minTranslationY0, minTranslationY1);
				var minTranslationYMax = Math.Max(minTranslationY0, minTranslationY1);

				var translationY = Math2D.Clamp(transform.TranslateY, minTranslationYMin, minTranslationYMax);

				return new Point(translationX, translationY);
			}
			else
			{
				var scale = transform.ScaleOnly();

				// The margin grows with zoom but stays within [50, half the smaller screen side].
				// Scale 0.1 gives 20, raised to 50.
				var margin = Math2D.Clamp(ViewportMargin * scale.ScaleY, MinViewportMargin, Math.Min(screenWidth * 0.5, screenHeight * 0.5));
				var cb = scale.TransformRect(contentBounds);

				// The first range lies between the translation that puts the content's right edge
				// one margin from the screen's right edge and the one that puts its left edge one
				// margin past the toolbar.
				var minTranslationX0 = (screenWidth - cb.Right - margin);
				var minTranslationX1 = (-cb.Left + ToolbarWidth + margin);
				var minTranslationXMin = Math.Min(minTranslationX0, minTranslationX1);
				var minTranslationXMax = Math.Max(minTranslationX0, minTranslationX1);

				var minTranslationY0 = (screenHeight - cb.Bottom - margin);
				var minTranslationY1 = (-cb.Top + margin);
				var minTranslationYMin = Math.Min(minTranslationY0, minTranslationY1);
				var minTranslationYMax = Math.Max(minTranslationY0, minTranslationY1);

				// The second range uses the scaled content grown to at least a screen-sized box
				// (minus toolbar) centred on it and shifted by the toolbar width, so small content
				// can still be moved to centre.
				var cbcenter = Math2D.Center(cb);
				var centerHdiff = (screenWidth - ToolbarWidth) * 0.5;
				var centerVdiff = screenHeight * 0.5;
				var boundsLeft = Math.Min(cb.Left - ToolbarWidth, cbcenter.X - centerHdiff - ToolbarWidth);
				var boundsTop = Math.Min(cb.Top, cbcenter.Y - centerVdiff);
				var boundsRight = Math.Max(cb.Right, cbcenter.X + centerHdiff);
				var boundsBottom = Math.Max(cb.Bottom, cbcenter.Y + centerVdiff);
				var bounds = new Rect(boundsLeft, boundsTop, boundsRight - boundsLeft, boundsBottom - boundsTop);

				var viewBounds = scale.TransformRect(viewport);
				// Includes the starting viewport so that the position the gesture began from stays
				// reachable.
				bounds.Union(viewBounds);

				var minTranslationX0Min = (screenWidth - bounds.Right);
				var minTranslationX0Max = (-bounds.Left);
				var minTranslationX0MinMin = Math.Min(minTranslationX0Min, minTranslationX0Max);
				var minTranslationX0MinMax = Math.Max(minTranslationX0Min, minTranslationX0Max);

				var minTranslationY0Min = (screenHeight - bounds.Bottom);
				var minTranslationY0Max = (-bounds.Top);
				var minTranslationY0MinMin = Math.Min(minTranslationY0Min, minTranslationY0Max);
				var minTranslationY0MinMax = Math.Max(minTranslationY0Min, minTranslationY0Max);

				// The final range is the union of both ranges per axis, taking the lowest minimum
				// and the highest maximum.
				var minTranslationXClamped = Math.Min(minTranslationX0MinMin, minTranslationXMin);
				var maxTranslationXClamped = Math.Max(minTranslationX0MinMax, minTranslationXMax);
				var translationX = Math2D.Clamp(transform.TranslateX, minTranslationXClamped, maxTranslationXClamped);

				var minTranslationYClamped = Math.Min(minTranslationY0MinMin, minTranslationYMin);
				var maxTranslationYClamped = Math.Max(minTranslationY0MinMax, minTranslationYMax);
				var translationY = Math2D.Clamp(transform.TranslateY, minTranslationYClamped, maxTranslationYClamped);

				return new Point(translationX, translationY);
			}
		}

		/// <summary>
		/// Uses the screen centre as the zoom focus and the current ScaleY as prevScale, so scale
		/// only changes when it is below MinScale or above the max scale.
		/// </summary>
		public static ScaleTranslation Clip(double screenWidth, double screenHeight, Rect initialViewport, Rect contentBounds, ScaleTranslation transform)
		{
			return Clip(screenWidth, screenHeight, initialViewport, contentBounds, transform, screenWidth * 0.5, screenHeight * 0.5, null);
		}

		static ScaleTranslation Clip(double screenWidth, double screenHeight, Rect initialViewport, Rect contentBounds, ScaleTranslation transform, double focusX, double focusY, double? prevScale)
		{
			// Factor that brings ScaleY into [GetMinScale, GetMaxScale]; it is 1 when already
			// inside.
			var _scaleDeltaLimit = GetClippingScaleDelta(
					GetMinScale(screenWidth, screenHeight, contentBounds, prevScale ?? transform.ScaleY),
					GetMaxScale(screenWidth, screenHeight),
					transform.ScaleY);

			var scaleX = transform.ScaleX * _scaleDeltaLimit;
			var scaleY = transform.ScaleY * _scaleDeltaLimit;

			// Same focus-anchored scaling as Accumulate, so the snap keeps the focus point fixed
			// on screen.
			var translationX = (transform.TranslateX * _scaleDeltaLimit) + ((-focusX) * _scaleDeltaLimit) + focusX;
			var translationY = (transform.TranslateY * _scaleDeltaLimit) + ((-focusY) * _scaleDeltaLimit) + focusY;

			var clipped = ClipTranslation(screenWidth, screenHeight, initialViewport, contentBounds, new ScaleTranslation(scaleX, scaleY, translationX, translationY));

			return new ScaleTranslation(scaleX, scaleY, clipped);
		}

		#endregion
		private Rect _contentBounds = Rect.Empty;
		private Rect _initialViewport = Rect.Empty;
		/// <summary>
		/// Running transform for the current gesture, undamped and not scale-clipped, so each
		/// Accumulate builds on the raw result.
		/// </summary>
		private ScaleTranslation _prevTransform = ScaleTranslation.Identity;
		private double _initialScale;
		private Point _lastFocus;
		private double _screenHeight;
		private double _screenWidth;
	}
}
