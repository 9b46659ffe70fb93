/*
 * Wraps an asynchronous delegate that takes a TParameter as an ICommand, with an optional
 * predicate that decides whether it may run. ExecuteAsync skips the call while the injected
 * process state reports processing. Otherwise it opens a processing scope around the awaited
 * delegate and passes any exception to the exception handling service. The ICommand members cast
 * the untyped parameter and forward it to the typed ExecuteAsync and CanExecute.
 * RaiseCanExecuteChanged lets callers tell bound controls to query CanExecute again.
 */
using DravoNia.Foundation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DravoNia.UI
{
    /// <summary>
    /// 非同期処理処理用の Command を表します。
    /// </summary>
    internal sealed class AsyncCommand<TParameter> : IAsyncCommand<TParameter>
    {
        #region -- Private fields --

        private readonly IExceptionHandlingService _exceptionHandlingService;

        private readonly IProcessState _processState;

        private readonly Func<TParameter, Task> _executeMethod;

        private readonly Func<TParameter, bool> _canExecuteMethod;

        #endregion



        #region -- Constructors --

        public AsyncCommand(IExceptionHandlingService exceptionHandlingService, IProcessState processState, Func<TParameter, Task> executeMethod, Func<TParameter, bool> canExecuteMethod)
        {
            // Only the delegate to run is checked; a null canExecuteMethod is allowed and makes
            // CanExecute always return true.
            if (executeMethod == null)
            {
                throw new ArgumentNullException("executeMethod");
            }

            _exceptionHandlingService = exceptionHandlingService;
            _processState = processState;
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        #endregion



        #region -- Event implementations --

        public event EventHandler CanExecuteChanged;

        #endregion



        #region -- Public methods --

        /// <summary>
        /// Command の CanExecute の変更を通知します。
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Copying the event to a local keeps a subscriber that detaches between the null check
            // and the call from causing a null invocation.
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 非同期メソッドを実行します。
        /// </summary>
        /// <param name="args">引数を指定します。</param>
        public async Task ExecuteAsync(TParameter args)
        {
            // 処理中でないことを確認
            if (this._processState.IsProcessing)
            {
                // A call while processing completes at once, without running the delegate and
                // without reporting anything.
                return;
            }

            // Because the using block sits inside the try, the processing scope is disposed before
            // HandleException runs, including when the delegate throws.
            try
            {
                // 処理中状態を開始
                using (this._processState.BeginProcessing())
                {
                    // 指定されたメソッドを実行
                    await this._executeMethod(args);
                }
            }
            catch (Exception ex)
            {
                // エラー処理を実行
                this._exceptionHandlingService.HandleException(ex);
            }
        }

        /// <summary>
        /// 処理が実行可能かを取得します。
        /// <para>戻り値 : true の場合は実行可能、false の場合は実行できません。</para>
        /// </summary>
        public bool CanExecute(TParameter args)
        {
            // With no predicate this is true; otherwise the predicate decides, so a predicate such
            // as x => x > 0 on an int parameter returns false for 0 and true for 5.
            return this._canExecuteMethod == null || this._canExecuteMethod(args);
        }

        #endregion



        #region -- ICommand members --
        /// <summary>
        /// 非同期メソッドを実行します。
        /// </summary>
        /// <param name="parameter">引数を指定します。</param>
        async void ICommand.Execute(object parameter)
        {
            // ICommand.Execute returns void, so this is async void; failures of the delegate are
            // caught inside ExecuteAsync rather than escaping through this method.
            await ExecuteAsync((TParameter)parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            // The cast throws if the parameter is not a TParameter; a null parameter for a
            // value type, such as before a binding resolves, cannot execute.
            if (parameter == null && default(TParameter) != null)
            {
                return false;
            }

            return CanExecute((TParameter)parameter);
        }
        #endregion




    }
}
