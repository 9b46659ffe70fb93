/*
 * Tests AsTaskDravoNia, which adapts a WinRT IAsyncOperationWithProgress to a Task, using a
 * ManualOperation that the test drives by hand. The test invokes the Progress and Completed
 * handlers that the adapter assigns, then awaits the task. Three paths are covered: progress
 * followed by a result, an error, and cancellation through the token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Launcher;
using QuataTix.Tests.Foundation;
using Windows.Foundation;
using Xunit;

namespace QuataTix.Tests.Launcher
{
    /// <summary>
    /// The install job awaits PackageManager.AddPackageAsync through AsTaskDravoNia; these tests
    /// drive it with an operation that the test completes by hand.
    /// </summary>
    public class AsyncOpExtensionsTests
    {
        /// <summary>
        /// Progress and Completed are assigned by the adapter. Finish calls Completed
        /// synchronously, so Finish and Fail work only after AsTaskDravoNia has set the handler.
        /// </summary>
        private class ManualOperation : IAsyncOperationWithProgress<string, uint>
        {
            public AsyncOperationProgressHandler<string, uint> Progress { get; set; }
            public AsyncOperationWithProgressCompletedHandler<string, uint> Completed { get; set; }
            public AsyncStatus Status { get; private set; } = AsyncStatus.Started;
            public Exception ErrorCode { get; private set; }
            public uint Id => 1;
            public string Result;
            public bool CancelCalled;

            public string GetResults() => Result;
            public void Cancel() => CancelCalled = true;
            public void Close() { }

            public void Finish(AsyncStatus status)
            {
                // Status is set before Completed fires so that the adapter's handler sees the
                // final status.
                Status = status;
                Completed(this, status);
            }

            public void Fail(Exception error)
            {
                ErrorCode = error;
                Finish(AsyncStatus.Error);
            }
        }

        [Fact]
        public async Task ForwardsProgressAndResult()
        {
            var operation = new ManualOperation { Result = "done" };
            var progress = new Sink<uint>();
            Task<string> task = operation.AsTaskDravoNia(CancellationToken.None, progress);

            // This invokes the progress handler the way the platform would; the value 42 must be
            // in the Sink once the task has completed.
            operation.Progress(operation, 42);
            operation.Finish(AsyncStatus.Completed);

            Assert.Equal("done", await task);
            Assert.Equal(new[] { 42u }, progress.Items);
        }

        [Fact]
        public async Task ErrorOfTheOperationIsThrown()
        {
            var operation = new ManualOperation();
            Task<string> task = operation.AsTaskDravoNia(CancellationToken.None, new Sink<uint>());

            // Fail stores the exception in ErrorCode and finishes with Error. The awaited task
            // must rethrow an exception of that type with the same message.
            operation.Fail(new InvalidOperationException("deployment failed"));

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => task);
            Assert.Equal("deployment failed", error.Message);
        }

        [Fact]
        public async Task CancellingTheTokenCancelsTheOperation()
        {
            var operation = new ManualOperation();
            var cancellation = new CancellationTokenSource();
            Task<string> task = operation.AsTaskDravoNia(cancellation.Token, new Sink<uint>());

            // Cancelling the token must call Cancel on the operation synchronously. The operation
            // then reports Canceled, which the task surfaces as TaskCanceledException.
            cancellation.Cancel();
            Assert.True(operation.CancelCalled);
            operation.Finish(AsyncStatus.Canceled);

            await Assert.ThrowsAsync<TaskCanceledException>(() => task);
        }
    }
}
