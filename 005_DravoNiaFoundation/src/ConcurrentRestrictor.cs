/*
 * Holds one SemaphoreSlim slot for a using block. WaitAsync awaits a slot and returns a holder
 * whose Dispose releases it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public sealed class ConcurrentRestrictor : IDisposable
    {
        private readonly SemaphoreSlim _semaphore;

        public static async Task<IDisposable> WaitAsync(SemaphoreSlim semaphore)
        {
            await semaphore.WaitAsync();
            return new ConcurrentRestrictor(semaphore);
        }

        public static async Task<IDisposable> WaitAsync(SemaphoreSlim semaphore, CancellationToken cancellationToken)
        {
            // If the token cancels first, this throws OperationCanceledException before any slot
            // is taken, so there is nothing to release.
            await semaphore.WaitAsync(cancellationToken);
            return new ConcurrentRestrictor(semaphore);
        }

        private ConcurrentRestrictor(SemaphoreSlim semaphore)
        {
            _semaphore = semaphore;
        }

        #region IDisposable members

        public void Dispose()
        {
            try
            {
                // A semaphore that is already disposed is ignored here, so disposing the holder
                // does not throw.
                _semaphore.Release();
            }
            catch (ObjectDisposedException)
            {
                // NOP
            }
        }

        #endregion IDisposable members
    }
}
