/*
 * Holds an id, a name and an optional sort key, set once in the constructor and exposed through
 * read-only properties.
 */
namespace QuataTix.Models.Cards.Metadata
{
    public sealed class UserTag
    {
        private readonly long _id;

        private readonly string _name;

        private readonly string _sortKey;

        /// <summary>
        /// An omitted sortKey stays null, and no argument is checked.
        /// </summary>
        public UserTag(long id, string name, string sortKey = null)
        {
            _id = id;
            _name = name;
            _sortKey = sortKey;
        }

        public long Id { get { return _id; } }

        public string Name { get { return _name; } }

        public string SortKey { get { return _sortKey; } }
    }
}
