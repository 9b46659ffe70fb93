/*
 * Exception that wraps another as its inner exception, with the default message "Unhandled." or a
 * caller-supplied message.
 */
#region

using System;

#endregion

namespace DravoNia.UI.Exceptions
{
    public class UnhandledException : Exception
    {
        public UnhandledException(Exception inner) : base("Unhandled.", inner)
        {
        }

        public UnhandledException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
