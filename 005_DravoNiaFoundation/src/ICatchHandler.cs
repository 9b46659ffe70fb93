/*
 * An async exception handler contract that returns one of three outcomes: TypeMissmatch,
 * NotHandled or Handled.
 */
using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    internal enum CatchHandleResult
    {
        TypeMissmatch,
        NotHandled,
        Handled
    }

    internal interface ICatchHandler
    {
        Task<CatchHandleResult> HandleAsync(Exception ex);
    }
}
