/*
 * Carries the exception given at construction as read-only event data; the class does not derive
 * from EventArgs.
 */
using System;

namespace DravoNia.Foundation
{
    public sealed class QueuedTaskExceptionOccurredEventArgs
    {
        private readonly Exception _exception;

        public QueuedTaskExceptionOccurredEventArgs(Exception exception)
        {
            _exception = exception;
        }

        public Exception Exception
        {
            get { return _exception; }
        }
    }
}
