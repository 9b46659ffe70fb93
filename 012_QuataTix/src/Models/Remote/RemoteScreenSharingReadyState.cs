/*
 * An immutable record of whether the entity with the given id is ready for screen sharing, fixed
 * at construction.
 */
namespace QuataTix.Models.Remote
{
    public sealed class RemoteScreenSharingReadyState
    {
        private readonly long _id;
        private readonly bool _isReadied;

        public RemoteScreenSharingReadyState(long id, bool isReadied)
        {
            _id = id;
            _isReadied = isReadied;
        }

        public long Id => _id;
        public bool IsReadied => _isReadied;
    }
}
