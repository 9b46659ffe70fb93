/*
 * Waits for a delay or a cancellation, whichever ends first, and reports cancellation as a false
 * result instead of throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    public static class SmartTask
    {
        public static async Task<bool> Delay(TimeSpan timeSpan, CancellationToken cancellationToken)
        {
            // Fractional milliseconds are truncated by the int cast.
            return await Delay((int)timeSpan.TotalMilliseconds, cancellationToken);
        }

        public static async Task<bool> Delay(int milliseconds, CancellationToken cancellationToken)
        {
            using (var toTimeout = new TimeoutTaskSource(milliseconds))
            using (var toCancel = new WaitForCanceledTaskSource(cancellationToken))
            {
                await Task.WhenAny(toTimeout.Task, toCancel.Task);
            }

            // Returns false whenever the token is canceled by the time the wait ends, even if the
            // delay finished first.
            return !cancellationToken.IsCancellationRequested;
        }
    }
}
