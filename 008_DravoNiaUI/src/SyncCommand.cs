/*
 * Implements a parameterless ICommand over an Action with an optional Func<bool> guard. Execute
 * runs the action inside a processing scope from IProcessState and returns at once while that
 * state reports processing. Any exception is passed to IExceptionHandlingService instead of
 * escaping.
 */
using System;
using System.Threading;
using DravoNia.Foundation;
using DravoNia.Annotations;

namespace DravoNia.UI
{
    internal class SyncCommand : ISyncCommand
    {
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly IProcessState _processState;
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;
        /// <summary>
        /// Backing delegate for CanExecuteChanged, swapped atomically by the accessors below.
        /// </summary>
        [CanBeNull] private EventHandler _canExecuteChangedHandler;

        /// <summary>
        /// canExecuteMethod may be null, which makes CanExecute always true.
        /// </summary>
        public SyncCommand(IExceptionHandlingService exceptionHandlingService, IProcessState processState, [NotNull] Action executeMethod, [CanBeNull] Func<bool> canExecuteMethod)
        {
            if (executeMethod == null) throw new ArgumentNullException("executeMethod");
            _executeMethod = executeMethod;
            _exceptionHandlingService = exceptionHandlingService;
            _processState = processState;
            _canExecuteMethod = canExecuteMethod;
        }

        public void RaiseCanExecuteChanged()
        {
            // Copied to a local so a concurrent remove between the null check and the call can't
            // lead to invoking null.
            EventHandler handler = _canExecuteChangedHandler;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event EventHandler CanExecuteChanged
        {
            // Compare-and-swap loop: combines onto the snapshot and retries if another thread
            // changed the field in between, so concurrent subscriptions aren't lost without taking
            // a lock.
            add
            {
                EventHandler currentHandler = _canExecuteChangedHandler;
                EventHandler oldHandler;
                do
                {
                    oldHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _canExecuteChangedHandler, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
            // Same retry pattern, using Delegate.Remove.
            remove
            {
                EventHandler currentHandler = _canExecuteChangedHandler;
                EventHandler oldHandler;
                do
                {
                    oldHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref _canExecuteChangedHandler, newHandler, oldHandler);
                } while ((object)currentHandler != (object)oldHandler);
            }
        }

        public bool CanExecute()
        {
            return _canExecuteMethod == null || _canExecuteMethod();
        }

        /// <summary>
        /// Only _processState gates execution; CanExecute is not consulted here. Disposing the
        /// scope ends processing even when the action throws.
        /// </summary>
        public void Execute()
        {
            if (_processState.IsProcessing) return;
            try
            {
                using (_processState.BeginProcessing())
                    _executeMethod();
            }
            catch (Exception exception)
            {
                _exceptionHandlingService.HandleException(exception);
            }
        }

        /// <summary>
        /// The explicit ICommand members ignore the parameter and forward to the parameterless
        /// versions.
        /// </summary>
        void System.Windows.Input.ICommand.Execute(object parameter) { Execute(); }

        bool System.Windows.Input.ICommand.CanExecute(object parameter) { return CanExecute(); }
    }
}
