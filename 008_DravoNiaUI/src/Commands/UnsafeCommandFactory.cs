/*
 * Builds the same command kinds as the injected factory, but gives each command its own
 * ExceptionNotHandlingService, so a handler's exception is rethrown wrapped in UnhandledException
 * instead of being absorbed. The public members are static and need no instance. The explicit
 * ISafeCommandFactory members let an instance stand in wherever the interface is expected, and
 * they forward to the statics. Example: a handler throws InvalidOperationException, and the
 * command catches it after its processing scope is disposed. HandleException then throws
 * UnhandledException with that InvalidOperationException as its InnerException, and this escapes
 * Execute.
 */
#region

using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI.Exceptions;

#endregion

namespace DravoNia.UI.Commands
{
    /// <summary>
    /// Static members cannot implement an interface, so each interface member is implemented
    /// explicitly further down and delegates to the static method of the same shape.
    /// </summary>
    public sealed class UnsafeCommandFactory : ISafeCommandFactory
    {
        public static ISyncCommand FromSyncHandler(IProcessState processState, Action executeMethod, Func<bool> canExecuteMethod = null)
        {
            // A fresh service is made per command; the class shows no fields, so the instances are
            // interchangeable.
            return new SyncCommand(new ExceptionNotHandlingService(), processState, executeMethod, canExecuteMethod);
        }

        public static IAsyncCommand FromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod, Func<bool> canExecuteMethod = null)
        {
            return new AsyncCommand(new ExceptionNotHandlingService(), processState, asyncExecuteMethod, canExecuteMethod);
        }

        public static ISyncCommand<T> FromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool> canExecuteMethod = null)
        {
            return new SyncCommand<T>(new ExceptionNotHandlingService(), processState, executeMethod, canExecuteMethod);
        }

        public static IAsyncCommand<T> FromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool> canExecuteMethod = null)
        {
            return new AsyncCommand<T>(new ExceptionNotHandlingService(), processState, asyncExecuteMethod, canExecuteMethod);
        }

        public static IDependencySyncCommand DependencyFromSyncHandler(IProcessState processState, Action executeMethod)
        {
            return new DependencySyncCommand(new ExceptionNotHandlingService(), processState, executeMethod);
        }

        public static IDependencyAsyncCommand DependencyFromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod)
        {
            return new DependencyAsyncCommand(new ExceptionNotHandlingService(), processState, asyncExecuteMethod);
        }

        public static IDependencySyncCommand<T> DependencyFromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool, bool> canExecuteMethod = null)
        {
            return new DependencySyncCommand<T>(new ExceptionNotHandlingService(), processState, executeMethod, canExecuteMethod);
        }

        public static IDependencyAsyncCommand<T> DependencyFromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool, bool> canExecuteMethod = null)
        {
            return new DependencyAsyncCommand<T>(new ExceptionNotHandlingService(), processState, asyncExecuteMethod, canExecuteMethod);
        }

        /// <summary>
        /// Inside an explicit implementation the interface member is not reachable by simple name,
        /// so this call binds to the public static method and does not recurse.
        /// </summary>
        IAsyncCommand ISafeCommandFactory.FromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod, Func<bool> canExecuteMethod)
        {
            return FromAsyncHandler(processState, asyncExecuteMethod, canExecuteMethod);
        }

        /// <summary>
        /// T is inferred from the arguments, which selects the generic static overload rather than
        /// the parameterless one.
        /// </summary>
        ISyncCommand<T> ISafeCommandFactory.FromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            return FromSyncHandler(processState, executeMethod, canExecuteMethod);
        }

        IAsyncCommand<T> ISafeCommandFactory.FromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool> canExecuteMethod)
        {
            return FromAsyncHandler(processState, asyncExecuteMethod, canExecuteMethod);
        }

        IDependencySyncCommand ISafeCommandFactory.DependencyFromSyncHandler(IProcessState processState, Action executeMethod)
        {
            return DependencyFromSyncHandler(processState, executeMethod);
        }

        IDependencyAsyncCommand ISafeCommandFactory.DependencyFromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod)
        {
            return DependencyFromAsyncHandler(processState, asyncExecuteMethod);
        }

        IDependencySyncCommand<T> ISafeCommandFactory.DependencyFromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool, bool> canExecuteMethod)
        {
            return DependencyFromSyncHandler(processState, executeMethod, canExecuteMethod);
        }

        IDependencyAsyncCommand<T> ISafeCommandFactory.DependencyFromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool, bool> canExecuteMethod)
        {
            return DependencyFromAsyncHandler(processState, asyncExecuteMethod, canExecuteMethod);
        }

        /// <summary>
        /// Commands built here keep the same skip-while-processing check as those from
        /// SafeCommandFactory; only the exception routing differs.
        /// </summary>
        ISyncCommand ISafeCommandFactory.FromSyncHandler(IProcessState processState, Action executeMethod, Func<bool> canExecuteMethod)
        {
            return FromSyncHandler(processState, executeMethod, canExecuteMethod);
        }
    }
}
