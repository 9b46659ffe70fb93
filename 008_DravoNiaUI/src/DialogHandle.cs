/*
 * Manages a dialog's lifetime. A token provider taken from the shared cancellation context gives
 * the dialog's work a token. A task completion source carries the outcome to whoever awaits
 * WaitForCompletionAsync. Cancel, Submit and Abort each cancel the context first and only then
 * complete the task.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;

namespace DravoNia.UI
{
    internal sealed class DialogHandle<TResult> : IDisposable
    {
        private readonly CancellationTokenContext _cancellationTokenContext;
        private readonly ICancellationTokenProvider _cancellationTokenProvider;
        private readonly TaskCompletionSource<DialogResult<TResult>> _taskCompletionSource;

        public DialogHandle(CancellationTokenContext cancellationTokenContext)
        {
            _cancellationTokenContext = cancellationTokenContext;
            _cancellationTokenProvider = cancellationTokenContext.GetTokenProvider();
            _taskCompletionSource = new TaskCompletionSource<DialogResult<TResult>>();
        }
        
        /// <summary>
        /// Disposes only the provider taken in the constructor; the context it came from is left to
        /// its owner.
        /// </summary>
        public void Dispose()
        {
            _cancellationTokenProvider.Dispose();
        }

        public CancellationToken CancellationToken
        {
            get { return _cancellationTokenProvider.Token; }
        }
        
        public async Task<DialogResult<TResult>> WaitForCompletionAsync()
        {
            return await _taskCompletionSource.Task;
        }
        
        public void Cancel()
        {
            _cancellationTokenContext.Cancel();
            // TrySet is used so only the first of Cancel, Submit or Abort decides the outcome;
            // later calls still cancel the context but leave the result unchanged.
            _taskCompletionSource.TrySetResult(DialogResults.Cancel<TResult>());
        }

        public void Submit(TResult result)
        {
            _cancellationTokenContext.Cancel();
            _taskCompletionSource.TrySetResult(DialogResults.Submit(result));
        }

        public void Abort()
        {
            _cancellationTokenContext.Cancel();
            // An abort reaches the awaiting caller as a thrown DialogAbortedException rather than
            // as a result value.
            _taskCompletionSource.TrySetException(new DialogAbortedException());
        }
    }
}
