/*
 * Immutable pair of an id and a readiness flag, both set by the constructor and exposed through
 * read-only getters.
 */
namespace QuataTix.Logic.Models.Remote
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

        public long Id
        {
            get { return _id; }
        }

        public bool IsReadied
        {
            get { return _isReadied; }
        }
    }
}
