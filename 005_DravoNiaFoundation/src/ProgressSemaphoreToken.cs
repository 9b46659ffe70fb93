/*
 * Bundles a progress distributer with a semaphore token so that one disposal disposes both of
 * them.
 */
using System;
using System.Threading;

namespace DravoNia.Foundation
{
    internal sealed class ProgressSemaphoreToken<TProgress> : IProgressSemaphoreToken<TProgress>
    {
        private bool _isDisposed;

        private readonly IProgressDistributer<TProgress> _progressDistributer;
        private readonly ISemaphoreToken _semaphoreToken;

        public ProgressSemaphoreToken(IProgressDistributer<TProgress> progressDistributer, ISemaphoreToken semaphoreToken)
        {
            _progressDistributer = progressDistributer;
            _semaphoreToken = semaphoreToken;
        }

        public void Dispose()
        {
            // Keeps a second Dispose from disposing the two wrapped objects again.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // The distributer is disposed before the semaphore token.
            _progressDistributer.Dispose();
            _semaphoreToken.Dispose();
        }

        public SemaphoreSlim Semaphore
        {
            get { return _semaphoreToken.Semaphore; }
        }

        public IProgress<TProgress> Progress
        {
            // The distributer itself is handed out, so reports reach every listener registered on
            // its key.
            get { return _progressDistributer; }
        }
    }
}
