/*
 * Wait gives background work a ten-second bound, and Until polls its condition every 5 ms and
 * throws TimeoutException once that bound passes. Sink<T> keeps every progress report in arrival
 * order so tests can assert on them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace QuataTix.Tests.Foundation
{
    static class Wait
    {
        public static readonly TimeSpan Long = TimeSpan.FromSeconds(10);

        // Polls for a state reached by fire-and-forget code; fails only after a generous bound.
        public static async Task Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > Long) throw new TimeoutException();
                await Task.Delay(5);
            }
        }
    }

    sealed class Sink<T> : IProgress<T>
    {
        public readonly List<T> Items = new List<T>();
        public void Report(T value) { Items.Add(value); }
    }
}
