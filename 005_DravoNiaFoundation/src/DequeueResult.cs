/*
 * Immutable result of a dequeue, pairing the item with its Guid key and a timeout flag.
 */
using System;

namespace DravoNia.Foundation
{
    public class DequeueResult<TItem>
    {
        public DequeueResult(Guid key, TItem item, bool isTimeout)
        {
            Key = key;
            Item = item;
            IsTimeout = isTimeout;
        }

        public Guid Key { get; }

        public TItem Item { get; }

        public bool IsTimeout { get; }
    }
}
