/*
 * Tracks at most one open dialog per source, using whether a handle exists as the busy flag.
 * BeginDialog creates a DialogHandle over the source's cancellation context and hands out a token.
 * Submit, Cancel and Abort forward to that handle and do nothing when idle. WaitForCompletionAsync
 * awaits the handle's result, and EndDialog disposes the handle so the source becomes idle and a
 * new dialog can begin. The non-generic variant uses an object handle, submits null, and reduces
 * the result to true unless it was cancelled.
 */
using DravoNia.Foundation;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.UI
{
    public sealed class DialogTokenSource<TResult>
    {
        /// <summary>
        /// Created once in the constructor and passed to every handle this source begins, so each
        /// dialog draws on the same context.
        /// </summary>
        private readonly CancellationTokenContext _cancellationTokenContext;
        /// <summary>
        /// Null while idle; IsBusy reads its presence, so setting it marks a dialog in progress.
        /// </summary>
        private DialogHandle<TResult> _dialogHandle;

        public DialogTokenSource()
        {
            _cancellationTokenContext = new CancellationTokenContext();
        }

        // On UI thread.
        public bool IsBusy { get { return _dialogHandle != null; } }

        public ICancellationTokenProvider TryGetDialogCancellationToken()
        {
            if (!IsBusy)
                return null;

            return _cancellationTokenContext.GetTokenProvider();
        }

        // On UI thread.
        public DialogToken<TResult> BeginDialog()
        {
            // Beginning a second dialog before EndDialog clears the handle throws, which keeps one
            // dialog at a time.
            if (IsBusy)
                throw new InvalidOperationException();

            _dialogHandle = new DialogHandle<TResult>(_cancellationTokenContext);
            return new DialogToken<TResult>(this, _dialogHandle.CancellationToken);
        }

        internal async Task<DialogResult<TResult>> WaitForCompletionAsync()
        {
            // Awaiting without an open dialog throws, for example before BeginDialog or after
            // EndDialog.
            if (!IsBusy)
                throw new InvalidOperationException();

            var result = await _dialogHandle.WaitForCompletionAsync();

            return result;
        }

        internal void EndDialog()
        {
            if (!IsBusy)
                return;

            // Disposes the handle before clearing the field; afterwards IsBusy is false and
            // BeginDialog may run again, while a second EndDialog call returns early.
            _dialogHandle.Dispose();
            _dialogHandle = null;
        }

        // On UI thread.
        public void Abort()
        {
            if (!IsBusy)
                return;

            _dialogHandle.Abort();
        }

        // On UI thread.
        public void Cancel()
        {
            if (!IsBusy)
                return;

            _dialogHandle.Cancel();
        }

        // On UI thread.
        // result can be null.
        public void Submit(TResult result)
        {
            if (!IsBusy)
                return;

            _dialogHandle.Submit(result);
        }
    }

    public sealed class DialogTokenSource
    {
        private readonly CancellationTokenContext _cancellationTokenContext;
        private DialogHandle<object> _dialogHandle;

        public DialogTokenSource()
        {
            _cancellationTokenContext = new CancellationTokenContext();
        }

        // On UI thread.
        public bool IsBusy { get { return _dialogHandle != null; } }

        public ICancellationTokenProvider TryGetDialogCancellationToken()
        {
            if (!IsBusy)
                return null;

            return _cancellationTokenContext.GetTokenProvider();
        }

        // On UI thread.
        public DialogToken BeginDialog()
        {
            if (IsBusy)
                throw new InvalidOperationException();

            _dialogHandle = new DialogHandle<object>(_cancellationTokenContext);
            return new DialogToken(this, _dialogHandle.CancellationToken);
        }

        internal async Task<bool> WaitForCompletionAsync()
        {
            if (!IsBusy)
                throw new InvalidOperationException();

            var result = await _dialogHandle.WaitForCompletionAsync();

            // Submitted dialogs yield true and cancelled ones yield false.
            return !result.IsCancelled;
        }

        internal void EndDialog()
        {
            if (!IsBusy)
                return;

            _dialogHandle.Dispose();
            _dialogHandle = null;
        }

        // On UI thread.
        public void Abort()
        {
            if (!IsBusy)
                return;

            _dialogHandle.Abort();
        }

        // On UI thread.
        public void Cancel()
        {
            if (!IsBusy)
                return;

            _dialogHandle.Cancel();
        }

        // On UI thread.
        public void Submit()
        {
            if (!IsBusy)
                return;

            // No payload is carried, so the object handle receives null as its result.
            _dialogHandle.Submit(null);
        }
    }
}
