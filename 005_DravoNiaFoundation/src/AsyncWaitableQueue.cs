/*
 * Provides a lock-protected FIFO queue whose consumers wait asynchronously for items. Enqueue adds
 * an item and sets the event. DequeueAsync waits on the event with the remaining time budget, then
 * takes an item under the lock. It resets the event once the queue is empty, so later waiters
 * block. Clear empties the queue and resets the event. The result holds either the value or a
 * timeout marker.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class AsyncWaitableQueue<T>
    {
        private readonly AsyncManualResetEvent _event;
        private readonly Queue<T> _queue;
        private readonly object _syncRoot;

        public AsyncWaitableQueue()
        {
            _syncRoot = new object();
            _queue = new Queue<T>();
            _event = new AsyncManualResetEvent();
        }

        public void Clear()
        {
            lock( _syncRoot )
            {
                _event.Reset();
                _queue.Clear();
            }
        }

        public void Enqueue(T value)
        {
            lock( _syncRoot )
            {
                _queue.Enqueue(value);
                _event.Set();
            }
        }

        /// <summary>
        /// -1 means wait forever and is passed through unchanged. Otherwise the remaining time is
        /// floored at zero: for example, 500 total with 620 elapsed gives 0, so the wait becomes a
        /// poll.
        /// </summary>
        private static int AdjustTimeout(int totalMilliseconds, long elapsedMilliseconds)
        {
            if( totalMilliseconds != -1 )
            {
                return (int)Math.Max(0, totalMilliseconds - elapsedMilliseconds);
            }
            return totalMilliseconds;
        }

        public async Task<WaitResult<T>> DequeueAsync(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            var stopwatch = Stopwatch.StartNew();
            // The loop repeats when the event was set but another consumer took the item first.
            while( await _event.WaitAsync(AdjustTimeout(millisecondsTimeout, stopwatch.ElapsedMilliseconds), cancellationToken) )
            {
                lock( _syncRoot )
                {
                    // The event was set but the queue is empty. The event is reset so the next
                    // wait blocks instead of spinning, and cancellation is checked before waiting
                    // again.
                    if( _queue.Count <= 0 )
                    {
                        _event.Reset();
                        cancellationToken.ThrowIfCancellationRequested();
                        continue;
                    }
                    var value = _queue.Dequeue();
                    // The event is reset only when the last item leaves, so remaining items keep
                    // it set for other waiters.
                    if( _queue.Count <= 0 ) _event.Reset();
                    return new WaitResult<T>(value);
                }
            }
            return WaitResult<T>.Timeout();
        }
    }
}
