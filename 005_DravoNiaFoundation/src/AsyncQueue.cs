using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Represents a queue which dequeueing operation asynchronously waits if it's empty.
    /// </summary>
    /// <typeparam name="TKey">The type of <see cref="AsyncQueueTicket&lt;TKey, TTag&gt;.Key"/>.</typeparam>
    /// <typeparam name="TTag">The type of <see cref="AsyncQueueTicket&lt;TKey, TTag&gt;.Tag"/></typeparam>
    public sealed class AsyncQueue<TKey, TTag>
    {
        /// <summary>
        /// One-slot semaphore guarding both the queue and the dictionary; every read or write of
        /// either happens under it.
        /// </summary>
        private readonly SemaphoreContext _semaphoreContext;
        private readonly AsyncManualResetEvent _availableEvent;
        /// <summary>
        /// The queue fixes the order; the dictionary holds the current tag per key and keeps each
        /// key queued at most once.
        /// </summary>
        private readonly Queue<TKey> _queue;
        private readonly Dictionary<TKey, TTag> _dictionary;

        /// <summary>
        /// Initializes a new instance of <see cref="AsyncQueue&lt;TKey, TTag&gt;"/>.
        /// </summary>
        public AsyncQueue()
        {
            _availableEvent = new AsyncManualResetEvent();
            _semaphoreContext = new SemaphoreContext(1, 1);
            _queue = new Queue<TKey>();
            _dictionary = new Dictionary<TKey, TTag>();
        }

        /// <summary>
        /// Asynchronously dequeues a ticket from the queue.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>A <see cref="Task"/> instance represents the dequeueing operation.</returns>
        public async Task<AsyncQueueTicket<TKey, TTag>> TryDequeueAsync(CancellationToken cancellationToken)
        {
            // The event can be set while another consumer empties the queue, so being woken does
            // not guarantee an item.
            await _availableEvent.WaitAsync(cancellationToken);

            using (var semaphoreToken = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken))
            {
                // Losing that race returns null rather than waiting again; callers must handle a
                // null ticket.
                if (_queue.Count <= 0)
                {
                    _availableEvent.Reset();
                    return null;
                }

                var key = _queue.Dequeue();
                // The event is reset only when the last key leaves, so further waiters pass
                // straight through while items remain.
                if (_queue.Count <= 0)
                {
                    _availableEvent.Reset();
                }

                TTag tag;
                if (!_dictionary.TryGetValue(key, out tag))
                {
                    // Every queued key is added to the dictionary in the same locked step, so a
                    // missing key means the two collections have diverged.
                    throw new UnexpectedException();
                }
                _dictionary.Remove(key);

                return new AsyncQueueTicket<TKey, TTag>(key, tag);
            }
        }

        /// <summary>
        /// Asynchronously enqueues a ticket to the queue.
        /// </summary>
        /// <param name="ticket">A ticket to enqueue.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>A <see cref="Task"/> instance represents the enqueueing operation.</returns>
        public async Task EnqueueAsync(AsyncQueueTicket<TKey, TTag> ticket, CancellationToken cancellationToken)
        {
            await EnqueueAsync(ticket.Key, ticket.Tag, cancellationToken);
        }

        /// <summary>
        /// Asynchronously enqueues a key/tag pair to the queue.
        /// </summary>
        /// <param name="key">A key.</param>
        /// <param name="tag">A tag.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>A <see cref="Task"/> instance represents the enqueueing operation.</returns>
        public async Task EnqueueAsync(TKey key, TTag tag, CancellationToken cancellationToken)
        {
            using (var semaphoreToken = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken))
            {
                TTag existingTag;
                // A key already waiting keeps its place in the queue; only its tag is replaced, so
                // the last tag enqueued wins.
                if (_dictionary.TryGetValue(key, out existingTag))
                {
                    _dictionary[key] = tag;
                    return;
                }

                _dictionary.Add(key, tag);

                _queue.Enqueue(key);
                _availableEvent.Set();
            }
        }
    }
}
