/*
 * Runs a synchronous handler as an ICommand, in a typed form and a parameterless form that share
 * one flow. Execute checks the process state and silently skips the handler while it reports
 * processing. Otherwise it runs the handler inside the scope returned by BeginProcessing and
 * passes any exception to the exception handling service. CanExecute asks the optional predicate
 * and is true when none was given. RaiseCanExecuteChanged fires CanExecuteChanged so bound
 * controls query CanExecute again.
 */
#region

using System;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI.Exceptions;

#endregion

namespace DravoNia.UI.Commands
{
    internal sealed class SyncCommand<TParameter> : ISyncCommand<TParameter>
    {
        private readonly IExceptionHandlingService _exceptionHandlingService;

        private readonly IProcessState _processState;

        private readonly Action<TParameter> _executeMethod;

        private readonly Func<TParameter, bool> _canExecuteMethod;

        public SyncCommand(IExceptionHandlingService exceptionHandlingService, IProcessState processState, Action<TParameter> executeMethod, Func<TParameter, bool> canExecuteMethod) 
        {
            // Only the handler is required; the service, process state and predicate are stored as
            // given.
            if (executeMethod == null)
            {
                throw new ArgumentNullException("executeMethod");
            }

            _executeMethod = executeMethod;
            _exceptionHandlingService = exceptionHandlingService;
            _processState = processState;

            _canExecuteMethod = canExecuteMethod;
        }

        public void RaiseCanExecuteChanged()
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot leave a null to invoke.
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(TParameter parameter)
        {
            // While the process state reports processing, the call returns without running the
            // handler or reporting anything, so overlapping invocations through the same process
            // state are dropped rather than queued.
            if (_processState.IsProcessing)
            {
                return;
            }

            try
            {
                // The using disposes the processing scope whether the handler returns or throws,
                // and that disposal happens before the catch below runs.
                using (_processState.BeginProcessing())
                {
                    _executeMethod(parameter);
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown here, so whether it escapes depends on the
                // service; ExceptionNotHandlingService throws from this call.
                _exceptionHandlingService.HandleException(ex);
            }
        }

        public bool CanExecute(TParameter parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        /// <summary>
        /// The object parameter is cast directly, so a value of another type, or null for a
        /// non-nullable value type, throws here instead of being filtered as in CanExecute.
        /// </summary>
        void ICommand.Execute(object parameter)
        {
            Execute((TParameter)parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            // Null cannot be cast to a non-nullable value type, so it is reported as not
            // executable. For TParameter int, default(int) is 0, not null, and null yields false.
            // For string or int?, the default is null, so the cast of null goes through.
            if (parameter == null && default(TParameter) != null)
            {
                return false;
            }

            return CanExecute((TParameter)parameter);
        }
    }

    /// <summary>
    /// Parameterless counterpart with the same processing guard and exception routing; its ICommand
    /// members ignore the object parameter entirely.
    /// </summary>
    internal class SyncCommand : ISyncCommand
    {
        private readonly IExceptionHandlingService _exceptionHandlingService;

        private readonly IProcessState _processState;

        private readonly Action _executeMethod;

        private readonly Func<bool> _canExecuteMethod;

        public SyncCommand(IExceptionHandlingService exceptionHandlingService, IProcessState processState, Action executeMethod, Func<bool> canExecuteMethod)
        {
            if (executeMethod == null)
            {
                throw new ArgumentNullException("executeMethod");
            }

            _executeMethod = executeMethod;
            _exceptionHandlingService = exceptionHandlingService;
            _processState = processState;

            _canExecuteMethod = canExecuteMethod;
        }

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute()
        {
            return _canExecuteMethod == null || _canExecuteMethod();
        }

        public void Execute()
        {
            if (_processState.IsProcessing)
            {
                return;
            }

            try
            {
                using (_processState.BeginProcessing())
                {
                    _executeMethod();
                }
            }
            catch (Exception ex)
            {
                _exceptionHandlingService.HandleException(ex);
            }
        }

        void ICommand.Execute(object parameter)
        {
            Execute();
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }
    }
}
