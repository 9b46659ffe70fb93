/*
 * Runs one dialog at a time and hands its typed result back to the caller. The ShowDialogAsync
 * overloads refuse to start while a dialog is pending, showing or being released; otherwise they
 * open a dialog token, raise the show event and wait for the token's completion task. Submit,
 * SubmitAsync and Cancel pass a result or a cancellation to the token source. Once that completion
 * task finishes, the waiting show call hides the dialog and runs the release hook. _dialogState
 * keeps preparation and submission from overlapping, and _releasingState does the same for hiding
 * and aborting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    public class DialogSource<TResult> : BindableBase, IDialogSource
    {
        private readonly DialogEvent _dialogEvent;
        private readonly DialogTokenSource<TResult> _dialogTokenSource;
        /// <summary>
        /// Held while a dialog is being prepared and shown, and while a result is submitted; Submit
        /// and SubmitAsync do nothing while it is held.
        /// </summary>
        private readonly ProcessState _dialogState;
        /// <summary>
        /// Held during HideDialogAsync and AbortDialogAsync; new shows, hides and aborts are
        /// refused while it is held.
        /// </summary>
        private readonly ProcessState _releasingState;
        private bool _isEnabled;

        protected DialogSource()
		{
            _dialogEvent = new DialogEvent();
            _dialogTokenSource = new DialogTokenSource<TResult>();
            _dialogState = new ProcessState();
            _releasingState = new ProcessState();
        }

        #region IDialogSource members

        IDialogEvent IDialogSource.DialogEvent
        {
            get { return _dialogEvent; }
        }

        public ProcessState DialogState
        {
            get { return _dialogState; }
        }

        #endregion

        #region Is... properties

        public bool IsEnabled
        {
            get { return _isEnabled; }
            private set { SetProperty(ref _isEnabled, value); }
        }

        #endregion

        protected ICancellationTokenProvider TryGetDialogCancellationToken()
        {
            return _dialogTokenSource.TryGetDialogCancellationToken();
        }

        /// <summary>
        /// The prepare task is started before the dialog is shown, so it runs while the dialog
        /// appears. If it throws OperationCanceledException, a cancel result is returned at once
        /// instead of waiting for a submitted result.
        /// </summary>
        protected async Task<DialogResult<TResult>> ShowDialogAsync(Func<CancellationToken, Task> prepare)
        {
            if (_dialogTokenSource.IsBusy || _dialogEvent.IsShowing || _releasingState.IsProcessing)
            {
                return DialogResults.Cancel<TResult>();
            }
            using (var token = _dialogTokenSource.BeginDialog())
            {
                using (_dialogState.BeginProcessing())
                {
                    try
                    {
                        var prepareTask = prepare(token.CancellationToken);
                        IsEnabled = true;
                        _dialogEvent.ShowDialog();
                        // Awaiting inside the processing scope keeps _dialogState held until
                        // preparation ends, so a Submit that arrives earlier is ignored.
                        await prepareTask;
                    }
                    catch (OperationCanceledException)
                    {
                        return DialogResults.Cancel<TResult>();
                    }
                }

                // _dialogState is released before this wait, which lets Submit run; the token
                // scope stays open until the result has arrived and the dialog is hidden.
                return await HideAfterAsync(token.WaitForCompletionAsync());
            }
        }

        protected async Task<DialogResult<TResult>> ShowDialogAsync(Action prepare)
        {
            if (_dialogTokenSource.IsBusy || _dialogEvent.IsShowing || _releasingState.IsProcessing)
            {
                return DialogResults.Cancel<TResult>();
            }
            using (var token = _dialogTokenSource.BeginDialog())
            {
                using (_dialogState.BeginProcessing())
                {
                    // An exception from prepare leaves both scopes, disposing the state and the
                    // token, and reaches the caller before the dialog is shown.
                    prepare();
                    IsEnabled = true;
                    _dialogEvent.ShowDialog();
                }

                return await HideAfterAsync(token.WaitForCompletionAsync());
            }
        }

        protected async Task<DialogResult<TResult>> ShowDialogAsync()
        {
            if (_dialogTokenSource.IsBusy || _dialogEvent.IsShowing || _releasingState.IsProcessing)
            {
                return DialogResults.Cancel<TResult>();
            }
            using (var token = _dialogTokenSource.BeginDialog())
            {
                using (_dialogState.BeginProcessing())
                {
                    IsEnabled = true;
                    _dialogEvent.ShowDialog();
                }

                return await HideAfterAsync(token.WaitForCompletionAsync());
            }
        }

        /// <summary>
        /// Does nothing unless a dialog token is active; otherwise it disables the dialog and
        /// passes the cancellation to the token source.
        /// </summary>
        public void Cancel()
        {
            if (!_dialogTokenSource.IsBusy)
            {
                return;
            }

            IsEnabled = false;
            _dialogTokenSource.Cancel();
        }

        protected void Submit(TResult result)
        {
            // Ignored when no dialog is pending, or while preparation or another submission holds
            // _dialogState.
            if (!_dialogTokenSource.IsBusy || _dialogState.IsProcessing)
            {
                return;
            }

            using (_dialogState.BeginProcessing())
            {

                IsEnabled = false;
                _dialogTokenSource.Submit(result);
            }
        }

        protected async Task SubmitAsync(Func<CancellationToken, Task<TResult>> process)
        {
            if (!_dialogTokenSource.IsBusy || _dialogState.IsProcessing)
            {
                return;
            }

            using (_dialogState.BeginProcessing())
            {
                // The provider's token is given to process so that it can observe cancellation; a
                // null provider means no token is available, so nothing is submitted.
                var token = _dialogTokenSource.TryGetDialogCancellationToken();
                if (token == null)
                {
                    return;
                }

                using (token)
                {
                    IsEnabled = false;
                    // If process throws, no result is submitted and the exception reaches the
                    // caller after the scopes are disposed.
                    var result = await process(token.Token);
                    _dialogTokenSource.Submit(result);
                }
            }
        }

        /// <summary>
        /// Called after every hide or abort that gets past its guard, through Finally, so it runs
        /// even when hiding or aborting throws.
        /// </summary>
        protected virtual Task OnReleaseDialogAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Waits for the dialog's result, then hides the dialog, which also releases it.
        /// </summary>
        private async Task<DialogResult<TResult>> HideAfterAsync(Task<DialogResult<TResult>> completion)
        {
            var result = await completion;
            await HideDialogAsync();
            return result;
        }

        public async Task HideDialogAsync()
        {
            if (!_dialogEvent.IsShowing || _releasingState.IsProcessing)
            {
                return;
            }
            using (_releasingState.BeginProcessing())
            {
                // The subclass hook and the event's own hide run at the same time, and both must
                // finish.
                Func<Task> hide = async () => await Task.WhenAll(OnHideDialogAsync(), _dialogEvent.HideDialogAsync());
                Func<Task> release = async () => await OnReleaseDialogAsync();
                await Awaitables.Try(hide).Finally(release);
            }
        }

        protected virtual Task OnHideDialogAsync()
        {
            return Task.FromResult(0);
        }

        public async Task AbortDialogAsync()
        {
            // && binds tighter than ||, so this returns when there is neither a pending token nor
            // a showing dialog, or when a release is already in progress.
            if (!_dialogTokenSource.IsBusy && !_dialogEvent.IsShowing || _releasingState.IsProcessing)
            {
                return;
            }
            using (_releasingState.BeginProcessing())
            {
                Func<Task> abort = async () =>
                {
                    // The subclass hook runs first; if it throws, the token and the event are not
                    // aborted, but release still runs.
                    await OnAbortDialogAsync();
                    IsEnabled = false;
                    _dialogTokenSource.Abort();
                    _dialogEvent.AbortDialog();
                };
                Func<Task> release = async () => await OnReleaseDialogAsync();
                await Awaitables.Try(abort).Finally(release);
            }
        }

        protected virtual Task OnAbortDialogAsync()
        {
            return Task.FromResult(0);
        }
    }
}
