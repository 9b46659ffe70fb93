/*
 * Carries a timeout in milliseconds and an AbortToken that Abort cancels, as TimeoutContext
 * implements it.
 */
#region

using System.Threading;

#endregion

// ReSharper disable InconsistentNaming

namespace DravoNia.Foundation
{
    public interface ITimeoutContext
    {
        int TimeoutMilliseconds { get; }
        CancellationToken AbortToken { get; }

        void Abort();
    }
}
