/*
 * A FIFO queue guarded by a lock and paired with a ManualResetEvent. The event is set on each
 * Enqueue and reset when the last item is removed. Consumers block in WaitHandle.WaitAny on that
 * event together with a cancellation handle, plus an optional abort handle or extra handles
 * gathered by WaitHandleAggregator. They then take the lock and recheck the queue, and wait again
 * if another consumer has already emptied it.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

#endregion

namespace DravoNia.Foundation
{
    public sealed class WaitableQueue<TItem> : IDisposable
    {
        private readonly ManualResetEvent _availableEvent;
        private readonly Queue<TItem> _queue;
        private readonly object _syncRoot;

        public WaitableQueue()
        {
            _syncRoot = new object();
            _availableEvent = new ManualResetEvent(false);
            _queue = new Queue<TItem>();
        }

        #region IDisposable members

        public void Dispose()
        {
            _availableEvent.Dispose();
        }

        #endregion

        public WaitHandle WaitHandle
        {
            get { return _availableEvent; }
        }

        /// <summary>
        /// The aggregator shares this queue's event under ReservedKey, so the KeyedWaitHandles
        /// passed to the keyed Dequeue must be built from here.
        /// </summary>
        public WaitHandleAggregator GetWaitHandleAggregator(CancellationToken cancellationToken)
        {
            return new WaitHandleAggregator(_availableEvent, cancellationToken);
        }

        /// <summary>
        /// Returns one of three results: a timed-out result with Guid.Empty, a result carrying the
        /// key of an added handle that fired, or an item dequeued under ReservedKey. A
        /// millisecondsTimeout of -1 waits without limit.
        /// </summary>
        public DequeueResult<TItem> Dequeue(KeyedWaitHandles waitHandles, int millisecondsTimeout)
        {
            var index = WaitHandle.WaitAny(waitHandles.Handles, millisecondsTimeout);

            // This check runs before the timeout test, so a cancelled token throws
            // OperationCanceledException even when the wait also timed out.
            waitHandles.CancellationToken.ThrowIfCancellationRequested();

            if (index == WaitHandle.WaitTimeout)
            {
                return new DequeueResult<TItem>(Guid.Empty, default(TItem), true);
            }

            var key = waitHandles.Keys[index];

            // Slot 0 is the token's handle and cancellation has already thrown, so ReservedKey
            // here means the queue's event fired.
            if (key != KeyedWaitHandles.ReservedKey)
            {
                return new DequeueResult<TItem>(key, default(TItem), false);
            }

            lock (_syncRoot)
            {
                // Dequeue under the lock; with several consumers woken by one event, the queue
                // may already be empty here, in which case the wait starts again.
                if (_queue.Count > 0)
                {
                    var item = _queue.Dequeue();
                    // Resetting only when the queue becomes empty, inside the lock that Enqueue
                    // also takes, keeps the event set exactly while items remain.
                    if (_queue.Count <= 0)
                    {
                        _availableEvent.Reset();
                    }

                    return new DequeueResult<TItem>(key, item, false);
                }
            }

            // Each retry starts over with the full millisecondsTimeout.
            return Dequeue(waitHandles, millisecondsTimeout);
        }

        /// <summary>
        /// The handle order is token, abort, event, so index 2 means the queue signalled. Any other
        /// index that gets past the cancellation check means abortHandle fired, and default(TItem)
        /// is returned. With a null abortHandle, only the token and the event are waited on.
        /// </summary>
        public TItem Dequeue(WaitHandle abortHandle, CancellationToken cancellationToken)
        {
            if (abortHandle == null)
            {
                WaitHandle.WaitAny(new[] { cancellationToken.WaitHandle, _availableEvent });
                cancellationToken.ThrowIfCancellationRequested();
            }
            else
            {
                var index = WaitHandle.WaitAny(new[] { cancellationToken.WaitHandle, abortHandle, _availableEvent });
                cancellationToken.ThrowIfCancellationRequested();

                if (index != 2)
                {
                    return default(TItem);
                }
            }

            lock (_syncRoot)
            {
                if (_queue.Count > 0)
                {
                    var item = _queue.Dequeue();
                    if (_queue.Count <= 0)
                    {
                        _availableEvent.Reset();
                    }

                    return item;
                }
            }

            return Dequeue(abortHandle, cancellationToken);
        }

        public TItem Dequeue(CancellationToken cancellationToken)
        {
            return Dequeue(null, cancellationToken);
        }

        /// <summary>
        /// Waits the same way as Dequeue but returns the head without removing it, so the event
        /// stays set; default(TItem) again means abortHandle fired.
        /// </summary>
        public TItem Peek(WaitHandle abortHandle, CancellationToken cancellationToken)
        {
            if (abortHandle == null)
            {
                WaitHandle.WaitAny(new[] { cancellationToken.WaitHandle, _availableEvent });
                cancellationToken.ThrowIfCancellationRequested();
            }
            else
            {
                var index = WaitHandle.WaitAny(new[] { cancellationToken.WaitHandle, abortHandle, _availableEvent });
                cancellationToken.ThrowIfCancellationRequested();

                if (index != 2)
                {
                    return default(TItem);
                }
            }

            lock (_syncRoot)
            {
                if (_queue.Count > 0)
                {
                    return _queue.Peek();
                }
            }

            return Peek(abortHandle, cancellationToken);
        }

        public TItem Peek(CancellationToken cancellationToken)
        {
            return Peek(null, cancellationToken);
        }

        /// <summary>
        /// Setting the event inside the lock orders it against the reset in Dequeue, so the event
        /// cannot be left cleared while an item is queued.
        /// </summary>
        public void Enqueue(TItem item)
        {
            lock (_syncRoot)
            {
                _queue.Enqueue(item);
                _availableEvent.Set();
            }
        }

        public int Count
        {
            get
            {
                lock (_syncRoot)
                {
                    return _queue.Count;
                }
            }
        }

        /// <summary>
        /// Copies the items in dequeue order into a new list, which later queue changes do not
        /// affect.
        /// </summary>
        public List<TItem> Snapshot()
        {
            lock (_syncRoot)
            {
                return _queue.ToList();
            }
        }
    }
}
