/*
 * Implements an awaitable manual-reset event. Waiters await the task of the current
 * TaskCompletionSource, and Set completes it, releasing current waiters and any future ones. Reset
 * swaps in a fresh uncompleted source. The timed and cancelable waits race the event's task
 * against helper tasks with Task.WhenAny, then decide the result afterwards.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class AsyncManualResetEvent
    {
        /// <summary>
        /// Volatile so that waiters and Reset read the latest source without a lock.
        /// </summary>
        private volatile TaskCompletionSource<bool> _tcs;

        public AsyncManualResetEvent()
        {
            _tcs = new TaskCompletionSource<bool>();
        }

        public Task WaitAsync()
        {
            return _tcs.Task;
        }

        public async Task WaitAsync(CancellationToken cancellationToken)
        {
            using( var canceledTask = new WaitForCanceledTaskSource(cancellationToken) )
            {
                // WhenAny does not throw for the losing task; the token check after it decides
                // whether to throw.
                await Task.WhenAny(_tcs.Task, canceledTask.Task);
            }
            cancellationToken.ThrowIfCancellationRequested();
        }

        public async Task<bool> WaitAsync(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            using( var timeoutTask = new TimeoutTaskSource(millisecondsTimeout) )
            using( var canceledTask = new WaitForCanceledTaskSource(cancellationToken) )
            {
                // Captured once, so the comparison below checks the same task WhenAny saw even if
                // Reset swaps _tcs in between.
                var taskCompletionSource = _tcs;
                var completedTask = await Task.WhenAny(
                    taskCompletionSource.Task, timeoutTask.Task, canceledTask.Task);
                if( Equals(taskCompletionSource.Task, completedTask) )
                {
                    return true;
                }
            }
            // This is reached on timeout or cancellation, and a cancelled token throws instead of
            // returning false.
            cancellationToken.ThrowIfCancellationRequested();
            return false;
        }

        public void Set()
        {
            // TrySetResult makes repeated Set calls harmless.
            _tcs.TrySetResult(true);
        }

        public void Reset()
        {
            for( ; ; )
            {
                var taskCompletionSource = _tcs;
                // An uncompleted source is left in place. A completed one is replaced only if no
                // other thread swapped it first; otherwise the loop retries.
                if( !taskCompletionSource.Task.IsCompleted || Interlocked.CompareExchange(ref _tcs, new TaskCompletionSource<bool>(), taskCompletionSource) == taskCompletionSource )
                    break;
            }
        }
    }
}
