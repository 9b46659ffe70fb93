/*
 * Runs orders one at a time through a caller-supplied async handler. Push and ClearPush stamp each
 * order with the current Session Guid, enqueue it and start a fire-and-forget Process. A drain
 * loop takes orders under a single-slot semaphore and passes each one a token from a shared
 * cancellation context. Cancel swaps the session, empties the queue and signals that context.
 * Cancellation exceptions are swallowed, and any other exception goes to the optional
 * unhandled-exception callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml;

namespace DravoNia.Foundation
{
    public sealed class SingleTaskAgent<TOrder>
    {
        private readonly Func<Guid, TOrder, CancellationToken, Task> _orderHandler;
        private readonly Action<Exception> _unhandledExceptionHandler;

        private readonly Queue<KeyValuePair<Guid, TOrder>> _queue;
        private readonly ProcessState _processState;

        /// <summary>
        /// This value is replaced on each Cancel. Orders keep the value that was current when they
        /// were queued, so the handler can compare its key with Session to spot orders from before
        /// a cancel.
        /// </summary>
        private Guid _session;
        private readonly CancellationTokenContext _cancellationTokenContext;
        private readonly SemaphoreContext _semaphoreContext;

        public SingleTaskAgent(Func<Guid, TOrder, CancellationToken, Task> orderHandler, Action<Exception> unhandledExceptionHandler)
        {
            this._session = Guid.NewGuid();
            this._orderHandler = orderHandler;
            _unhandledExceptionHandler = unhandledExceptionHandler;
            this._queue = new Queue<KeyValuePair<Guid, TOrder>>();
            this._processState = new ProcessState();
            this._cancellationTokenContext = new CancellationTokenContext();
            // The semaphore has one slot, so only one drain loop runs at a time, whether Process
            // or FlushAsync started it.
            this._semaphoreContext = new SemaphoreContext(1, 1);
        }

        public Guid Session
        {
            get { return this._session; }
        }

        public void Cancel()
        {
            // The session is renewed first, so orders pushed after this call carry a different key
            // than anything already queued or running.
            this._session = Guid.NewGuid();
            this._queue.Clear();
            this._cancellationTokenContext.Cancel();
        }

        public void Push(TOrder data)
        {
            this._queue.Enqueue(new KeyValuePair<Guid, TOrder>(this.Session, data));
            this.Process();
        }

        public void ClearPush(TOrder data)
        {
            // This drops pending orders but not the one already running, and it keeps the current
            // session.
            this._queue.Clear();
            this._queue.Enqueue(new KeyValuePair<Guid, TOrder>(this.Session, data));
            this.Process();
        }

        public async Task FlushAsync()
        {
            // This awaits a drain directly. If a drain already holds the semaphore, it waits for
            // that drain, then handles whatever is left.
            await this.HandleOrderArsync();
        }

        private async Task HandleOrderArsync()
        {
            
            using (ISemaphoreToken semaphore = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(semaphore.Semaphore, CancellationToken.None))
            {
                // The loop runs until the queue is empty, so orders pushed while a handler is
                // awaited are picked up here.
                while (this._queue.Count > 0)
                {
                    // A failing or cancelled order is caught per iteration, so the loop moves on
                    // to the next order.
                    try
                    {
                        // A fresh provider is taken for each order and disposed once that order's
                        // handler completes.
                        using (ICancellationTokenProvider cancellationTokenProvider = this._cancellationTokenContext.GetTokenProvider())
                        {
                            var order = this._queue.Dequeue();
                            await this._orderHandler(order.Key, order.Value, cancellationTokenProvider.Token);
                        }
                    }
                    catch (OperationCanceledException)
                    {

                    }
                    catch (Exception exception)
                    {
                        this._unhandledExceptionHandler?.Invoke(exception);
                    }
                }
            }
        }

        /// <summary>
        /// This is async void, so Push does not wait for it, and every exception must be caught
        /// inside because no caller can observe it.
        /// </summary>
        private async void Process()
        {
            // A drain that is already running will reach the newly queued order, so a second drain
            // is not started.
            if (this._processState.IsProcessing)
            {
                return;
            }

            using (this._processState.BeginProcessing())
            {
                try
                {
                    await this.HandleOrderArsync();
                }
                catch (OperationCanceledException)
                {

                }
                catch (Exception exception)
                {
                    this._unhandledExceptionHandler?.Invoke(exception);
                }
            }
        }
    }
}
