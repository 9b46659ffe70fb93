/*
 * Takes an exception synchronously or asynchronously and returns a bool result.
 */
using System;
using System.Threading.Tasks;

namespace DravoNia.UI
{
    public interface IExceptionHandlingService
    {
        bool HandleException(Exception exception);

        Task<bool> HandleExceptionAsync(Exception exception);
    }
}
