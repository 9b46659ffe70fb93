/*
 * Pairs a piece of queued async work with a Guid and its own CancellationTokenSource. The work
 * takes that id and a token, so whoever holds the ticket can start it with Id and
 * CanecllationToken and later stop it through the IQueuedTaskHandle Cancel method.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class QueuedTaskTicket : IDisposable, IQueuedTaskHandle
    {
        private bool _isDisposed;
        private readonly Func<Guid, CancellationToken, Task> _runAsync;
        private readonly Guid _id;
        private readonly CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Each ticket creates its own token source, so cancelling one ticket leaves every other
        /// ticket's token untouched.
        /// </summary>
        public QueuedTaskTicket(Func<Guid, CancellationToken, Task> runAsync, Guid id)
        {
            this._runAsync = runAsync;
            this._id = id;
            this._cancellationTokenSource = new CancellationTokenSource();
        }

        public Func<Guid, CancellationToken, Task> RunAsync
        {
            get { return this._runAsync; }
        }

        public Guid Id
        {
            get { return this._id; }
        }

        public CancellationToken CanecllationToken
        {
            get { return this._cancellationTokenSource.Token; }
        }

        public void Cancel()
        {
            // After Dispose the source is gone, so Cancel returns quietly instead of calling into
            // a disposed source.
            if (this._isDisposed)
            {
                return;
            }

            this._cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            this._isDisposed = true;
            this._cancellationTokenSource.Dispose();
        }
    }
}
