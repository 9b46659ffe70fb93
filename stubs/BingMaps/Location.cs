// Stands in for Bing.Maps.Location and Bing.Maps.LocationRect of the Bing Maps control (not served): plain values.
namespace Bing.Maps
{
    public sealed class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public sealed class LocationRect
    {
        public LocationRect()
        {
        }

        public LocationRect(LocationRect rect)
        {
        }
    }
}
