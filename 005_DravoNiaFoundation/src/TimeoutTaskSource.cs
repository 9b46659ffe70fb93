/*
 * Wraps a timer-driven CancellationTokenSource in a WaitForCanceledTaskSource and exposes that
 * source's Task<bool>, its Abort call and its disposal. A timeout of -1 passes
 * CancellationToken.None, so no timer exists and the wait does not end through a timeout.
 * WaitAsync races such a timeout against a caller's token.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace DravoNia.Foundation
{
    public sealed class TimeoutTaskSource : IDisposable
    {
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly WaitForCanceledTaskSource _waitForCanceledTaskSource;
        private bool _isDisposed;

        public TimeoutTaskSource(int millisecondsTimeout)
        {
            if (millisecondsTimeout == -1)
            {
                _waitForCanceledTaskSource = new WaitForCanceledTaskSource(CancellationToken.None);
            }
            else
            {
                // The source cancels itself once millisecondsTimeout has elapsed; values below -1
                // make this constructor throw ArgumentOutOfRangeException.
                _cancellationTokenSource = new CancellationTokenSource(millisecondsTimeout);
                _waitForCanceledTaskSource = new WaitForCanceledTaskSource(_cancellationTokenSource.Token);
            }
        }

        public Task<bool> Task
        {
            get { return _waitForCanceledTaskSource.Task; }
        }

        public void Abort()
        {
            _waitForCanceledTaskSource.Abort();
        }

        #region IDisposable members

        /// <summary>
        /// The _isDisposed flag makes repeated calls dispose each source only once.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _waitForCanceledTaskSource.Dispose();
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
            }
        }

        #endregion

        public static async System.Threading.Tasks.Task WaitAsync(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            using (var timeout = new TimeoutTaskSource(millisecondsTimeout))
            using (var isCanceled = new WaitForCanceledTaskSource(cancellationToken))
            {
                var completed = await System.Threading.Tasks.Task.WhenAny(timeout.Task, isCanceled.Task);
                // This reference comparison needs Task to return the same instance on each read.
                // Awaiting the winning task rethrows its fault or cancellation, and
                // ThrowIfCancellationRequested turns a cancelled caller token into
                // OperationCanceledException.
                if (completed == timeout.Task)
                {
                    await timeout.Task;
                }
                else
                {
                    await isCanceled.Task;
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
        }
    }
}
