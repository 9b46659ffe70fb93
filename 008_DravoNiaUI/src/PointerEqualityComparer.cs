/*
 * Treats two Pointer objects as equal when their PointerId values match, and hashes by that id
 * alone.
 */
using System.Collections.Generic;
using Windows.UI.Xaml.Input;

namespace DravoNia.UI
{
    public sealed class PointerEqualityComparer : IEqualityComparer<Pointer>
    {
        public bool Equals(Pointer x, Pointer y)
        {
            return x.PointerId == y.PointerId;
        }

        public int GetHashCode(Pointer obj)
        {
            return obj.PointerId.GetHashCode();
        }
    }
}
