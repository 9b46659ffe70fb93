using QuataTix.Models.Cards.Contents;

namespace QuataTix.Views
{
    /// <summary>
    /// One place found by an IMapView search: its name and where it is.
    /// </summary>
    public sealed class QueryLocationResult
    {
        public QueryLocationResult(string name, MapLocation location)
        {
            Name = name;
            Location = location;
        }

        public string Name { get; private set; }

        public MapLocation Location { get; private set; }

        /// <summary>
        /// The result list shows each result by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
