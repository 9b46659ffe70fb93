/*
 * Covers the lifetime helpers and small containers in the foundation library. Disposable
 * collections tear down newest first and only once. Detachable disposes what it holds unless it is
 * detached, and Awaitables.Using disposes its resource after each routine. The file also tests a
 * ring buffer, an insertion-ordered dictionary, a timestamped dirty flag, a change-raising value,
 * a double buffer and colour strings. Most tests log side effects into a list and then compare the
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DravoNia.Foundation;
using Xunit;

namespace QuataTix.Tests.Foundation
{
    public class LifetimeTests
    {
        /// <summary>
        /// Yields before logging its name, so its disposal truly finishes later. The log order then
        /// only holds if the collections await each disposal in turn.
        /// </summary>
        sealed class AsyncResource : DravoNia.Foundation.IAsyncDisposable
        {
            readonly List<string> _log;
            readonly string _name;
            public AsyncResource(List<string> log, string name) { _log = log; _name = name; }
            public async Task DisposeAsync() { await Task.Yield(); _log.Add(_name); }
        }

        [Fact]
        public async Task CollectionsDisposeNewestFirstAndOnlyOnce()
        {
            var log = new List<string>();
            var disposables = new Disposables();
            disposables.Add(new Disposer(() => log.Add("a")));
            disposables.Add(new Disposer(() => log.Add("b")));
            disposables.Dispose();
            // The second Dispose must do nothing, or "b" and "a" would be logged twice.
            disposables.Dispose();
            var asyncDisposables = new AsyncDisposables();
            asyncDisposables.Add(new AsyncResource(log, "c"));
            asyncDisposables.Add(new AsyncResource(log, "d"));
            await asyncDisposables.DisposeAsync();
            await asyncDisposables.DisposeAsync();
            // Each collection disposes newest first, so b comes before a and d before c. Each
            // entry appears once.
            Assert.Equal(new[] { "b", "a", "d", "c" }, log);
        }

        [Fact]
        public void DetachableDisposesUnlessDetached()
        {
            var disposed = 0;
            // Without Detach, disposing the holder disposes its content.
            using (Detachable.Attach(new Disposer(() => disposed++))) { }
            Assert.Equal(1, disposed);
            IDisposable kept;
            using (var holder = Detachable.Attach<IDisposable>(new Disposer(() => disposed++)))
            {
                // The holder is already filled, so attaching a second resource throws.
                Assert.Throws<InvalidOperationException>(() => holder.Attach(new Disposer(() => { })));
                // Detach hands the resource back. The holder's dispose at the end of the using
                // block then leaves it alone, so the count stays 1 until kept.Dispose.
                kept = holder.Detach();
            }
            Assert.Equal(1, disposed);
            kept.Dispose();
            Assert.Equal(2, disposed);
        }

        [Fact]
        public async Task UsingDisposesResourceAfterRoutineEvenWhenItThrows()
        {
            var log = new List<string>();
            // The log shows one disposal per ProcessAsync call. This includes the call whose
            // routine threw, and the call's result is passed through.
            var context = Awaitables.Using(() => new AsyncResource(log, "r"));
            await Assert.ThrowsAsync<FormatException>(() => context.ProcessAsync(r => throw new FormatException()));
            Assert.Equal(5, await context.ProcessAsync(r => Task.FromResult(5)));
            Assert.Equal(new[] { "r", "r" }, log);
            AsyncResource detached = null;
            // The factory may also return a Task of the resource.
            await Awaitables.Using(() => Task.FromResult(new AsyncResource(log, "d")))
                .ProcessWithDetachableAsync(d => { detached = d.Detach(); });
            // The resource was detached inside the routine, so nothing new was logged. Disposing
            // it is now up to the caller.
            Assert.Equal(2, log.Count);
            await detached.DisposeAsync();
            Assert.Equal("d", log.Last());
        }

        [Theory]
        [InlineData(2, "12")]
        [InlineData(4, "1234")]
        [InlineData(6, "3456")]
        [InlineData(9, "6789")]
        public void RingBufferKeepsNewestItemsOldestFirst(int pushes, string expected)
        {
            // Capacity is 4. Once more than four items are pushed the oldest drop out, and index 0
            // is the oldest one kept. For example, 6 pushes keep 3, 4, 5, 6.
            var buffer = new RingBuffer<int>(4);
            for (var i = 1; i <= pushes; i++) buffer.Push(i);
            Assert.Equal(expected, string.Concat(Enumerable.Range(0, buffer.Count).Select(i => buffer[i])));
            // Clear resets the count, so the next push lands at index 0.
            buffer.Clear();
            buffer.Push(7);
            Assert.Equal((1, 7), (buffer.Count, buffer[0]));
        }

        [Fact]
        public void OrderedDictionaryEnumeratesInInsertionOrder()
        {
            var dictionary = new DravoNia.Foundation.OrderedDictionary<string, string>();
            dictionary.Add("z", "first");
            dictionary.Add("a", "second");
            dictionary.Add("m", "third");
            // A duplicate key throws, as with the framework Dictionary.
            Assert.Throws<ArgumentException>(() => dictionary.Add("a", "again"));
            Assert.True(dictionary.Remove("a"));
            Assert.False(dictionary.Remove("a"));
            // Enumeration yields values in insertion order (z then m), not in key order. The
            // removed "a" leaves no gap.
            Assert.Equal(new[] { "first", "third" }, dictionary);
            Assert.Equal("third", dictionary["m"]);
        }

        [Fact]
        public void DirtyStateKeepsTimeOfLastMark()
        {
            var state = new DirtyState();
            var before = DateTime.Now;
            state.SetDirty();
            Assert.True(state.IsDirty);
            var at = state.DirtyAt;
            Assert.True(at >= before);
            state.ClearDirty();
            Assert.False(state.IsDirty);
            // ClearDirty resets the flag but keeps the time of the last SetDirty.
            Assert.Equal(at, state.DirtyAt);
        }

        [Fact]
        public void MutableRaisesOnlyOnRealChange()
        {
            var value = new Mutable<string>("a");
            var raised = 0;
            value.ValueChanged += (s, e) => raised++;
            // Assigning an equal value raises nothing. Only "a" to "b" and "b" to null count as
            // changes, which gives 2.
            value.Value = "a";
            value.Value = "b";
            value.Value = null;
            value.Value = null;
            Assert.Equal(2, raised);
        }

        [Fact]
        public void DoubleBufferFlipSwapsFrontAndBack()
        {
            // Front and Back are plain settable properties; Flip swaps them.
            var buffer = new DoubleBuffer<string> { Front = "f", Back = "b" };
            buffer.Flip();
            Assert.Equal(("b", "f"), (buffer.Front, buffer.Back));
        }

        [Fact]
        public void ColorStringRoundTrips()
        {
            var color = Windows.UI.Color.FromArgb(0x80, 0x01, 0xAB, 0xFF);
            // The format is '#' then alpha, red, green and blue, each as two uppercase hex digits.
            Assert.Equal("#8001ABFF", ColorTranslator.ToColorString(color));
            Assert.Equal(color, ColorTranslator.FromColorString("#8001ABFF"));
        }
    }
}
