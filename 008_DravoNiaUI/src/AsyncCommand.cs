using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;

namespace DravoNia.UI {
  /// <summary>
  /// An implementation of <see cref="ICommand"/> and <see cref="IAsyncCommand"/> which does not support cancellation.
  /// </summary>
  internal sealed class AsyncCommand : IAsyncCommand, IStatefulCommand {
    private readonly IExceptionHandlingService _exceptionHandlingService;
    private readonly IProcessState _processState;
    private readonly Func<Task> _executeMethod;
    private readonly Func<bool> _canExecuteMethod;

    /// <summary>
    /// Initializes a new instance of the <see cref="AsyncCommand"/> class.
    /// </summary>
    /// <exception cref="System.ArgumentNullException">
    /// Thrown when <paramref name="executeMethod" /> is <c>null</c>.
    /// </exception>
    public AsyncCommand(
      IExceptionHandlingService exceptionHandlingService,
      IProcessState processState,
      Func<Task> executeMethod,
      Func<bool> canExecuteMethod) {
      if (executeMethod == null) {
        throw new ArgumentNullException(nameof(executeMethod));
      }

      _exceptionHandlingService = exceptionHandlingService;
      _processState = processState;
      _executeMethod = executeMethod;
      _canExecuteMethod = canExecuteMethod;
    }

    /// <summary>
    /// Raises the CanExecuteChanged event.
    /// </summary>
    public void RaiseCanExecuteChanged() {
      // Copying the event to a local keeps the null check valid if the last handler unsubscribes
      // between check and call.
      var event_handler = CanExecuteChanged;

      if (event_handler != null) {
        event_handler(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Occurs when changes occur that affect whether or not the command
    /// should execute.
    /// </summary>
    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// Executes the Command asynchronous.
    /// </summary>
    /// <returns> A <c>Task</c> which represents the asynchronous operation.</returns>
    public async Task ExecuteAsync() {
      // While any work is marked as processing, a call returns at once and the execute method is
      // skipped.
      if (_processState.IsProcessing) {
        return;
      }

      try {
        // The processing scope is disposed before the catch block runs, so the busy state is
        // cleared even when the execute method fails, and before the error handler sees the
        // exception.
        using (_processState.BeginProcessing()) {
          await _executeMethod();
        }
      }
      catch (Exception exception) {
        _exceptionHandlingService.HandleException(exception);
      }
    }

    /// <summary>
    /// Determines whether the command can be executed.
    /// </summary>
    /// <returns> <c>true</c>, if this command can be executed; otherwise, <c>false</c>.</returns>
    public bool CanExecute() {
      // Without a can-execute method, the command is always enabled.
      return _canExecuteMethod == null || _canExecuteMethod();
    }

    #region ICommand

    /// <summary>
    /// ICommand.Execute returns void, so this has to be async void. Failures of the execute method
    /// are caught in ExecuteAsync and passed to the error handler.
    /// </summary>
    async void ICommand.Execute(object parameter) {
      await ExecuteAsync();
    }

    bool ICommand.CanExecute(object parameter) {
      return CanExecute();
    }

    #endregion ICommand
  }
}
