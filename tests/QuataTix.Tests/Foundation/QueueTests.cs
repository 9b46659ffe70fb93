/*
 * Covers the queue types. In the async queues a key holds one place in FIFO order, and enqueueing
 * it again only replaces its tag. A flush task completes once everything ahead of it has been
 * taken. The waitable queues block consumers and keep one FIFO per prepared key, and cancellation
 * or an abort event ends a wait. Pending tasks are awaited through WaitAsync(Wait.Long), so a hang
 * fails the test instead of stalling it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using Xunit;

namespace QuataTix.Tests.Foundation
{
    public class QueueTests
    {
        static readonly CancellationToken None = CancellationToken.None;

        [Fact]
        public async Task KeyedQueueKeepsOrderAndLatestTagPerKey()
        {
            var q = new AsyncKeyedQueue<string, int>();
            await q.EnqueueAsync("a", 1, None);
            await q.EnqueueAsync("b", 2, None);
            // Re-enqueueing "a" through a ticket keeps its place ahead of "b" and replaces tag 1
            // with 3.
            await q.EnqueueAsync(new AsyncKeyedQueueTicket<string, int>("a", 3), None);
            var first = await q.TryDequeueAsync(None);
            var second = await q.TryDequeueAsync(None);
            Assert.Equal(("a", 3, "b", 2), (first.Key, first.Tag, second.Key, second.Tag));

            // On an empty queue the dequeue stays pending until the next enqueue completes it.
            var waiting = q.TryDequeueAsync(None);
            Assert.False(waiting.IsCompleted);
            await q.EnqueueAsync("a", 4, None);
            Assert.Equal("a", (await waiting.WaitAsync(Wait.Long)).Key);
        }

        [Fact]
        public async Task KeyedQueueFlushCompletesOnceEarlierItemsAreTaken()
        {
            var q = new AsyncKeyedQueue<string, int>();
            await q.EnqueueAsync("a", 1, None);
            // The flush sits behind "a" and stays pending until a dequeue reaches its marker.
            var flush = q.FlushAsync(None);
            Assert.False(flush.IsCompleted);
            Assert.Equal("a", (await q.TryDequeueAsync(None)).Key);
            Assert.False(flush.IsCompleted);
            var next = q.TryDequeueAsync(None); // consumes the marker, then waits for a real key
            await flush.WaitAsync(Wait.Long);
            // The marker is never handed out as an item, so this dequeue still waits.
            Assert.False(next.IsCompleted);
        }

        [Fact]
        public async Task QueueWaitsEndOnCancellation()
        {
            var cts = new CancellationTokenSource();
            // Each wait sits on its own empty queue under the same token, and cancelling ends all
            // three with an OperationCanceledException.
            var dequeue = new AsyncKeyedQueue<string, int>().TryDequeueAsync(cts.Token);
            var flush = new AsyncKeyedQueue<string, int>().FlushAsync(cts.Token);
            var plain = new AsyncQueue<string, int>().TryDequeueAsync(cts.Token);
            cts.Cancel();
            await Assert.ThrowsAnyAsync<System.OperationCanceledException>(() => dequeue.WaitAsync(Wait.Long));
            await Assert.ThrowsAnyAsync<System.OperationCanceledException>(() => flush.WaitAsync(Wait.Long));
            await Assert.ThrowsAnyAsync<System.OperationCanceledException>(() => plain.WaitAsync(Wait.Long));
        }

        [Fact]
        public async Task AsyncQueueKeepsOrderAndLatestTagPerKey()
        {
            var q = new AsyncQueue<int, string>();
            await q.EnqueueAsync(1, "x", None);
            await q.EnqueueAsync(2, "y", None);
            // AsyncQueue keeps the same rule: key 1 keeps its place ahead of 2 and takes the new
            // tag "z".
            await q.EnqueueAsync(new AsyncQueueTicket<int, string>(1, "z"), None);
            var first = await q.TryDequeueAsync(None);
            var second = await q.TryDequeueAsync(None);
            Assert.Equal((1, "z", 2, "y"), (first.Key, first.Tag, second.Key, second.Tag));
            var waiting = q.TryDequeueAsync(None);
            Assert.False(waiting.IsCompleted);
            await q.EnqueueAsync(3, "w", None);
            Assert.Equal(3, (await waiting.WaitAsync(Wait.Long)).Key);
        }

        [Fact]
        public void KeyedWaitableQueueKeepsOneFifoPerKey()
        {
            using var q = new KeyedWaitableQueue<string, string>();
            // Keys must be prepared before use, and each key has its own FIFO.
            q.Prepare("share");
            q.Prepare("submit");
            Assert.True(q.IsPrepared("share"));
            Assert.False(q.IsPrepared("other"));
            q.Enqueue("share", "s1");
            q.Enqueue("submit", "u1");
            q.Enqueue("share", "s2");
            Assert.Equal(2, q.GetCount("share"));
            // Snapshot and Peek leave the items in place, as the dequeues that follow still return
            // s1 first.
            Assert.Equal(new List<string> { "s1", "s2" }, q.Snapshot("share"));
            Assert.Equal("s1", q.Peek("share", None));
            Assert.Equal("s1", q.Dequeue("share", None));
            Assert.Equal("s2", q.Dequeue("share", None));
            Assert.Equal("u1", q.Dequeue("submit", None));
            Assert.Equal(0, q.GetCount("share"));
        }

        [Fact]
        public void KeyedWaitableQueueRejectsUnpreparedOrRepreparedKeys()
        {
            using var q = new KeyedWaitableQueue<string, string>();
            q.Prepare("p");
            // Preparing a key twice throws ArgumentException. Every operation on an unprepared key
            // throws KeyNotFoundException.
            Assert.Throws<System.ArgumentException>(() => q.Prepare("p"));
            Assert.Throws<KeyNotFoundException>(() => q.Enqueue("x", "i"));
            Assert.Throws<KeyNotFoundException>(() => q.Dequeue("x", None));
            Assert.Throws<KeyNotFoundException>(() => q.Peek("x", None));
            Assert.Throws<KeyNotFoundException>(() => q.GetCount("x"));
            Assert.Throws<KeyNotFoundException>(() => q.Snapshot("x"));
        }

        [Fact]
        public void WaitableQueueWaitEndsByCancelOrAbort()
        {
            using var q = new WaitableQueue<string>();
            // On an empty queue an already-cancelled token throws at once.
            Assert.Throws<System.OperationCanceledException>(() => q.Dequeue(new CancellationToken(true)));
            using var abort = new ManualResetEvent(true);
            // When the abort event is already set, Dequeue and Peek return null instead of
            // waiting.
            Assert.Null(q.Dequeue(abort, None));
            Assert.Null(q.Peek(abort, None));
        }

        [Fact]
        public async Task WaitableQueueOneItemWakesOneOfTwoBlockedConsumers()
        {
            using var q = new WaitableQueue<string>();
            var first = Task.Run(() => q.Dequeue(None));
            var second = Task.Run(() => q.Dequeue(None));
            await Task.Delay(100); // both consumers block on the event
            q.Enqueue("a");
            await Task.Delay(100);
            q.Enqueue("b");
            var items = await Task.WhenAll(first, second).WaitAsync(Wait.Long);
            // Each item wakes exactly one consumer. Which consumer gets which item is not fixed,
            // so the results are sorted before the check.
            Assert.Equal(new[] { "a", "b" }, items.OrderBy(item => item));
        }
    }
}
