/*
 * Pairs a stored timeout value with a token that is cancelled by hand. Abort cancels AbortToken,
 * and Dispose releases the token source. No timer is started here, so the token is cancelled only
 * through Abort, and TimeoutMilliseconds is only reported back.
 */
#region

using System;
using System.Threading;

#endregion

namespace DravoNia.Foundation
{
    public sealed class TimeoutContext : IDisposable, ITimeoutContext
    {
        private readonly CancellationTokenSource _cancellationTokenSource;

        public TimeoutContext(int timeoutMilliseconds)
        {
            TimeoutMilliseconds = timeoutMilliseconds;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        public int TimeoutMilliseconds { get; }

        public CancellationToken AbortToken
        {
            get { return _cancellationTokenSource.Token; }
        }

        public void Abort()
        {
            _cancellationTokenSource.Cancel();
        }

        public void Dispose()
        {
            _cancellationTokenSource.Dispose();
        }
    }
}
