/*
 * Wraps one cancellation source with a count of holders: each Get increments it, each Release
 * decrements it and returns what remains, letting the caller tell when the last holder has gone.
 */
using System;
using System.Threading;

namespace DravoNia.Foundation
{
    internal class SharedCancellationTokenSource : IDisposable
    {
        private bool _isDisposed;

        private volatile int _refCount;
        private readonly CancellationTokenSource _source;

        public SharedCancellationTokenSource()
        {
            _source = new CancellationTokenSource();
        }

        public CancellationTokenSource Get()
        {
            _refCount++;
            return _source;
        }

        public int Release()
        {
            // At zero the count stays zero, so extra releases cannot drive it negative.
            if (_refCount == 0)
            {
                return 0;
            }

            _refCount--;
            return _refCount;
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _source.Dispose();
        }
    }
}
