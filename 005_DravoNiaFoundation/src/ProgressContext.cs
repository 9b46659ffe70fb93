/*
 * Keeps one shared table from key to a set of progress listeners, and creates distributers that
 * register a listener under a key so reports for that key reach every registered listener.
 */
using System;
using System.Collections.Concurrent;

namespace DravoNia.Foundation
{
    public sealed class ProgressContext<TKey, TProgress>
    {
        private readonly ConcurrentDictionary<TKey, ProgressSet<TProgress>> _dictionary;

        public ProgressContext()
        {
            _dictionary = new ConcurrentDictionary<TKey, ProgressSet<TProgress>>();
        }

        public IProgressDistributer<TProgress> GetDistributer(TKey key, IProgress<TProgress> progress, Func<TProgress, TProgress> filter = null)
        {
            // A null filter becomes the identity, so values pass unchanged.
            return new ProgressDistributer<TKey, TProgress>(_dictionary, key, progress, filter ?? (entry => entry));
        }
    }
}
