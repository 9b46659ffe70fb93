/*
 * Holds a first-in, first-out queue of distinct keys, each paired with the latest tag supplied for
 * it, plus flush markers that let a caller wait until earlier entries have been taken.
 * EnqueueAsync adds a key only when it is not already pending and otherwise just replaces its tag,
 * so a key is queued at most once. TryDequeueAsync removes the key and its tag together. Every
 * touch of _queue and _tags happens while holding the semaphore from _semaphoreContext, and
 * _availableEvent is set whenever something is queued and reset once the queue is found empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class AsyncKeyedQueue<TKey, TTag> where TKey : class
    {
        private readonly SemaphoreContext _semaphoreContext;
        private readonly AsyncManualResetEvent _availableEvent;
        /// <summary>
        /// Keys and flush markers in arrival order; every key here has an entry in _tags.
        /// </summary>
        private readonly Queue<QueueItem> _queue;
        /// <summary>
        /// Latest tag per pending key; an entry exists exactly while its key is waiting in _queue.
        /// </summary>
        private readonly Dictionary<TKey, TTag> _tags;

        /// <summary>
        /// Completion signal for one FlushAsync call, completed by the dequeuer that reaches its
        /// marker.
        /// </summary>
        private class FlushEvent
        {
            private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();

            private void Cancel()
            {
                _tcs.TrySetCanceled();
            }

            public void SetTcsCompletion()
            {
                _tcs.TrySetResult(null);
            }

            /// <summary>
            /// Cancelling the token cancels the completion source, so the await throws; a later
            /// SetTcsCompletion then has no effect because TrySetResult fails on an already
            /// cancelled source.
            /// </summary>
            public async Task WaitAsync(System.Threading.CancellationToken cancellationToken)
            {
                using (cancellationToken.Register(Cancel))
                {
                    await _tcs.Task;
                }
            }
        }

        /// <summary>
        /// Either a key or a flush marker, never both, as the two factories show.
        /// </summary>
        private class QueueItem
        {
            private QueueItem(TKey key, FlushEvent flushEvent)
            {
                Key = key;
                FlushEvent = flushEvent;
            }

            public TKey Key { get; }
            public FlushEvent FlushEvent { get; }

            public static QueueItem KeyItem(TKey key)
            {
                return new QueueItem(key, null);
            }

            public static QueueItem FlushEventItem(FlushEvent flushEvent)
            {
                return new QueueItem(null, flushEvent);
            }
        }

        public AsyncKeyedQueue()
        {
            _availableEvent = new AsyncManualResetEvent();
            _semaphoreContext = new SemaphoreContext(1, 1);
            _queue = new Queue<QueueItem>();
            _tags = new Dictionary<TKey, TTag>();
        }

        public async Task<AsyncKeyedQueueTicket<TKey, TTag>> TryDequeueAsync(System.Threading.CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // Waits until something has been queued; another dequeuer may still empty the
                // queue first, which the count check below handles.
                await _availableEvent.WaitAsync(cancellationToken);
                var token = _semaphoreContext.GetToken();
                try
                {
                    // ReSharper disable once AccessToDisposedClosure
                    using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
                    {
                        // Woken but nothing left: the event is reset and null returned, so a
                        // caller sees this as an empty result rather than a wait.
                        if (_queue.Count <= 0)
                        {
                            _availableEvent.Reset();
                            return null;
                        }

                        var queuedItem = _queue.Dequeue();
                        if (_queue.Count <= 0)
                        {
                            _availableEvent.Reset();
                        }

                        var flushEvent = queuedItem.FlushEvent;
                        if (flushEvent != null)
                        {
                            // Completing the marker releases the FlushAsync caller, since every
                            // item queued before it has now been taken; the loop then looks for a
                            // real key.
                            flushEvent.SetTcsCompletion();
                            continue;
                        }

                        var key = queuedItem.Key;
                        if (key == null)
                        {
                            continue;
                        }

                        TTag tag;
                        if (!_tags.TryGetValue(key, out tag))
                        {
                            // EnqueueAsync always adds the tag together with the key, so a missing
                            // tag means that pairing was broken.
                            Debug.Fail("unexpected pattern.");
                            throw new UnexpectedException();
                        }

                        // Removing the tag lets a later EnqueueAsync of the same key queue it
                        // again. Example: enqueue (a,1), (b,2), (a,3) gives queue [a,b] with tags
                        // a=3 and b=2, so dequeues yield (a,3) then (b,2).
                        _tags.Remove(key);
                        return new AsyncKeyedQueueTicket<TKey, TTag>(key, tag);
                    }
                }
                finally
                {
                    // Runs on every exit from the iteration, including continue and return, so the
                    // token never outlives one pass.
                    token.Dispose();
                }
            }

            // The loop only ends once cancellation is requested, so this throws
            // OperationCanceledException.
            cancellationToken.ThrowIfCancellationRequested();
            throw new UnexpectedException();
        }

        public async Task EnqueueAsync(AsyncKeyedQueueTicket<TKey, TTag> ticket, System.Threading.CancellationToken cancellationToken)
        {
            await EnqueueAsync(ticket.Key, ticket.Tag, cancellationToken);
        }

        public async Task EnqueueAsync(TKey key, TTag tag, System.Threading.CancellationToken cancellationToken)
        {
            using (var token = _semaphoreContext.GetToken())
            {
                // ReSharper disable once AccessToDisposedClosure
                using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
                {
                    TTag foundTag;
                    // A key already pending keeps its place in line and only takes the new tag.
                    if (_tags.TryGetValue(key, out foundTag))
                    {
                        _tags[key] = tag;
                    }
                    else
                    {
                        _tags.Add(key, tag);
                        _queue.Enqueue(QueueItem.KeyItem(key));
                        _availableEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// 現在キューに格納されている要素が吐き出されてしまうまで待つ.
        /// </summary>
        /// <param name="cancellationToken">取消</param>
        /// <returns>Task</returns>
        public async Task FlushAsync(System.Threading.CancellationToken cancellationToken)
        {
            // The marker is queued under the semaphore; the wait itself does not hold it.
            var flushEvent = new FlushEvent();
            using (var token = _semaphoreContext.GetToken())
            {
                // ReSharper disable once AccessToDisposedClosure
                using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
                {
                    _queue.Enqueue(QueueItem.FlushEventItem(flushEvent));
                    _availableEvent.Set();
                }
            }
            // Waiting outside the semaphore lets dequeuers take it and reach the marker; waiting
            // inside would block them.
            await flushEvent.WaitAsync(cancellationToken);
        }
    }
}
