/*
 * Immutable pair of a remote document's id and its publisher id, both set once by the constructor
 * and read through get-only properties.
 */
using Windows.Storage.Streams;


namespace QuataTix.Models.Remote
{
    public sealed class RecentRemoteDocument
    {
        private readonly long _id;
        private readonly long _publisher;

        public RecentRemoteDocument(long id, long publisher)
        {
            _id = id;
            _publisher = publisher;
        }

        public long Id { get { return _id; } }
        public long Publisher { get { return _publisher; } }
    }

}
