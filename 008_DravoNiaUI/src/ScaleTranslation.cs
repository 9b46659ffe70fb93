/*
 * Immutable axis-aligned transform that scales each coordinate and then adds a translation, with
 * no rotation or shear. It converts to XAML matrices, inverts itself, and maps points and
 * rectangles, comparing instances with a small absolute tolerance.
 */
using System;
using DravoNia.Foundation;
using Windows.Foundation;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI
{
    public struct ScaleTranslation : IEquatable<ScaleTranslation>
    {
        private readonly double _scaleX;
        private readonly double _scaleY;
        private readonly Point _translation;

        /// <summary>
        /// All four components must each differ by less than 1e-10 for the values to compare equal.
        /// </summary>
        public bool Equals(ScaleTranslation other)
        {
            return System.Math.Abs(_scaleX - other._scaleX) < 0.0000000001 &&
                   System.Math.Abs(_scaleY - other._scaleY) < 0.0000000001 &&
                   System.Math.Abs(_translation.X - other.Translation.X) < 0.0000000001 &&
                   System.Math.Abs(_translation.Y - other.Translation.Y) < 0.0000000001;
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply-xor combination wrap on overflow instead of throwing.
            unchecked
            {
                var hashCode = _scaleX.GetHashCode();
                hashCode = (hashCode * 397) ^ _scaleY.GetHashCode();
                hashCode = (hashCode * 397) ^ _translation.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(ScaleTranslation left, ScaleTranslation right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(ScaleTranslation left, ScaleTranslation right)
        {
            return !left.Equals(right);
        }

        public ScaleTranslation(double scaleX, double scaleY, Point translation)
        {
            _scaleX = scaleX;
            _scaleY = scaleY;
            _translation = translation;
        }

        public ScaleTranslation(double scaleX, double scaleY, double translateX, double translateY)
            : this(scaleX, scaleY, new Point(translateX, translateY))
        {
        }

        public double ScaleX { get { return _scaleX; } }
        public double ScaleY { get { return _scaleY; } }
        public double TranslateX { get { return _translation.X; } }
        public double TranslateY { get { return _translation.Y; } }
        public Point Translation { get { return _translation; } }

        public Matrix ToMatrix()
        {
            var result = new Matrix(
                _scaleX, 0.0,
                0.0, _scaleY,
                _translation.X, _translation.Y);
            return result;
        }

        /// <summary>
        /// Scales about a point given as a fraction of the view size, then translates, so x maps to
        /// (x − o)·s + o + t. With origin (0.5, 0.5), size 200×100 and scale 2, o is (100, 50) and
        /// OffsetX is −100, so x = 100 stays where it is.
        /// </summary>
        public Matrix GetViewMatrix(Point transformOrigin, Size viewSize)
        {
            var transformOriginPoint = new Point(viewSize.Width * transformOrigin.X, viewSize.Height * transformOrigin.Y);
            var result = new Matrix(
                ScaleX, 0.0,
                0.0, ScaleY,
                -transformOriginPoint.X * ScaleX + TranslateX + transformOriginPoint.X,
                -transformOriginPoint.Y * ScaleY + TranslateY + transformOriginPoint.Y);
            return result;
        }

        /// <summary>
        /// Undoes TransformPoint: scale 2 with translation 10 inverts to scale 0.5 with translation
        /// −5, mapping 10 back to 0. A zero scale gives infinite or NaN components under
        /// floating-point division.
        /// </summary>
        public ScaleTranslation Inverse()
        {
            var result = new ScaleTranslation(
                1.0 / ScaleX,
                1.0 / ScaleY,
                new Point(
                    -TranslateX / ScaleX,
                    -TranslateY / ScaleY));
            return result;
        }

        public Point TransformPoint(Point point)
        {
            var x = point.X*ScaleX + TranslateX;
            var y = point.Y*ScaleY + TranslateY;
            return new Point(x, y);
        }

        /// <summary>
        /// Maps only the top-left and bottom-right corners, so width and height stay positive only
        /// while both scales are positive.
        /// </summary>
        public Rect TransformRect(Rect rect)
        {
            var topLeft = TransformPoint(Math2D.LeftTop(rect));
            var bottomRight = TransformPoint(Math2D.RightBottom(rect));
            var result = new Rect(
                topLeft.X,
                topLeft.Y,
                bottomRight.X - topLeft.X,
                bottomRight.Y - topLeft.Y);

            return result;
        }

        /// <summary>
        /// Needed because default(ScaleTranslation) has zero scales, not the identity.
        /// </summary>
        private static readonly ScaleTranslation _identity;

        static ScaleTranslation()
        {
            _identity = new ScaleTranslation(1.0, 1.0, new Point(0.0, 0.0));
        }

        public static ScaleTranslation Identity { get { return _identity; } }

        /// <summary>
        /// Null or any other boxed type compares unequal; a boxed ScaleTranslation uses the
        /// tolerant comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is ScaleTranslation && Equals((ScaleTranslation)obj);
        }
    }
}
