using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using MathExtension = System.Math;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Provides 2D calcultion with classical operators.
    /// </summary>
    public static class Math2D
    {
        /// <summary>
        /// Small value used to avoid errors by dividing by zero or
        /// by multiplying an extremely large value.
        /// This is negligible value.
        /// </summary>
        public const double Epsilon = 1e-10;


        /// <summary>
        /// Returns true if value is NaN or Infinity; otherwise, false.
        /// </summary>
        public static bool IsNaNOrInfinity(this double value)
        {
            // Tests only for NaN and Infinity; finite values pass, including zero.
            return (Double.IsNaN(value) || Double.IsInfinity(value));
        }

        /// <summary>
        /// Returns true if value is NaN or Infinity or Zero; otherwise, false.
        /// </summary>
        public static bool IsNaNOrInfinityOrZero(this double value, double epsilon = Epsilon)
        {
            if (Double.IsNaN(value))
            {
                return true;
            }

            if (Double.IsInfinity(value))
            {
                return true;
            }

            // Values with magnitude below epsilon count as zero. With the default, 1e-11 counts as
            // zero and 1e-9 does not.
            return (MathExtension.Abs(value) < epsilon);
        }

        /// <summary>
        /// Returns whether it's almost zero.
        /// </summary>
        public static bool IsAlmostZero(double value, double epsilon = Epsilon)
        {
            return (MathExtension.Abs(value) < epsilon);
        }

        /// <summary>
        /// Returns whether the left-value is almost-equal to the right-value.
        /// </summary>
        /// <param name="left">The value to compare.</param>
        /// <param name="right">The value to compare.</param>
        /// <returns>Returns true if left-right is almost zero.</returns>
        public static bool AlmostEquals(this double left, double right)
        {
            // NaN is never equal to NaN under ==, so both-NaN is handled here to make the
            // comparison reflexive.
            if (double.IsNaN(left) && double.IsNaN(right))
            {
                return true;
            }

            // Equal infinities subtract to NaN, which would fail the tolerance test, so they are
            // matched explicitly.
            if (double.IsNegativeInfinity(left) && double.IsNegativeInfinity(right))
            {
                return true;
            }

            if (double.IsPositiveInfinity(left) && double.IsPositiveInfinity(right))
            {
                return true;
            }

            // Uses a fixed absolute tolerance, not a relative one. For large magnitudes such as
            // 1e7, neighbouring doubles differ by more than 1e-10.
            return IsAlmostZero((left - right), Math2D.Epsilon);
        }

        /// <summary>
        /// Returns whether the left is almost-equal to the right.
        /// </summary>
        /// <param name="left">The value to compare.</param>
        /// <param name="right">The value to compare.</param>
        /// <returns>Returns true if left-right is almost zero.</returns>
        public static bool AlmostEquals(this Rect left, Rect right)
        {
            // All four components must match within the tolerance. Empty rects carry infinite or
            // NaN components, which the scalar overload handles.
            return (AlmostEquals(left.X, right.X) 
                    && AlmostEquals(left.Y, right.Y)
                    && AlmostEquals(left.Width, right.Width)
                    && AlmostEquals(left.Height, right.Height));
        }


        #region Utility
        //====================================================================//
        /// <summary>
        /// Converts a radian to a degree.
        /// </summary>
        public static double ToDegree(double radian)
        {
            // Example: π maps to 180 and π/2 maps to 90.
            return (radian * 180.0 / Math.PI);
        }
        #endregion


        #region Point Operator
        //====================================================================//
        /// <summary>
        /// 2D vector add for <see cref="Point">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to add.</param>
        /// <returns>
        /// Result of add calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Point Add(this Point point, double value)
        {
            // Adds the same scalar to both axes. Example: (1, 2) plus 3 gives (4, 5).
            return new Point(point.X + value, point.Y + value);
        }

        /// <summary>
        /// 2D vector subtract for <see cref="Point">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to subtract.</param>
        /// <returns>
        /// Result of subtract calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Point Subtract(this Point point, double value)
        {
            return new Point(point.X - value, point.Y - value);
        }

        /// <summary>
        /// 2D vector multiply for <see cref="Point">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to multiply.</param>
        /// <returns>
        /// Result of multiply calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Point Multiply(this Point point, double value)
        {
            return new Point(point.X * value, point.Y * value);
        }

        /// <summary>
        /// 2D vector divide for <see cref="Point">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to divide.</param>
        /// <returns>
        /// Result of divide calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Point Divide(this Point point, double value)
        {
            // Dividing by zero yields infinities or NaN and does not throw.
            return new Point(point.X / value, point.Y / value);
        }


        /// <summary>
        /// 2D vector min for <see cref="Point">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to compare.</param>
        /// <returns>
        /// Result of min calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Point Min(this Point point, double value)
        {
            return new Point(MathExtension.Min(point.X, value), MathExtension.Min(point.Y, value));
        }


        /// <summary>
        /// 2D vector max for <see cref="Point">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to compare.</param>
        /// <returns>
        /// Result of max calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Point Max(this Point point, double value)
        {
            return new Point(MathExtension.Max(point.X, value), MathExtension.Max(point.Y, value));
        }


        /// <summary>
        /// 2D vector clip for <see cref="Point">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="min">Value to compare.</param>
        /// <param name="max">Value to compare.</param>
        /// <returns>
        /// Result of clip calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Point Clip(this Point point, double min, double max)
        {
            // Applies max first and then min, so if min is greater than max the result is min.
            // Example: x=5, min=10, max=3 gives 10.
            return Max(Min(point, max), min);
        }


        /// <summary>
        /// 2D vector add for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to add.</param>
        /// <param name="p2">Value to add.</param>
        /// <returns></returns>
        public static Point Add(this Point p1, Point p2)
        {
            return new Point(p1.X + p2.X, p1.Y + p2.Y);
        }

        /// <summary>
        /// 2D vector subtract for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to subtract.</param>
        /// <param name="p2">Value to subtract.</param>
        /// <returns></returns>
        public static Point Subtract(this Point p1, Point p2)
        {
            return new Point(p1.X - p2.X, p1.Y - p2.Y);
        }


        /// <summary>
        /// 2D vector multiply for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to multiply.</param>
        /// <param name="p2">Value to multiply.</param>
        /// <returns></returns>
        public static Point Multiply(this Point p1, Point p2)
        {
            return new Point(p1.X * p2.X, p1.Y * p2.Y);
        }


        /// <summary>
        /// 2D vector divide for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to divide.</param>
        /// <param name="p2">Value to divide.</param>
        /// <returns></returns>
        public static Point Divide(this Point p1, Point p2)
        {
            // Dividing by a zero component gives an infinity or NaN on that axis only.
            return new Point(p1.X / p2.X, p1.Y / p2.Y);
        }


        /// <summary>
        /// 2D vector dot for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to multiply.</param>
        /// <param name="p2">Value to multiply.</param>
        /// <returns></returns>
        public static double Dot(this Point p1, Point p2)
        {
            return p1.X * p2.X + p1.Y * p2.Y;
        }

        /// <summary>
        /// 2D vector cross for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to multiply.</param>
        /// <param name="p2">Value to multiply.</param>
        /// <returns></returns>
        public static double Cross(this Point p1, Point p2)
        {
            // The result is the signed area of the parallelogram spanned by the two vectors. It is
            // positive when p2 lies counter-clockwise from p1 in a y-up frame. Example: (1,0) and
            // (0,1) give 1.
            return p1.X * p2.Y - p1.Y * p2.X;
        }

        /// <summary>
        /// 2D vector lengthSq for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to compare.</param>
        /// <returns></returns>
        public static double LengthSq(this Point p1)
        {
            // Squared length avoids the square root when only comparing distances.
            return Dot(p1, p1);
        }


        /// <summary>
        /// 2D vector length for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to compare.</param>
        /// <returns></returns>
        public static double Length(this Point p1)
        {
            return MathExtension.Sqrt(LengthSq(p1));
        }


        /// <summary>
        /// 2D vector normalize for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to compare.</param>
        /// <returns>Normalized vector.</returns>
        public static Point Normalize(this Point p1)
        {
            var length = Length(p1);
            var normalized = 0.0;
            // A zero vector stays (0, 0) instead of turning into NaN.
            if (length > 0)
            {
                normalized = 1.0 / length;
            }
            return new Point(p1.X * normalized, p1.Y * normalized);
        }

        /// <summary>
        /// 2D vector abs for <see cref="Point">.
        /// </summary>
        /// <param name="point">Value to compare.</param>
        /// <returns>Absolute vector.</returns>
        public static Point Abs(this Point point)
        {
            return new Point(MathExtension.Abs(point.X), MathExtension.Abs(point.Y));
        }

        /// <summary>
        /// 2D vector max for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to compare.</param>
        /// <param name="p2">Value to compare.</param>
        /// <returns></returns>
        public static Point Max(this Point p1, Point p2)
        {
            return new Point(MathExtension.Max(p1.X, p2.X), MathExtension.Max(p1.Y, p2.Y));
        }

        /// <summary>
        /// 2D vector min for <see cref="Point">.
        /// </summary>
        /// <param name="p1">Value to compare.</param>
        /// <param name="p2">Value to compare.</param>
        /// <returns></returns>
        public static Point Min(this Point p1, Point p2)
        {
            return new Point(MathExtension.Min(p1.X, p2.X), MathExtension.Min(p1.Y, p2.Y));
        }

        /// <summary>
        /// 2D vector clip for <see cref="Point">.
        /// </summary>
        /// <param name="target">Value to compare.</param>
        /// <param name="min">Value to compare.</param>
        /// <param name="max">Value to compare.</param>
        /// <returns></returns>
        public static Point Clip(this Point target, Point min, Point max)
        {
            return Max(Min(target, max), min);
        }


        /// <summary>
        /// Interpolates two values.
        /// </summary>
        public static double Interpolate(double start, double end, double ratio)
        {
            // The ratio is not clamped, so values outside 0..1 extrapolate. Example: start=0,
            // end=10, ratio=1.5 gives 15.
            return start + (end - start) * ratio;
        }


        /// <summary>
        /// Interpolates two points independently.
        /// </summary>
        public static Point Interpolate(Point start, Point end, double ratio)
        {
            return new Point(Interpolate(start.X, end.X, ratio), Interpolate(start.Y, end.Y, ratio));
        }
        #endregion


        #region Size Operator
        //====================================================================//
        /// <summary>
        /// 2D vector add for <see cref="Size">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to add.</param>
        /// <returns>
        /// Result of add calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Size Add(this Size point, double value)
        {
            return new Size(point.Width + value, point.Height + value);
        }

        /// <summary>
        /// 2D vector subtract for <see cref="Size">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to subtract.</param>
        /// <returns>
        /// Result of subtract calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Size Subtract(this Size point, double value)
        {
            return new Size(point.Width - value, point.Height - value);
        }

        /// <summary>
        /// 2D vector multiply for <see cref="Size">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to multiply.</param>
        /// <returns>
        /// Result of multiply calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Size Multiply(this Size point, double value)
        {
            return new Size(point.Width * value, point.Height * value);
        }

        /// <summary>
        /// 2D vector divide for <see cref="Size">.
        /// </summary>
        /// <param name="point">Original instance to compute.</param>
        /// <param name="value">Value to divide.</param>
        /// <returns>
        /// Result of divide calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Size Divide(this Size point, double value)
        {
            // Dividing by zero yields infinite or NaN dimensions. Size may reject negative results
            // from this or from Subtract.
            return new Size(point.Width / value, point.Height / value);
        }


        /// <summary>
        /// 2D vector max for <see cref="Size">.
        /// </summary>
        /// <param name="p1">Original instance to compute.</param>
        /// <param name="p2">Value to compare.</param>
        /// <returns>
        /// Result of max calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Size Max(this Size p1, Size p2)
        {
            return new Size(MathExtension.Max(p1.Width, p2.Width), MathExtension.Max(p1.Height, p2.Height));
        }


        /// <summary>
        /// 2D vector min for <see cref="Size">.
        /// </summary>
        /// <param name="p1">Original instance to compute.</param>
        /// <param name="p2">Value to compare.</param>
        /// <returns>
        /// Result of min calculation. Original value will not
        /// change before this method call.
        /// </returns>
        public static Size Min(this Size p1, Size p2)
        {
            return new Size(MathExtension.Min(p1.Width, p2.Width), MathExtension.Min(p1.Height, p2.Height));
        }
        #endregion


        #region Rect Operator
        //====================================================================//
        /// <summary>
        /// Gets left-top point of a rect.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <returns>
        /// The left-top coordinate if the rect is not empty; otherwise, (0, 0).
        /// </returns>
        public static Point LeftTop(this Rect rect)
        {
            // An empty Rect has infinite position and negative-infinite size, so every corner
            // helper returns the origin instead of those values.
            if (rect.IsEmpty)
            {
                return new Point(0, 0);
            }

            return new Point(rect.X, rect.Y);
        }

        /// <summary>
        /// Gets right-bottom point of a rect.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <returns>
        /// The right-bottom coordinate if the rect is not empty; otherwise, (0, 0).
        /// </returns>
        public static Point RightBottom(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return new Point(0, 0);
            }

            return new Point(rect.Right, rect.Bottom);
        }

        /// <summary>
        /// Gets right-top point of a rect.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <returns>
        /// The right-top coordinate if the rect is not empty; otherwise, (0, 0).
        /// </returns>
        public static Point RightTop(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return new Point(0, 0);
            }

            return new Point(rect.Right, rect.Top);
        }

        /// <summary>
        /// Gets left-bottom point of a rect.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <returns>
        /// The left-bottom coordinate if the rect is not empty; otherwise, (0, 0).
        /// </returns>
        public static Point LeftBottom(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return new Point(0, 0);
            }

            return new Point(rect.Left, rect.Bottom);
        }


        /// <summary>
        /// Enumerates left-top, right-top, right-bottom, and left-bottom points of a rect.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public static IEnumerable<Point> CornerPoints(this Rect rect)
        {
            // The corners are yielded in clockwise order on screen: left-top, right-top,
            // right-bottom, left-bottom. An empty rect yields (0, 0) four times.
            yield return Math2D.LeftTop(rect);
            yield return Math2D.RightTop(rect);
            yield return Math2D.RightBottom(rect);
            yield return Math2D.LeftBottom(rect);
        }


        /// <summary>
        /// Creates a point from the size of a rect.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <returns></returns>
        public static Point SizeAsPoint(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return new Point(0, 0);
            }

            return new Point(rect.Width, rect.Height);
        }


        /// <summary>
        /// Gets the size of a rect.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <returns></returns>
        public static Size Size(this Rect rect)
        {
            // Unlike SizeAsPoint, this has no empty check and copies the Rect's Width and Height
            // directly.
            return new Size(rect.Width, rect.Height);
        }


        /// <summary>
        /// Gets a point of the center.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <returns></returns>
        public static Point Center(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return new Point(0, 0);
            }

            // Example: rect (10, 20, 100, 50) has half size (50, 25), giving a center of (60, 45).
            var halfSize = SizeAsPoint(rect).Multiply(0.5);
            return Math2D.LeftTop(rect).Add(halfSize);
        }


        /// <summary>
        /// Adds inflation volume both to the top and the bottom.
        /// </summary>
        /// <param name="rect">Rect instance to inflate.</param>
        /// <param name="volume">
        /// A point consisted with x=left&right, y=top&bottom.
        /// </param>
        /// <returns>
        /// It returns instance of new rect that has been inflated.
        /// Original rect will not change its value.
        /// </returns>
        public static Rect Inflate(this Rect rect, Point volume)
        {
            if (rect.IsEmpty)
            {
                // Inflating or deflating an empty rect leaves it empty.
                return rect;
            }

            var left = rect.Left - volume.X;
            var top = rect.Top - volume.Y;
            var right = rect.Right + volume.X;
            var bottom = rect.Bottom + volume.Y;

            // If deflating pushes the edges past each other, the axis collapses to zero length at
            // the original center. Example: X=0, Width=10, volume.X=-8 gives left 8 and right 2,
            // so the result has x=5 and width 0.
            var x = (left > right) ? (rect.X + rect.Width / 2.0) : left;
            var y = (top > bottom) ? (rect.Y + rect.Height / 2.0) : top;
            var width = (left > right) ? 0.0 : (right - left);
            var height = (top > bottom) ? 0.0 : (bottom - top);
            return new Rect(x, y, width, height);
        }


        /// <summary>
        /// Adds inflation volume both to the top and the bottom.
        /// </summary>
        /// <param name="rect">Rect instance to inflate.</param>
        /// <param name="thickness">
        /// A value consisted with left, top, right, and bottom.
        /// </param>
        /// <returns>
        /// It returns instance of new rect that has been inflated.
        /// Original rect will not change its value.
        /// </returns>
        public static Rect Inflate(this Rect rect, Thickness thickness)
        {
            // This overload has no empty check and no collapse guard. Thickness values that exceed
            // the size make a negative width or height, which Rect may reject.
            return new Rect(
                rect.X - thickness.Left, rect.Y - thickness.Top,
                rect.Width + thickness.Left + thickness.Right, rect.Height + thickness.Top + thickness.Bottom);
        }


        /// <summary>
        /// Returns area size of a rect.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <returns>
        /// Area value of rect. If the rect is empty, zero.
        /// </returns>
        public static double Area(this Rect rect)
        {
            if (rect.IsEmpty)
            {
                return 0.0;
            }

            // Example: a 4×5 rect has area 20.
            return rect.Width * rect.Height;
        }

        /// <summary>
        /// Gets translated rect from position of original rect.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <param name="tx">X value to translate.</param>
        /// <param name="ty">Y value to translate.</param>
        /// <returns></returns>
        public static Rect Translate(this Rect rect, double tx, double ty)
        {
            return new Rect(rect.X + tx, rect.Y + ty, rect.Width, rect.Height);
        }

        /// <summary>
        /// Gets scaled rect from original size of rect.
        /// Affine transformation is used for the scaling process.
        /// </summary>
        /// <param name="rect">Source rect instance.</param>
        /// <param name="scaleX">X factor value.</param>
        /// <param name="scaleY">Y factor value.</param>
        /// <param name="pivot">
        /// Lets say page is rectangle size of (1,1) then sets its center at (0.5, 0.5) etc.
        /// The center is center of rectangle for both the width and height
        /// if the rectangle's size is (1,1).
        /// </param>
        /// <returns></returns>
        public static Rect Scale(this Rect rect, double scaleX, double scaleY, Point pivot)
        {
            var cx = rect.X + rect.Width * pivot.X;
            var cy = rect.Y + rect.Height * pivot.Y;
            // The transform scales about the pivot point (cx, cy), so that point stays fixed.
            // Example: rect (0,0,10,10), scale 2, pivot (0.5,0.5) gives (-5,-5,20,20).
            return new Matrix(scaleX, 0, 0, scaleY, -cx * scaleX + cx, -cy * scaleY + cy).TransformRect(rect);
        }


        /// <summary>
        /// Launches matrix multiply calculation.
        /// </summary>
        /// <param name="m1">Source matrix instance.</param>
        /// <param name="m2">Destination matrix instance.</param>
        /// <returns>
        /// New matrix instance that matched two matrixes.
        /// </returns>
        public static Matrix Multiply(this Matrix m1, Matrix m2)
        {
            // This is a row-vector affine product, so m1 is applied first and m2 second. Each row
            // of m1 is extended with an implicit third column of 0, 0, 1, which the values of c
            // below supply.
            var matrix = new Matrix();

            var a = m1.M11;
            var b = m1.M12;
            var c = 0.0;
            matrix.M11 = m2.M11 * a + m2.M21 * b + m2.OffsetX * c;
            matrix.M12 = m2.M12 * a + m2.M22 * b + m2.OffsetY * c;

            a = m1.M21;
            b = m1.M22;
            c = 0.0;
            matrix.M21 = m2.M11 * a + m2.M21 * b + m2.OffsetX * c;
            matrix.M22 = m2.M12 * a + m2.M22 * b + m2.OffsetY * c;

            a = m1.OffsetX;
            b = m1.OffsetY;
            c = 1.0;
            // The offset row uses c=1, so m2's translation is added on top of m1's transformed
            // offset.
            matrix.OffsetX = m2.M11 * a + m2.M21 * b + m2.OffsetX * c;
            matrix.OffsetY = m2.M12 * a + m2.M22 * b + m2.OffsetY * c;

            return matrix;
        }

        /// <summary>
        /// Transform rect based on matrix.
        /// </summary>
        /// <param name="matrix">Source matrix instance.</param>
        /// <param name="rect">Source rect size.</param>
        /// <returns></returns>
        public static Rect TransformRect(this Matrix matrix, Rect rect)
        {
            var p1 = matrix.Transform(rect.LeftTop());
            var p2 = matrix.Transform(rect.RightBottom());
            // Only two corners are transformed. That is exact for scale and translate. Under
            // rotation or skew the other corners are ignored, and a negative scale gives a
            // negative width, which Rect may reject.
            return new Rect(p1.X, p1.Y, (p2.X - p1.X), (p2.Y - p1.Y));
        }
        #endregion


        #region Conversion Operator
        //====================================================================//
        /// <summary>
        /// Converts size to point.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static Point ToPoint(this Size size)
        {
            return new Point(size.Width, size.Height);
        }
        #endregion


        #region Collision Bounds Operation
        //====================================================================//
        /// <summary>
        /// Clips the translation of object with area.
        /// </summary>
        /// <param name="translation">Original translation of object to move.</param>
        /// <param name="objectBounds">Bounds of object to move.</param>
        /// <param name="areaBounds">The area object will move within.</param>
        /// <returns>Translation value clipped by the area.</returns>
        public static Point ClipTranslation(Point translation, Rect objectBounds, Rect areaBounds)
        {
            // Limits how far the object may move on each axis so that it stays inside the area.
            // Example: object left 10, area left 0 gives a minimum x translation of -10.
            return translation.Clip(
                new Point(areaBounds.Left - objectBounds.Left, areaBounds.Top - objectBounds.Top),
                new Point(areaBounds.Right - objectBounds.Right, areaBounds.Bottom - objectBounds.Bottom));
        }


        /// <summary>
        /// Determines whether the object has reached the border of the area.
        /// </summary>
        /// <param name="objectBounds">The boundary shape of the object to move.</param>
        /// <param name="areaBounds">The area the object moves within.</param>
        /// <returns></returns>
        public static bool IsReachedBoundary(Rect objectBounds, Rect areaBounds)
        {
            // Touching an edge exactly counts as reaching it, because the comparisons are
            // inclusive.
            if (objectBounds.Left <= areaBounds.Left)
            {
                return true;
            }

            if (objectBounds.Right >= areaBounds.Right)
            {
                return true;
            }

            if (objectBounds.Top <= areaBounds.Top)
            {
                return true;
            }

            if (objectBounds.Bottom >= areaBounds.Bottom)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns intersect-point of given 2 lines if exists; otherwise, null.
        /// </summary>
        /// <param name="lineStart1">Start point of intersect line 1.</param>
        /// <param name="lineEnd1">End point of intersect line 1.</param>
        /// <param name="lineStart2">Start point of intersect line 2.</param>
        /// <param name="lineEnd2">End point of intersect line 2.</param>
        /// <returns></returns>
        public static Point? GetCrossPoint(Point lineStart1, Point lineEnd1, Point lineStart2, Point lineEnd2)
        {
            var s = lineEnd1.Subtract(lineStart1);
            var t = lineEnd2.Subtract(lineStart2);
            var d = s.Cross(t);

            // Parallel or degenerate segments have a near-zero cross product, and dividing by it
            // would blow up.
            if (MathExtension.Abs(d) < Math2D.Epsilon)
            {
                return null;
            }

            var origin = lineStart2.Subtract(lineStart1);
            // a1 and a2 are the positions of the intersection along each segment. Both must lie in
            // 0..1 for the segments themselves to cross, not just their infinite lines.
            var a1 = origin.Cross(t) / d;
            if (a1 < 0.0 || 1.0 < a1)
            {
                return null;
            }
            var a2 = origin.Cross(s) / d;
            if (a2 < 0.0 || 1.0 < a2)
            {
                return null;
            }

            // Example: (0,0)-(2,2) against (0,2)-(2,0) gives d=-8 and a1=0.5, so the crossing
            // point is (1,1).
            return lineStart1.Add(s.Multiply(a1));
        }
        #endregion


        #region Resize
        //====================================================================//
        /// <summary>
        /// Resizes with keeping aspect ratio.
        /// </summary>
        /// <param name="originalWidth">Width to resize.</param>
        /// <param name="originalHeight">Height to resize.</param>
        /// <param name="longLength1">Value to decide width or height is long.</param>
        /// <param name="longLength2">Value to decide width or height is long.</param>
        public static Size Resize(double originalWidth, double originalHeight, double longLength1, double longLength2)
        {
            // 引数チェック.
            if (IsNaNOrInfinityOrZero(originalWidth) ||
                IsNaNOrInfinityOrZero(originalHeight))
            {
                // A zero or non-finite source would make the scale factors infinite or NaN.
                return new Size(0, 0);
            }

            // 長さを込で並び替え.
            var maxLongLength = MathExtension.Max(longLength1, longLength2);
            // The caller's bounds may come in either order. The longer bound is matched against
            // the source's longer side.
            var minLongLength = MathExtension.Min(longLength1, longLength2);

            double resizeScale;

            // 縦長の画像はMAXの長さから計算する.
            if (originalWidth < originalHeight)
            {
                // 小さい方の長さに合わせる.
                var scaleByMin = minLongLength / originalWidth;
                // 大きい方の長さに合わせる.
                var scaleByMax = maxLongLength / originalHeight;
                // 長さの長い方が制限にかかる.
                resizeScale = MathExtension.Min(scaleByMin, scaleByMax);
                // Each side is kept at least 1, so a thin image never collapses to zero width.
                // This can slightly break the aspect ratio.
                var resizeWidth = MathExtension.Max(1, originalWidth * resizeScale);
                var resizeHeight = MathExtension.Max(1, originalHeight * resizeScale);
                return new Size(resizeWidth, resizeHeight);
            }
            else
            {
                // 大きい方の長さに合わせる.
                var scaleByMax = maxLongLength / originalWidth;
                // 小さい方の長さに合わせる.
                var scaleByMin = minLongLength / originalHeight;
                // 長さの長い方が制限にかかる.
                resizeScale = MathExtension.Min(scaleByMax, scaleByMin);

                var resizeWidth = MathExtension.Max(1, originalWidth * resizeScale);
                var resizeHeight = MathExtension.Max(1, originalHeight * resizeScale);
                return new Size(resizeWidth, resizeHeight);
            }
        }

    
        /// <summary>
        /// Resizes with keeping aspect ratio.
        /// </summary>
        /// <param name="originalWidth">Width to resize.</param>
        /// <param name="originalHeight">Height to resize.</param>
        /// <param name="longLength">Value to decide width or height is long.</param>
        public static Size Resize(double originalWidth, double originalHeight, double longLength)
        {
            // 引数チェック.
            if (IsNaNOrInfinityOrZero(originalHeight))
            {
                // Zero height would make the ratio infinite.
                return new Size(0, 0);
            }
            // Example: a source of 300×600 has ratio 0.5, so with longLength 1000 the result is
            // 500×1000.
            var oldRatio = originalWidth / originalHeight;
            // 引数チェック.
            if (IsNaNOrInfinityOrZero(oldRatio))
            {
                // This also rejects a zero width, which would give a zero ratio.
                return new Size(0, 0);
            }

            double resizeHeight;
            double resizeWidth;
            
            // 縦長の画像は指定された長さの大きさになるまで引き伸ばす.
            if (oldRatio < 1)
            {
                // The longer side always becomes longLength, whether that means enlarging or
                // shrinking. Only the shorter side is floored at 1.
                resizeWidth = MathExtension.Max(1, longLength * oldRatio);
                resizeHeight = longLength;
            }
            // 横長の画像は指定された長さの大きさになるまで引き伸ばす.
            else
            {
                resizeWidth = longLength;
                resizeHeight = MathExtension.Max(1, longLength / oldRatio);
            }

            return new Size(resizeWidth, resizeHeight);
        }


        /// <summary>
        /// Creates a rect for stretch uniform result.
        /// </summary>
        /// <param name="sourceWidth">Width of source target.</param>
        /// <param name="sourceHeight">Height of source target.</param>
        /// <param name="screenWidth">Width of screen to display.</param>
        /// <param name="screenHeight">Height of screen to display.</param>
        /// <returns></returns>
        public static Rect CreateUniformRect(
            double sourceWidth, double sourceHeight,
            double screenWidth, double screenHeight)
        {
            // 引数チェック.
            if (IsNaNOrInfinityOrZero(sourceWidth) ||
                IsNaNOrInfinityOrZero(sourceHeight))
            {
                // A zero or non-finite source would make the scale infinite or NaN.
                return new Rect(0, 0, 0, 0);
            }

            // ずれる倍率分シフトさせる.
            var resizeScale = MathExtension.Min(screenWidth / sourceWidth, screenHeight / sourceHeight);
            var newWidth = sourceWidth * resizeScale;
            var newHeight = sourceHeight * resizeScale;
            var shiftX = (screenWidth - newWidth) * 0.5;
            var shiftY = (screenHeight - newHeight) * 0.5;
            return new Rect(shiftX, shiftY, newWidth, newHeight);
        }


        /// <summary>
        /// Creates a rect for stretch uniform result.
        /// </summary>
        /// <param name="sourceSize">Size of source target.</param>
        /// <param name="screenSize">Size of screen to display.</param>
        /// <returns></returns>
        public static Rect CreateUniformRect(this Size sourceSize, Size screenSize)
        {
            // 引数チェック.
            if (IsNaNOrInfinityOrZero(sourceSize.Width) ||
                IsNaNOrInfinityOrZero(sourceSize.Height))
            {
                // A zero or non-finite source would make the scale infinite or NaN.
                return new Rect(0, 0, 0, 0);
            }

            // ずれる倍率分シフトさせる.
            var resizeScale = MathExtension.Min(screenSize.Width / sourceSize.Width, screenSize.Height / sourceSize.Height);
            var newWidth = sourceSize.Width * resizeScale;
            var newHeight = sourceSize.Height * resizeScale;
            var shiftX = (screenSize.Width - newWidth) * 0.5;
            var shiftY = (screenSize.Height - newHeight) * 0.5;
            return new Rect(shiftX, shiftY, newWidth, newHeight);
        }


        /// <summary>
        /// Creates a rect for stretch uniform result.
        /// </summary>
        /// <param name="sourceSize">Size of source target.</param>
        /// <param name="screenRect">Rect of screen to display.</param>
        /// <returns></returns>
        public static Rect CreateUniformRect(Size sourceSize, Rect screenRect)
        {
            // 引数チェック.
            if (IsNaNOrInfinityOrZero(sourceSize.Width) ||
                IsNaNOrInfinityOrZero(sourceSize.Height))
            {
                return new Rect(0, 0, 0, 0);
            }

            // ずれる倍率分シフトさせる.
            var resizeScale = MathExtension.Min(screenRect.Width / sourceSize.Width, screenRect.Height / sourceSize.Height);
            var newWidth = sourceSize.Width * resizeScale;
            var newHeight = sourceSize.Height * resizeScale;
            // Same as the size overload, but the centred result is also offset by the screen
            // rect's own left-top corner.
            var shiftX = (screenRect.Width - newWidth) * 0.5 + screenRect.Left;
            var shiftY = (screenRect.Height - newHeight) * 0.5 + screenRect.Top;
            return new Rect(shiftX, shiftY, newWidth, newHeight);
        }


        /// <summary>
        /// Creates a size for stretch uniform result.
        /// </summary>
        /// <param name="sourceSize">Size of source target.</param>
        /// <param name="screenSize">Size of screen to display.</param>
        /// <returns></returns>
        public static Size CreateUniformSize(Size sourceSize, Size screenSize)
        {
            // 引数チェック.
            if (IsNaNOrInfinityOrZero(sourceSize.Width) ||
                IsNaNOrInfinityOrZero(sourceSize.Height))
            {
                return new Size(0, 0);
            }

            // ずれる倍率分シフトさせる.
            var resizeScale = MathExtension.Min(screenSize.Width / sourceSize.Width, screenSize.Height / sourceSize.Height);
            // Same scale as CreateUniformRect, but only the fitted size is returned, with no
            // centring offset.
            var newWidth = sourceSize.Width * resizeScale;
            var newHeight = sourceSize.Height * resizeScale;
            return new Size(newWidth, newHeight);
        }


        /// <summary>
        /// Converts aspect value to size value within specified area.
        /// </summary>
        /// <param name="area">Total space to limit size value.</param>
        /// <param name="aspectSource">Aspect value to convert.</param>
        /// <returns>
        /// Resized value that fits into the designated area via aspect ratio.
        /// </returns>
        public static Size FitWithinArea(double area, Size aspectSource)
        {
            // 引数チェック.
            if (IsNaNOrInfinityOrZero(aspectSource.Width) ||
                IsNaNOrInfinityOrZero(aspectSource.Height))
            {
                return new Size(0, 0);
            }

            var currentArea = aspectSource.Width * aspectSource.Height;
            // Scaling both sides by sqrt(area / currentArea) keeps the aspect ratio and gives
            // exactly the requested area. Example: a 4×1 source with area 16 gives scale 2 and a
            // size of 8×2.
            var scale = MathExtension.Sqrt(area / currentArea);
            return new Size(aspectSource.Width * scale, aspectSource.Height * scale);
        }
        #endregion


        #region Converter
        //====================================================================//
        /// <summary>
        /// Converts size into unsigned values.
        /// </summary>
        /// <param name="width">Width value to convert.</param>
        /// <param name="height">Height value to convert.</param>
        /// <returns></returns>
        public static PixelSize ToPixelSize(double width, double height)
        {
            // Adding 0.5 and then truncating rounds half up for non-negative input. Example: 2.5
            // gives 3 and 2.4 gives 2. Negative input is not clamped first.
            var w = (uint)(width + 0.5);
            var h = (uint)(height + 0.5);
            return new PixelSize(w, h);
        }

        /// <summary>
        /// Converts size into unsigned values.
        /// </summary>
        /// <param name="size">Size value to convert.</param>
        /// <returns></returns>
        public static PixelSize ToPixelSize(this Size size)
        {
            return ToPixelSize(size.Width, size.Height);
        }


        /// <summary>
        /// Gets factor value after decimal point.
        /// </summary>
        /// <param name="value">Value to get factor.</param>
        /// <returns></returns>
        public static double GetFraction(double value)
        {
            // The result keeps the sign of the input. Example: -2.75 gives -0.75. Values outside
            // the int range do not fit this cast.
            var quotient = (int)MathExtension.Truncate(value);
            return (value - quotient);
        }
        #endregion


        #region Other Mathmatical
        //====================================================================//
        /// <summary>
        /// Returns specified value within range.
        /// </summary>
        /// <param name="value">Original value.</param>
        /// <param name="min">Minimum for range.</param>
        /// <param name="max">Maximum for range.</param>
        /// <returns>
        /// Returns min if original value < min; otherwise, max;
        /// otherwise, original value.
        /// </returns>
        public static int Clamp(int value, int min, int max)
        {
            // Max is applied first and then Min, so when min is greater than max the result is
            // max.
            return MathExtension.Min(MathExtension.Max(value, min), max);
        }


        /// <summary>
        /// Returns specified value within range.
        /// </summary>
        /// <param name="value">Original value.</param>
        /// <param name="min">Minimum for range.</param>
        /// <param name="max">Maximum for range.</param>
        /// <returns>
        /// Returns min if original value is smaller than min; otherwise, max;
        /// otherwise, original value.
        /// </returns>
        public static double Clamp(double value, double min, double max)
        {
            // Max is applied first and then Min, so when min is greater than max the result is
            // max. A NaN value passes through Math.Max and Math.Min unchanged.
            return MathExtension.Min(MathExtension.Max(value, min), max);
        }
        #endregion
    }
}
