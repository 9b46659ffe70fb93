/*
 * Gives every token the same SemaphoreSlim, creating it for the first token and disposing it when
 * the last outstanding token is released. A token takes its reference in its constructor and gives
 * it back on Dispose, and the lock keeps creation, counting and teardown in step. Once all tokens
 * are gone, the next token gets a fresh semaphore with the initial count.
 */
namespace DravoNia.Foundation
{
    public sealed class SemaphoreContext
    {
        private readonly object _syncRoot;
        private readonly int _initialCount;
        private readonly int _maxCount;

        private SharedSemaphore _semaphore;

        public SemaphoreContext(int initialCount = 1, int maxCount = 1)
        {
            _initialCount = initialCount;
            _maxCount = maxCount;
            _syncRoot = new object();
        }

        public ISemaphoreToken GetToken()
        {
            return new SemaphoreToken(this);
        }

        internal System.Threading.SemaphoreSlim GetSemaphore()
        {
            lock (_syncRoot)
            {
                if (_semaphore == null)
                {
                    _semaphore = new SharedSemaphore(_initialCount, _maxCount);
                }
                return _semaphore.Get();
            }
        }

        internal void ReleaseSemaphore()
        {
            lock (_syncRoot)
            {
                if (_semaphore == null)
                {
                    return;
                }

                // Release returns the remaining count. At zero the semaphore is disposed and the
                // field cleared, so GetSemaphore builds a new one.
                if (_semaphore.Release() <= 0)
                {
                    _semaphore.Dispose();
                    _semaphore = null;
                }
            }
        }

        public sealed class SemaphoreToken : ISemaphoreToken
        {
            private readonly SemaphoreContext _context;

            internal SemaphoreToken(SemaphoreContext context)
            {
                _context = context;

                Semaphore = context.GetSemaphore();
            }

            public System.Threading.SemaphoreSlim Semaphore { get; }

            public void Dispose()
            {
                _context.ReleaseSemaphore();
            }
        }
    }
}
