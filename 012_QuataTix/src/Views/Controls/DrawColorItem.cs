/*
 * Cell of a grid list box holding one drawing colour with its row, column and spans, where
 * equality and hashing depend on Color alone.
 */
using Windows.UI;
using System;
using System.CodeDom.Compiler;
using Windows.Foundation;

namespace QuataTix.Views.Controls
{
    public sealed class DrawColorItem : IGridListBoxCell, IEquatable<DrawColorItem>
    {
        public DrawColorItem()
        {
            // Each cell spans one row and one column unless set otherwise.
            RowSpan = 1;
            ColumnSpan = 1;
        }

        public int Row { get; set; }
        public int RowSpan { get; set; }

        public int Column { get; set; }
        public int ColumnSpan { get; set; }

        public Color Color { get; set; }

        public bool Equals(DrawColorItem other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Position and span are ignored, so two items with the same Color in different cells
            // are equal.
            return Color.Equals(other.Color);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type match is required before the typed comparison.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((DrawColorItem) obj);
        }

        public override int GetHashCode()
        {
            return Color.GetHashCode();
        }

        public static bool operator ==(DrawColorItem left, DrawColorItem right)
        {
            // object.Equals handles nulls first, so two null operands are equal and one null is
            // not, before the override above is used.
            return Equals(left, right);
        }

        public static bool operator !=(DrawColorItem left, DrawColorItem right)
        {
            return !Equals(left, right);
        }
    }
}
