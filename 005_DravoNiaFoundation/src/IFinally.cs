/*
 * Finishes with a synchronous action, an asynchronous step or nothing, each returning a Task.
 */
using System;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public interface IFinally
    {
        Task Finally(Action finallyAction);
        Task Finally(Func<Task> finallyAsync);
        Task Finally();
    }
}
