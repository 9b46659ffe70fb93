/*
 * Takes a semaphore from its context when created and exposes it; disposing calls the context's
 * ReleaseSemaphore.
 */
using System.Threading;

namespace DravoNia.Foundation
{
    public sealed class SemaphoreToken : ISemaphoreToken
    {
        private readonly SemaphoreContext _context;
        private readonly SemaphoreSlim _semaphore;

        /// <summary>
        /// Construction is internal, so only this assembly creates these tokens.
        /// </summary>
        internal SemaphoreToken(SemaphoreContext context)
        {
            _context = context;
            _semaphore = context.GetSemaphore();
        }

        public SemaphoreSlim Semaphore
        {
            get { return _semaphore; }
        }

        public void Dispose()
        {
            _context.ReleaseSemaphore();
        }
    }
}
