/*
 * Keyed form of the shared semaphore: each key gets its own SemaphoreSlim, created with the first
 * token for that key. When that key's last token is released, the semaphore is removed from the
 * dictionary and disposed. One lock guards the dictionary and every count, so tokens for different
 * keys contend only on this bookkeeping, not on each other's semaphores.
 */
using System.Collections.Generic;
using System.Threading;

namespace DravoNia.Foundation
{
    public sealed class SemaphoreContext<TKey>
    {
        private readonly object _syncRoot;
        private readonly int _initialCount;
        private readonly int _maxCount;

        private readonly Dictionary<TKey, SharedSemaphore> _semaphores;

        public SemaphoreContext(int initialCount = 1, int maxCount = 1)
        {
            _initialCount = initialCount;
            _maxCount = maxCount;
            _syncRoot = new object();
            _semaphores = new Dictionary<TKey, SharedSemaphore>();
        }

        public ISemaphoreToken GetToken(TKey key)
        {
            return new SemaphoreToken(this, key);
        }

        internal SemaphoreSlim GetSemaphore(TKey key)
        {
            lock (_syncRoot)
            {
                SharedSemaphore semaphore;
                // Keys are matched with the dictionary's default comparer, so equal keys share one
                // semaphore and one count.
                if (!_semaphores.TryGetValue(key, out semaphore))
                {
                    semaphore = new SharedSemaphore(_initialCount, _maxCount);
                    _semaphores.Add(key, semaphore);
                }
                return semaphore.Get();
            }
        }

        internal void ReleaseSemaphore(TKey key)
        {
            lock (_syncRoot)
            {
                SharedSemaphore semaphore;
                if (!_semaphores.TryGetValue(key, out semaphore))
                {
                    // A key with no entry, such as one already cleaned up, is ignored.
                    return;
                }

                if (semaphore.Release() <= 0)
                {
                    // Removing the key before disposing means a later GetToken for it creates a
                    // fresh semaphore instead of receiving a disposed one.
                    _semaphores.Remove(key);
                    semaphore.Dispose();
                }
            }
        }

        public sealed class SemaphoreToken : ISemaphoreToken
        {
            private readonly SemaphoreContext<TKey> _context;
            private readonly TKey _key;

            internal SemaphoreToken(SemaphoreContext<TKey> context, TKey key)
            {
                _context = context;
                _key = key;

                Semaphore = context.GetSemaphore(key);
            }

            public System.Threading.SemaphoreSlim Semaphore { get; }

            public void Dispose()
            {
                _context.ReleaseSemaphore(_key);
            }
        }
    }
}
