/*
 * Implements ISafeCommandFactory by building each command type directly. Every command gets a
 * fresh ExceptionNotHandlingService, and the caller's IProcessState, delegates and optional check
 * are passed on unchanged. The public static methods do the work, so callers can use them without
 * an instance, and the explicit interface members only forward to them. Nothing is cached: every
 * call returns a new command with its own service instance.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    public sealed class UnsafeCommandFactory : ISafeCommandFactory
    {
        /// <summary>
        /// A new ExceptionNotHandlingService is created for each command, so no service instance is
        /// shared between commands. A null canExecuteMethod is passed on as is, and the command
        /// class decides how to treat it.
        /// </summary>
        public static ISyncCommand FromSyncHandler(IProcessState processState, Action executeMethod, Func<bool> canExecuteMethod = null)
        {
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

        /// <summary>
        /// The non-generic Dependency variants take no check delegate. They pass only the service,
        /// the process state and the handler to the constructor, which matches the interface
        /// signature.
        /// </summary>
        public static IDependencySyncCommand DependencyFromSyncHandler(IProcessState processState, Action executeMethod)
        {
            return new DependencySyncCommand(new ExceptionNotHandlingService(), processState, executeMethod);
        }

        public static IDependencyAsyncCommand DependencyFromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod)
        {
            return new DependencyAsyncCommand(new ExceptionNotHandlingService(), processState, asyncExecuteMethod);
        }

        /// <summary>
        /// Here the check is a Func&lt;T, bool, bool&gt;, which takes the parameter plus one extra
        /// bool. Like the plain variants, it defaults to null.
        /// </summary>
        public static IDependencySyncCommand<T> DependencyFromSyncHandler<T>(IProcessState processState, Action<T> executeMethod, Func<T, bool, bool> canExecuteMethod = null)
        {
            return new DependencySyncCommand<T>(new ExceptionNotHandlingService(), processState, executeMethod, canExecuteMethod);
        }

        public static IDependencyAsyncCommand<T> DependencyFromAsyncHandler<T>(IProcessState processState, Func<T, Task> asyncExecuteMethod, Func<T, bool, bool> canExecuteMethod = null)
        {
            return new DependencyAsyncCommand<T>(new ExceptionNotHandlingService(), processState, asyncExecuteMethod, canExecuteMethod);
        }

        /// <summary>
        /// An explicit interface member cannot be called by its simple name. The unqualified call
        /// here therefore binds to the public static method with the same parameters, not back to
        /// this member, so there is no recursion.
        /// </summary>
        IAsyncCommand ISafeCommandFactory.FromAsyncHandler(IProcessState processState, Func<Task> asyncExecuteMethod, Func<bool> canExecuteMethod)
        {
            return FromAsyncHandler(processState, asyncExecuteMethod, canExecuteMethod);
        }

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

        ISyncCommand ISafeCommandFactory.FromSyncHandler(IProcessState processState, Action executeMethod, Func<bool> canExecuteMethod)
        {
            return FromSyncHandler(processState, executeMethod, canExecuteMethod);
        }
    }
}
