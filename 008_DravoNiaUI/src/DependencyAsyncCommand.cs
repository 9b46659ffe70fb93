/*
 * Runs a parameterless asynchronous delegate as an ICommand whose executability is the bool value
 * held by a DependencyPropertyReference<bool>. Subscribe binds that reference and attaches a
 * handler so each change of the property raises CanExecuteChanged. Unsubscribe detaches the
 * handler and raises the event once so that listeners query again. ExecuteAsync returns at once
 * while the process state reports processing. Otherwise it runs the delegate inside a processing
 * scope and hands exceptions to the exception handling service. The ICommand parameter is ignored
 * throughout.
 */
using DravoNia.Foundation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace DravoNia.UI
{
    /// <summary>
    /// 依存関係プロパティによって実行可否を制御する AsyncCommand を表します。
    /// </summary>
    internal sealed class DependencyAsyncCommand : IDependencyAsyncCommand
    {
        #region -- Private fields --

        private readonly DependencyPropertyReference<bool> _dependencyPropertyReference;

        private readonly IExceptionHandlingService _exceptionHandlingService;

        private readonly IProcessState _processState;

        private readonly Func<Task> _executeMethod;

        #endregion



        #region -- Constructors --

        public DependencyAsyncCommand(IExceptionHandlingService exceptionHandlingService, IProcessState processState, Func<Task> executeMethod)
        {
            if (executeMethod == null)
            {
                throw new ArgumentNullException("executeMethod");
            }

            _exceptionHandlingService = exceptionHandlingService;
            _processState = processState;
            _executeMethod = executeMethod;
            // One reference is created per command and reused by every Subscribe and Unsubscribe
            // call.
            _dependencyPropertyReference = new DependencyPropertyReference<bool>();
        }

        #endregion



        #region -- Event handlers --

        /// <summary>
        /// Forwards any change of the referenced property so bound controls re-query CanExecute,
        /// which reads the reference's current value.
        /// </summary>
        private void _dependencyPropertyReference_PropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        #endregion



        #region -- Public methods --

        /// <summary>
        /// Command の CanExecute の判別対象となる依存関係プロパティのリファレンスを設定します。
        /// </summary>
        public void Subscribe(BindingBase binding)
        {
            // Removing before adding keeps a single handler attached when Subscribe is called
            // again, so one property change does not raise CanExecuteChanged twice.
            _dependencyPropertyReference.PropertyChanged -= _dependencyPropertyReference_PropertyChanged;
            _dependencyPropertyReference.PropertyChanged += _dependencyPropertyReference_PropertyChanged;
            // The handler is attached before binding, so a change reported while the binding is
            // being set up is already forwarded.
            _dependencyPropertyReference.Subscribe(binding);
        }

        /// <summary>
        /// Command の CanExecute の判別対象となる依存関係プロパティのリファレンスを解除します。
        /// </summary>
        public void Unsubscribe()
        {
            _dependencyPropertyReference.PropertyChanged -= _dependencyPropertyReference_PropertyChanged;
            _dependencyPropertyReference.Unsubscribe();
            // The handler was detached above, so this explicit call is what tells listeners to
            // read CanExecute again after the reference is released.
            RaiseCanExecuteChanged();
        }
        #endregion
        #region -- Event implementations --

        /// <summary>
        /// Command の CanExecute の変更を通知します。
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 処理の実行が可能であるかを示す Command 用イベントです。
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// 非同期メソッドを実行します。
        /// </summary>
        public async Task ExecuteAsync()
        {
            // 処理中でないことを確認
            if (this._processState.IsProcessing)
            {
                // A call while processing completes without running the delegate and without
                // reporting anything.
                return;
            }

            // The processing scope is disposed before HandleException runs because the using block
            // is inside the try.
            try
            {
                // 処理中状態を開始
                using (this._processState.BeginProcessing())
                {
                    // 指定されたメソッドを実行
                    await _executeMethod();
                }
            }
            catch (Exception ex)
            {
                // エラー処理を実行
                this._exceptionHandlingService.HandleException(ex);
            }
        }

        /// <summary>
        /// 処理が実行可能(Subscribeで指定した依存関係が解決)かを取得します。
        /// ICommandを経由しての、このメソッドの実行にRaiseCanExecuteChanged()イベントは
        /// 発生せず、単に実行可能かのみを返します。
        /// <para>戻り値 : true の場合は実行可能、false の場合は実行できません。</para>
        /// </summary>
        public bool CanExecute()
        {
            // No predicate is involved here; the result is exactly the bool that the reference
            // currently holds.
            return _dependencyPropertyReference.Ref;
        }

        #endregion


        #region -- ICommand members --
        /// <summary>
        /// 非同期メソッドを実行します。
        /// </summary>
        async void ICommand.Execute(object parameter)
        {
            // The parameter is discarded because ExecuteAsync takes none.
            await ExecuteAsync();
        }
        /// <summary>
        /// 処理が実行可能(Subscribeで指定した依存関係が解決)かを取得します。
        /// <para>戻り値 : true の場合は実行可能、false の場合は実行できません。</para>
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute();
        }
        #endregion




    }
}
