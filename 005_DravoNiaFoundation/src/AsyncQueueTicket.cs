namespace DravoNia.Foundation
{
    /// <summary>
    /// Represents an element of the <see cref="AsyncQueue&lt;TKey, TTag&gt;"/>.
    /// </summary>
    /// <typeparam name="TKey">A type of <see cref="Key"/>.</typeparam>
    /// <typeparam name="TTag">A type of <see cref="Tag"/>.</typeparam>
    public sealed class AsyncQueueTicket<TKey, TTag>
    {
        /// <summary>
        /// The key is fixed for the ticket's lifetime, so it can serve as the queue's lookup key.
        /// </summary>
        private readonly TKey _key;

        /// <summary>
        /// Initializes a new instance of <see cref="AsyncQueueTicket&lt;TKey, TTag&gt;"/>.
        /// </summary>
        /// <param name="key">A ticket key.</param>
        /// <param name="tag">A ticket tag.</param>
        public AsyncQueueTicket(TKey key, TTag tag)
        {
            _key = key;
            // The tag is mutable; changing it on a dequeued ticket and enqueuing again replaces
            // the stored tag if that key is still waiting.
            Tag = tag;
        }

        /// <summary>
        /// Gets an item's key.
        /// </summary>
        public TKey Key { get { return _key; } }

        /// <summary>
        /// Gets or sets an item's tag.
        /// </summary>
        public TTag Tag { get; set; }
    }
}
