/*
 * The same three Finally forms as the non-generic contract, each yielding a Task of TResult.
 */
using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public interface IFinally<TResult>
    {
        Task<TResult> Finally(Action finallyAction);
        Task<TResult> Finally(Func<Task> finallyAsync);
        Task<TResult> Finally();
    }
}
