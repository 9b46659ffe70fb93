/*
 * A covariant read-only value paired with a ValueChanged event.
 */
using System;

namespace DravoNia.Foundation
{
    public interface IMutable<out T>
    {
        T Value { get; }

        event EventHandler ValueChanged;
    }
}
