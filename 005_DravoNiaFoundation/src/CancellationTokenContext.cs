/*
 * Hands out cancellation tokens that all come from one shared, reference-counted
 * CancellationTokenSource, so one Cancel call reaches every token handed out since that source was
 * created. Each provider from GetTokenProvider takes a reference in its constructor and gives it
 * back on Dispose. When the count reaches zero the source is disposed and the field cleared, so
 * the next provider starts with a fresh, uncancelled source. Every read and change of the shared
 * source and its count happens under one lock.
 */
using System;
using System.Threading;

namespace DravoNia.Foundation
{
    /// <summary>
    /// CancellationToken へのアクセスを提供します。
    /// </summary>
    public sealed class CancellationTokenContext
    {
        private readonly object _syncRoot;
        /// <summary>
        /// Null while no provider holds a reference; GetSource creates it when a provider first
        /// needs one.
        /// </summary>
        private SharedCancellationTokenSource _source;

        /// <summary>
        /// <see cref="CancellationTokenContext"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public CancellationTokenContext()
        {
            _syncRoot = new object();
        }

        public ICancellationTokenProvider GetTokenProvider()
        {
            return new CancellationTokenProvider(this);
        }

        public void Cancel()
        {
            if (_source == null)
            {
                return;
            }
            CancellationTokenSource source;
            // The cancel takes its own reference for the duration and gives it back in finally, so
            // the count ends where it started: with two providers alive it goes 2, 3, 2.
            if (this.TryGetSource(out source))
            {
                try
                {
                    source.Cancel();
                }
                finally
                {
                    this.ReleaseSource();
                }
            }
        }

        private bool TryGetSource(out CancellationTokenSource source)
        {
            lock (_syncRoot)
            {
                if (_source == null)
                {
                    source = null;
                    return false;
                }

                source = _source.Get();
                return true;
            }
        }

        internal CancellationTokenSource GetSource()
        {
            lock (_syncRoot)
            {
                if (_source == null)
                {
                    _source = new SharedCancellationTokenSource();
                }
                return _source.Get();
            }
        }

        internal void ReleaseSource()
        {
            lock (_syncRoot)
            {
                if (_source == null)
                {
                    return;
                }
                // Release returns the remaining count; at zero the source is disposed and dropped,
                // e.g. the last of two providers disposing takes the count from 1 to 0.
                if (_source.Release() <= 0)
                {
                    _source.Dispose();
                    _source = null;
                }
            }
        }


        private sealed class CancellationTokenProvider : ICancellationTokenProvider, IDisposable
        {
            private readonly CancellationTokenContext _context;
            private readonly CancellationTokenSource _source;

            public CancellationTokenProvider(CancellationTokenContext context)
            {
                _context = context;

                _source = context.GetSource();
            }

            public CancellationToken Token
            {
                get { return _source.Token; }
            }

            public void Dispose()
            {
                _context.ReleaseSource();
            }
        }

        /// <summary>
        /// Pairs the real source with a count of holders; Get and Release are only called inside
        /// the context's lock, which keeps the count changes from interleaving.
        /// </summary>
        private class SharedCancellationTokenSource : IDisposable
        {
            private readonly CancellationTokenSource _source;

            private bool _isDisposed;

            private volatile int _refCount;

            public SharedCancellationTokenSource()
            {
                _source = new CancellationTokenSource();
            }

            public void Dispose()
            {
                if (_isDisposed)
                {
                    return;
                }
                _isDisposed = true;

                _source.Dispose();
            }

            public CancellationTokenSource Get()
            {
                _refCount++;
                return _source;
            }

            public int Release()
            {
                if (_refCount == 0)
                {
                    return 0;
                }

                _refCount--;
                return _refCount;
            }
        }
    }
}
