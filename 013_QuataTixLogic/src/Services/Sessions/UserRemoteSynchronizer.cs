/*
 * Runs the user context's synchronize work in the background and stops it on request. Run starts
 * RunAsync and keeps its task, StopAsync cancels through the shared cancellation context and
 * awaits that task, and DisposeAsync marks the object disposed before stopping.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Logging.Extensions;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// Represent synchronize handler for current user.
    /// </summary>
    public sealed class UserRemoteSynchronizer : IAsyncDisposable
    {
        private bool _isDisposed = false;
        private readonly IUserContext _userContext;
        private readonly CancellationTokenContext _cancellationTokenContext;
        private Task _task;
        private bool _isRunning = false;

        public UserRemoteSynchronizer(IUserContext userContext)
        {
            _userContext = userContext;
            _cancellationTokenContext = new CancellationTokenContext();
        }

        public void Run()
        {
            // A disposed or already running synchronizer ignores Run, so at most one run exists at
            // a time.
            if (_isDisposed || _isRunning) return;

            _isRunning = true;
            try
            {
                _task = RunAsync();
            }
            catch
            {
                // If starting RunAsync throws synchronously, the flag is reset so a later Run can
                // try again.
                _isRunning = false;
                throw;
            }
        }

        private async Task RunAsync()
        {
            using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
            {
                await _userContext.RunSynchronizeAsync(cancellationTokenProvider.Token);
            }
        }

        public async Task StopAsync()
        {
            if (!_isRunning) return;
            var task = _task;
            _task = null;
            if (task == null) return;
            try
            {
                _cancellationTokenContext.Cancel();
                // Cancellation surfaces as OperationCanceledException, which is expected and
                // swallowed; other failures are only logged, so StopAsync does not rethrow them.
                await task;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
            }
            finally
            {
                _isRunning = false;
            }
        }

        public async Task DisposeAsync()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            await StopAsync();
        }
    }
}
