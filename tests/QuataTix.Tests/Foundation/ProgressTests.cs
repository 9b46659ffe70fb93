/*
 * Tests the progress plumbing. Keyed contexts hand out tokens or distributers, and a report
 * through one reaches every sink registered under the same key. TransferProgress merges several
 * transfers into one running total, and two amount types apply their own percentage rules.
 * ProcessState counts nested busy sections; ProgressProcessState and LinkedProcessState combine
 * several such states.
 */
using System;
using System.Collections.Generic;
using DravoNia.Foundation;
using Xunit;

namespace QuataTix.Tests.Foundation
{
    public class ProgressTests
    {
        [Fact]
        public void SemaphoreContextDistributesReportsPerKey()
        {
            // All tokens of one key share a semaphore while any of them is live, and another key
            // gets its own.
            var context = new ProgressSemaphoreContext<Guid, int>(1, 1);
            Guid key = Guid.NewGuid(), other = Guid.NewGuid();
            Sink<int> a = new Sink<int>(), b = new Sink<int>(), c = new Sink<int>();
            var ta = context.GetToken(key, a);
            // The selector applies only to this sink, so b receives ten times each report.
            var tb = context.GetToken(key, b, v => v * 10);
            var tc = context.GetToken(other, c);
            Assert.Same(ta.Semaphore, tb.Semaphore);
            Assert.NotSame(ta.Semaphore, tc.Semaphore);
            // The report reaches a as 5 and b as 50, and never c, which sits under another key.
            ta.Progress.Report(5);
            // Disposing ta unregisters a. The second call does nothing, so the 6 that follows
            // reaches only b, as 60.
            ta.Dispose();
            ta.Dispose();
            tb.Progress.Report(6);
            Assert.Equal(new[] { 5 }, a.Items);
            Assert.Equal(new[] { 50, 60 }, b.Items);
            Assert.Empty(c.Items);
            var old = tb.Semaphore;
            tb.Dispose();
            // With the key's last token gone, a new semaphore is made. b left with tb, so the 7
            // reaches only a.
            using var fresh = context.GetToken(key, a);
            Assert.NotSame(old, fresh.Semaphore);
            fresh.Progress.Report(7);
            Assert.Equal(new[] { 50, 60 }, b.Items);
        }

        [Fact]
        public void ContextDistributesReportsPerKey()
        {
            var context = new ProgressContext<string, int>();
            Sink<int> a = new Sink<int>(), b = new Sink<int>(), c = new Sink<int>();
            // The distributer itself is the progress object. db.Report(1) reaches a as 1 and b as
            // -1, and after db is disposed, 2 reaches only a.
            var da = context.GetDistributer("k", a);
            var db = context.GetDistributer("k", b, v => -v);
            using var dc = context.GetDistributer("j", c);
            db.Report(1);
            db.Dispose();
            db.Dispose();
            da.Report(2);
            Assert.Equal(new[] { 1, 2 }, a.Items);
            Assert.Equal(new[] { -1 }, b.Items);
            Assert.Empty(c.Items);
        }

        [Fact]
        public void TransferProgressSumsLatestReportPerTransfer()
        {
            var sink = new Sink<AmountOfDataTransferred>();
            var merged = new TransferProgress(sink);
            Guid x = Guid.NewGuid(), y = Guid.NewGuid();
            // The latest report per transfer id is kept and the sum forwarded. After x at 40 of
            // 100 and y at 10 of 50 the totals are 150 and 50. The merged reports share one id of
            // their own.
            merged.Report(new AmountOfDataTransferred(x, 100, 10));
            merged.Report(new AmountOfDataTransferred(y, 50, 10));
            merged.Report(new AmountOfDataTransferred(x, 100, 40));
            var last = sink.Items[2];
            Assert.Equal((150ul, 50ul), (last.TotalBytes, last.TransferredBytes));
            Assert.Equal(sink.Items[0].TransactionId, last.TransactionId);
            Assert.NotEqual(x, last.TransactionId);
        }

        /// <summary>
        /// Capped at 100, and a zero total gives 0.
        /// </summary>
        [Theory]
        [InlineData(0ul, 0ul, 0.0)]
        [InlineData(2048ul, 512ul, 25.0)]
        [InlineData(100ul, 150ul, 100.0)]
        public void TransferredPercentageIsClamped(ulong total, ulong transferred, double expected)
        {
            Assert.Equal(expected, new AmountOfDataTransferred(Guid.NewGuid(), total, transferred).Percentage);
        }

        /// <summary>
        /// A zero total counts as complete only when nothing proceeded. Nothing caps the result, so
        /// 150 of 100 gives 150.
        /// </summary>
        [Theory]
        [InlineData(0ul, 0ul, 100.0)]
        [InlineData(0ul, 5ul, 0.0)]
        [InlineData(200ul, 50ul, 25.0)]
        [InlineData(100ul, 150ul, 150.0)]
        public void AmountPercentage(ulong total, ulong proceeded, double expected)
        {
            Assert.Equal(expected, new AmountOfData(Guid.Empty, total, proceeded).Percentage);
        }

        /// <summary>
        /// Nested sections are counted, and IsProcessing stays true until the count is back to
        /// zero. The log shows no events from the inner begin and end. The first begin, the closing
        /// dispose, the extra dispose and the new begin each raise one.
        /// </summary>
        [Fact]
        public void ProcessStateStaysBusyUntilEveryNestedSectionEnds()
        {
            var state = new ProcessState();
            var changes = new List<bool>();
            state.PropertyChanged += (s, e) => changes.Add(state.IsProcessing);
            var outer = state.BeginProcessing();
            var inner = state.BeginProcessing();
            inner.Dispose();
            Assert.True(state.IsProcessing);
            outer.Dispose();
            outer.Dispose(); // an extra end clamps at zero
            Assert.False(state.IsProcessing);
            state.BeginProcessing();
            Assert.True(state.IsProcessing);
            Assert.Equal(new[] { true, false, false, true }, changes);
        }

        [Fact]
        public void CombinedStatesBeginTogether()
        {
            ProcessState main = new ProcessState(), spinner = new ProcessState();
            var progress = new ProgressProcessState(main, spinner);
            // BeginProcessing begins both states together, and disposing the section ends both.
            var section = progress.BeginProcessing();
            Assert.True(main.IsProcessing && spinner.IsProcessing && progress.IsProcessing);
            section.Dispose();
            Assert.False(main.IsProcessing || spinner.IsProcessing);
            using (spinner.BeginProcessing())
            {
                // A busy spinner alone does not make the combined state busy. The linked state is
                // busy when either member is.
                Assert.False(progress.IsProcessing);
                Assert.True(new LinkedProcessState(main, spinner).IsProcessing);
            }
        }

        sealed class FailingState : IProcessState
        {
            public IDisposable BeginProcessing() { throw new InvalidOperationException(); }
            public bool IsProcessing => false;
        }

        [Fact]
        public void LinkedStateEndsBegunStatesWhenALaterOneFails()
        {
            var first = new ProcessState();
            // A begin that throws on a later state must first end the states already begun, so
            // first is left idle.
            var linked = new LinkedProcessState(first, new FailingState());
            Assert.Throws<InvalidOperationException>(() => linked.BeginProcessing());
            Assert.False(first.IsProcessing);
        }
    }
}
