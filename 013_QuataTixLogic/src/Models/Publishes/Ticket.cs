/*
 * Base for tickets whose outcome is signalled through a single TaskCompletionSource<bool>, where
 * true means cancelled and false means completed. Whichever of Cancel or NotifyCompleted runs
 * first sets the result, and later calls leave it unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Models.Publishes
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
            // The flag is set before the result so that code resuming from the await already sees
            // IsCancellationRequested as true.
            _isCancellationRequested = true;
            _tcs.TrySetResult(true);
        }
        

        public void NotifyCompleted()
        {
            _tcs.TrySetResult(false);
        }


        /// <summary>
        /// Only a cancelled ticket passes its cancellation on to the given token source.
        /// </summary>
        public async Task WaitForCompletionAndBypassCancellationAsync(CancellationTokenSource cancellationTokenSource)
        {
            if (await _tcs.Task)
            {
                cancellationTokenSource.Cancel();
            }
        }
    }
}
