/*
 * Base for publish tickets. A one-shot TaskCompletionSource records whether the ticket ended
 * through Cancel or through NotifyCompleted. WaitForCompletionAndBypassCancellationAsync turns a
 * cancel outcome into cancelling a token source the caller supplies.
 */
using System.Threading;
using System.Threading.Tasks;
using Prism.Windows.AppModel;

namespace QuataTix.Models.Publishes
{
    public abstract class Ticket : ITicket
    {
        private readonly TaskCompletionSource<bool> _tcs;
        private volatile bool _isCancellationRequested;

        public abstract TicketType TicketType { get; }

        public abstract string GetSucceededMessage(IResourceLoader resourceLoader);

        protected Ticket()
        {
            _tcs = new TaskCompletionSource<bool>();
        }

        public bool IsCancellationRequested => _isCancellationRequested;

        public void Cancel()
        {
            _isCancellationRequested = true;
            // TrySetResult keeps only the first result. If NotifyCompleted ran earlier, the flag
            // still becomes true, but the awaited result stays false and no token is cancelled.
            _tcs.TrySetResult(true);
        }

        public void NotifyCompleted()
        {
            _tcs.TrySetResult(false);
        }

        public async Task WaitForCompletionAndBypassCancellationAsync(CancellationTokenSource cancellationTokenSource)
        {
            var cancel = await _tcs.Task;
            if (cancel)
            {
                cancellationTokenSource.Cancel();
            }
        }
    }
}
