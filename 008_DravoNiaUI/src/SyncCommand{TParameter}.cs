/*
 * Wraps a delegate as a typed ICommand that runs only while a shared IProcessState reports nothing
 * in progress, and holds a processing scope on that state for the length of the call. Exceptions
 * from the delegate go to the exception-handling service instead of the caller. Can-execute comes
 * from an optional predicate, and with none given the typed CanExecute returns true. Listeners
 * hear of a change only when RaiseCanExecuteChanged is called.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    internal sealed class SyncCommand<TParameter> : ISyncCommand<TParameter>, IStatefulCommand
    {
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly IProcessState _processState;
        private readonly Action<TParameter> _executeMethod;
        private readonly Func<TParameter, bool> _canExecuteMethod;

        public SyncCommand(IExceptionHandlingService exceptionHandlingService, IProcessState processState, Action<TParameter> executeMethod, Func<TParameter, bool> canExecuteMethod)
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

        #region イベント

        private EventHandler _canExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            // Copying to a local means a handler removed on another thread after the null check
            // cannot lead to a call through null.
            var handler = _canExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Lock-free add: combine with a snapshot and store it only if the field still
                // holds that snapshot; otherwise retry with what another thread stored.
                EventHandler handler = _canExecuteChanged;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    var newHandler = (EventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _canExecuteChanged, newHandler, assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler handler = _canExecuteChanged;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    var newHandler = (EventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _canExecuteChanged, newHandler, assumed);
                } while (handler != assumed);
            }
        }

        #endregion

        #region ICommand の実装

        public void Execute(TParameter parameter)
        {
            // When the shared state is already busy, from this command or any other sharing it,
            // the call returns without running or reporting anything.
            if (_processState.IsProcessing) return;

            try
            {
                // The scope from BeginProcessing is disposed even when the delegate throws, before
                // the catch hands the exception on.
                using (_processState.BeginProcessing())
                {
                    _executeMethod(parameter);
                }
            }
            catch (Exception ex)
            {
                _exceptionHandlingService.HandleException(ex);
            }
        }

        public bool CanExecute(TParameter parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        #endregion

        #region ICommand の明示的な実装

        void ICommand.Execute(object parameter)
        {
            // The cast happens outside the try, so a null or wrongly typed parameter throws to the
            // caller here rather than reaching the exception handler.
            Execute((TParameter)parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            // Null cannot be cast to a non-nullable value type, so such a command reports false
            // instead of throwing; for reference and Nullable types, null reaches the predicate.
            if (parameter == null && default(TParameter) != null)
            {
                return false;
            }

            return CanExecute((TParameter)parameter);
        }

        #endregion
    }
}
