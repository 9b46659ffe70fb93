/*
 * Hands out per-key tokens that pair a semaphore, shared by every holder of the same key, with a
 * progress reporter. That reporter fans each report out to every progress sink registered under
 * the key. GetToken registers the caller's sink in the ProgressContext dictionary and takes a
 * reference on the key's semaphore; disposing the token undoes both, and a key's entries disappear
 * once its last token is gone. Getting a token does not wait on the semaphore; the caller waits on
 * and releases Semaphore itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace DravoNia.Foundation
{
    public sealed partial class ProgressSemaphoreContext<TKey, TProgress>
    {
        private readonly ProgressContext _progressContext;
        private readonly SemaphoreContext<TKey> _semaphoreContext;

        /// <summary>
        /// initialCount and maxCount are passed to each per-key semaphore, so the defaults give
        /// every key a one-slot semaphore.
        /// </summary>
        public ProgressSemaphoreContext(int initialCount = 1, int maxCount = 1)
        {
            _progressContext = new ProgressContext();
            _semaphoreContext = new SemaphoreContext<TKey>(initialCount, maxCount);
        }

        public IProgressSemaphoreToken<TProgress> GetToken(TKey key, IProgress<TProgress> progress, Func<TProgress, TProgress> filter = null)
        {
            var p = _progressContext.GetDistributer(key, progress, filter);

            var s = _semaphoreContext.GetToken(key);

            return new ProgressSemaphoreToken(p, s);
        }

        internal sealed class ProgressDistributer : IProgressDistributer
        {
            private readonly ConcurrentDictionary<TKey, ProgressSet> _dictionary;
            private readonly TKey _key;
            private readonly IProgress<TProgress> _progress;
            private readonly ProgressSet _set;
            private bool _isDisposed;

            public ProgressDistributer(ConcurrentDictionary<TKey, ProgressSet> dictionary, TKey key, IProgress<TProgress> progress, Func<TProgress, TProgress> filter)
            {
                _dictionary = dictionary;
                _key = key;
                _progress = progress;

                // This lock pairs with the one in Dispose. Without it, a set being emptied and
                // removed could be fetched by GetOrAdd and then dropped from the dictionary with
                // the new sink still in it.
                lock (_dictionary)
                {
                    _set = dictionary.GetOrAdd(key, entry => new ProgressSet());
                    // TryAdd keeps the first filter if the same sink is already registered for
                    // this key.
                    _set.Add(progress, filter);
                }
            }

            public void Report(TProgress value)
            {
                _set.Report(value);
            }

            public void Dispose()
            {
                if (_isDisposed)
                {
                    return;
                }
                _isDisposed = true;

                lock (_dictionary)
                {
                    // Remove returns how many sinks are left; at zero the empty set is taken out,
                    // so the dictionary keeps no keys without listeners.
                    if (_set.Remove(_progress) <= 0)
                    {
                        ProgressSet set;
                        _dictionary.TryRemove(_key, out set);
                    }
                }
            }
        }

        internal sealed class ProgressSet : IProgress<TProgress>
        {
            private readonly ConcurrentDictionary<IProgress<TProgress>, Func<TProgress, TProgress>> _dictionary;

            public ProgressSet()
            {
                _dictionary = new ConcurrentDictionary<IProgress<TProgress>, Func<TProgress, TProgress>>();
            }

            public void Report(TProgress progress)
            {
                // Each sink receives the value through its own filter; for example, a halving
                // filter sends 50 to one sink while an identity filter sends 100 to another.
                foreach (var entry in _dictionary)
                {
                    var filtered = entry.Value(progress);

                    entry.Key.Report(filtered);
                }
            }

            public void Add(IProgress<TProgress> progress, Func<TProgress, TProgress> filter)
            {
                _dictionary.TryAdd(progress, filter);
            }

            public int Remove(IProgress<TProgress> progress)
            {
                Func<TProgress, TProgress> filter;
                _dictionary.TryRemove(progress, out filter);
                return _dictionary.Count;
            }
        }

        public sealed class ProgressContext
        {
            private readonly ConcurrentDictionary<TKey, ProgressSet> _dictionary;

            public ProgressContext()
            {
                _dictionary = new ConcurrentDictionary<TKey, ProgressSet>();
            }

            public IProgressDistributer GetDistributer(TKey key, IProgress<TProgress> progress, Func<TProgress, TProgress> filter = null)
            {
                // A null filter becomes the identity function, so ProgressSet.Report can call
                // every filter without a null check.
                return new ProgressDistributer(_dictionary, key, progress, filter ?? (entry => entry));
            }
        }

        private sealed class ProgressSemaphoreToken : IProgressSemaphoreToken<TProgress>
        {
            private readonly IProgressDistributer _progressDistributer;
            private readonly ISemaphoreToken _semaphoreToken;
            private bool _isDisposed;

            public ProgressSemaphoreToken(IProgressDistributer progressDistributer, ISemaphoreToken semaphoreToken)
            {
                _progressDistributer = progressDistributer;
                _semaphoreToken = semaphoreToken;
            }

            public void Dispose()
            {
                if (_isDisposed)
                {
                    return;
                }
                _isDisposed = true;
                // The progress sink is unregistered before the semaphore reference is released.
                _progressDistributer.Dispose();
                _semaphoreToken.Dispose();
            }

            public SemaphoreSlim Semaphore => _semaphoreToken.Semaphore;

            public IProgress<TProgress> Progress => _progressDistributer;
        }
    }
}
