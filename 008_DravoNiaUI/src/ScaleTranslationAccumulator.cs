/*
 * Tracks a pan-and-zoom gesture as a single Matrix. BeginAccumulation loads a starting
 * ScaleTranslation, and each Accumulate call folds in an incremental scale factor and translation
 * about the gesture center. EndAccumulation then settles the result. During the gesture, scale is
 * held only to the hard bounds LimitMinScale and LimitMaxScale. The softer range, from a
 * fit-to-screen minimum up to MaxScale, is checked by the IsReached methods and restored at the
 * end. Translation limits come from scaling the panel bounds about a pivot derived from screenSize
 * and screenOrigin, and then requiring the padded panel to cover the screen or to sit centered.
 */
using System;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using DravoNia.Foundation;
using Point = Windows.Foundation.Point;
using Size = Windows.Foundation.Size;
using Rect = Windows.Foundation.Rect;

namespace DravoNia.UI
{
    /// <summary>
    /// Holds mutable gesture state in one matrix, so an instance follows one gesture at a time; the
    /// static members use only their arguments.
    /// </summary>
    public sealed class ScaleTranslationAccumulator
    {
        /// <summary>
        /// True from BeginAccumulation until EndAccumulation finishes, including when
        /// EndAccumulation throws.
        /// </summary>
        private bool _isActive;
        /// <summary>
        /// Current accumulated transform; the limit and report calculations read back only M11,
        /// M22, OffsetX and OffsetY.
        /// </summary>
        private Matrix _matrix;

        public ScaleTranslationAccumulator()
        {
            _matrix = Matrix.Identity;
        }

        #region プロパティ

        public bool IsActive
        {
            get { return _isActive; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// Scales by M11/M22 about the screen pivot and drops the matrix's own offset and skew
        /// terms: x maps to M11*(x - pivot.X) + pivot.X. With M11 = 2 and pivot 100, x = 150 maps
        /// to 200 and the pivot itself stays put.
        /// </summary>
        private static Matrix GetScaleMatrix(Matrix matrix, Point screenOriginPosition)
        {
            return new Matrix(matrix.M11, 0, 0, matrix.M22,
                -screenOriginPosition.X * matrix.M11 + screenOriginPosition.X,
                -screenOriginPosition.Y * matrix.M22 + screenOriginPosition.Y);
        }

        /// <summary>
        /// Returns the allowed OffsetX range as Left..Right and the OffsetY range as Top..Bottom.
        /// With offset t, the padded left edge lands at min.X + t and the right edge at max.X + t.
        /// So t &lt;= -min.X keeps the left edge at or before 0, and t &gt;= W - max.X keeps the
        /// right edge at or past the screen width. For a wider panel that gives W - max.X..-min.X.
        /// For a narrower one the two values swap, and Min/Max keep Left &lt;= Right, so the panel
        /// stays inside the screen.
        /// </summary>
        private static Thickness GetTranslationLimit(Matrix matrix, Point screenOrigin, Size screenSize, Rect panelBounds, Thickness padding)
        {
            var screenOriginPosition = screenSize.ToPoint().Multiply(screenOrigin);

            var transform = GetScaleMatrix(matrix, screenOriginPosition);

            var min = transform.Transform(new Point(panelBounds.Left, panelBounds.Top)).Subtract(new Point(padding.Left, padding.Top));
            var max = transform.Transform(new Point(panelBounds.Right, panelBounds.Bottom)).Add(new Point(padding.Right, padding.Bottom));

            var maxTranslate = min.Subtract(new Point(0, 0));
            var minTranslate = max.Subtract(screenSize.ToPoint());

            // Example: screen width 100, panel 0..200 at scale 1, no padding: -min.X = 0 and -(200
            // - 100) = -100, so Left = -100 and Right = 0.
            return new Thickness(Math.Min(-maxTranslate.X, -minTranslate.X),
                Math.Min(-maxTranslate.Y, -minTranslate.Y), 
                Math.Max(-maxTranslate.X, -minTranslate.X), 
                Math.Max(-maxTranslate.Y, -minTranslate.Y));
        }

        /// <summary>
        /// Same bounds as GetTranslationLimit, except on an axis where the padded, scaled panel is
        /// more than half a pixel shorter than the screen. There, both bounds collapse to one
        /// offset that moves the panel point e onto the screen pivot, which locks that axis in
        /// place.
        /// </summary>
        public static Thickness GetCenteringTranslationLimit(Matrix sourceMatrix, Point screenOrigin, Size screenSize, Rect panelBounds, Thickness padding)
        {
            var screenOriginPosition = screenSize.ToPoint().Multiply(screenOrigin);

            var transform = GetScaleMatrix(sourceMatrix, screenOriginPosition);

            // e is the panel point found from panelBounds and screenOrigin, after scaling about
            // the pivot.
            var e = transform.Transform(panelBounds.SizeAsPoint().Multiply(screenOrigin).Add(panelBounds.LeftTop()));
            var min = transform.Transform(new Point(panelBounds.Left, panelBounds.Top)).Subtract(new Point(padding.Left, padding.Top));
            var max = transform.Transform(new Point(panelBounds.Right, panelBounds.Bottom)).Add(new Point(padding.Right, padding.Bottom));

            var maxTranslate = min.Subtract(new Point(0, 0));
            var minTranslate = max.Subtract(screenSize.ToPoint());

            // Example: screen width 100, screenOrigin x 0.5 so pivot x 50, panel 0..60 at scale 1:
            // e.X = 30, translate.X = 20, and the panel then occupies 20..80.
            var translate = screenOriginPosition.Subtract(e);

            // Padded, scaled panel extent on this axis; mox is the screen space left over. Below
            // the 0.5 threshold, a panel that fills the screen to within half a pixel uses the
            // range path instead of being locked.
            var @ox = max.X - min.X;
            var mox = screenSize.Width - @ox;

            double xMax, xMin;
            if (mox > 0.5)
            {
                xMax = translate.X;
                xMin = translate.X;
            }
            else
            {
                xMax = Math.Min(-maxTranslate.X, -minTranslate.X);
                xMin = Math.Max(-maxTranslate.X, -minTranslate.X);
            }

            var @oy = max.Y - min.Y;
            var moy = screenSize.Height - @oy;

            double yMax, yMin;
            if (moy > 0.5)
            {
                yMax = translate.Y;
                yMin = translate.Y;
            }
            else
            {
                yMax = Math.Min(-maxTranslate.Y, -minTranslate.Y);
                yMin = Math.Max(-maxTranslate.Y, -minTranslate.Y);
            }
            
            // The Min value goes in Left/Top, so Left/Top is the lower bound and Right/Bottom the
            // upper, matching GetTranslationLimit.
            return new Thickness(xMax, yMax, xMin, yMin);
        }

        /// <summary>
        /// Soft minimum scale: the scale at which the panel fits the padded screen in both
        /// dimensions, capped at desc.MinScale and floored at desc.LimitMinScale. A zero-sized
        /// panel, or padding larger than the screen, gives a fit of 0, leaving LimitMinScale.
        /// Example: screen 100x200, panel 200x200, no padding: fits of 0.5 and 1.0 give 0.5, and
        /// with MinScale 1 and LimitMinScale 0.25 the result stays 0.5.
        /// </summary>
        public static double GetMinScale(Size screenSize, Rect panelBounds, Thickness padding, ScaleTranslationDesc desc)
        {
            return Math.Max(desc.LimitMinScale, Math.Min(desc.MinScale, Math.Min(
                Math.Abs(panelBounds.Width) < Math2D.Epsilon ? 0.0 : Math.Max(0, screenSize.Width - (padding.Left + padding.Right)) / (panelBounds.Width),
                Math.Abs(panelBounds.Height) < Math2D.Epsilon ? 0.0 : Math.Max(0, screenSize.Height - (padding.Top + padding.Bottom)) / (panelBounds.Height))));
        }

        /// <summary>
        /// One incremental step. The gesture center is taken relative to the pivot and mapped
        /// through the current matrix to give p. A scale by the clamped factors about p, plus the
        /// translation, is then combined with matrix via Multiply.
        /// </summary>
        private static Matrix UpdateMatrix(Matrix matrix, Point screenOrigin, Size screenSize, Point center, double scale, Point translation, ScaleTranslationDesc desc)
        {
            var p = matrix.Transform(new Point(center.X - screenSize.Width * screenOrigin.X, center.Y - screenSize.Height * screenOrigin.Y));

            // Per-step bounds keep M11*sx and M22*sy within LimitMinScale..LimitMaxScale. For
            // example, M11 = 2 with LimitMaxScale 4 caps sx at 2 even when scale is 3. A near-zero
            // current scale sets both bounds to 0, so that factor becomes 0.
            var minScaleX = Math.Abs(matrix.M11) < Math2D.Epsilon ? 0.0 : desc.LimitMinScale / matrix.M11;
            var minScaleY = Math.Abs(matrix.M22) < Math2D.Epsilon ? 0.0 : desc.LimitMinScale / matrix.M22;
            var maxScaleX = Math.Abs(matrix.M11) < Math2D.Epsilon ? 0.0 : desc.LimitMaxScale / matrix.M11;
            var maxScaleY = Math.Abs(matrix.M22) < Math2D.Epsilon ? 0.0 : desc.LimitMaxScale / matrix.M22;

            var sx = Math.Max(minScaleX, Math.Min(maxScaleX, scale));
            var sy = Math.Max(minScaleY, Math.Min(maxScaleY, scale));

            // x maps to sx*(x - p.X) + p.X + translation.X, so p stays fixed under the scale and
            // the translation is added on top.
            var m = new Matrix(
                sx, 0, 
                0, sy, 
                -p.X * sx + translation.X + p.X,
                -p.Y * sy + translation.Y + p.Y);

            return matrix.Multiply(m);
        }

        private void UpdateMatrix(Point screenOrigin, Size screenSize, Point center, double scale, Point translation, ScaleTranslationDesc desc)
        {
            _matrix = UpdateMatrix(_matrix, screenOrigin, screenSize, center, scale, translation, desc);
        }

        /// <summary>
        /// Replaces _matrix outright, so calling this mid-gesture discards everything accumulated
        /// so far.
        /// </summary>
        public void BeginAccumulation(ScaleTranslation scaleTranslation)
        {
            _isActive = true;
            _matrix = scaleTranslation.ToMatrix();
        }

        /// <summary>
        /// scale and translation are deltas on top of the accumulated state, not absolute values,
        /// because each call multiplies into _matrix.
        /// </summary>
        public void Accumulate(Point screenOrigin, Size screenSize, Point center, double scale, Point translation, ScaleTranslationDesc desc)
        {
            UpdateMatrix(screenOrigin, screenSize, center, scale, translation, desc);
        }

        /// <summary>
        /// Checks the soft range: either axis below GetMinScale or above desc.MaxScale counts, even
        /// though Accumulate lets scale roam between LimitMinScale and LimitMaxScale.
        /// </summary>
        public bool IsReachedScaleLimit(Size screenSize, Rect panelBounds, Thickness padding, ScaleTranslationDesc desc)
        {
            var minScale = GetMinScale(screenSize, panelBounds, padding, desc);
            if (_matrix.M11 < minScale || _matrix.M11 > desc.MaxScale)
            {
                return true;
            }
            if (_matrix.M22 < minScale || _matrix.M22 > desc.MaxScale)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Signed distance of OffsetX outside the centering limits: positive past the upper bound,
        /// negative below the lower bound, 0 inside. Example: limits -100..0 and OffsetX 30 give
        /// 30.
        /// </summary>
        public double GetOverX(Point screenOrigin, Size screenSize, Rect panelBounds, Thickness padding)
        {
            var limit = GetCenteringTranslationLimit(_matrix, screenOrigin, screenSize, panelBounds, padding);

            var ox = Math.Max(limit.Left, Math.Min(limit.Right, _matrix.OffsetX));
            var overX = _matrix.OffsetX - ox;
            return overX;
        }

        public double GetOverX(Point screenOrigin, Size screenSize, Rect panelBounds)
        {
            return GetOverX(screenOrigin, screenSize, panelBounds, new Thickness(0));
        }

        /// <summary>
        /// Vertical counterpart of GetOverX, using Top/Bottom.
        /// </summary>
        public double GetOverY(Point screenOrigin, Size screenSize, Rect panelBounds, Thickness padding)
        {
            var limit = GetCenteringTranslationLimit(_matrix, screenOrigin, screenSize, panelBounds, padding);

            var oy = Math.Max(limit.Top, Math.Min(limit.Bottom, _matrix.OffsetY));
            var overY = _matrix.OffsetY - oy;

            return overY;
        }

        public double GetOverY(Point screenOrigin, Size screenSize, Rect panelBounds)
        {
            return GetOverY(screenOrigin, screenSize, panelBounds, new Thickness(0));
        }

        /// <summary>
        /// True when the horizontal overshoot exceeds Math2D.Epsilon in either direction.
        /// </summary>
        public bool IsReachedHorizontalLimit(Point screenOrigin, Size screenSize, Rect panelBounds, Thickness padding)
        {
            var overX = GetOverX(screenOrigin, screenSize, panelBounds, padding);
            return Math.Abs(overX) > Math2D.Epsilon;
        }

        public bool IsReachedHorizontalLimit(Point screenOrigin, Size screenSize, Rect panelBounds)
        {
            return IsReachedHorizontalLimit(screenOrigin, screenSize, panelBounds, new Thickness(0));
        }

        public bool IsReachedVerticalLimit(Point screenOrigin, Size screenSize, Rect panelBounds, Thickness padding)
        {
            var overY = GetOverY(screenOrigin, screenSize, panelBounds, padding);
            return Math.Abs(overY) > Math2D.Epsilon;
        }

        public bool IsReachedVerticalLimit(Point screenOrigin, Size screenSize, Rect panelBounds)
        {
            return IsReachedVerticalLimit(screenOrigin, screenSize, panelBounds, new Thickness(0));
        }

        public bool IsReachedLimit(Point screenOrigin, Size screenSize, Rect panelBounds, ScaleTranslationDesc desc)
        {
            return IsReachedLimit(screenOrigin, screenSize, panelBounds, new Thickness(0), desc);
        }

        /// <summary>
        /// Scale is checked first. Translation overshoot uses the centering limits for the current,
        /// not yet corrected, scale, the same calculation as GetOverX and GetOverY.
        /// </summary>
        public bool IsReachedLimit(Point screenOrigin, Size screenSize, Rect panelBounds, Thickness padding, ScaleTranslationDesc desc)
        {
            if (IsReachedScaleLimit(screenSize, panelBounds, padding, desc))
            {
                return true;
            }

            var limit = GetCenteringTranslationLimit(_matrix, screenOrigin, screenSize, panelBounds, padding);

            var ox = Math.Max(limit.Left, Math.Min(limit.Right, _matrix.OffsetX));
            var overX = _matrix.OffsetX - ox;
            var oy = Math.Max(limit.Top, Math.Min(limit.Bottom, _matrix.OffsetY));
            var overY = _matrix.OffsetY - oy;

            return Math.Abs(overX) > Math2D.Epsilon || Math.Abs(overY) > Math2D.Epsilon;
        }

        public ScaleTranslation Report(Point screenOrigin, Size screenSize, Rect panelBounds, double overScale = 0, bool isClip = false)
        {
            return Report(screenOrigin, screenSize, panelBounds, new Thickness(0), overScale, isClip);
        }

        /// <summary>
        /// Converts the live matrix for display without changing state, passing scale through
        /// unclamped. Each offset is clamped to the translation limits, and its overshoot v is
        /// added back times overScale: 0 pins the offset to the limit and 1 gives the raw offset.
        /// Example: upper bound 0, OffsetX 30, overScale 0.3 gives 9.
        /// </summary>
        public ScaleTranslation Report(Point screenOrigin, Size screenSize, Rect panelBounds, Thickness padding, double overScale = 0, bool isClip = false)
        {
            // With isClip, X is clamped hard to the centering limits with no overshoot, while Y
            // keeps the plain limits with rubber-band overshoot.
            if (isClip)
            {
                var limit = GetTranslationLimit(_matrix, screenOrigin, screenSize, panelBounds, padding);
                var centering = GetCenteringTranslationLimit(_matrix, screenOrigin, screenSize, panelBounds, padding);

                var ox = Math.Max(centering.Left, Math.Min(centering.Right, _matrix.OffsetX));
                var oy = Math.Max(limit.Top, Math.Min(limit.Bottom, _matrix.OffsetY));
                var vy = _matrix.OffsetY - oy;

                var osx = _matrix.M11;
                var osy = _matrix.M22;

                var tx = ox;
                var ty = oy + vy * overScale;

                return new ScaleTranslation(osx, osy, new Point(tx, ty));
            }
            else
            {
                // Both axes use the plain limits, so a narrow panel can sit anywhere inside the
                // screen here instead of being centered.
                var limit = GetTranslationLimit(_matrix, screenOrigin, screenSize, panelBounds, padding);

                var ox = Math.Max(limit.Left, Math.Min(limit.Right, _matrix.OffsetX));
                var vx = _matrix.OffsetX - ox;
                var oy = Math.Max(limit.Top, Math.Min(limit.Bottom, _matrix.OffsetY));
                var vy = _matrix.OffsetY - oy;

                var osx = _matrix.M11;
                var osy = _matrix.M22;

                var tx = ox + vx * overScale;
                var ty = oy + vy * overScale;

                return new ScaleTranslation(osx, osy, new Point(tx, ty));
            }
        }

        /// <summary>
        /// Only M22 picks the factor, which UpdateMatrix then applies to both axes.
        /// </summary>
        private double GetClippingScale(Size screenSize, Rect panelBounds, Thickness padding, ScaleTranslationDesc desc)
        {
            var scaleY = _matrix.M22;
            return GetClippingScale(screenSize, panelBounds, padding, scaleY, desc);
        }

        /// <summary>
        /// Returns the factor that brings scaleY back into GetMinScale..desc.MaxScale: 1 when
        /// already inside, otherwise the ratio to the nearer bound. Example: scaleY 0.4 with a
        /// minimum of 0.5 gives 1.25, and scaleY 0 gives 0.
        /// </summary>
        private static double GetClippingScale(Size screenSize, Rect panelBounds, Thickness padding, double scaleY, ScaleTranslationDesc desc)
        {
            double c = 1.0;
            var minScale = GetMinScale(screenSize, panelBounds, padding, desc);

            if (scaleY < minScale)
            {
                c = Math.Abs(scaleY) < Math2D.Epsilon ? 0.0 : minScale / scaleY;
            }
            else if (scaleY > desc.MaxScale)
            {
                c = Math.Abs(scaleY) < Math2D.Epsilon ? 0.0 : desc.MaxScale / scaleY;
            }
            return c;
        }

        public ScaleTranslation EndAccumulation(Point screenOrigin, Size screenSize, Point center, Rect panelBounds, ScaleTranslationDesc desc)
        {
            return EndAccumulation(screenOrigin, screenSize, center, panelBounds, new Thickness(0), desc);
        }

        /// <summary>
        /// Settles the gesture. It first rescales about center by the clipping factor, still
        /// bounded by the hard limits inside UpdateMatrix. It then clamps the offsets to the
        /// centering limits for the new scale. The clamped offsets go only into the returned value;
        /// _matrix keeps the unclamped ones.
        /// </summary>
        public ScaleTranslation EndAccumulation(Point screenOrigin, Size screenSize, Point center, Rect panelBounds, Thickness padding, ScaleTranslationDesc desc)
        {
            try
            {
                var c = GetClippingScale(screenSize, panelBounds, padding, desc);

                UpdateMatrix(screenOrigin, screenSize, center, c, new Point(0, 0), desc);

                var limit = GetCenteringTranslationLimit(_matrix, screenOrigin, screenSize, panelBounds, padding);

                var ox = Math.Max(limit.Left, Math.Min(limit.Right, _matrix.OffsetX));
                var oy = Math.Max(limit.Top, Math.Min(limit.Bottom, _matrix.OffsetY));

                return new ScaleTranslation(_matrix.M11, _matrix.M22, new Point(ox, oy));
            }
            finally
            {
                // Runs even when a calculation throws, so IsActive is false after every
                // EndAccumulation call.
                _isActive = false;
            }
        }

        /// <summary>
        /// Static counterpart of EndAccumulation for any given ScaleTranslation; it reads and
        /// writes no instance state.
        /// </summary>
        public static ScaleTranslation ClipTransform(ScaleTranslation transform, Point screenOrigin, Size screenSize, Point center, Rect panelBounds, Thickness padding, ScaleTranslationDesc desc)
        {
            var matrix = transform.ToMatrix();

            var scaleY = matrix.M22;
            var c = GetClippingScale(screenSize, panelBounds, padding, scaleY, desc);

            matrix = UpdateMatrix(matrix, screenOrigin, screenSize, center, c, new Point(0, 0), desc);

            var limit = GetCenteringTranslationLimit(matrix, screenOrigin, screenSize, panelBounds, padding);

            var ox = Math.Max(limit.Left, Math.Min(limit.Right, matrix.OffsetX));
            var oy = Math.Max(limit.Top, Math.Min(limit.Bottom, matrix.OffsetY));

            return new ScaleTranslation(matrix.M11, matrix.M22, new Point(ox, oy));
        }

        #endregion
    }
}
