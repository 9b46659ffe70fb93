/*
 * Converts map locations to and from JSON objects holding "lat" and "long" numbers, which
 * CreateMapLocationValue writes and SafeGetNamedMapLocation reads back.
 */
namespace QuataTix.Logic.Serializing
{
    using DravoNia.Foundation;
    using Windows.Data.Json;
    using QuataTix.Logic.Models.Cards.Contents;
    using QuataTix.Logic.Models.Cards;

    public  static class MapLocationJsonExtension
    {
        public static IJsonValue CreateMapLocationValue(MapLocation location)
        {
            var locationValue = new JsonObject();
            locationValue.Add("lat", JsonValue.CreateNumberValue(location.Latitude));
            locationValue.Add("long", JsonValue.CreateNumberValue(location.Longitude));

            return locationValue;
        }

        public static MapLocation SafeGetNamedMapLocation(this JsonObject json, string name)
        {
            var locationObj = json.SafeGetNamedObject(name);
            // A missing named object gives a location at (0, 0), not null, so callers cannot tell
            // it apart from a real zero point.
            if (locationObj == null)
            {
                return new MapLocation(0, 0);
            }

            // These keys must match those written by CreateMapLocationValue.
            var latitude = locationObj.SafeGetNamedNumber("lat");
            var longitude = locationObj.SafeGetNamedNumber("long");

            return new MapLocation(latitude, longitude);
        }
    }
}
