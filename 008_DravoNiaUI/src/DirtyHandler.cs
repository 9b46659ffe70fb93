/*
 * Turns repeated change notifications into deferred commits. SetDirty raises a dirty flag and
 * pushes an empty order to a single-task agent, which runs OnOrderAsync. That loop calls the
 * optional dirty handler, waits the interval, then calls the commit handler, repeating while the
 * flag stays set. ClearDirty only lowers the flag, and the running loop notices at its next check.
 * SuspendHandlerAsync cancels the agent and awaits its flush, and ResumeHandler pushes a new order
 * if changes are still pending. After Dispose, IsDirty reports false and SetDirty does nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;

namespace DravoNia.UI
{
    public sealed class DirtyHandler : IDisposable, IDirtyState
    {
        private bool _isDisposed;
        private readonly TimeSpan _interval;
        private Func<Task> _commitHandler;
        private readonly Func<Task> _dirtyHandler;
        private bool _isDirty;
        private bool _suspending;
        private readonly SingleTaskAgent<object> _agent;

        private DirtyHandler(TimeSpan interval, Func<Task> commitHandler, Func<Task> dirtyHandler)
        {
            _interval = interval;
            _commitHandler = commitHandler;
            _dirtyHandler = dirtyHandler;
            _agent = new SingleTaskAgent<object>(OnOrderAsync, OnError);
        }

        private void OnError(Exception ex)
        {
            Log.Warn(ex);
        }

        /// <summary>
        /// Loops rather than committing once: if the commit handler leaves the flag set, another
        /// round of dirty handler, delay and commit follows. The flags are re-read after each await
        /// because SetDirty, ClearDirty or SuspendHandlerAsync may have changed them meanwhile.
        /// </summary>
        private async Task OnOrderAsync(Guid session, object order, CancellationToken cancellationToken)
        {
            // キャンセルされていないか、Dirtyでないか、一時停止していないか
            while (!cancellationToken.IsCancellationRequested && _isDirty && !_suspending)
            {
                try
                {
                    // _dirtyHandlerは遅延前に呼び出す
                    // _commitHandlerは遅延後に呼び出す
                    if (_dirtyHandler != null)
                    {
                        await _dirtyHandler();

                        // キャンセルされていないか、Dirtyでないか、一時停止していないか
                        if (cancellationToken.IsCancellationRequested || !_isDirty || _suspending)
                        {
                            return;
                        }
                    }

                    // A false result from the delay ends this order without committing.
                    if (await SmartTask.Delay(_interval, cancellationToken))
                    {
                        // キャンセルされていないか、Dirtyでないか、一時停止していないか
                        if (cancellationToken.IsCancellationRequested || !_isDirty || _suspending)
                        {
                            return;
                        }
                        await _commitHandler();
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // A throwing handler is logged and the loop continues, so a commit that keeps
                    // failing is retried every interval while the flag stays set.
                    Log.Warn(ex);
                }
            }
        }

        public async Task SuspendHandlerAsync()
        {
            if (_isDisposed)
            {
                return;
            }
            // The flag is raised before cancelling, so a loop resuming from an await sees it and
            // returns, and SetDirty marks the flag without pushing an order.
            _suspending = true;
            _agent.Cancel(); // 直ちにとめる
            try
            {
                await _agent.FlushAsync();
            }
            catch(OperationCanceledException)
            {
                // 握りつぶす
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        public void ResumeHandler()
        {
            if (!_suspending)
            {
                return;
            }
            _suspending = false;

            if (_isDisposed || !_isDirty)
            {
                return;
            }

            // Restarts processing only when changes were marked before or during the suspension.
            _agent.ClearPush(null);
        }
        
        
        public bool IsDirty
        {
            get { return !_isDisposed && _isDirty; }
        }

        public void SetDirty()
        {
            if (_isDisposed)
            {
                return;
            }
            
            _isDirty = true;
            _agent.Cancel();
            if (_suspending)
            {
                return;
            }
            _agent.Push(null); // 無状態queueに入れて、裏で処理させる
        }

        public void ClearDirty()
        {
            if (!_isDirty)
            {
                return;
            }

            _isDirty = false;
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _agent.Cancel();
            _commitHandler = null;
        }

        private static Task ToAsync(Action action)
        {
            action();
            return Task.FromResult(0);
        }

        public static DirtyHandler WithSyncCallback(TimeSpan interval, Action callback)
        {
            // The synchronous callback runs as the commit step on each round, and no dirty handler
            // is set.
            return new DirtyHandler(interval, () => ToAsync(callback), null);
        }

        public static DirtyHandler WithAsyncCallback(TimeSpan interval, Func<Task> commitHandler, Func<Task> dirtyHandler = null)
        {
            return new DirtyHandler(interval, commitHandler, dirtyHandler);
        }
    }
}
