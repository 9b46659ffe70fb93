using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    /// <summary>
    /// Provides a mechanism to run recurrent background tasks.
    /// </summary>
    public sealed class BackgroundService
    {
        private readonly Func<CancellationToken, Task> _process;
        private readonly TimeSpan _interval;
        private readonly SemaphoreContext _semaphoreContext;
        private CancellationTokenSource _cancellationTokenSource;
        private Task _task;

        /// <summary>
        /// Initializes a new instance of <see cref="BackgroundService"/>.
        /// </summary>
        /// <param name="process">A function to invoke in the background.</param>
        /// <param name="interval">The time span to wait between previous <paramref name="process"/> returning
        /// and next one being scheduled. Note that actual delay is not exact, just at least as long as this.</param>
        public BackgroundService(Func<CancellationToken, Task> process, TimeSpan interval)
        {
            _process = process;
            _interval = interval;
            _semaphoreContext = new SemaphoreContext(1, 1);
        }

        /// <summary>
        /// Begins execution of the service.
        /// </summary>
        public void Run()
        {
            // Any previous run is cancelled first, so at most one loop exists per instance; Stop
            // does not wait before the new run is created.
            Stop();

            _cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _cancellationTokenSource.Token;

            _task = Task.Run(async () =>
            {
                // The shared one-slot semaphore makes a new loop wait until the previous loop has
                // released it, so two loops never run the process at once.
                using (var semaphoreToken = _semaphoreContext.GetToken())
                using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken))
                {
                    while (true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // The delay comes before the first call as well, so the process first runs
                        // one interval after Run, and each wait starts only after the previous
                        // call returns.
                        await Task.Delay(_interval, cancellationToken);
                        await _process(cancellationToken);
                        // Cancellation during the process ends the loop here instead of starting
                        // another delay.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Asynchronously stops the service.
        /// </summary>
        public async void Stop()
        {
            // Fields are cleared before awaiting so a Run issued meanwhile starts with fresh state
            // and is not cancelled by this call.
            var cancellationTokenSource = _cancellationTokenSource;
            _cancellationTokenSource = null;
            var task = _task;
            _task = null;

            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            }

            if (task != null)
            {
                try
                {
                    // Awaited only to observe the loop's outcome; every exception, including
                    // cancellation, is swallowed, so callers cannot learn whether the loop failed.
                    await task;
                }
                catch (OperationCanceledException)
                {

                }
                catch (ObjectDisposedException)
                {

                }
                catch
                {

                }
            }
        }
    }
}
