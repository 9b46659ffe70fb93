/*
 * Shows a confirmation dialog whose submit button stays disabled for two seconds each time it is
 * shown, and completes the dialog with true when submitted. ShowAsync hands ShowDialogAsync a
 * setup callback that clears the submit flag, fills in the title and message, and starts a delayed
 * task through the serial executor that sets the flag again. The submit command reads that flag as
 * its can-execute condition, so each change to the flag is followed by a CanExecuteChanged
 * notification. Releasing the dialog cancels and flushes the executor's work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.Logic.ViewModels
{
    /// <summary>
    /// クイックログインを次回実行時に確認するポップアップのViewModel
    /// </summary>
    public sealed class QuickLoginConfirmDialogViewModel
        : DialogSource
        , IQuickLoginConfirmDialogViewModel
    {
        /// <summary>
        /// 決定コマンド
        /// </summary>
        private readonly ISyncCommand _submitCommand;

        /// <summary>
        /// タイトル
        /// </summary>
        private string _title;

        /// <summary>
        /// メッセージ
        /// </summary>
        private string _message;

        /// <summary>
        /// 登録許可
        /// </summary>
        private bool _canSubmit;

        /// <summary>
        /// シリアルタスクキュー
        /// </summary>
        private readonly SerialExecutor _serialExecutor;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickLoginConfirmDialogViewModel"/> class.
        /// </summary>
        /// <param name="safeCommandFactory">SafeCommandFactory</param>
        public QuickLoginConfirmDialogViewModel(ISafeCommandFactory safeCommandFactory)
        {
            // One ProcessState object is passed to both commands, so the cancel and submit
            // commands share the same state rather than each having its own.
            var processState = new ProcessState();
            this.CancelCommand = safeCommandFactory.FromSyncHandler(processState, this.Cancel, null);
            // The submit predicate reads _canSubmit each time it is queried, while the cancel
            // command gets no predicate (null).
            this._submitCommand = safeCommandFactory.FromSyncHandler(processState, this.Submit, () => this._canSubmit);

            // The executor holds the delayed-enable task so that OnReleaseDialogAsync can cancel
            // it and await it.
            this._serialExecutor = new SerialExecutor();
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get
            {
                return this._title;
            }

            private set
            {
                this.SetProperty(ref this._title, value);
            }
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message
        {
            get
            {
                return this._message;
            }

            private set
            {
                this.SetProperty(ref this._message, value);
            }
        }

        /// <summary>
        /// 決定コマンド
        /// </summary>
        public ICommand SubmitCommand
        {
            get
            {
                return this._submitCommand;
            }
        }

        /// <summary>
        /// ダイアログ終了コマンド
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// ダイアログを表示し、終了を待機
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="message">message</param>
        /// <returns>決定、否定を変換する値</returns>
        public Task<bool> ShowAsync(string title, string message)
        {
            // The lambda runs as dialog setup, and the returned task's result comes from
            // CompleteDialog, which Submit calls with true.
            return this.ShowDialogAsync(
                () =>
                {
                    // 状態確認
                    this._canSubmit = false;
                    // Submit is disabled and notified first so that a dialog shown again does not
                    // keep the button enabled from its previous showing.
                    this._submitCommand.RaiseCanExecuteChanged();

                    // 情報を格納
                    this.Title = title;
                    this.Message = message;

                    // 決定可能になるまで待機
                    this.PrepareSubmit();
                });
        }

        /// <summary>
        /// 決定の準備
        /// </summary>
        private async void PrepareSubmit()
        {
            try
            {
                // PrepareSubmit is async void and is not awaited by the setup lambda, so the wait
                // runs in the background; a cancelled wait surfaces as OperationCanceledException,
                // is swallowed below and leaves submit disabled.
                await this._serialExecutor.RunAsync(this.PrepareSubmitAsyncCore);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// ダイアログ解放時の処理
        /// </summary>
        /// <returns>タスク</returns>
        protected override async Task OnReleaseDialogAsync()
        {
            // Cancelling before flushing means the flush does not have to sit out the full
            // two-second delay.
            this._serialExecutor.CancelAll();
            await this._serialExecutor.FlushAsync();
        }

        /// <summary>
        /// タスクコアメソッド
        /// </summary>
        /// <param name="ct">キャンセルトークン</param>
        /// <returns>タスク</returns>
        private async Task PrepareSubmitAsyncCore(CancellationToken ct)
        {
            // The token lets release cut this wait short; Task.Delay then throws and the flag
            // below is never set.
            await Task.Delay(TimeSpan.FromSeconds(2), ct);

            // 状態確認
            this._canSubmit = true;
            // Bound controls query CanExecute again and now get true.
            this._submitCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 決定を実行
        /// </summary>
        private void Submit()
        {
            // 完了
            this.CompleteDialog(true);
        }
    }
}
