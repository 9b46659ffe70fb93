/*
 * Builds the command types from plain delegates in eight methods: sync or async, with or without a
 * parameter T, and plain or Dependency variants. Each method takes an IProcessState first. The
 * plain variants take an optional Func<bool> or Func<T, bool> check that defaults to null. The
 * non-generic Dependency variants take no check, and the generic ones take a Func<T, bool, bool>.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    public interface ISafeCommandFactory
    {
        ISyncCommand FromSyncHandler(IProcessState processState, Action executeMethod, Func<bool> canExecuteMethod = null);

        IAsyncCommand FromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod, Func<bool> canExecuteMethod = null);

        ISyncCommand<T> FromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool> canExecuteMethod = null);

        IAsyncCommand<T> FromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool> canExecuteMethod = null);

        IDependencySyncCommand DependencyFromSyncHandler(IProcessState processState, Action executeMethod);

        IDependencyAsyncCommand DependencyFromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod);

        IDependencySyncCommand<T> DependencyFromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool, bool> canExecuteMethod = null);

        IDependencyAsyncCommand<T> DependencyFromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool, bool> canExecuteMethod = null);
    }
}
