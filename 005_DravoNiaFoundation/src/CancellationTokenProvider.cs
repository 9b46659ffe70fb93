/*
 * Acquires a cancellation source from the given context at construction, exposes only its token,
 * and hands it back through the context's ReleaseSource on disposal.
 */
using System;
using System.Threading;

namespace DravoNia.Foundation
{
    internal sealed class CancellationTokenProvider : ICancellationTokenProvider, IDisposable
    {
        private readonly CancellationTokenContext _context;
        private readonly CancellationTokenSource _source;

        public CancellationTokenProvider(CancellationTokenContext context)
        {
            _context = context;
            // Taken once, so every Token read comes from this same source.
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
}
