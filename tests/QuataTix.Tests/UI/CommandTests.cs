/*
 * Tests that commands from SafeCommandFactory and UnsafeCommandFactory share one ProcessState, so
 * only one execution runs at a time, and that the state is released again after success or
 * failure. Failures from safe commands go to an exception handling service, while unsafe commands
 * rethrow them wrapped. Every test builds its commands on the same two fields, and xUnit creates a
 * new class instance for each test, so no state carries over between tests. RecordingService keeps
 * the exceptions it receives so the tests can assert on them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using Xunit;

namespace QuataTix.Tests.UI
{
    public class CommandTests
    {
        /// <summary>
        /// Collects whatever the safe commands pass on to the exception handling service.
        /// </summary>
        private readonly RecordingService _service = new RecordingService();
        /// <summary>
        /// Every command in a test is built on this one instance, which is what ties their
        /// executions together.
        /// </summary>
        private readonly ProcessState _processState = new ProcessState();

        [Fact]
        public async Task SharedProcessStateRunsOneExecutionAtATime()
        {
            var factory = new SafeCommandFactory(_service);
            // Keeps the async handler unfinished, so the process state stays busy until SetResult
            // is called.
            var pending = new TaskCompletionSource<bool>();
            var asyncRuns = 0;
            var syncRuns = 0;
            var asyncCommand = factory.FromAsyncHandler(_processState, () => { asyncRuns++; return pending.Task; });
            var syncCommand = factory.FromSyncHandler(_processState, () => syncRuns++);

            // Not awaited, so the handler is left waiting on pending and still holds the process
            // state.
            var first = asyncCommand.ExecuteAsync();
            // This call is made while the state is busy, and the test expects it to finish without
            // running the handler, so asyncRuns stays 1.
            await asyncCommand.ExecuteAsync();
            // The sync command shares the busy state, so it is skipped as well.
            syncCommand.Execute();
            Assert.Equal(1, asyncRuns);
            Assert.Equal(0, syncRuns);
            Assert.True(_processState.IsProcessing);

            pending.SetResult(true);
            await first;
            // pending has completed and first has been awaited, so the state is free and this
            // handler runs.
            syncCommand.Execute();
            Assert.Equal(1, syncRuns);
            Assert.False(_processState.IsProcessing);
        }

        [Fact]
        public async Task FailureGoesToHandlingServiceAndReleasesProcessState()
        {
            var factory = new SafeCommandFactory(_service);
            var error = new InvalidOperationException();
            // Task.Yield moves the throw after the first await, so the failure surfaces through
            // the returned task rather than synchronously.
            var command = factory.FromAsyncHandler(_processState, async () => { await Task.Yield(); throw error; });

            // The test expects this await not to throw, because the exception goes to the service
            // instead.
            await command.ExecuteAsync();

            Assert.Same(error, Assert.Single(_service.Handled));
            Assert.False(_processState.IsProcessing);
        }

        [Fact]
        public void TypedCommandTakesItsParameterThroughICommandAndHandsOnFailure()
        {
            var factory = new SafeCommandFactory(_service);
            var received = new List<string>();
            // The predicate rejects null, and the typed handler is driven through the object-based
            // ICommand methods.
            ICommand command = factory.FromSyncHandler<string>(_processState, value =>
            {
                received.Add(value);
                if (value == "bad") throw new ArgumentException(value);
            }, value => value != null);

            Assert.False(command.CanExecute(null));
            command.Execute("good");
            // The handler throws on "bad", yet Execute returns normally and the exception reaches
            // the service.
            command.Execute("bad");

            Assert.Equal(new[] { "good", "bad" }, received);
            Assert.IsType<ArgumentException>(Assert.Single(_service.Handled));
            Assert.False(_processState.IsProcessing);
        }

        [Fact]
        public void ValueTypeCommandCannotExecuteBeforeItsParameterIsBound()
        {
            // No predicate is given, yet null can't bind to an int, so the test expects CanExecute
            // to be false.
            ICommand command = new SafeCommandFactory(_service).FromSyncHandler<int>(_processState, value => { });
            Assert.False(command.CanExecute(null));
        }

        [Fact]
        public async Task CanExecuteFollowsProcessState()
        {
            var factory = new SafeCommandFactory(_service);
            var pending = new TaskCompletionSource<bool>();
            var running = factory.FromAsyncHandler(_processState, () => pending.Task);
            // The predicate reads the same process state that the running command holds.
            var guarded = factory.FromSyncHandler(_processState, () => { }, () => !_processState.IsProcessing);
            var changes = 0;
            guarded.CanExecuteChanged += (sender, args) => changes++;

            Assert.True(guarded.CanExecute());
            var run = running.ExecuteAsync();
            Assert.False(guarded.CanExecute(null));
            pending.SetResult(true);
            await run;
            // changes ends at 1, so starting and finishing the other command never raised this
            // command's event; only this explicit call did.
            guarded.RaiseCanExecuteChanged();

            Assert.True(guarded.CanExecute());
            Assert.Equal(1, changes);
        }

        [Fact]
        public void UnsafeCommandRethrowsWrappedAndReleasesProcessState()
        {
            var error = new InvalidOperationException();
            var command = UnsafeCommandFactory.FromSyncHandler(_processState, () => throw error);

            // The original exception is expected as InnerException of an UnhandledException.
            var thrown = Assert.Throws<UnhandledException>(() => command.Execute());

            Assert.Same(error, thrown.InnerException);
            Assert.False(_processState.IsProcessing);
        }
    }

    // Records each exception handed to it, as a command's exception handling service.
    sealed class RecordingService : IExceptionHandlingService
    {
        public readonly List<Exception> Handled = new List<Exception>();
        /// <summary>
        /// Returns true for every exception, from both the sync and the async path.
        /// </summary>
        public bool HandleException(Exception exception) { Handled.Add(exception); return true; }
        public Task<bool> HandleExceptionAsync(Exception exception) { Handled.Add(exception); return Task.FromResult(true); }
    }
}
