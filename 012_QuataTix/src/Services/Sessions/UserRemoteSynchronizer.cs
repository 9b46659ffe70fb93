/*
 * Runs the user context's synchronization as a single background task that can be started and
 * later cancelled. Run starts RunAsync without awaiting it and keeps the task. StopAsync cancels
 * the shared CancellationTokenContext, awaits the task and clears the running flag. DisposeAsync
 * marks the instance disposed and stops it, after which Run does nothing.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using System;
using System.Threading.Tasks;

namespace QuataTix.Services.Sessions
{
    public sealed class UserRemoteSynchronizer
        : IAsyncDisposable
    {
        private bool _isDisposed;

        private readonly IUserContext _userContext;

        private readonly CancellationTokenContext _cancellationTokenContext;

        private Task _task;

        private bool _isRunning;

        public UserRemoteSynchronizer(IUserContext userContext)
        {
            _userContext = userContext;

            _cancellationTokenContext = new CancellationTokenContext();
        }

        public void Run()
        {
            // Calls made while running or after disposal are ignored, so a repeated Run starts no
            // second task.
            if (_isDisposed || _isRunning)
            {
                return;
            }

            _isRunning = true;
            try
            {
                _task = RunAsync();
            }
            catch
            {
                // If starting RunAsync throws synchronously, the flag is reset so that a later Run
                // can try again.
                _isRunning = false;
                throw;
            }
        }

        private async Task RunAsync()
        {
            // The token provider is disposed once RunSynchronizeAsync ends, whether it completes,
            // fails or is cancelled.
            using (ICancellationTokenProvider tokenProvider = _cancellationTokenContext.GetTokenProvider())
            {
                await _userContext.RunSynchronizeAsync(tokenProvider.Token);
            }
        }

        public async Task StopAsync()
        {
            if (_isRunning)
            {
                // The task is taken and cleared before cancelling, so a second StopAsync during
                // the await finds no task to wait on.
                Task task = _task;
                _task = null;
                if (null != task)
                {
                    try
                    {
                        _cancellationTokenContext.Cancel();
                        await task;
                    }
                    catch (OperationCanceledException)
                    {
                        // 例外は起きないそうですが、ありえないはずの例外が発生しているケースを受けて
                        // しかたなく入れました
                    }
                    catch (System.Exception ex)
                    {
                        // Other synchronization failures are logged, not rethrown, so stopping and
                        // disposing still complete.
                        DravoNia.Logging.Log.Warn(ex);
                    }
                    finally
                    {
                        _isRunning = false;
                    }
                }
            }
        }

        public async Task DisposeAsync()
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            await StopAsync();
        }
    }
}
