/*
 * Keyed form of the semaphore token: it takes the semaphore for a key from its context on creation
 * and releases that same key on disposal.
 */
using System.Threading;

namespace DravoNia.Foundation
{
    public sealed class SemaphoreToken<TKey> : ISemaphoreToken
    {
        private readonly SemaphoreContext<TKey> _context;
        /// <summary>
        /// Kept so Dispose releases exactly the key that was acquired.
        /// </summary>
        private readonly TKey _key;
        private readonly SemaphoreSlim _semaphore;

        internal SemaphoreToken(SemaphoreContext<TKey> context, TKey key)
        {
            _context = context;
            _key = key;
            _semaphore = context.GetSemaphore(key);
        }

        public SemaphoreSlim Semaphore
        {
            get { return _semaphore; }
        }

        public void Dispose()
        {
            _context.ReleaseSemaphore(_key);
        }
    }
}
