/*
 * Exception type with the three usual constructors: none, message only, and message with an inner
 * exception; it adds no state.
 */
using System;

namespace Faye
{
    public class FayeConnectionException : Exception
    {
        public FayeConnectionException()
        {
        }

        public FayeConnectionException(string message)
            : base(message)
        {
        }

        public FayeConnectionException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
