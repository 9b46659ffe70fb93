/*
 * Builds parallel lists of keys and wait handles for WaitHandle.WaitAny, then copies them into
 * arrays held by a KeyedWaitHandles. The first two slots, the token's handle and the reserved
 * event, share ReservedKey. Each handle added later gets a fresh Guid, which the caller keeps so
 * it can recognise that handle.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading;

#endregion

// ReSharper disable InconsistentNaming

namespace DravoNia.Foundation
{
    public sealed class WaitHandleAggregator
    {
        private readonly CancellationToken _cancellationToken;
        private readonly List<Guid> _keys;
        private readonly List<WaitHandle> _waitHandles;

        public WaitHandleAggregator(WaitHandle reservedEvent, CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
            _keys = new List<Guid>();
            _waitHandles = new List<WaitHandle>();

            // Putting the token first means WaitAny, which returns the lowest signalled index,
            // reports cancellation ahead of every other handle.
            Add(KeyedWaitHandles.ReservedKey, cancellationToken.WaitHandle);
            Add(KeyedWaitHandles.ReservedKey, reservedEvent);
        }

        private void Add(Guid key, WaitHandle waitHandle)
        {
            _keys.Add(key);
            _waitHandles.Add(waitHandle);
        }

        public Guid Add(WaitHandle waitHandle)
        {
            var key = Guid.NewGuid();
            Add(key, waitHandle);

            return key;
        }

        public KeyedWaitHandles Aggregate()
        {
            return new KeyedWaitHandles(_keys.ToArray(), _waitHandles.ToArray(), _cancellationToken);
        }
    }
}
