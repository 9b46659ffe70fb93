/*
 * Absorbs nothing: every exception passed in is rethrown wrapped in UnhandledException, so the
 * method never returns.
 */
#region

using System;

#endregion

namespace DravoNia.UI.Exceptions
{
    internal sealed class ExceptionNotHandlingService : IExceptionHandlingService
    {
        public bool HandleException(Exception exception)
        {
            throw new UnhandledException(exception);
        }
    }
}
