/*
 * Runs an asynchronous operation over and over. Create calls the factory at once to start the
 * first run. Each job's OnCompletedAsync awaits its task, runs the optional handler, then calls
 * the factory again and returns a new job that wraps the fresh task. The factory and handler are
 * copied into every job, so a handler registered with Then after Create does not reach jobs
 * already in that chain. If the task or the handler throws, the exception leaves OnCompletedAsync
 * and no next job is made.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    /// <summary>
    /// ループ実行のために非同期処理を開始し、
    /// 非同期処理が完了した時点でハンドラを呼び出し、
    /// 次回の非同期処理を開始するスキームです。
    /// </summary>
    public sealed class LoopTaskEntry : ILoopTaskEntry
    {
        private readonly Func<CancellationToken, Task> _factory;
        private Func<CancellationToken, Task> _handler = null;

        public LoopTaskEntry(Func<CancellationToken, Task> factory)
        {
            _factory = factory;
        }

        ILoopTaskJob ILoopTaskEntry.Create(CancellationToken cancellationToken)
        {
            // The factory runs here, so the operation is already running when the job is returned,
            // and the handler current at this moment is the one the whole chain keeps.
            return new LoopTaskJob(_factory, _handler, _factory.Invoke(cancellationToken));
        }

        /// <summary>
        /// 非同期処理の完了後に実行する非同期メソッドを登録する。
        /// </summary>
        /// <param name="handler">非同期処理の完了後に実行する非同期メソッド</param>
        public void Then(Func<CancellationToken, Task> handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// 実行したループ情報を表現する。
        /// </summary>
        private sealed class LoopTaskJob : ILoopTaskJob
        {
            private readonly Func<CancellationToken, Task> _factory;
            private readonly Func<CancellationToken, Task> _handler;

            public LoopTaskJob(Func<CancellationToken, Task> factory, Func<CancellationToken, Task> handler, Task task)
            {
                _factory = factory;
                _handler = handler;
                Task = task;
            }

            public Task Task { get; }

            public async Task<ILoopTaskJob> OnCompletedAsync(CancellationToken cancellationToken)
            {
                // 処理が完了するまで待つ。
                await Task;

                // 継続処理を実行する。
                if (_handler != null)
                {
                    // The token passed to OnCompletedAsync, not the one given to Create, reaches
                    // both the handler and the next factory call.
                    await _handler(cancellationToken);
                }

                // 次回の非同期処理を再開する。
                return new LoopTaskJob(_factory, _handler, _factory.Invoke(cancellationToken));
            }
        }
    }
}
