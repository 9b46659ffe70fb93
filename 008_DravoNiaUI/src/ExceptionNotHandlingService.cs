/*
 * Handles nothing: both methods wrap the exception in UnhandledException and throw it.
 */
using System;
using System.Threading.Tasks;

namespace DravoNia.UI
{
    internal sealed class ExceptionNotHandlingService : IExceptionHandlingService
    {
        public bool HandleException(Exception exception)
        {
            throw new UnhandledException(exception);
        }

        public Task<bool> HandleExceptionAsync(Exception exception)
        {
            // Not async, so the exception is thrown directly rather than returned as a faulted
            // task.
            throw new UnhandledException(exception);
        }
    }
}
