using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Provides extension methods for <see cref="CancellationToken"/>.
    /// </summary>
    public static class CancellationTokenExtensions
    {
        /// <summary>
        /// This source is never completed, so the task stays pending forever; it is shared by all
        /// tokens that cannot be cancelled.
        /// </summary>
        private static readonly Task Never = new TaskCompletionSource<bool>().Task;
        private static readonly Task Canceled = CanceledTask();

        private static Task CanceledTask()
        {
            var tcs = new TaskCompletionSource<bool>();
            tcs.SetCanceled();
            return tcs.Task;
        }

        /// <summary>
        /// Creates a task that completes with <see cref="TaskStatus.Canceled"/> status
        /// when cancellation is requested.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>A task that tracks cancellation of the given cancellation token.</returns>
        public static Task AsTask(this CancellationToken cancellationToken)
        {
            // A token that can never be cancelled yields a task that never completes, and nothing
            // is registered on it.
            if (!cancellationToken.CanBeCanceled) return Never;
            if (cancellationToken.IsCancellationRequested) return Canceled;

            var tcs = new TaskCompletionSource<bool>();
            // Registration is never disposed, so the completion source stays referenced by the
            // token's source until that source is cancelled or collected.
            cancellationToken.Register(() =>
            {
                // TrySetCanceled tolerates the callback running more than once or racing with
                // completion.
                tcs.TrySetCanceled();
            }, useSynchronizationContext: false);
            return tcs.Task;
        }
    }
}
