/*
 * Works like the non-generic loop entry, except that each run yields a value. OnCompletedAsync
 * awaits the task, passes its result to the handler, then starts the next run through the factory
 * and returns a job for it. Create takes a snapshot of the factory and of the handler set at that
 * moment, so Then only affects chains created afterwards. A faulted or cancelled task rethrows at
 * the await, which skips both the handler and the restart.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DravoNia.Foundation
{
    /// <summary>
    /// ループ実行のために非同期処理を開始し、
    /// 非同期処理が完了した時点でその結果を引数にしたハンドラを呼び出し、
    /// 次回の非同期処理を開始するスキームです。
    /// </summary>
    /// <typeparam name="TResult">非同期処理の結果型</typeparam>
    public sealed class LoopTaskEntry<TResult> : ILoopTaskEntry
    {
        private readonly Func<CancellationToken, Task<TResult>> _factory;
        private Func<TResult, CancellationToken, Task> _handler = null;

        public LoopTaskEntry(Func<CancellationToken, Task<TResult>> factory)
        {
            _factory = factory;
        }

        ILoopTaskJob ILoopTaskEntry.Create(CancellationToken cancellationToken)
        {
            // The first run starts here, before the caller receives the job.
            return new LoopTaskJob(_factory, _handler, _factory.Invoke(cancellationToken));
        }

        /// <summary>
        /// 非同期処理の結果を受け取る非同期メソッドを登録する。
        /// </summary>
        /// <param name="handler">非同期処理の結果を受け取る非同期メソッド</param>
        public void Then(Func<TResult, CancellationToken, Task> handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// 実行したループ情報を表現する。
        /// </summary>
        private sealed class LoopTaskJob : ILoopTaskJob
        {
            private readonly Func<CancellationToken, Task<TResult>> _factory;
            private readonly Func<TResult, CancellationToken, Task> _handler;
            /// <summary>
            /// Kept as Task&lt;TResult&gt; so the result can be read after awaiting; the Task
            /// property exposes it only as a plain Task.
            /// </summary>
            private readonly Task<TResult> _task;

            public LoopTaskJob(Func<CancellationToken, Task<TResult>> factory, Func<TResult, CancellationToken, Task> handler, Task<TResult> task)
            {
                _factory = factory;
                _handler = handler;
                _task = task;
            }

            public Task Task
            {
                get { return _task; }
            }

            public async Task<ILoopTaskJob> OnCompletedAsync(CancellationToken cancellationToken)
            {
                // 処理が完了するまで待つ。
                var result = await _task;

                // 結果を引数に渡しつつ継続処理を実行する。
                if (_handler != null)
                {
                    // The same token reaches the handler and the next factory call, so cancelling
                    // it affects both the continuation and the following run.
                    await _handler(result, cancellationToken);
                }

                // 次回の非同期処理を再開する。
                return new LoopTaskJob(_factory, _handler, _factory.Invoke(cancellationToken));
            }
        }
    }
}
