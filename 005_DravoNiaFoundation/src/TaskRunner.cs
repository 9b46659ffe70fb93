/*
 * Queues asynchronous work and runs it with a cap on how many jobs are in flight at once. Callers
 * can await the outcome (RunAsync), receive it through a callback (Post), or get a handle that can
 * cancel the job (Enqueue). Each call wraps the work in a private IJob and adds it to a shared
 * pending list, which RunJob drains in first-in, first-out order. The pending list and running set
 * are changed inside delegates passed to UIThreadDispatcher.RunAsync and inside RunJob, which
 * those delegates start. A job cancelled while still pending is removed and reported as cancelled
 * without ever running.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public delegate void TaskCallback(TaskCallbackArgs result);

    public delegate void TaskCallback<T>(TaskCallbackArgs<T> result);

    public sealed class TaskRunner
    {
        private readonly int _concurrency;

        private readonly List<IJob> _pendings = new List<IJob>();

        private readonly HashSet<IJob> _runnings = new HashSet<IJob>();

        public TaskRunner(int concurrency)
        {
            this._concurrency = concurrency;
        }

        private bool IsRunnable
        {
            // A concurrency of zero or less means no limit. For example, with concurrency 2 and
            // two jobs running, this returns false, so no third job starts.
            get { return this._concurrency <= 0 || this._concurrency > this._runnings.Count; }
        }

        /// <summary>
        /// Every enqueue starts a drain loop, so several loops may be active at once. A loop exits
        /// when the limit is reached or the list is empty. When a job ends, the loop that ran it
        /// pulls the next job. With concurrency 1, enqueuing A then B starts A in the first loop;
        /// the second loop sees the limit and exits; B runs in the first loop once A finishes.
        /// </summary>
        private async void RunJob()
        {
            while (this.IsRunnable && this._pendings.Count > 0)
            {
                // Taking index 0 keeps jobs in first-in, first-out order.
                IJob job = this._pendings[0];
                this._pendings.RemoveAt(0);

                this._runnings.Add(job);
                try
                {
                    await job.RunAsync();
                }
                finally
                {
                    // The finally block frees the slot even if the job throws. Without it, the
                    // running count would never drop and IsRunnable could stay false.
                    this._runnings.Remove(job);
                }
            }
        }

        /// <summary>
        /// This is fire-and-forget. Post and Enqueue return before the job is actually added to the
        /// pending list.
        /// </summary>
        private async void EnqueueJob(IJob job)
        {
            await UIThreadDispatcher.RunAsync(() =>
            {
                this._pendings.Add(job);
                this.RunJob();
            });
        }

        #region RunAsync

        /// <summary>
        /// The cancellation registration only removes a job that has not started yet. The token is
        /// never passed to func, so a running job keeps going. Disposing the registration when the
        /// using block ends detaches it once the job has settled.
        /// </summary>
        public async Task RunAsync(Func<Task> func, CancellationToken cancellationToken)
        {
            AwaitableJob job = new AwaitableJob(func);
            using (cancellationToken.Register(async () =>
            {
                await UIThreadDispatcher.RunAsync(() =>
                {
                    if (this._pendings.Remove(job))
                        job.SetCanceled();
                });
            }))
            {
                await UIThreadDispatcher.RunAsync(() =>
                {
                    this._pendings.Add(job);
                    this.RunJob();
                });

                // This completes when the job finishes running or when the registration cancels it
                // while it is pending.
                await job.WaitAsync();
            }
        }

        public Task RunAsync(Func<Task> func)
        {
            return this.RunAsync(func, CancellationToken.None);
        }

        /// <summary>
        /// An exception thrown by the action occurs inside the job's try block. It therefore faults
        /// the returned task rather than escaping to the caller.
        /// </summary>
        public Task RunAsync(Action action)
        {
            return this.RunAsync<object>(() =>
            {
                action.Invoke();
                return Task.FromResult<object>(null);
            });
        }

        public async Task<T> RunAsync<T>(Func<Task<T>> func, CancellationToken cancellationToken)
        {
            AwaitableJob<T> job = new AwaitableJob<T>(func);
            using (cancellationToken.Register(async () =>
            {
                await UIThreadDispatcher.RunAsync(() =>
                {
                    if (this._pendings.Remove(job))
                        job.SetCanceled();
                });
            }))
            {
                await UIThreadDispatcher.RunAsync(() =>
                {
                    this._pendings.Add(job);
                    this.RunJob();
                });

                return await job.WaitAsync();
            }
        }

        public Task<T> RunAsync<T>(Func<Task<T>> func)
        {
            return this.RunAsync(func, CancellationToken.None);
        }

        #endregion RunAsync

        #region Post

        public void Post(Func<Task> func, TaskCallback callback = null)
        {
            CallbackableJob job = new CallbackableJob(func, callback);
            this.EnqueueJob(job);
        }

        public void Post<T>(Func<Task<T>> func, TaskCallback<T> callback = null)
        {
            CallbackableJob<T> job = new CallbackableJob<T>(func, callback);
            this.EnqueueJob(job);
        }

        #endregion Post

        #region Enqueue

        public ICancellable Enqueue(Func<object, CancellationToken, Task> func, object state = null, TaskCallback callback = null)
        {
            SelfCancellableJob job = new SelfCancellableJob(func, state, callback);
            this.EnqueueJob(job);
            return new JobCanceller(job, this._pendings);
        }

        #endregion Enqueue

        /// <summary>
        /// RunJob relies only on this method, so any job kind can share the same queue and limit.
        /// </summary>
        private interface IJob
        {
            Task RunAsync();
        }

        /// <summary>
        /// Bridges the queue to an awaiting caller through a TaskCompletionSource. Because the Try
        /// methods are used, whichever of completion or SetCanceled comes first decides the
        /// outcome.
        /// </summary>
        private class AwaitableJob : IJob
        {
            private readonly Func<Task> _func;

            private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();

            public AwaitableJob(Func<Task> func)
            {
                this._func = func;
            }

            public async Task RunAsync()
            {
                try
                {
                    await this._func.Invoke();

                    this._tcs.TrySetResult(null);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation raised by func becomes a cancelled task instead of a faulted
                    // one.
                    this._tcs.TrySetCanceled();
                }
                catch (Exception exception)
                {
                    this._tcs.TrySetException(exception);
                }
            }

            public void SetCanceled()
            {
                this._tcs.TrySetCanceled();
            }

            public Task WaitAsync()
            {
                return this._tcs.Task;
            }
        }

        /// <summary>
        /// The same mechanism as AwaitableJob, but the TaskCompletionSource also carries func's
        /// result to WaitAsync.
        /// </summary>
        private class AwaitableJob<T> : IJob
        {
            private readonly Func<Task<T>> _func;

            private readonly TaskCompletionSource<T> _tcs = new TaskCompletionSource<T>();

            public AwaitableJob(Func<Task<T>> func)
            {
                this._func = func;
            }

            public async Task RunAsync()
            {
                try
                {
                    T result = await this._func.Invoke();

                    this._tcs.TrySetResult(result);
                }
                catch (OperationCanceledException)
                {
                    this._tcs.TrySetCanceled();
                }
                catch (Exception exception)
                {
                    this._tcs.TrySetException(exception);
                }
            }

            public void SetCanceled()
            {
                this._tcs.TrySetCanceled();
            }

            public Task<T> WaitAsync()
            {
                return this._tcs.Task;
            }
        }

        /// <summary>
        /// Reports the outcome through TaskCallbackArgs. The flag is true only for
        /// OperationCanceledException, and the exception is set only for other failures.
        /// </summary>
        private class CallbackableJob : IJob
        {
            private readonly TaskCallback _callback;
            private readonly Func<Task> _func;

            public CallbackableJob(Func<Task> func, TaskCallback callback)
            {
                this._func = func;
                this._callback = callback;
            }

            public async Task RunAsync()
            {
                TaskCallbackArgs result;
                try
                {
                    await this._func.Invoke();

                    result = new TaskCallbackArgs(false, null);
                }
                catch (OperationCanceledException)
                {
                    result = new TaskCallbackArgs(true, null);
                }
                catch (Exception exception)
                {
                    result = new TaskCallbackArgs(false, exception);
                }

                // The callback runs outside the try block. An exception it throws leaves RunAsync
                // and passes through RunJob's finally.
                this._callback?.Invoke(result);
            }
        }

        /// <summary>
        /// The generic form passes default(T) as the value when func is cancelled or fails.
        /// </summary>
        private class CallbackableJob<T> : IJob
        {
            private readonly TaskCallback<T> _callback;
            private readonly Func<Task<T>> _func;

            public CallbackableJob(Func<Task<T>> func, TaskCallback<T> callback)
            {
                this._func = func;
                this._callback = callback;
            }

            public async Task RunAsync()
            {
                TaskCallbackArgs<T> result;
                try
                {
                    T asyncResult = await this._func.Invoke();

                    result = new TaskCallbackArgs<T>(asyncResult, false, null);
                }
                catch (OperationCanceledException)
                {
                    result = new TaskCallbackArgs<T>(default(T), true, null);
                }
                catch (Exception exception)
                {
                    result = new TaskCallbackArgs<T>(default(T), false, exception);
                }

                this._callback?.Invoke(result);
            }
        }

        /// <summary>
        /// Unlike the other jobs, func receives a token from its own CancellationTokenContext,
        /// along with the caller's state. This lets the job stop even after it has started.
        /// </summary>
        private class SelfCancellableJob : IJob
        {
            private readonly CancellationTokenContext _cancellationTokenContext = new CancellationTokenContext();
            private readonly TaskCallback _callback;
            private readonly Func<object, CancellationToken, Task> _func;
            private readonly object _state;

            public SelfCancellableJob(Func<object, CancellationToken, Task> func, object state, TaskCallback callback)
            {
                this._func = func;
                this._state = state;
                this._callback = callback;
            }

            public async Task RunAsync()
            {
                TaskCallbackArgs result;
                try
                {
                    // The token provider is disposed as soon as func completes or throws, before
                    // the callback is built.
                    using (ICancellationTokenProvider tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                    {
                        await this._func.Invoke(this._state, tokenProvider.Token);
                    }

                    result = new TaskCallbackArgs(false, null);
                }
                catch (OperationCanceledException)
                {
                    result = new TaskCallbackArgs(true, null);
                }
                catch (Exception exception)
                {
                    result = new TaskCallbackArgs(false, exception);
                }

                this._callback?.Invoke(result);
            }

            /// <summary>
            /// Signals the context, which affects the token of a job that is already running.
            /// </summary>
            public void Cancel()
            {
                this._cancellationTokenContext.Cancel();
            }

            /// <summary>
            /// Used when the job is pulled from the pending list before starting. The callback
            /// reports cancellation and func is never invoked.
            /// </summary>
            public void SetCanceled()
            {
                TaskCallbackArgs result = new TaskCallbackArgs(true, null);
                this._callback?.Invoke(result);
            }
        }

        /// <summary>
        /// Holds the runner's own pending list, not a copy, so a removal here takes the job out of
        /// the real queue.
        /// </summary>
        private class JobCanceller : ICancellable
        {
            private readonly List<IJob> _pendings;
            private readonly SelfCancellableJob _job;

            public JobCanceller(SelfCancellableJob job, List<IJob> pendings)
            {
                this._job = job;
                this._pendings = pendings;
            }

            public async void Cancel()
            {
                // The removal is marshalled through the dispatcher, just like the adds made by
                // EnqueueJob.
                await UIThreadDispatcher.RunAsync(new Action(this.CancelCore));
            }

            private void CancelCore()
            {
                // Remove succeeds only while the job is still pending. Otherwise the job is
                // running or finished, so its token is signalled instead.
                if (this._pendings.Remove(this._job))
                {
                    this._job.SetCanceled();
                }
                else
                {
                    this._job.Cancel();
                }
            }
        }
    }
}
