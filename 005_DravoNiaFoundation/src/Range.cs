/*
 * Immutable pair of double bounds with value equality and a comma-separated text form.
 */
using System;

namespace DravoNia.Foundation
{
    public struct Range : IFormattable, IEquatable<Range>
    {
        public Range(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public bool Equals(Range other)
        {
            // double.Equals treats NaN as equal to NaN, so two ranges with NaN bounds compare
            // equal here.
            return Minimum.Equals(other.Minimum) && Maximum.Equals(other.Maximum);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Minimum.GetHashCode() * 397) ^ Maximum.GetHashCode();
            }
        }

        public static bool operator ==(Range left, Range right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Range left, Range right)
        {
            return !left.Equals(right);
        }

        public double Minimum { get; }

        public double Maximum { get; }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The format argument is ignored and only the provider shapes each number; for
            // example, Range(1.5, 3) gives "1.5,3" with the invariant culture.
            return string.Format(formatProvider, "{0},{1}", Minimum, Maximum);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            return obj is Range && Equals((Range)obj);
        }

        /// <summary>
        /// Nothing enforces Minimum &lt;= Maximum, so Range(5, 2) has a Length of -3.
        /// </summary>
        public double Length => Maximum - Minimum;
    }
}
