/*
 * Registers one listener and its filter in the shared per-key set on construction, forwards
 * reports to every listener in that set, and on disposal unregisters it, dropping the key's set
 * once empty.
 */
using System;
using System.Collections.Concurrent;

namespace DravoNia.Foundation
{
    internal sealed class ProgressDistributer<TKey, TProgress> : IProgressDistributer<TProgress>
    {
        private bool _isDisposed;

        private readonly ConcurrentDictionary<TKey, ProgressSet<TProgress>> _dictionary;
        private readonly TKey _key;
        private readonly IProgress<TProgress> _progress;
        private readonly ProgressSet<TProgress> _set;

        public ProgressDistributer(ConcurrentDictionary<TKey, ProgressSet<TProgress>> dictionary, TKey key, IProgress<TProgress> progress, Func<TProgress, TProgress> filter)
        {
            _dictionary = dictionary;
            _key = key;
            _progress = progress;

            // Locking the shared dictionary makes get-or-create plus add atomic against a
            // concurrent Dispose removing this key's set, so a listener is not added to a set
            // already dropped.
            lock (_dictionary)
            {
                _set = dictionary.GetOrAdd(key, entry => new ProgressSet<TProgress>());
                _set.Add(progress, filter);
            }
        }

        public void Report(TProgress value)
        {
            _set.Report(value);
        }

        public void Dispose()
        {
            // Repeated calls return here, so the listener is removed only once.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            lock (_dictionary)
            {
                // Remove returns the count left; at zero no listener remains, so the key's entry
                // goes and a later distributer for that key starts a fresh set.
                if (_set.Remove(_progress) <= 0)
                {
                    ProgressSet<TProgress> dummy;
                    _dictionary.TryRemove(_key, out dummy);
                }
            }
        }
    }
}
