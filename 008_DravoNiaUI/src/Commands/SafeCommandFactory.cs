/*
 * Builds every command kind from caller delegates and hands each command the exception handling
 * service given to the constructor, so a throwing handler is reported to that service. Each method
 * is a direct constructor call that passes its arguments through unchanged. The created command
 * checks the per-call process state before it runs its handler. Optional predicates default to
 * null, and for the synchronous commands a null predicate makes CanExecute return true.
 */
#region

using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI.Exceptions;

#endregion

namespace DravoNia.UI.Commands
{
    public sealed class SafeCommandFactory : ISafeCommandFactory
    {
        /// <summary>
        /// One instance is shared by every command this factory creates, so all of their handler
        /// exceptions reach the same service.
        /// </summary>
        private readonly IExceptionHandlingService _exceptionHandlingService;

        public SafeCommandFactory(IExceptionHandlingService exceptionHandlingService)
        {
            _exceptionHandlingService = exceptionHandlingService;
        }

        public ISyncCommand FromSyncHandler(IProcessState processState, Action executeMethod, Func<bool> canExecuteMethod = null)
        {
            return new SyncCommand(_exceptionHandlingService, processState, executeMethod, canExecuteMethod);
        }

        public IAsyncCommand FromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod, Func<bool> canExecuteMethod = null)
        {
            return new AsyncCommand(_exceptionHandlingService, processState, asyncExecuteMethod, canExecuteMethod);
        }

        /// <summary>
        /// T fixes the parameter type, and the created command casts the object parameter from
        /// ICommand to T.
        /// </summary>
        public ISyncCommand<T> FromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
        {
            return new SyncCommand<T>(_exceptionHandlingService, processState, executeMethod, canExecuteMethod);
        }

        public IAsyncCommand<T> FromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool> canExecuteMethod = null)
        {
            return new AsyncCommand<T>(_exceptionHandlingService, processState, asyncExecuteMethod, canExecuteMethod);
        }

        public IDependencySyncCommand DependencyFromSyncHandler(IProcessState processState, Action executeMethod)
        {
            return new DependencySyncCommand(_exceptionHandlingService, processState, executeMethod);
        }

        public IDependencyAsyncCommand DependencyFromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod)
        {
            return new DependencyAsyncCommand(_exceptionHandlingService, processState, asyncExecuteMethod);
        }

        public IDependencySyncCommand<T> DependencyFromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool, bool> canExecuteMethod = null)
        {
            return new DependencySyncCommand<T>(_exceptionHandlingService, processState, executeMethod, canExecuteMethod);
        }

        public IDependencyAsyncCommand<T> DependencyFromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool, bool> canExecuteMethod = null)
        {
            return new DependencyAsyncCommand<T>(_exceptionHandlingService, processState, asyncExecuteMethod, canExecuteMethod);
        }
    }
}
