/*
 * Covers the synchronisation helpers. ConcurrentRestrictor holds a semaphore slot until disposed.
 * The semaphore and cancellation contexts share one object while tokens are live and renew it
 * after the last is released. The file also tests async manual and auto reset events, exponential
 * backoff, a delay that reports cancellation as false, CancellationToken.AsTask and
 * reference-counted sharing. The Disposer callback helper at the end is also used by the lifetime
 * tests.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using Xunit;

namespace QuataTix.Tests.Foundation
{
    public class SyncTests
    {
        [Fact]
        public async Task RestrictorHoldsSlotUntilDisposed()
        {
            var semaphore = new SemaphoreSlim(1, 1);
            // The returned disposable holds one slot, so the second wait stays pending until it is
            // disposed.
            var first = await ConcurrentRestrictor.WaitAsync(semaphore);
            var second = ConcurrentRestrictor.WaitAsync(semaphore, CancellationToken.None);
            Assert.False(second.IsCompleted);
            first.Dispose();
            (await second.WaitAsync(Wait.Long)).Dispose();
            // Both holders released once each, so the count is back to its initial 1.
            Assert.Equal(1, semaphore.CurrentCount);
        }

        [Fact]
        public async Task RestrictorCancelledWaitTakesNoSlotAndLateDisposeIsIgnored()
        {
            var semaphore = new SemaphoreSlim(0, 1);
            // A pre-cancelled token throws and takes no slot.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => ConcurrentRestrictor.WaitAsync(semaphore, new CancellationToken(true)));
            Assert.Equal(0, semaphore.CurrentCount);
            semaphore.Release();
            var held = await ConcurrentRestrictor.WaitAsync(semaphore);
            // Disposing the holder after its semaphore has been disposed must not throw.
            semaphore.Dispose();
            held.Dispose();
        }

        [Fact]
        public void KeyedSemaphoreContextSharesPerKeyAndRenewsAfterLastToken()
        {
            var context = new SemaphoreContext<string>(1, 1);
            var a1 = context.GetToken("a");
            var a2 = context.GetToken("a");
            var b = context.GetToken("b");
            Assert.Same(a1.Semaphore, a2.Semaphore);
            Assert.NotSame(a1.Semaphore, b.Semaphore);
            var old = a1.Semaphore;
            a1.Dispose();
            // With a2 still live, the old semaphore remains usable after a1 is disposed.
            Assert.True(old.Wait(0));
            a2.Dispose();
            // Disposing the last token for a key disposes its semaphore.
            Assert.Throws<ObjectDisposedException>(() => old.Wait(0));
            using var renewed = context.GetToken("a");
            Assert.NotSame(old, renewed.Semaphore);
            // The renewed semaphore starts at the initial count 1 even though the old one's slot
            // was taken.
            Assert.Equal(1, renewed.Semaphore.CurrentCount);
        }

        [Fact]
        public void SemaphoreContextSharesOneSemaphoreWhileTokensLive()
        {
            // The unkeyed variant shares one semaphore while tokens live and renews it after the
            // last is gone.
            var context = new SemaphoreContext(1, 1);
            var t1 = context.GetToken();
            var t2 = context.GetToken();
            Assert.Same(t1.Semaphore, t2.Semaphore);
            var old = t1.Semaphore;
            t1.Dispose();
            t2.Dispose();
            using var t3 = context.GetToken();
            Assert.NotSame(old, t3.Semaphore);
        }

        [Fact]
        public void CancellationContextCancelsLiveProvidersAndRenewsAfterRelease()
        {
            var context = new CancellationTokenContext();
            context.Cancel(); // nothing live: no effect on later providers
            var p1 = context.GetTokenProvider();
            var p2 = context.GetTokenProvider();
            Assert.False(p1.Token.IsCancellationRequested);
            // Cancel reaches every live provider.
            context.Cancel();
            Assert.True(p1.Token.IsCancellationRequested && p2.Token.IsCancellationRequested);
            p1.Dispose();
            p2.Dispose();
            // With every provider released, the next one gets a fresh, uncancelled token.
            using var p3 = context.GetTokenProvider();
            Assert.False(p3.Token.IsCancellationRequested);
        }

        [Fact]
        public async Task ManualResetEventReleasesAllUntilReset()
        {
            var ev = new AsyncManualResetEvent();
            var waiting = ev.WaitAsync(CancellationToken.None);
            Assert.False(waiting.IsCompleted);
            ev.Set();
            await waiting.WaitAsync(Wait.Long);
            // While set, waits complete at once and the timed overload returns true. After Reset,
            // a 1 ms wait times out with false instead of throwing.
            Assert.True(await ev.WaitAsync(10000, CancellationToken.None));
            ev.Reset();
            Assert.False(await ev.WaitAsync(1, CancellationToken.None));
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => ev.WaitAsync(new CancellationToken(true)));
        }

        [Fact]
        public async Task AutoResetEventReleasesOneWaiterPerSet()
        {
            var ev = new AsyncAutoResetEvent();
            ev.Set();
            ev.Set(); // collapses into one stored signal
            // This wait takes the single stored signal.
            await ev.WaitAsync(CancellationToken.None).WaitAsync(Wait.Long);
            var cts = new CancellationTokenSource();
            // The cancelled waiter is queued ahead of the live one.
            var abandoned = ev.WaitAsync(cts.Token);
            var waiting = ev.WaitAsync(CancellationToken.None);
            Assert.False(waiting.IsCompleted);
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => abandoned);
            ev.Set(); // goes to the live waiter, not the abandoned one
            await waiting.WaitAsync(Wait.Long);
            // The Set was used up by the live waiter, so nothing is left stored and this wait
            // times out.
            Assert.False(await ev.WaitAsync(1, CancellationToken.None));
        }

        [Theory]
        [InlineData(0, 1000)]
        [InlineData(1, 2000)]
        [InlineData(5, 32000)]
        public void BackoffDoublesPerRetry(int retries, int milliseconds)
        {
            // The timeout is 1000 ms times 2 to the power of retries: 0 gives 1000, 5 gives 32000.
            Assert.Equal(milliseconds, ExponentialBackoff.GetTimeoutMilliseconds(retries));
        }

        [Fact]
        public async Task BackoffDelayStopsOnCancellation()
        {
            var cts = new CancellationTokenSource();
            // However long the delay for 10 retries is, cancelling ends it early with
            // OperationCanceledException.
            var delay = ExponentialBackoff.DelayAsync(10, cts.Token);
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => delay.WaitAsync(Wait.Long));
        }

        [Fact]
        public async Task SmartDelayTellsTimeoutFromCancellation()
        {
            // The delay yields true when the time elapses and false when cancelled, rather than
            // throwing.
            Assert.True(await SmartTask.Delay(1, CancellationToken.None));
            var cts = new CancellationTokenSource();
            var delay = SmartTask.Delay(TimeSpan.FromMinutes(5), cts.Token);
            cts.Cancel();
            Assert.False(await delay.WaitAsync(Wait.Long));
        }

        [Fact]
        public async Task TokenAsTaskCompletesCancelledOnCancel()
        {
            // A token that can never be cancelled gives a task that never completes. An
            // already-cancelled token gives a cancelled task.
            Assert.False(CancellationToken.None.AsTask().IsCompleted);
            Assert.True(new CancellationToken(true).AsTask().IsCanceled);
            var cts = new CancellationTokenSource();
            var task = cts.Token.AsTask();
            Assert.False(task.IsCompleted);
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => task.WaitAsync(Wait.Long));
        }

        [Fact]
        public void SharedReleasesReferenceWithLastHolder()
        {
            var resource = new Disposables();
            var disposed = 0;
            resource.Add(new Disposer(() => disposed++));
            // Each Share adds a holder and each holder counts its dispose once, so the resource is
            // disposed only with the last holder.
            var first = Shared.MakeShare(resource);
            var second = first.Share();
            first.Dispose();
            first.Dispose();
            Assert.Equal(0, disposed);
            Assert.False(second.IsReleased);
            second.Dispose();
            Assert.Equal(1, disposed);
            Assert.True(second.IsReleased);
            // Sharing a released reference throws, and MakeShare rejects null with
            // NullReferenceException.
            Assert.Throws<ObjectDisposedException>(() => second.Share());
            Assert.Throws<NullReferenceException>(() => Shared.MakeShare<object>(null));
        }
    }

    /// <summary>
    /// Runs its callback on every Dispose call, with no guard. The once-only checks in the tests
    /// therefore rest on the types under test.
    /// </summary>
    sealed class Disposer : IDisposable
    {
        readonly Action _onDispose;
        public Disposer(Action onDispose) { _onDispose = onDispose; }
        public void Dispose() { _onDispose(); }
    }
}
