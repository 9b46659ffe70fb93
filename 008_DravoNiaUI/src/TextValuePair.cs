/*
 * Pairs a display Text with a Value, and equality depends on Value alone. Two pairs with different
 * Text but equal Value are equal and hash alike. Value is settable, so a pair's hash code changes
 * whenever Value changes.
 */
using System.Collections.Generic;

namespace DravoNia.UI
{
    public sealed class TextValuePair<TValue> : System.IEquatable<TextValuePair<TValue>>, ITextHolder
    {
        public bool Equals(TextValuePair<TValue> other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return EqualityComparer<TValue>.Default.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<TValue>.Default.GetHashCode(Value);
        }

        public static bool operator ==(TextValuePair<TValue> left, TextValuePair<TValue> right)
        {
            // The static object.Equals checks reference identity and nulls before it calls the
            // overridden Equals, so two null operands compare equal and one null operand compares
            // unequal.
            return Equals(left, right);
        }

        public static bool operator !=(TextValuePair<TValue> left, TextValuePair<TValue> right)
        {
            return !Equals(left, right);
        }

        public TValue Value { get; set; }

        public string Text { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((TextValuePair<TValue>)obj);
        }
    }
}
