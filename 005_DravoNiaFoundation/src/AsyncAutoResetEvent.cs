/*
 * Lets async callers wait for a signal that releases one waiter per Set, without blocking a
 * thread. Waiters queue as TaskCompletionSources in a list, and a lock on that list guards both
 * the list and the flag. A Set with nobody waiting leaves a single flag, and the next wait
 * consumes it. The public waits race the queued task against cancellation or timeout tasks. When
 * they lose that race, they take their entry back out under the same lock, so a Set and a give-up
 * can't both claim one waiter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class AsyncAutoResetEvent
    {
        /// <summary>
        /// Shared, already finished task that is returned when a wait consumes a stored signal.
        /// </summary>
        private static readonly Task Completed = Task.FromResult(true);
        private readonly List<TaskCompletionSource<bool>> _waits;
        private bool _signaled;

        public AsyncAutoResetEvent()
        {
            _waits = new List<TaskCompletionSource<bool>>();
        }

        /// <summary>
        /// Either consumes the stored signal and returns at once, or appends a new pending task to
        /// the list; the lock makes the check and the enqueue atomic against Set.
        /// </summary>
        private Task WaitAsync()
        {
            lock (_waits)
            {
                if (_signaled)
                {
                    _signaled = false;
                    return Completed;
                }
                else
                {
                    var tcs = new TaskCompletionSource<bool>();
                    _waits.Add(tcs);
                    return tcs.Task;
                }
            }
        }

        public async Task WaitAsync(CancellationToken cancellationToken)
        {
            using (var cancel = new WaitForCanceledTaskSource(cancellationToken))
            {
                var waitTask = this.WaitAsync();
                if (await Task.WhenAny(waitTask, cancel.Task) != waitTask)
                {
                    // A Set that has already dequeued this waiter counts as a successful wait.
                    lock (this._waits)
                        if (this._waits.RemoveAll(entry => entry.Task == waitTask) == 0)
                            return;
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
        }

        public async Task<bool> WaitAsync(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            using (var timeout = new TimeoutTaskSource(millisecondsTimeout))
            using (var cancel = new WaitForCanceledTaskSource(cancellationToken))
            {
                var waitTask = this.WaitAsync();
                // If several tasks finish together, WhenAny may report another one; a Set that has
                // already dequeued this waiter still counts as a successful wait below.
                if (waitTask == await Task.WhenAny(waitTask, timeout.Task, cancel.Task))
                    return true;

                // either timeout or cancelation have occured
                lock (this._waits)
                    if (this._waits.RemoveAll(entry => entry.Task == waitTask) == 0)
                        return true;
                cancellationToken.ThrowIfCancellationRequested();
                // Reached when the entry was still queued and the token isn't canceled, so the
                // wait reports a timeout.
                return false;
            }
        }

        public void Set()
        {
            TaskCompletionSource<bool> toRelease = null;
            lock (_waits)
            {
                // The oldest waiter is released first; with no waiters, repeated Sets still leave
                // only one stored signal.
                if (_waits.Count > 0)
                {
                    toRelease = _waits[0];
                    _waits.RemoveAt(0);
                }
                else if (!_signaled)
                {
                    _signaled = true;
                }
            }

            // Completed outside the lock so that continuations of the released wait don't run
            // while the lock is held.
            if (toRelease != null)
                toRelease.TrySetResult(true);
        }

        public void Reset()
        {
            lock (_waits)
            {
                _signaled = false;
            }
        }
    }
}
