/*
 * Holds an immutable user tag that pairs a numeric Id with a Name. The constructor stores both as
 * given, including a null name.
 */
namespace QuataTix.Logic.Models.Cards.Metadata
{
    public sealed class UserTag
    {
        private readonly long _id;
        private readonly string _name;
        public UserTag(long id, string name)
        {
            _id = id;
            _name = name;
        }
        public long Id
        {
            get { return _id; }
        }
        public string Name
        {
            get { return _name; }
        }
    }
}
