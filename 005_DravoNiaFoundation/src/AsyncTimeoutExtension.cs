/*
 * Wraps each of the four WinRT async shapes in a new one that gives up after
 * timeoutContext.TimeoutMilliseconds. Each method links the caller's token with the context's
 * AbortToken, races the converted task against a TimeoutTaskSource, and, if the timer wins, calls
 * timeoutContext.Abort() and then waits for the task to end. A task that still completes keeps its
 * outcome, while a cancellation after the timeout becomes TimeoutException. The four bodies differ
 * only in forwarding progress and returning a result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using System.Runtime.InteropServices.WindowsRuntime;

namespace DravoNia.Foundation
{
    public static class AsyncTimeoutExtension
    {
        public static IAsyncAction SetTimeout(this IAsyncAction action, ITimeoutContext timeoutContext)
        {
            return AsyncInfo.Run(async cancellationToken =>
            {
                // The linked source lets either cancellation of the returned async object or the
                // context's AbortToken cancel the wrapped action.
                using (var ctSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutContext.AbortToken))
                {
                    var task = action.AsTask(ctSource.Token);
                    // The timer source is disposed when either branch leaves this block.
                    using (var timeoutTask = new TimeoutTaskSource(timeoutContext.TimeoutMilliseconds))
                    {
                        // WhenAny yields whichever task finished first without throwing, so a
                        // reference comparison tells whether the action won; awaiting it then
                        // rethrows its own fault or cancellation unchanged.
                        if (task == await Task.WhenAny(task, timeoutTask.Task))
                        {
                            await task;
                            return;
                        }
                        // Abort comes before the second await so the still-running action can
                        // stop, and the wrapper waits rather than report a timeout while the
                        // action may still be running.
                        timeoutContext.Abort();
                        try
                        {
                            // If the action finishes despite the abort, that success stands
                            // instead of a timeout.
                            await task;
                            return;
                        }
                        catch (OperationCanceledException) { }
                        // Any OperationCanceledException after the timeout reaches here, whichever
                        // token caused it; other faults from the task propagate as they are.
                        throw new TimeoutException();
                    }
                }
            });
        }

        /// <summary>
        /// Same race as the plain action version, with progress from the wrapped action passed
        /// through AsTask to the returned action's progress reporter.
        /// </summary>
        public static IAsyncActionWithProgress<T> SetTimeout<T>(this IAsyncActionWithProgress<T> action, ITimeoutContext timeoutContext)
        {
            return AsyncInfo.Run<T>(async (cancellationToken, progress) =>
            {
                using (var ctSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutContext.AbortToken))
                {
                    var task = action.AsTask(ctSource.Token, progress);
                    using (var timeoutTask = new TimeoutTaskSource(timeoutContext.TimeoutMilliseconds))
                    {
                        if (task == await Task.WhenAny(task, timeoutTask.Task))
                        {
                            await task;
                            return;
                        }
                        timeoutContext.Abort();
                        try
                        {
                            await task;
                            return;
                        }
                        catch (OperationCanceledException) { }
                        throw new TimeoutException();
                    }
                }
            });
        }

        public static IAsyncOperation<T> SetTimeout<T>(this IAsyncOperation<T> operation, ITimeoutContext timeoutContext)
        {
            return AsyncInfo.Run<T>(async cancellationToken =>
            {
                using (var ctSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutContext.AbortToken))
                {
                    var task = operation.AsTask(ctSource.Token);
                    using (var timeoutTask = new TimeoutTaskSource(timeoutContext.TimeoutMilliseconds))
                    {
                        if (task == await Task.WhenAny(task, timeoutTask.Task))
                        {
                            // On this path the operation's result is returned, or its fault
                            // rethrown, exactly as if no timeout were involved.
                            return await task;
                        }
                        timeoutContext.Abort();
                        try
                        {
                            // A result produced after the abort is still returned to the caller.
                            return await task;
                        }
                        catch (OperationCanceledException) { }
                        throw new TimeoutException();
                    }
                }
            });
        }

        /// <summary>
        /// Combines both variants: progress is forwarded and the operation's result is returned
        /// from either await.
        /// </summary>
        public static IAsyncOperationWithProgress<TResult, TProgress> SetTimeout<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> operation, ITimeoutContext timeoutContext)
        {
            return AsyncInfo.Run<TResult, TProgress>(async (cancellationToken, progress) =>
            {
                using (var ctSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutContext.AbortToken))
                {
                    var task = operation.AsTask(ctSource.Token, progress);
                    using (var timeoutTask = new TimeoutTaskSource(timeoutContext.TimeoutMilliseconds))
                    {
                        if (task == await Task.WhenAny(task, timeoutTask.Task))
                        {
                            return await task;
                        }
                        timeoutContext.Abort();
                        try
                        {
                            return await task;
                        }
                        catch (OperationCanceledException) { }
                        throw new TimeoutException();
                    }
                }
            });
        }
    }
}
