using System;
using System.Collections.Generic;
using System.Threading;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Provides thread-safety queue containers.
    /// </summary>
    /// <typeparam name="TKey">Type of key value.</typeparam>
    /// <typeparam name="TItem">Type of item.</typeparam>
    public sealed class KeyedWaitableQueue<TKey, TItem> : IDisposable
        where TItem : class
    {
        /// <summary>
        /// Each key owns one queue. Disposing this container disposes every hosted queue through
        /// the dictionary.
        /// </summary>
        private readonly DisposableDictionary<TKey, WaitableQueue<TItem>> _queues;

        /// <summary>
        /// Initializes instance.
        /// </summary>
        public KeyedWaitableQueue()
        {
            _queues = new DisposableDictionary<TKey, WaitableQueue<TItem>>();
        }

        /// <summary>
        /// Releases all objects in hosted queues.
        /// </summary>
        public void Dispose()
        {
            _queues.Dispose();
        }

        /// <summary>
        /// Prepares new queue.
        /// </summary>
        /// <param name="key">Key value.</param>
        public void Prepare(TKey key)
        {
            // Uses Add, so preparing a key that is already registered does not replace its queue;
            // how a duplicate key is handled is left to the dictionary.
            _queues.Add(key, new WaitableQueue<TItem>());
        }

        /// <summary>
        /// Returns whether the key has been registered or not.
        /// </summary>
        /// <param name="key">Key value.</param>
        /// <returns>Returns true if specified key has been registered.</returns>
        public bool IsPrepared(TKey key)
        {
            return _queues.ContainsKey(key);
        }

        /// <summary>
        /// Removes and returns the item that put in the queue registered with
        /// specified key.
        /// </summary>
        /// <param name="key">Key value.</param>
        /// <param name="abortHandle">
        /// Handle used to abort from waiting item.
        /// </param>
        /// <param name="cancellationToken">Token for cancellation.</param>
        /// <returns>Returns the removed item.</returns>
        public TItem Dequeue(TKey key, WaitHandle abortHandle, CancellationToken cancellationToken)
        {
            WaitableQueue<TItem> queue;
            // Every per-key operation requires an earlier Prepare call for that key; an unknown
            // key throws KeyNotFoundException rather than creating a queue on demand.
            if (!_queues.TryGetValue(key, out queue))
            {
                throw new KeyNotFoundException();
            }

            // The wait happens on the per-key queue, so a caller blocked on one key does not block
            // callers using other keys.
            return queue.Dequeue(abortHandle, cancellationToken);
        }

        /// <summary>
        /// Removes and returns the item that put in the queue registered with
        /// specified key.
        /// </summary>
        /// <param name="key">Key value.</param>
        /// <param name="cancellationToken">Token for cancellation.</param>
        /// <returns>Returns the removed item.</returns>
        public TItem Dequeue(TKey key, CancellationToken cancellationToken)
        {
            // A null abort handle means only the cancellation token can end the wait.
            return Dequeue(key, null, cancellationToken);
        }


        /// <summary>
        /// Returns the first item in the queue registered with
        /// specified key, if it exists; otherwise, throws exception.
        /// </summary>
        /// <param name="key">Key value.</param>
        /// <param name="abortHandle">
        /// Handle used to abort from waiting item.
        /// </param>
        /// <param name="cancellationToken">Token for cancellation.</param>
        /// <returns>Returns the first item.</returns>
        public TItem Peek(TKey key, WaitHandle abortHandle, CancellationToken cancellationToken)
        {
            WaitableQueue<TItem> queue;
            if (!_queues.TryGetValue(key, out queue))
            {
                throw new KeyNotFoundException();
            }

            // Unlike Dequeue, this leaves the item in the queue for the next reader.
            return queue.Peek(abortHandle, cancellationToken);
        }

        /// <summary>
        /// Returns the first item in the queue registered with
        /// specified key, if it exists; otherwise, throws exception.
        /// </summary>
        /// <param name="key">Key value.</param>
        /// <param name="cancellationToken">Token for cancellation.</param>
        /// <returns>Returns the first item.</returns>
        public TItem Peek(TKey key, CancellationToken cancellationToken)
        {
            // A null abort handle means only the cancellation token can end the wait.
            return Peek(key, null, cancellationToken);
        }


        /// <summary>
        /// Adds a new item into the queue registered with specified key.
        /// </summary>
        /// <param name="key">Key value.</param>
        /// <param name="item">Item to put in the queue.</param>
        public void Enqueue(TKey key, TItem item)
        {
            WaitableQueue<TItem> queue;
            if (!_queues.TryGetValue(key, out queue))
            {
                throw new KeyNotFoundException();
            }

            // Adding to a key's queue is what releases a caller waiting in Dequeue or Peek on that
            // same key.
            queue.Enqueue(item);
        }

        /// <summary>
        /// Gets the number of items in the queue registered with specified key.
        /// </summary>
        /// <param name="key">Key value.</param>
        /// <returns>Returns number of items put in the queue.</returns>
        public int GetCount(TKey key)
        {
            WaitableQueue<TItem> queue;
            if (!_queues.TryGetValue(key, out queue))
            {
                throw new KeyNotFoundException();
            }

            // The count is read at this moment and can change as soon as another thread enqueues
            // or dequeues.
            return queue.Count;
        }

        /// <summary>
        /// Returns a list of all items put in the queue registered with 
        /// specified key.
        /// </summary>
        /// <param name="key">Key value.</param>
        /// <returns>
        /// Returns a list of all items put in the queue. 
        /// The list contains no items if the queue is empty.
        /// </returns>
        public List<TItem> Snapshot(TKey key)
        {
            WaitableQueue<TItem> queue;
            if (!_queues.TryGetValue(key, out queue))
            {
                throw new KeyNotFoundException();
            }

            // Returns a list separate from the live queue, so callers can iterate it without
            // holding the queue.
            return queue.Snapshot();
        }
    }
}
