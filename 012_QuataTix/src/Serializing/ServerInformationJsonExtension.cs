/*
 * Reads and writes a ServerInformation as a JSON object holding a single "frontend_uri" entry.
 */
using System;
using Windows.Data.Json;
using DravoNia.Foundation;
using QuataTix.Models.Remote;

namespace QuataTix.Serializing
{
    public static class ServerInformationJsonExtension
    {
        /// <summary>
        /// Throws ArgumentException when the named object is absent, where
        /// SafeGetNamedServerInformation returns null instead; both read the uri through the same
        /// SafeGetNamedUri call.
        /// </summary>
        public static ServerInformation GetNamedServerInformation(this JsonObject json, string name)
        {
            var obj = json.SafeGetNamedObject(name);
            if (obj == null)
            {
                throw new ArgumentException();
            }

            return new ServerInformation(
                obj.SafeGetNamedUri("frontend_uri")
            );
        }

        public static ServerInformation SafeGetNamedServerInformation(this JsonObject json, string name)
        {
            var obj = json.SafeGetNamedObject(name);
            if (obj == null)
            {
                return null;
            }

            return new ServerInformation(
                obj.SafeGetNamedUri("frontend_uri")
            );
        }

        /// <summary>
        /// Not an extension method, unlike the others here, so it is called through the class name.
        /// </summary>
        public static IJsonValue CreateServerInformationValue(ServerInformation serverInformation)
        {
            return new JsonObject
            {
                { "frontend_uri", JsonExtension.CreateUriValue(serverInformation.FrontendUri) },
            };
        }
    }
}
