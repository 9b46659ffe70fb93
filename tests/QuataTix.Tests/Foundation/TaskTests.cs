/*
 * Exercises the async helpers LoopTask, TryContext, TryContext<T>, TimerJob, SingleTaskAgent,
 * LoadingState and AsyncLoader. Each test builds a helper from lambdas that write to local lists
 * or counters, drives it, and then asserts the order of those records and the final state. Work
 * that runs in the background is awaited through Wait.Until, or bounded with WaitAsync(Wait.Long),
 * so a hang fails the test after ten seconds instead of blocking it. Every test creates its own
 * instances and shares no state with the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using Xunit;

namespace QuataTix.Tests.Foundation
{
    public class TaskTests
    {
        [Fact]
        public async Task LoopTaskRunsEntryAgainAfterEachHandlerUntilCancelled()
        {
            // A loop with no registered entries is expected to return; with
            // CancellationToken.None, returning is the only way it can complete.
            await new LoopTask().RunAsync(CancellationToken.None); // nothing registered: returns
            var loop = new LoopTask();
            var cts = new CancellationTokenSource();
            var log = new List<string>();
            var n = 0;
            // The entry increments n and yields, then the Then continuation logs the same n.
            // Cancelling at n == 2, after "then2" is recorded, lets the test check two full
            // rounds. Only the first four records are compared, which leaves room for anything
            // written after cancellation is requested.
            loop.Register(async ct => { await Task.Yield(); log.Add("run" + ++n); })
                .Then(ct => { log.Add("then" + n); if (n == 2) cts.Cancel(); return Task.CompletedTask; });
            // Cancellation may surface as OperationCanceledException or a subtype, hence
            // ThrowsAnyAsync. WaitAsync turns a loop that ignores the token into a timeout
            // failure.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => loop.RunAsync(cts.Token).WaitAsync(Wait.Long));
            Assert.Equal(new[] { "run1", "then1", "run2", "then2" }, log.Take(4));
        }

        [Fact]
        public async Task LoopTaskFailureEndsLoopAndCancelsOtherEntries()
        {
            var loop = new LoopTask();
            var other = CancellationToken.None;
            loop.Register(ct => { other = ct; return Task.Delay(Timeout.Infinite, ct); });
            loop.Register(async ct => { await Task.Yield(); throw new InvalidOperationException(); });
            // ThrowsAsync demands the exact type, so the entry's exception must reach the caller
            // unwrapped, not as an aggregate or as a cancellation.
            await Assert.ThrowsAsync<InvalidOperationException>(() => loop.RunAsync(CancellationToken.None).WaitAsync(Wait.Long));
            Assert.True(other.IsCancellationRequested);
        }

        [Fact]
        public async Task TryContextSkipsOtherTypesAndRunsFinally()
        {
            var log = new List<string>();
            // Handlers are tried in registration order. The ArgumentException handler is skipped
            // by type, and the InvalidOperationException handler returns true, which ends the
            // search, so "any" never runs; Finally runs after it.
            await new TryContext(() => throw new InvalidOperationException())
                .Catch<ArgumentException>(ex => { log.Add("arg"); return true; })
                .Catch<InvalidOperationException>(ex => { log.Add("op"); return true; })
                .Catch(ex => { log.Add("any"); return true; })
                .Finally(() => log.Add("finally"));
            Assert.Equal(new[] { "op", "finally" }, log);
        }

        [Theory]
        [InlineData(false, typeof(InvalidOperationException))]
        [InlineData(true, typeof(FormatException))]
        public async Task TryContextRethrowsAfterFinallyWhenNotHandled(bool handlerThrows, Type expected)
        {
            var finallyRan = false;
            // Two cases. A handler that returns false leaves the original exception to be
            // rethrown; a handler that throws replaces it with FormatException. Either way, the
            // Finally action must have run by the time the await sees the exception.
            var task = new TryContext(() => throw new InvalidOperationException())
                .Catch<InvalidOperationException>(ex => handlerThrows ? throw new FormatException() : false)
                .Finally(() => finallyRan = true);
            Assert.IsType(expected, await Record.ExceptionAsync(() => task));
            Assert.True(finallyRan);
        }

        [Fact]
        public async Task TryContextWithResultReturnsReliefOfMatchingHandler()
        {
            // The matching handler's CatchResults.Return value becomes the awaited result.
            // TimeoutException passes over the ArgumentException handler and yields "relief".
            var result = await new TryContext<string>(() => throw new TimeoutException())
                .Catch<ArgumentException>(ex => CatchResults.Return("arg"))
                .Catch<TimeoutException>(ex => CatchResults.Return("relief"))
                .Catch(ex => CatchResults.Return("any"))
                .Finally();
            Assert.Equal("relief", result);
            // When the body does not throw, Finally() passes the body's own result through.
            Assert.Equal("ok", await new TryContext<string>(() => Task.FromResult("ok")).Finally());
            // NotHandled from the matching handler rethrows the TimeoutException even though a
            // catch-all follows, so NotHandled ends the search instead of moving on to the next
            // handler.
            await Assert.ThrowsAsync<TimeoutException>(() => new TryContext<string>(() => throw new TimeoutException())
                .Catch<TimeoutException>(ex => CatchResults.NotHandled<string>())
                .Catch(ex => CatchResults.Return("any")).Finally());
            // A null CatchResult from a handler surfaces as NullReferenceException rather than
            // counting as not handled.
            await Assert.ThrowsAsync<NullReferenceException>(() => new TryContext<string>(() => throw new TimeoutException())
                .Catch(ex => (CatchResult<string>)null).Finally());
        }

        [Fact]
        public async Task TryContextWithResultDisposesResultWhenFinallyFails()
        {
            var disposed = false;
            // The body returns a disposable that sets a flag. When the Finally action throws, the
            // context is expected to dispose that result, which it can no longer hand out, and to
            // pass the FormatException to the caller.
            var context = new TryContext<IDisposable>(() => Task.FromResult<IDisposable>(new Disposer(() => disposed = true)));
            await Assert.ThrowsAsync<FormatException>(() => context.Finally(() => throw new FormatException()));
            Assert.True(disposed);
        }

        [Fact]
        public async Task TimerJobRepeatsThroughFailuresUntilStopped()
        {
            var calls = 0;
            // Only the first call throws. With a 1 ms interval, reaching three calls shows that a
            // failed run does not stop the timer.
            var job = new TimerJob(ct => ++calls == 1 ? throw new InvalidOperationException() : Task.CompletedTask, TimeSpan.FromMilliseconds(1));
            await job.StartAsync();
            // calls is written on the timer's thread, hence Volatile.Read.
            await Wait.Until(() => Volatile.Read(ref calls) >= 3);
            await job.StopAsync().WaitAsync(Wait.Long);
            // The count taken right after StopAsync completes must be unchanged 50 ms later, so no
            // call runs after the stop.
            var stopped = Volatile.Read(ref calls);
            await Task.Delay(50);
            Assert.Equal(stopped, Volatile.Read(ref calls));
            // A second StopAsync on a job that is already stopped must complete without throwing.
            await job.StopAsync();
        }

        [Fact]
        public async Task TimerJobGoesOnAfterACancellationOfTheProcessOwn()
        {
            var calls = 0;
            // The work throws OperationCanceledException while the job's own token is not
            // cancelled. That counts as one failed run, and the timer keeps going.
            var job = new TimerJob(ct => ++calls == 1 ? throw new OperationCanceledException() : Task.CompletedTask, TimeSpan.FromMilliseconds(1));
            await job.StartAsync();
            await Wait.Until(() => Volatile.Read(ref calls) >= 2);
            await job.StopAsync().WaitAsync(Wait.Long);
        }

        [Fact]
        public async Task AgentRunsOrdersInTurnAndReportsFailures()
        {
            var done = new List<int>();
            var errors = new List<Exception>();
            // The worker throws for order 2 only. Recording 1 and then 3, with exactly one
            // reported error, shows that orders run in push order and that a failure does not stop
            // later orders. Both lists are locked because the worker and the error callback run
            // off the test thread.
            var agent = new SingleTaskAgent<int>(async (session, order, ct) =>
            {
                await Task.Yield();
                if (order == 2) throw new InvalidOperationException();
                lock (done) done.Add(order);
            }, ex => { lock (errors) errors.Add(ex); });
            agent.Push(1);
            agent.Push(2);
            agent.Push(3);
            await agent.FlushAsync().WaitAsync(Wait.Long);
            Assert.Equal(new[] { 1, 3 }, done);
            Assert.IsType<InvalidOperationException>(Assert.Single(errors));
        }

        [Fact]
        public async Task AgentCancelDropsPendingAndStopsRunningOrder()
        {
            var started = new List<int>();
            var cancelled = false;
            // Each order is recorded when it starts and then waits on ct indefinitely, so it can
            // end only through cancellation. The error callback is null here.
            var agent = new SingleTaskAgent<int>(async (session, order, ct) =>
            {
                lock (started) started.Add(order);
                try { await Task.Delay(Timeout.Infinite, ct); }
                catch (OperationCanceledException) { cancelled = true; throw; }
            }, null);
            var session = agent.Session;
            agent.Push(1);
            agent.Push(2);
            agent.Cancel();
            await agent.FlushAsync().WaitAsync(Wait.Long);
            Assert.Equal(new[] { 1 }, started);
            Assert.True(cancelled);
            Assert.NotEqual(session, agent.Session);
        }

        [Fact]
        public void LoadingStateSetsErrorBeforeStep()
        {
            // The delegate turns the exception into LoadError; here "x" becomes "failed: x".
            var state = new LoadingState(ex => "failed: " + ex.Message);
            var changed = new List<string>();
            state.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            state.NotifyFailed(new Exception("x"));
            // NotifyFailed raises LoadError first, then LoadingStep and the four Is* flags, so a
            // handler of any step notification can already read the error.
            Assert.Equal(new[] { "LoadError", "LoadingStep", "IsUnloaded", "IsLoading", "IsLoaded", "IsFailed" }, changed);
            Assert.Equal("failed: x", state.LoadError);
            changed.Clear();
            state.NotifyLoading();
            // The repeated NotifyLoading adds no notifications: the six names appear once, and
            // LoadError is cleared to null.
            state.NotifyLoading();
            Assert.Equal(new[] { "LoadError", "LoadingStep", "IsUnloaded", "IsLoading", "IsLoaded", "IsFailed" }, changed);
            Assert.True(state.IsLoading && state.LoadError == null);
        }

        // Run without a synchronization context so completing a load resumes the loader inline.
        [Fact]
        public Task LoaderReportsOutcomeOfCurrentSessionOnly() => Task.Run(async () =>
        {
            var state = new LoadingState();
            var errors = new List<Exception>();
            var unloads = 0;
            TaskCompletionSource<bool> pending = null;
            // Each Load call creates a fresh TaskCompletionSource and stores it in pending, so the
            // test completes the latest load by hand. unloads counts unload callbacks, and errors
            // collects reported failures.
            var loader = new AsyncLoader(ct => (pending = new TaskCompletionSource<bool>()).Task, () => unloads++, errors.Add, state);
            Assert.True(state.IsUnloaded);
            loader.Load();
            Assert.True(state.IsLoading);
            pending.SetResult(true);
            await Wait.Until(() => state.IsLoaded);

            // Unloading while a load is pending makes that load stale. Its later failure must not
            // reach errors or move the state away from unloaded, and the unload callback runs
            // exactly once.
            loader.Load();
            loader.Unload();
            pending.SetException(new InvalidOperationException());
            Assert.True(state.IsUnloaded);
            Assert.Empty(errors);
            Assert.Equal(1, unloads);

            // A failure in the current session sets the state to failed, with the exception's own
            // message as LoadError because no formatter was passed. The same exception object is
            // reported exactly once.
            loader.Load();
            var failure = new InvalidOperationException("boom");
            pending.SetException(failure);
            await Wait.Until(() => state.IsFailed);
            Assert.Equal("boom", state.LoadError);
            Assert.Same(failure, Assert.Single(errors));
        });

        [Fact]
        public async Task LoaderReportsACancellationOfTheLoadOwnAsFailure()
        {
            var state = new LoadingState();
            var errors = new List<Exception>();
            var loader = new AsyncLoader(ct => Task.FromCanceled(new CancellationToken(true)), null, errors.Add, state); // an inner timeout, not the session
            loader.Load();
            await Wait.Until(() => state.IsFailed);
            // A cancelled load task, with the session itself still active, is reported as a
            // failure carrying the OperationCanceledException.
            Assert.IsAssignableFrom<OperationCanceledException>(Assert.Single(errors));
        }
    }
}
