/*
 * Wraps a SemaphoreSlim with a count of how many holders took it, so owners can tell when the last
 * one has let go and the semaphore can be disposed.
 */
using System;
using System.Threading;

namespace DravoNia.Foundation
{
    /// <summary>
    /// SemaphoreSlimを参照カウント管理付きでシリアライズするクラス
    /// </summary>
    internal class SharedSemaphore : IDisposable
    {
        private readonly SemaphoreSlim _semaphore;

        private bool _isDisposed;
        private volatile int _refCount;

        public SharedSemaphore(int initialCount, int maxCount)
        {
            _semaphore = new SemaphoreSlim(initialCount, maxCount);
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            _semaphore.Dispose();
        }

        public SemaphoreSlim Get()
        {
            // Get only counts; it does not wait on the semaphore.
            _refCount++;
            return _semaphore;
        }

        /// <summary>
        /// Semaphoreを参照カウントをデクリメントして解放
        /// </summary>
        /// <returns>参照カウント</returns>
        public int Release()
        {
            // Calls beyond the number of Get calls stay at zero rather than going negative.
            if (_refCount == 0)
            {
                return 0;
            }

            _refCount--;

            return _refCount;
        }
    }
}
