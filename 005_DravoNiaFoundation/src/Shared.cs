/*
 * Factory that wraps a non-null reference in a reference-counted shared handle; a null reference
 * throws NullReferenceException.
 */
using System;

namespace DravoNia.Foundation
{
    public static class Shared
    {
        public static IShared<TRef> MakeShare<TRef>(TRef reference)
            where TRef : class
        {
            if (reference == null)
            {
                throw new NullReferenceException();
            }

            return new Shared<TRef>(reference);
        }
    }
}
