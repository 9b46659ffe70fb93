/*
 * Holds an immutable width and height as doubles, converts to and from the Windows Runtime Size,
 * and compares sizes with a Math2D.Epsilon tolerance rather than exact equality. Empty marks an
 * unset size with NaN, and IsEmpty also counts infinite or near-zero dimensions.
 */
using System;
using System.Runtime.InteropServices;

namespace DravoNia.Foundation
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SizeD : IEquatable<SizeD>
    {
        /// <summary>
        /// NaN never compares within tolerance, so Empty is unequal to every size, itself included;
        /// test it with IsEmpty.
        /// </summary>
        public static SizeD Empty = new SizeD(double.NaN, double.NaN);

        public static SizeD Zero = new SizeD(0, 0);

        private readonly double _width;

        private readonly double _height;

        public SizeD(double width, double height)
        {
            _width = width;
            _height = height;
        }

        public SizeD(Windows.Foundation.Size size)
        {
            _width = size.Width;
            _height = size.Height;
        }

        public double Width
        {
            get { return _width; }
        }

        public double Height
        {
            get { return _height; }
        }

        public bool IsEmpty
        {
            // One bad dimension is enough: a 0 by 10 size is empty.
            get { return Math2D.IsNaNOrInfinityOrZero(_width, Math2D.Epsilon) || Math2D.IsNaNOrInfinityOrZero(_height, Math2D.Epsilon); }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is SizeD && Equals((SizeD) obj);
        }

        public bool Equals(Windows.Foundation.Size size)
        {
            return (Math.Abs(_width - size.Width) < Math2D.Epsilon) && (Math.Abs(_height - size.Height) < Math2D.Epsilon);
        }

        public bool Equals(SizeD other)
        {
            // Widths 1.0 and 1.0 plus half of Epsilon compare equal, since their difference stays
            // below Epsilon.
            return (Math.Abs(_width - other._width) < Math2D.Epsilon) && (Math.Abs(_height - other._height) < Math2D.Epsilon);
        }

        public override int GetHashCode()
        {
            return _width.GetHashCode()*397 ^ _height.GetHashCode();
        }

        public Windows.Foundation.Size ToSize()
        {
            return new Windows.Foundation.Size(this._width, this._height);
        }

        public static bool operator ==(SizeD left, SizeD right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SizeD left, SizeD right)
        {
            return !left.Equals(right);
        }
    }
}
