/*
 * Contract for receiving exceptions that commands catch from their handlers.
 */
using System;

namespace DravoNia.UI.Exceptions
{
    public interface IExceptionHandlingService
    {
        bool HandleException(Exception exception);
    }
}
