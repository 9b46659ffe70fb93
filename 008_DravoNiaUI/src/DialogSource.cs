using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;


namespace DravoNia.UI
{
/// <summary>
/// 
/// <para>
/// [en]
/// Implementation of the dialog source providing base feature of a dialog.
/// </para>
/// <para>
/// [ja]
/// ダイアログの基本機能を提供するダイアログソースの実装。
/// </para>
/// 
/// </summary>
/// <remarks>
/// 
/// <para>
/// [en]
/// This implementation has three states.
/// </para>
/// <para>
/// [ja]
/// この実装は 3 つの状態を持ちます。
/// </para>
/// 
/// <description><list type="bullet">
/// 
/// <item><term>[en] Base</term><description>[en]
/// State where dialog is not shown.
/// </description>
/// <description>[ja]
/// ダイアログが表示されていない状態を表します。
/// </description></item>
/// 
/// <item><term>[en] In Dialog</term><description>[en]
/// State where dialog is shown and a user is manipulating it.
/// </description>
/// <description>[ja]
/// ダイアログが表示されて利用者が操作している状態を表します。
/// </description></item>
/// 
/// <item><term>[en] Releasing</term><description>[en]
/// State where a period from submission to dialog closing.
/// </description>
/// <description>[ja]
/// 確定の処理開始からダイアログが閉じるまでの期間の状態を表します。
/// </description></item>
/// 
/// </list></description>
/// 
/// <description>
/// 
/// <para>
/// [en]
/// Regarding As for the handling of events in each stage,
/// Handlers such as Loaded and Unloaded have targets in the former two.
/// Then the release process (for example, the event when the (IsOpen of popup is false) etc.
/// In the case of a window that does not have the corresponding events,
/// it is common to take measures by overriding the behavior on each screen side.
/// </para>
/// <para>
/// [ja]
/// 各段階でのイベントの扱いについて、
/// Loaded や Unloaded などのハンドラは、
/// 前者の 2 つを対象としています。
/// そのため、 リリース処理 (例、ポップアップの IsOpen が false になったイベント など) に
/// 対応するイベントを持たないウィンドウの場合は、
/// 画面側で個々の挙動をオーバーライドすることで対策を講じる形が一般的です。
/// </para>
/// 
/// </description>
/// </remarks>
public class DialogSource : BindableBase, IDialogSource
{
    /// <summary>
    /// Three guards work together: the token source tracks the wait for a result, the dialog state
    /// blocks submission during preparation or submission, and the releasing state blocks
    /// overlapping hide, abort and new shows.
    /// </summary>
    private readonly DialogEvent _dialogEvent;
    private readonly DialogTokenSource _dialogTokenSource;
    private readonly ProcessState _dialogState;
    private readonly ProcessState _releasingState;
    private bool _isEnabled;

    /// <summary>
    /// 
    /// <para>[en]Initializes a new instance of the DialogSource class.</para>
    /// <para>[ja]DialogSource クラスの新しいインスタンスを生成します。</para>
    /// 
    /// </summary>
    protected DialogSource()
    {
        _dialogEvent = new DialogEvent();
        _dialogTokenSource = new DialogTokenSource();
        _dialogState = new ProcessState();
        _releasingState = new ProcessState();
    }


    /// <summary>
    /// 
    /// <para>[en]Gets the dialog event.</para>
    /// <para>[ja]ダイアログイベントを取得します。</para>
    /// 
    /// </summary>
    IDialogEvent IDialogSource.DialogEvent => _dialogEvent;


    /// <summary>
    /// 
    /// <para>[en]Gets the dialog state.</para>
    /// <para>[ja]ダイアログの状態を取得します。</para>
    /// 
    /// </summary>
    public ProcessState DialogState => _dialogState;


    /// <summary>
    /// 
    /// <para>[en]Gets a value indicating whether the dialog receives the operation.</para>
    /// <para>[ja]ダイアログが操作を受け付けているかどうかを示す値を取得します。</para>
    /// 
    /// </summary>
    public bool IsEnabled
    {
        get {
            return _isEnabled;
        }
        // Only this class changes IsEnabled: it turns true when the dialog is shown and false on
        // cancel, submit or abort.
        private set {
            SetProperty(ref _isEnabled, value);
        }
    }


    /// <summary>
    /// 
    /// <para>[en]Gets try token of the dialog cancellation.</para>
    /// <para>[ja]ダイアログキャンセルのトークンの取得を試みます。</para>
    /// 
    /// </summary>
    protected ICancellationTokenProvider TryGetDialogCancellationToken()
    {
        return _dialogTokenSource.TryGetDialogCancellationToken();
    }


    /// <summary>
    /// 
    /// <para>[en]Displays the dialog asynchronously.</para>
    /// <para>[ja]ダイアログを非同期で表示します。</para>
    /// 
    /// </summary>
    /// <param name="prepare">
    /// 
    /// <para>[en]Process to set up the dialog.</para>
    /// <para>[ja]ダイアログの構築を行う処理。</para>
    /// 
    /// </param>
    /// 
    /// <returns>
    /// [en] Task of asynchronous operations.
    /// [ja] 非同期操作のタスク。
    /// </returns>
    protected async Task<bool> ShowDialogAsync(Func<CancellationToken, Task> prepare)
    {
        // Only one dialog at a time: a second show returns false while a dialog token is active,
        // the dialog is still showing, or a hide or abort is still releasing it.
        if (_dialogTokenSource.IsBusy) return false;
        if (_dialogEvent.IsShowing) return false;
        if (_releasingState.IsProcessing) return false;

        using (var dlgToken = _dialogTokenSource.BeginDialog()) {
            using (_dialogState.BeginProcessing()) {
                try {
                    // prepare is started before the dialog is shown and awaited after, so the
                    // dialog appears at once and set-up runs while it is visible; awaiting first
                    // would keep the dialog hidden until set-up ends.
                    var prepareTask = prepare(dlgToken.CancellationToken);
                    IsEnabled = true;
                    _dialogEvent.ShowDialog();
                    // A cancellation thrown by prepare returns false straight away, without
                    // waiting for submit or cancel; other exceptions pass to the caller. Both the
                    // dialog token and the dialog state are still disposed by the using blocks.
                    await prepareTask.ConfigureAwait(true);
                }
                catch (OperationCanceledException) {
                    return false;
                }
            }
            // The dialog state ends before this wait, so Submit and SubmitAsync, which refuse to
            // run while the state is processing, become usable only once preparation has finished.
            return await HideAfterAsync(dlgToken.WaitForCompletionAsync()).ConfigureAwait(true);
        }
    }


    /// <summary>
    /// 
    /// <para>[en]Displays the dialog asynchronously.</para>
    /// <para>[ja]ダイアログを非同期で表示します。</para>
    /// 
    /// </summary>
    /// <param name="prepare">
    /// 
    /// <para>[en]Process to set up the dialog.</para>
    /// <para>[ja]ダイアログの構築を行う処理。</para>
    /// 
    /// </param>
    /// 
    /// <returns>
    /// [en] Task of asynchronous operations.
    /// [ja] 非同期操作のタスク。
    /// </returns>
    protected async Task<bool> ShowDialogAsync(Action prepare)
    {
        if (_dialogTokenSource.IsBusy) return false;
        if (_dialogEvent.IsShowing) return false;
        if (_releasingState.IsProcessing) return false;

        using (var dlgToken = _dialogTokenSource.BeginDialog()) {
            using (_dialogState.BeginProcessing()) {
                prepare();
                IsEnabled = true;
                _dialogEvent.ShowDialog();
            }
            return await HideAfterAsync(dlgToken.WaitForCompletionAsync()).ConfigureAwait(true);
        }
    }


    /// <summary>
    /// 
    /// <para>[en]Displays the dialog asynchronously.</para>
    /// <para>[ja]ダイアログを非同期で表示します。</para>
    /// 
    /// </summary>
    /// 
    /// <returns>
    /// [en] Task of asynchronous operations.
    /// [ja] 非同期操作のタスク。
    /// </returns>
    protected async Task<bool> ShowDialogAsync()
    {
        if (_dialogTokenSource.IsBusy) return false;
        if (_dialogEvent.IsShowing) return false;
        if (_releasingState.IsProcessing) return false;

        using (var dlgToken = _dialogTokenSource.BeginDialog()) {
            using (_dialogState.BeginProcessing()) {
                IsEnabled = true;
                _dialogEvent.ShowDialog();
            }
            return await HideAfterAsync(dlgToken.WaitForCompletionAsync()).ConfigureAwait(true);
        }
    }


    /// <summary>
    /// 
    /// <para>[en]Cancel the dialog.</para>
    /// <para>[ja]ダイアログをキャンセルします。</para>
    /// 
    /// </summary>
    public void Cancel()
    {
        // Cancel has no dialog state check, so it can end a dialog during preparation or during
        // the async work of SubmitAsync.
        if (!_dialogTokenSource.IsBusy) return;

        IsEnabled = false;
        _dialogTokenSource.Cancel();
    }


    /// <summary>
    /// 
    /// <para>[en]Submit the dialog.</para>
    /// <para>[ja]ダイアログを確定します。</para>
    /// 
    /// </summary>
    protected void Submit()
    {
        if (!_dialogTokenSource.IsBusy) return;
        // Refused while the dialog state is processing, which covers both preparation in
        // ShowDialogAsync and a running SubmitAsync.
        if (_dialogState.IsProcessing) return;

        using (_dialogState.BeginProcessing()) {
            IsEnabled = false;
            _dialogTokenSource.Submit();
        }
    }


    /// <summary>
    /// 
    /// <para>[en]Process the dialog assynchronous.</para>
    /// <para>[ja]ダイアログを非同期処理します。</para>
    /// 
    /// </summary>
    /// <param name="process">
    /// 
    /// <para>[en]Process to execute.</para>
    /// <para>[ja]実行する処理。</para>
    /// 
    /// </param>
    /// 
    /// <returns>
    /// [en] Task of asynchronous operations.
    /// [ja] 非同期操作のタスク。
    /// </returns>
    protected async Task SubmitAsync(Func<CancellationToken, Task> process)
    {
        if (!_dialogTokenSource.IsBusy) return;
        if (_dialogState.IsProcessing) return;

        // The dialog state stays processing for the whole of the async work, so a second Submit or
        // SubmitAsync returns at once instead of running process twice.
        using (_dialogState.BeginProcessing()) {
            // A null provider means no dialog token can be taken, and the method returns without
            // disabling the dialog or submitting.
            using (var dlgCancellationToken = _dialogTokenSource.TryGetDialogCancellationToken()) {
                if (dlgCancellationToken == null) return;

                IsEnabled = false;
                // If process throws, Submit is never reached and the exception passes to the
                // caller, leaving IsEnabled false while the dialog is still waiting for
                // completion.
                await process(dlgCancellationToken.Token).ConfigureAwait(true);
                _dialogTokenSource.Submit();
            }
        }
    }


    /// <summary>
    /// Waits for the dialog's result, then hides the dialog, which also releases it.
    /// </summary>
    private async Task<bool> HideAfterAsync(Task<bool> completion)
    {
        var result = await completion.ConfigureAwait(true);
        await HideDialogAsync();
        return result;
    }

    /// <summary>
    /// 
    /// <para>[en]Hides the dialog asynchronously.</para>
    /// <para>[ja]ダイアログを非同期で非表示にします。</para>
    /// 
    /// </summary>
    /// 
    /// <returns>
    /// [en] Task of asynchronous operations.
    /// [ja] 非同期操作のタスク。
    /// </returns>
    public async Task HideDialogAsync()
    {
        if (!_dialogEvent.IsShowing) return;
        // A second hide or abort while one is releasing returns at once, and ShowDialogAsync
        // refuses a new dialog until release ends.
        if (_releasingState.IsProcessing) return;

        using (_releasingState.BeginProcessing()) {
            // OnHideDialogAsync and the hide of the dialog event run concurrently;
            // OnReleaseDialogAsync runs in the Finally step, so subclasses are released even when
            // hiding fails.
            await Awaitables.Try(async () => {
                await Task.WhenAll(
                    OnHideDialogAsync(),
                    _dialogEvent.HideDialogAsync()
                );
            }).Finally(async () => {
                await OnReleaseDialogAsync();
            });
        }
    }


    /// <summary>
    /// 
    /// <para>[en]Aborts the dialog asynchronously.</para>
    /// <para>[ja]ダイアログを非同期で中止します。</para>
    /// 
    /// </summary>
    /// 
    /// <returns>
    /// [en] Task of asynchronous operations.
    /// [ja] 非同期操作のタスク。
    /// </returns>
    public async Task AbortDialogAsync()
    {
        // Abort goes on if either a dialog token is active or the dialog is still showing, so it
        // can also clear a dialog whose wait has already completed but which is still on screen.
        if (!(_dialogTokenSource.IsBusy || _dialogEvent.IsShowing)) return;
        if (_releasingState.IsProcessing) return;

        using (_releasingState.BeginProcessing()) {
            await Awaitables.Try(async () => {
                // The subclass hook runs before the token and the dialog event are aborted, so it
                // still sees the dialog as open.
                await OnAbortDialogAsync();

                IsEnabled = false;
                _dialogTokenSource.Abort();
                _dialogEvent.AbortDialog();
            }).Finally(async () => {
                await OnReleaseDialogAsync();
            });
        }
    }


    /// <summary>
    /// 
    /// <para>[en]Releases a dialog asynchronously.</para>
    /// <para>[ja]ダイアログを非同期でリリースします。</para>
    /// 
    /// </summary>
    /// 
    /// <returns>
    /// [en] Task of asynchronous operations.
    /// [ja] 非同期操作のタスク。
    /// </returns>
    protected virtual Task OnReleaseDialogAsync()
    {
        // Default hooks do nothing; subclasses override them to add their own steps to release,
        // hide and abort.
        return Task.FromResult(0);
    }


    /// <summary>
    /// 
    /// <para>[en]Hide a dialog asynchronously.</para>
    /// <para>[ja]ダイアログを非同期で非表示にします。</para>
    /// 
    /// </summary>
    /// 
    /// <returns>
    /// [en] Task of asynchronous operations.
    /// [ja] 非同期操作のタスク。
    /// </returns>
    protected virtual Task OnHideDialogAsync()
    {
        return Task.FromResult(0);
    }


    /// <summary>
    /// 
    /// <para>[en]Aborts a dialog asynchronously.</para>
    /// <para>[ja]ダイアログを非同期で中止します。</para>
    /// 
    /// </summary>
    /// 
    /// <returns>
    /// [en] Task of asynchronous operations.
    /// [ja] 非同期操作のタスク。
    /// </returns>
    protected virtual Task OnAbortDialogAsync()
    {
        return Task.FromResult(0);
    }
}

}
