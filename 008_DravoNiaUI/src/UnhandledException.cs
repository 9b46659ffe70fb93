/*
 * Sealed exception wrapping an inner one, with the message "Unhandled." when none is given.
 */
using System;

namespace DravoNia.UI
{
    public sealed class UnhandledException : Exception
    {
        public UnhandledException(Exception inner) : base("Unhandled.", inner) { }

        public UnhandledException(string message, Exception inner) : base(message, inner) { }
    }
}
