/*
 * Tests DXThumbnailTaskQueue: registered tasks all run, with no more at once than the limit given
 * to the constructor. An exception thrown by a task reaches ExceptionOccurred, and cancelling the
 * handle that Register returns cancels the task's token without a report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI.DX;
using QuataTix.Tests.Foundation;
using Xunit;

namespace QuataTix.Tests.DX
{
    public class DXThumbnailTaskQueueTests
    {
        [Fact]
        public async Task RunsEveryTaskWithAtMostTheGivenNumberAtOnceAndReportsFailures()
        {
            var queue = new DXThumbnailTaskQueue(2);
            var failures = new List<Exception>();
            queue.ExceptionOccurred += (sender, e) => failures.Add(e.Exception);
            // Every task waits on this gate until all four are registered, so the concurrency peak
            // reaches the limit: maxRunning is expected to be exactly 2.
            var gate = new TaskCompletionSource<bool>();
            var running = 0;
            var maxRunning = 0;
            var done = new List<Guid>();
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            foreach (var id in ids)
            {
                queue.Register(async (taskId, host, cancellationToken) =>
                {
                    Assert.NotNull(host);
                    // Tasks may run on different threads, so the counters and the done list change
                    // only under the lock.
                    lock (done) { maxRunning = Math.Max(maxRunning, ++running); }
                    await gate.Task;
                    lock (done) { running--; done.Add(taskId); }
                    // The second task throws after adding itself to done, so it still counts as
                    // run and gives the single expected failure.
                    if (taskId == ids[1]) throw new InvalidOperationException();
                }, id);
            }

            gate.SetResult(true);
            await Wait.Until(() => done.Count >= ids.Length && failures.Count > 0);

            Assert.Equal(ids.OrderBy(id => id), done.OrderBy(id => id));
            Assert.Equal(2, maxRunning);
            Assert.IsType<InvalidOperationException>(Assert.Single(failures));
        }

        [Fact]
        public async Task ACancelledTicketCancelsItsTokenAndIsNotReported()
        {
            var queue = new DXThumbnailTaskQueue(1);
            var failures = 0;
            queue.ExceptionOccurred += (sender, e) => failures++;
            var started = new TaskCompletionSource<bool>();
            var finished = new TaskCompletionSource<bool>();
            var handle = queue.Register(async (id, host, cancellationToken) =>
            {
                started.SetResult(true);
                try { await Task.Delay(Timeout.Infinite, cancellationToken); }
                finally { finished.SetResult(true); }
            }, Guid.NewGuid());

            await started.Task;
            handle.Cancel();
            await finished.Task;
            // A short pause lets a report arrive, if the queue were to raise one, before zero
            // failures is checked.
            await Task.Delay(20);

            Assert.Equal(0, failures);
        }
    }
}
