/*
 * Builds commands that all share the single exception-handling service given at construction,
 * pairing it with the caller's process state and handlers. Each of the eight methods only forwards
 * its arguments to a constructor. Four produce plain commands, sync or async and with or without a
 * typed parameter; the other four produce dependency commands in the same combinations.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    public sealed class SafeCommandFactory : ISafeCommandFactory
    {
        private readonly IExceptionHandlingService _exceptionHandlingService;

        public SafeCommandFactory(IExceptionHandlingService exceptionHandlingService)
        {
            _exceptionHandlingService = exceptionHandlingService;
        }

        /// <summary>
        /// The optional predicate is passed through unchanged, null included.
        /// </summary>
        public ISyncCommand FromSyncHandler(IProcessState processState, Action executeMethod, Func<bool> canExecuteMethod = null)
        {
            return new SyncCommand(_exceptionHandlingService, processState, executeMethod, canExecuteMethod);
        }

        /// <summary>
        /// The factory never calls the handler; it is only handed to the command.
        /// </summary>
        public IAsyncCommand FromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod, Func<bool> canExecuteMethod = null)
        {
            return new AsyncCommand(_exceptionHandlingService, processState, asyncExecuteMethod, canExecuteMethod);
        }

        public ISyncCommand<T> FromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
        {
            return new SyncCommand<T>(_exceptionHandlingService, processState, executeMethod, canExecuteMethod);
        }

        public IAsyncCommand<T> FromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool> canExecuteMethod = null)
        {
            return new AsyncCommand<T>(_exceptionHandlingService, processState, asyncExecuteMethod, canExecuteMethod);
        }

        /// <summary>
        /// These parameterless dependency variants accept no predicate at all.
        /// </summary>
        public IDependencySyncCommand DependencyFromSyncHandler(IProcessState processState, Action executeMethod)
        {
            return new DependencySyncCommand(_exceptionHandlingService, processState, executeMethod);
        }

        public IDependencyAsyncCommand DependencyFromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod)
        {
            return new DependencyAsyncCommand(_exceptionHandlingService, processState, asyncExecuteMethod);
        }

        /// <summary>
        /// The predicate here takes the parameter plus a second boolean, unlike the single-argument
        /// predicates of the plain generic commands.
        /// </summary>
        public IDependencySyncCommand<T> DependencyFromSyncHandler<T>(IProcessState processState, Action<T> executeMethod,
            Func<T, bool, bool> canExecuteMethod = null)
        {
            return new DependencySyncCommand<T>(_exceptionHandlingService, processState, executeMethod, canExecuteMethod);
        }

        public IDependencyAsyncCommand<T> DependencyFromAsyncHandler<T>(IProcessState processState,
            Func<T, Task> asyncExecuteMethod, Func<T, bool, bool> canExecuteMethod = null)
        {
            return new DependencyAsyncCommand<T>(_exceptionHandlingService, processState, asyncExecuteMethod, canExecuteMethod);
        }
    }
}
