/*
 * Runs code on the dispatcher of the application's main view, directly when the caller is already
 * on that thread and queued at normal priority otherwise. In design mode every entry point returns
 * without running anything. The RunAsync overloads let the caller await completion, while Post
 * queues fire-and-forget work. Schedule adds a handle that can drop the work before it runs.
 */
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.UI.Core;

namespace DravoNia.Foundation
{
    public static class UIThreadDispatcher
    {
        private static CoreDispatcher Dispatcher
        {
            get { return Windows.ApplicationModel.Core.CoreApplication.MainView.CoreWindow.Dispatcher; }
        }

        public static bool HasThreadAccess
        {
            get { return Dispatcher.HasThreadAccess; }
        }

        public static async Task RunAsync
        (
            Func<Task> func
        )
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            // When already on the UI thread, func runs inline rather than being queued behind
            // pending work.
            if (Dispatcher.HasThreadAccess)
            {
                await func();
            }
            else
            {
                // Dispatcher.RunAsync takes a void-returning handler, so it finishes at the
                // lambda's first await; this source carries the real completion, cancellation or
                // exception of func back to the caller.
                var tcs = new TaskCompletionSource<object>();
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
                {
                    try
                    {
                        await func();
                        tcs.TrySetResult(null);
                    }
                    catch (OperationCanceledException)
                    {
                        tcs.TrySetCanceled();
                    }
                    catch (Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                });
                await tcs.Task;
            }
        }

        public static async Task RunAsync(Action action)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            if (Dispatcher.HasThreadAccess)
            {
                action();
            }
            else
            {
                // Awaiting returns once the dispatcher has run the action.
                await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => action());
            }
        }

        /// <summary>
        /// Because this is async void, the caller can't observe when or whether func finishes.
        /// </summary>
        public static async void Post(Func<Task> func)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () => await func());
        }

        public static async void Post(Action action)
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => action());
        }

        /// <summary>
        /// Queues the action on the UI thread; disposing the result before it runs cancels it.
        /// </summary>
        public static IDisposable Schedule(Action action)
        {
            var scheduled = new ScheduledAction(action);
            Post(scheduled.Run);
            return scheduled;
        }

        private sealed class ScheduledAction : IDisposable
        {
            private Action _action;

            public ScheduledAction(Action action)
            {
                _action = action;
            }

            /// <summary>
            /// Exchange takes and clears the action atomically, so it runs at most once, and not at
            /// all if Dispose has already cleared the field.
            /// </summary>
            public void Run()
            {
                System.Threading.Interlocked.Exchange(ref _action, null)?.Invoke();
            }

            public void Dispose()
            {
                _action = null;
            }
        }
    }
}
