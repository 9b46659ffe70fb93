/*
 * Runs a changing set of registered asynchronous jobs side by side until the caller's token is
 * cancelled. Each entry creates a task, and whenever one finishes that entry is asked for its
 * successor, which rejoins the waiting set, so each entry keeps one task in flight while the loop
 * runs. On cancellation or an error, a linked token stops the remaining tasks, they are awaited,
 * and the loop's exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Logging;

namespace DravoNia.Foundation
{
    /// <summary>
    /// 動的なタスクの繰り返しを実行するタスクを表します。
    /// </summary>
    public sealed class LoopTask
    {
        private readonly List<ILoopTaskEntry> _entries;

        /// <summary>
        /// <see cref="LoopTask"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public LoopTask()
        {
            _entries = new List<ILoopTaskEntry>();
        }

        /// <summary>
        /// <paramref name="factory"/>を実行する専用のタスクを持つエントリとして登録します。
        /// </summary>
        /// <param name="factory">タスクを生成するファクトリ。</param>
        /// <returns>登録されたタスクのエントリ。</returns>
        public LoopTaskEntry Register(Func<CancellationToken, Task> factory)
        {
            var entry = new LoopTaskEntry(factory);
            _entries.Add(entry);

            return entry;
        }

        /// <summary>
        /// <paramref name="factory"/>を実行する専用のタスクを持つエントリとして登録します。
        /// </summary>
        /// <param name="factory">タスクを生成するファクトリ。</param>
        /// <returns>登録されたタスクのエントリ。</returns>
        public LoopTaskEntry<TResult> Register<TResult>(Func<CancellationToken, Task<TResult>> factory)
        {
            var entry = new LoopTaskEntry<TResult>(factory);
            _entries.Add(entry);

            return entry;
        }

        /// <summary>
        /// 登録されたタスクを実行します。
        /// </summary>
        /// <param name="cancellationToken">タスクを停止するために使用することのできるトークン。</param>
        /// <returns>タスクの実行を表すタスク。</returns>
        public async Task RunAsync(CancellationToken cancellationToken)
        {
            // 1つも登録されていないならば実行しない。
            if (_entries.Count <= 0)
            {
                // With no entries it returns without observing the token, so an already cancelled
                // token raises nothing here.
                return;
            }

            using (var innerCancellationTokenSource = new CancellationTokenSource())
            {
                // The linked token fires when the caller cancels or when the inner source is
                // cancelled after the loop ends; every entry task receives this token.
                using (var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, innerCancellationTokenSource.Token))
                {
                    var taskAndHandlers = _entries.Select(entry => entry.Create(linkedCancellationTokenSource.Token));
                    // ToDictionary runs the lazy Select once, so each entry's Create is called
                    // once here; each task maps to the object Create returned, which is later
                    // asked for the next task.
                    var tasksAndHandlerDic = taskAndHandlers.ToDictionary(taskAndHandler => taskAndHandler.Task);

                    object exception = null;
                    try
                    {
                        do
                        {
                            cancellationToken.ThrowIfCancellationRequested();

                            var anyComplete = await Task.WhenAny(tasksAndHandlerDic.Keys);

                            var targetEntry = tasksAndHandlerDic[anyComplete];
                            // The finished task leaves the set before its successor is requested;
                            // if that request throws, the finished task is not awaited again
                            // below.
                            tasksAndHandlerDic.Remove(anyComplete);

                            var newTaskAndHandler = await targetEntry.OnCompletedAsync(linkedCancellationTokenSource.Token);

                            tasksAndHandlerDic.Add(newTaskAndHandler.Task, newTaskAndHandler);
                        } while (!cancellationToken.IsCancellationRequested);
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }

                    // 連鎖キャンセル。
                    innerCancellationTokenSource.Cancel();

                    // 実行中のタスクの終了を待機する。
                    try
                    {
                        // Waits for the tasks still in the set after the linked token was
                        // cancelled; cancellation exceptions are expected and ignored, and other
                        // failures are only logged so they cannot replace the loop's exception.
                        await Task.WhenAll(tasksAndHandlerDic.Keys);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                    }

                    // 例外を再スロー。
                    if (exception != null)
                    {
                        var ex = exception as Exception;
                        if (ex != null)
                        {
                            // ExceptionDispatchInfo keeps the original stack trace; when the
                            // caller cancelled, this is the OperationCanceledException from
                            // ThrowIfCancellationRequested.
                            ExceptionDispatchInfo.Capture(ex).Throw();
                        }
                        else
                        {
                            throw (Exception)exception;
                        }
                    }
                }
            }
        }
    }
}
