/*
 * Turns a CancellationToken into a Task<bool>. The task completes true when the token is canceled,
 * or false if Abort or Dispose runs first. WaitAsync uses two of these to await one token while
 * still honoring a second.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Logging;

namespace DravoNia.Foundation
{
    public sealed class WaitForCanceledTaskSource : IDisposable
    {
        private bool _isDisposed;
        private readonly TaskCompletionSource<bool> _tcs;
        private CancellationTokenRegistration _cancellationTokenRegistration;

        public WaitForCanceledTaskSource(CancellationToken cancellationToken)
        {
            _tcs = new TaskCompletionSource<bool>();

            // A token that cannot be canceled registers nothing, so its task completes only
            // through Abort or Dispose.
            if (cancellationToken.CanBeCanceled)
            {
                // An already canceled token completes the task at once without registering.
                if (cancellationToken.IsCancellationRequested)
                {
                    _tcs.TrySetResult(true);
                    return;
                }

                // Passing the source as callback state avoids a closure. The false argument means
                // the callback is not run on a captured synchronization context.
                _cancellationTokenRegistration = cancellationToken.Register(tcs => ((TaskCompletionSource<bool>)tcs).TrySetResult(true), _tcs, false);
            }
        }

        public Task<bool> Task
        {
            get { return _tcs.Task; }
        }

        public void Abort()
        {
            _tcs.TrySetResult(false);
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            // Unhooking the token callback comes first. Abort then resolves a still-pending task
            // with false, and it does nothing if cancellation already set true.
            _cancellationTokenRegistration.Dispose();
            Abort();
        }

        public static async System.Threading.Tasks.Task WaitAsync(CancellationToken waitTarget, CancellationToken cancellationToken)
        {
            using (var toWait = new WaitForCanceledTaskSource(waitTarget))
            using (var toCancel = new WaitForCanceledTaskSource(cancellationToken))
            {
                // Returns normally if the target token cancels first. Otherwise the second token
                // has canceled, and the method throws.
                if (await System.Threading.Tasks.Task.WhenAny(toWait.Task, toCancel.Task) == toWait.Task)
                {
                    await toWait.Task;
                }
                else
                {
                    await toCancel.Task;
                    // toCancel can only have finished through cancellation here, because neither
                    // source has been disposed yet, so this throws OperationCanceledException.
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
        }
    }
}
