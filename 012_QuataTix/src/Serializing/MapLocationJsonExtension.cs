/*
 * Extension methods that write a map location as a JSON object with "lat" and "long" numbers and
 * read it back from a named member.
 */
using Windows.Data.Json;
using DravoNia.Foundation;
using QuataTix.Models;
using QuataTix.Models.Cards.Contents;

namespace QuataTix.Serializing
{
    public static class MapLocationJsonExtension
    {
        public static IJsonValue CreateMapLocationValue(this MapLocation location)
        {
            return new JsonObject
            {
                { "lat", JsonValue.CreateNumberValue(location.Latitude) },
                { "long", JsonValue.CreateNumberValue(location.Longitude) },
            };
        }

        /// <summary>
        /// When SafeGetNamedObject finds no object, a location at 0,0 is returned rather than null,
        /// so callers cannot tell absence from a real point at 0,0.
        /// </summary>
        public static MapLocation SafeGetNamedMapLocation(this JsonObject json, string name)
        {
            var obj = json.SafeGetNamedObject(name);
            if (obj == null)
            {
                return new MapLocation(0, 0);
            }

            var latitude = obj.SafeGetNamedNumber("lat");
            var longitude = obj.SafeGetNamedNumber("long");

            return new MapLocation(latitude, longitude);
        }
    }
}
