/*
 * Pairs a key with its tag for handing out and re-enqueueing.
 */
namespace DravoNia.Foundation
{
    public sealed class AsyncKeyedQueueTicket<TKey, TTag>
    {
        public AsyncKeyedQueueTicket(TKey key, TTag tag)
        {
            Key = key;
            Tag = tag;
        }

        public TKey Key { get; }
        public TTag Tag { get; set; }
    }
}
