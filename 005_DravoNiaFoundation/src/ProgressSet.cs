/*
 * Holds listeners, each paired with a filter, and fans every reported value out to all of them
 * after passing it through that listener's own filter.
 */
using System;
using System.Collections.Concurrent;

namespace DravoNia.Foundation
{
    internal sealed class ProgressSet<TProgress> : IProgress<TProgress>
    {
        private readonly ConcurrentDictionary<IProgress<TProgress>, Func<TProgress, TProgress>> _dictionary;

        public ProgressSet()
        {
            _dictionary = new ConcurrentDictionary<IProgress<TProgress>, Func<TProgress, TProgress>>();
        }

        public void Add(IProgress<TProgress> progress, Func<TProgress, TProgress> filter)
        {
            // TryAdd keeps the first filter when the same listener is added twice; the second
            // filter is ignored.
            _dictionary.TryAdd(progress, filter);
        }

        public int Remove(IProgress<TProgress> progress)
        {
            Func<TProgress, TProgress> dummy;
            _dictionary.TryRemove(progress, out dummy);

            // Returning the remaining count lets callers drop the set once it is empty.
            return _dictionary.Count;
        }

        public void Report(TProgress progress)
        {
            // Enumerating the concurrent dictionary tolerates adds and removes from other threads
            // during a report.
            foreach (var entry in _dictionary)
            {
                var filteredProgress = entry.Value(progress);
                entry.Key.Report(filteredProgress);
            }
        }
    }
}
