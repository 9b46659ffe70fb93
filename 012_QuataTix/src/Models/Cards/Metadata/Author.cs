/*
 * Holds an immutable author record: a numeric serial and a name, both fixed by the constructor and
 * exposed read-only.
 */
namespace QuataTix.Models.Cards.Metadata
{
    public sealed class Author
    {
        readonly long _serial;
        readonly string _name;

        public Author(long serial, string name)
        {
            _serial = serial;
            _name = name;
        }

        public long Serial { get { return _serial; } }
        public string Name { get { return _name; } }
    }
}
