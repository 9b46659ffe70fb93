/*
 * Runs an asynchronous job repeatedly on a background task, waiting a fixed interval after each
 * run, until it is stopped. StartAsync first stops any running loop and then stores the new loop's
 * task, while StopAsync cancels the token shared through the CancellationTokenContext and waits
 * for that task. The loop holds its token provider until it ends, so awaiting the old task also
 * releases the cancelled source and a restart gets a fresh token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Logging;

namespace DravoNia.Foundation
{
    /// <summary>
    /// TimerJobを表します。
    /// </summary>
    public sealed class TimerJob
    {
        private readonly Func<CancellationToken, Task> _process;
        private readonly TimeSpan _interval;
        private readonly SemaphoreContext _semaphoreContext;
        private readonly CancellationTokenContext _cancellationTokenContext;
        private Task _task;

        /// <summary>
        /// <see cref="TimerJob"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="process">処理。</param>
        /// <param name="interval">実行間隔。</param>
        public TimerJob(Func<CancellationToken, Task> process, TimeSpan interval)
        {
            _process = process;
            _interval = interval;

            _semaphoreContext = new SemaphoreContext(1, 1);
            _cancellationTokenContext = new CancellationTokenContext();
        }

        /// <summary>
        /// TimerJobを開始します。
        /// </summary>
        /// <returns>開始完了を表すタスク。</returns>
        public async Task StartAsync()
        {
            // 既存の処理が実行中なら停止する。
            await this.StopAsync();

            // Not awaited: the loop keeps running after StartAsync returns and is only observed by
            // StopAsync.
            _task = this.PollingAsync();
        }

        /// <summary>
        /// 定期実行を登録します。
        /// </summary>
        /// <returns>定期実行の完了を表すタスク。</returns>
        private async Task PollingAsync()
        {
            using (var cancellationTokenProvider = _cancellationTokenContext.GetTokenProvider())
            {
                var cancellationToken = cancellationTokenProvider.Token;
                await Task.Run(async () =>
                {
                    // The loop only begins after ConcurrentRestrictor.WaitAsync completes for the
                    // semaphore from the context, and both disposables are released when the loop
                    // exits.
                    using (var semaphorToken = _semaphoreContext.GetToken())
                    using (await ConcurrentRestrictor.WaitAsync(semaphorToken.Semaphore, cancellationToken))
                    {
                        // The delay is counted from the end of each run, so a run of 3 seconds
                        // with a 10-second interval starts the next run about 13 seconds after the
                        // previous one began.
                        do
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            try
                            {
                                await _process(cancellationToken);
                            }
                            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                            {
                                // Cancellation of the job token is rethrown so that it ends the loop
                                // instead of being logged as a failure.
                                throw;
                            }
                            catch (Exception ex)
                            {
                                // Any other failure of a single run is logged and the loop goes on
                                // to the next run.
                                Log.Warn(ex);
                            }

                            // 定値時間間隔。
                            await Task.Delay(_interval, cancellationToken);
                        } while (!cancellationToken.IsCancellationRequested);
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }, cancellationToken);
            }
        }

        /// <summary>
        /// TimerJobを停止します。
        /// </summary>
        /// <returns>停止完了を表すタスク。</returns>
        public async Task StopAsync()
        {
            if (_task == null)
            {
                return;
            }
            var task = _task;
            // Clearing the field before awaiting makes a second StopAsync return at once instead
            // of waiting on the same task again.
            _task = null;

            _cancellationTokenContext.Cancel();

            try
            {
                // Every exception from the loop, including its normal end by cancellation, is
                // swallowed, so stopping never throws.
                await task;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
            }
        }
    }
}
