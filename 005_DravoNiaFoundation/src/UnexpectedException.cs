/*
 * A sealed exception type with the three usual constructors (none, a message, or a message with an
 * inner exception), each passing straight through to Exception.
 */
#region

using System;

#endregion

namespace DravoNia.Foundation
{
    public sealed class UnexpectedException : Exception
    {
        public UnexpectedException()
        {
            // nop
        }

        public UnexpectedException(string message)
            : base(message)
        {
            // nop
        }

        public UnexpectedException(string message, Exception inner)
            : base(message, inner)
        {
            // nop
        }
    }
}
