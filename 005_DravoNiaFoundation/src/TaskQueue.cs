/*
 * Runs asynchronous work through two separate queues. Register adds tickets to a locked FIFO queue
 * that up to _maxTaskCount async-void workers drain; each worker loops until the queue is empty,
 * and failures other than cancellation are raised through ExceptionOccurred. Post, ClearPost and
 * FlushAsync switch to the UI thread dispatcher and append jobs to _pendings, which RunJob works
 * through one job at a time. The _pendings and _runnings collections have no lock. CancelAll drops
 * the pending jobs and calls Cancel on the shared CancellationTokenContext, which also supplies
 * the token for each running job.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Logging;

namespace DravoNia.Foundation {
    public sealed class TaskQueue {
        #region Fields

        /// <summary>
        /// Slot count for Post jobs; the parameterless constructor also uses it as the Register
        /// limit, so by default one ticket runs at a time.
        /// </summary>
        private const int Concurrency = 1;

        private readonly CancellationTokenContext _cancellationTokenContext = new CancellationTokenContext();

        private readonly List<IJob> _pendings = new List<IJob>();

        private readonly HashSet<IJob> _runnings = new HashSet<IJob>();

        private readonly int _maxTaskCount = Concurrency;

        private readonly Queue<QueuedTaskTicket> _tickets = new Queue<QueuedTaskTicket>();

        /// <summary>
        /// Number of live ProcessTickets loops. It is read and changed only under the _tickets lock
        /// and is raised only while below _maxTaskCount, so it never exceeds that limit.
        /// </summary>
        private int _ticketWorkerCount;

        #endregion Fields

        public TaskQueue() {
        }

        /// <summary>
        /// At most maxTaskCount registered tasks run at once; Post jobs keep their own single slot.
        /// </summary>
        public TaskQueue(int maxTaskCount) {
            // With 0 or a negative value, Register only enqueues tickets and starts no worker.
            _maxTaskCount = maxTaskCount;
        }

        /// <summary>
        /// Raised with the exception of a registered task that failed other than by cancellation.
        /// </summary>
        public event QueuedTaskExceptionOccurredEventHandler ExceptionOccurred;

        /// <summary>
        /// Queues process with its id; the returned handle cancels it while it waits or runs.
        /// </summary>
        public IQueuedTaskHandle Register(Func<Guid, CancellationToken, Task> process, Guid id) {
            var ticket = new QueuedTaskTicket(process, id);
            lock (_tickets) {
                _tickets.Enqueue(ticket);
                // When every slot is busy, the ticket waits for a worker's loop to dequeue it. For
                // example, with a limit of 2 and two workers running, a third Register returns
                // here, and whichever worker finishes first runs it.
                if (_ticketWorkerCount >= _maxTaskCount) {
                    return ticket;
                }
                // The count and the enqueue share one critical section with the worker's empty
                // check. A worker that is about to exit therefore either sees this ticket or has
                // already lowered the count.
                _ticketWorkerCount++;
            }
            // ProcessTickets is async void, so it runs on the caller's thread up to the ticket's
            // first real await and only then returns here.
            ProcessTickets();
            return ticket;
        }

        /// <summary>
        /// One worker: runs tickets in order until none is left.
        /// </summary>
        private async void ProcessTickets() {
            for (; ; ) {
                QueuedTaskTicket ticket;
                lock (_tickets) {
                    if (_tickets.Count == 0) {
                        // The worker is uncounted in the same lock as the empty check, so Register
                        // starts a new worker whenever this one has left.
                        _ticketWorkerCount--;
                        return;
                    }
                    ticket = _tickets.Dequeue();
                }
                // The ticket is disposed after each run, whether it completed, was cancelled or
                // threw.
                using (ticket) {
                    try {
                        await ticket.RunAsync(ticket.Id, ticket.CanecllationToken);
                    } catch (OperationCanceledException) {
                    } catch (Exception ex) {
                        // Raising the event instead of rethrowing keeps the loop alive, so later
                        // tickets still run.
                        ExceptionOccurred?.Invoke(this, new QueuedTaskExceptionOccurredEventArgs(ex));
                    }
                }
            }
        }

        #region Properties

        private bool IsRunnable {
            get {
                // Compares against the constant, not _maxTaskCount, so Post jobs run one at a time
                // whatever the constructor received.
                return Concurrency > _runnings.Count;
            }
        }

        #endregion Properties

        #region Methods

        private async void RunJob() {
            // Every enqueue calls RunJob. If a job is already running, the call returns at once
            // and the active loop picks up the new job.
            for (; IsRunnable && _pendings.Count > 0; ) {
                var job = _pendings[0];
                _pendings.RemoveAt(0);
                _runnings.Add(job);
                try {
                    // Each job gets a fresh token provider, which is disposed when that job ends.
                    using (var provider = _cancellationTokenContext.GetTokenProvider()) {
                        await job.RunAsync(provider.Token);
                    }
                } finally {
                    // Frees the slot even if the job's callback throws, though the exception then
                    // ends this loop.
                    _runnings.Remove(job);
                }
            }
        }

        /// <summary>
        /// タスク完了後にcallbackが呼ばれます。メインスレッド実行です。
        /// </summary>
        public async void Post(Func<CancellationToken, Task> func, TaskCallback callback = null) {
            // Enqueueing on the dispatcher keeps all changes to _pendings on one thread. Because
            // this method is async void, the caller cannot await the moment of queueing.
            await UIThreadDispatcher.RunAsync(() => {
                var job = new CallbackableJob(func, callback);
                _pendings.Add(job);
                RunJob();
            });
        }

        /// <summary>
        /// タスク完了後にcallbackが呼ばれます。メインスレッド実行です。
        /// </summary>
        public async void Post(Func<object, CancellationToken, Task> func, object state = null, TaskCallback callback = null) {
            await UIThreadDispatcher.RunAsync(() => {
                var job = new StatefullCallbackableJob(func, state, callback);
                _pendings.Add(job);
                RunJob();
            });
        }

        private void CancellAllPendings() {
            // Each removed job gets SetCanceled. Callback jobs ignore it, so their callbacks never
            // fire, while a FlushAsync marker completes as cancelled. The running job is not in
            // _pendings and keeps running.
            for (; _pendings.Count > 0; ) {
                var job = _pendings[0];
                _pendings.RemoveAt(0);
                job.SetCanceled();
            }
        }

        public async void ClearPost(Func<CancellationToken, Task> func, TaskCallback callback = null) {
            await UIThreadDispatcher.RunAsync(() => {
                var job = new CallbackableJob(func, callback);
                // For example, if A is running and B and C are pending, ClearPost(D) leaves A
                // running and D next.
                CancellAllPendings();
                _pendings.Add(job);
                RunJob();
            });
        }

        public async void ClearPost(Func<object, CancellationToken, Task> func, object state, TaskCallback callback = null) {
            await UIThreadDispatcher.RunAsync(() => {
                var job = new StatefullCallbackableJob(func, state, callback);
                CancellAllPendings();
                _pendings.Add(job);
                RunJob();
            });
        }

        public async void CancelAll() {
            await UIThreadDispatcher.RunAsync(CancelAllCore);
        }

        public async Task FlushAsync() {
            // A no-op marker placed behind every pending job. Since jobs run one at a time in FIFO
            // order, its completion means all earlier Post jobs have finished.
            var job = new AwaitableJob((ct) => Task.FromResult<object>(null));
            using (var provider = _cancellationTokenContext.GetTokenProvider()) {
                // If the context is cancelled while the marker waits, it is removed and cancelled,
                // so awaiting it throws TaskCanceledException instead of hanging.
                using (provider.Token.Register(async () => {
                    await UIThreadDispatcher.RunAsync(() => {
                        if (_pendings.Remove(job)) {
                            job.SetCanceled();
                        }
                    });
                })) {
                    await UIThreadDispatcher.RunAsync(() => {
                        _pendings.Add(job);
                        RunJob();
                    });
                    await job.WaitAsync();
                }
            }
        }

        private void CancelAllCore() {
            CancellAllPendings();
            // Clearing first stops queued jobs from starting; Cancel then reaches the running job
            // through its provider's token.
            _cancellationTokenContext.Cancel();
        }

        #endregion Methods

        private interface IJob {
            #region Methods

            Task RunAsync(CancellationToken cancellationToken);

            void SetCanceled();

            #endregion Methods
        }

        private class AwaitableJob: IJob {
            private readonly Func<CancellationToken, Task> _func;

            /// <summary>
            /// The Try* calls make a second completion a no-op; a SetCanceled after the run has
            /// finished keeps the first outcome.
            /// </summary>
            private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();

            #region  Constructors

            public AwaitableJob(Func<CancellationToken, Task> func) {
                _func = func;
            }

            #endregion Constructors

            #region  Methods

            public async Task RunAsync(CancellationToken cancellationToken) {
                try {
                    await _func(cancellationToken);
                    _tcs.TrySetResult(null);
                } catch (OperationCanceledException) {
                    _tcs.TrySetCanceled();
                } catch (Exception x) {
                    _tcs.TrySetException(x);
                }
            }

            public void SetCanceled() {
                _tcs.TrySetCanceled();
            }

            public Task WaitAsync() {
                return _tcs.Task;
            }

            #endregion Methods
        }

        private class CallbackableJob: IJob {
            private readonly TaskCallback _callback;

            private readonly Func<CancellationToken, Task> _func;

            #region  Constructors

            public CallbackableJob(Func<CancellationToken, Task> func, TaskCallback callback) {
                _func = func;
                _callback = callback;
            }

            #endregion Constructors

            #region  Methods

            /// <summary>
            /// Each outcome of func becomes callback args: success gives (false, null),
            /// cancellation (true, null) and failure (false, exception). Exceptions from func
            /// therefore never leave RunAsync; only one thrown by the callback can.
            /// </summary>
            public async Task RunAsync(CancellationToken cancellationToken) {
                TaskCallbackArgs args;
                try {
                    await _func(cancellationToken);
                    args = new TaskCallbackArgs(false, null);
                } catch (OperationCanceledException) {
                    args = new TaskCallbackArgs(true, null);
                } catch (Exception x) {
                    args = new TaskCallbackArgs(false, x);
                }
                _callback?.Invoke(args);
            }

            /// <summary>
            /// Left empty on purpose: a pending job dropped by CancellAllPendings is discarded
            /// without calling its callback.
            /// </summary>
            public void SetCanceled() {
            }

            #endregion Methods
        }

        private class StatefullCallbackableJob: IJob {
            private readonly TaskCallback _callback;

            private readonly Func<object, CancellationToken, Task> _func;

            private readonly object _state;

            #region  Constructors

            public StatefullCallbackableJob(Func<object, CancellationToken, Task> func, object state, TaskCallback callback) {
                _func = func;
                _state = state;
                _callback = callback;
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Same outcome mapping as CallbackableJob, with the stored state passed as func's
            /// first argument.
            /// </summary>
            public async Task RunAsync(CancellationToken cancellationToken) {
                TaskCallbackArgs args;
                try {
                    await _func(_state, cancellationToken);
                    args = new TaskCallbackArgs(false, null);
                } catch (OperationCanceledException) {
                    args = new TaskCallbackArgs(true, null);
                } catch (Exception x) {
                    args = new TaskCallbackArgs(false, x);
                }
                _callback?.Invoke(args);
            }

            public void SetCanceled() {
            }

            #endregion Methods
        }
    }
}
