/*
 * Implements three commands over one base class: a parameterless sync command, a typed sync
 * command and a typed awaitable one. The base keeps a reference bound through Subscribe to a bool.
 * Each change of that bool raises CanExecuteChanged, and CanExecute reads it either directly or as
 * an input to an optional delegate. Execution goes through Run or RunAsync. These skip the action
 * while the shared IProcessState is processing, mark the state processing while the action runs,
 * and pass any exception to the exception handling service instead of the caller.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// Shared part of the dependency commands: the bound bool that decides can-execute, and one
    /// guarded run per shared process state with exceptions handed to the handling service.
    /// </summary>
    internal abstract class DependencyCommandBase : IStatefulCommand, IDependencyPropertySubscribable
    {
        /// <summary>
        /// Holds the bound bool; BoundValue reads its Ref, so can-execute follows the binding's
        /// current value.
        /// </summary>
        private readonly DependencyPropertyReference<bool> _dependencyPropertyReference = new DependencyPropertyReference<bool>();
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly IProcessState _processState;

        protected DependencyCommandBase(IExceptionHandlingService exceptionHandlingService, IProcessState processState, object executeMethod)
        {
            // executeMethod is taken as object only for this null check; each derived class keeps
            // its own typed copy.
            if (executeMethod == null) throw new ArgumentNullException("executeMethod");
            _exceptionHandlingService = exceptionHandlingService;
            _processState = processState;
        }

        public event EventHandler CanExecuteChanged;

        protected bool BoundValue
        {
            get { return _dependencyPropertyReference.Ref; }
        }

        public void Subscribe(BindingBase binding)
        {
            // Removing the handler before adding it keeps a single handler when Subscribe is
            // called again for a new binding.
            _dependencyPropertyReference.PropertyChanged -= OnReferenceChanged;
            _dependencyPropertyReference.PropertyChanged += OnReferenceChanged;
            _dependencyPropertyReference.Subscribe(binding);
        }

        public void Unsubscribe()
        {
            _dependencyPropertyReference.PropertyChanged -= OnReferenceChanged;
            _dependencyPropertyReference.Unsubscribe();
            // Tells listeners to query CanExecute again once the binding is gone.
            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void Run(Action action)
        {
            // A call made while the shared state is processing is dropped, not queued. Commands
            // sharing one IProcessState therefore keep one another from running at the same time.
            if (_processState.IsProcessing) return;
            try
            {
                // The using ends processing when the action returns or throws, before the catch
                // hands the exception on.
                using (_processState.BeginProcessing())
                {
                    action();
                }
            }
            catch (Exception ex)
            {
                _exceptionHandlingService.HandleException(ex);
            }
        }

        protected async Task RunAsync(Func<Task> action)
        {
            // Same guard as Run. Processing stays on until the awaited task completes, so the
            // async work blocks other commands for its whole run.
            if (_processState.IsProcessing) return;
            try
            {
                using (_processState.BeginProcessing())
                {
                    await action();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from starting the action and from the awaited task both end up here.
                _exceptionHandlingService.HandleException(ex);
            }
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        private void OnReferenceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Command whose can-execute is the bound bool; the ICommand parameter is ignored.
    /// </summary>
    internal sealed class DependencySyncCommand : DependencyCommandBase, IDependencySyncCommand
    {
        private readonly Action _executeMethod;

        public DependencySyncCommand(IExceptionHandlingService exceptionHandlingService, IProcessState processState, Action executeMethod)
            : base(exceptionHandlingService, processState, executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public bool CanExecute()
        {
            return BoundValue;
        }

        public void Execute()
        {
            Run(_executeMethod);
        }

        public override bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        public override void Execute(object parameter)
        {
            Execute();
        }
    }

    /// <summary>
    /// Typed command; without a can-execute delegate it follows the bound bool, with one it asks
    /// the delegate with the parameter and the bound bool.
    /// </summary>
    internal sealed class DependencySyncCommand<TParameter> : DependencyCommandBase, IDependencySyncCommand<TParameter>
    {
        private readonly Action<TParameter> _executeMethod;
        private readonly Func<TParameter, bool, bool> _canExecuteMethod;

        public DependencySyncCommand(IExceptionHandlingService exceptionHandlingService, IProcessState processState, Action<TParameter> executeMethod, Func<TParameter, bool, bool> canExecuteMethod)
            : base(exceptionHandlingService, processState, executeMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public bool CanExecute(TParameter parameter)
        {
            // With a delegate, the bound bool is only an input. For example, (item, bound) =>
            // bound && item != null refuses a null item even when bound is true.
            return _canExecuteMethod == null ? BoundValue : _canExecuteMethod(parameter, BoundValue);
        }

        public void Execute(TParameter parameter)
        {
            // The parameter is captured in a lambda so that Run can take a plain Action.
            Run(() => _executeMethod(parameter));
        }

        public override bool CanExecute(object parameter)
        {
            // A null cannot be cast to a non-nullable value type, so that case reports false. For
            // a reference type or Nullable, default is null, and null passes on to the typed
            // check.
            if (parameter == null && default(TParameter) != null)
            {
                return false;
            }

            return CanExecute((TParameter)parameter);
        }

        public override void Execute(object parameter)
        {
            Execute((TParameter)parameter);
        }
    }

    /// <summary>
    /// Awaitable typed command with the same can-execute rule as DependencySyncCommand&lt;T&gt;.
    /// </summary>
    internal sealed class DependencyAsyncCommand<TParameter> : DependencyCommandBase, IDependencyAsyncCommand<TParameter>
    {
        private readonly Func<TParameter, Task> _executeMethod;
        private readonly Func<TParameter, bool, bool> _canExecuteMethod;

        public DependencyAsyncCommand(IExceptionHandlingService exceptionHandlingService, IProcessState processState, Func<TParameter, Task> executeMethod, Func<TParameter, bool, bool> canExecuteMethod)
            : base(exceptionHandlingService, processState, executeMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public bool CanExecute(TParameter parameter)
        {
            return _canExecuteMethod == null ? BoundValue : _canExecuteMethod(parameter, BoundValue);
        }

        public Task ExecuteAsync(TParameter parameter)
        {
            // Returns RunAsync's task so callers can await the end of the run; the task completes
            // at once when the shared state is already processing.
            return RunAsync(() => _executeMethod(parameter));
        }

        public override bool CanExecute(object parameter)
        {
            if (parameter == null && default(TParameter) != null)
            {
                return false;
            }

            return CanExecute((TParameter)parameter);
        }

        public override async void Execute(object parameter)
        {
            // ICommand.Execute must return void, so the task is awaited here; failures of the
            // action are already handled inside RunAsync.
            await ExecuteAsync((TParameter)parameter);
        }
    }
}
