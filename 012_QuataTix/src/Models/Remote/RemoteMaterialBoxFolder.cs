/*
 * An immutable pair of a material-box folder's id and name, set once by the constructor and only
 * read afterwards.
 */
namespace QuataTix.Models.Remote
{
    public sealed class RemoteMaterialBoxFolder
    {
        private readonly long _id;
        private readonly string _name;

        public RemoteMaterialBoxFolder(long id, string name)
        {
            _id = id;
            _name = name;
        }

        public long Id => _id;
        public string Name => _name;
    }
}
