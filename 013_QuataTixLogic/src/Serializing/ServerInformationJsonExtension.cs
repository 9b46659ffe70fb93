/*
 * Serializes server information as an object holding only a "frontend_uri" value. The two readers
 * differ only when the named object is missing: GetNamedServerInformation throws
 * ArgumentException, while SafeGetNamedServerInformation returns null.
 */
using QuataTix.Logic.Models.Remote;
using DravoNia.Foundation;
using System;
using Windows.Data.Json;

namespace QuataTix.Logic.Serializing
{
    public static class ServerInformationJsonExtension
    {
        public static ServerInformation GetNamedServerInformation(this JsonObject json, string name)
        {
            var serverInformation = json.SafeGetNamedObject(name, null);
            if (serverInformation == null) { throw new ArgumentException(); }

            // The URI is not checked here; whatever SafeGetNamedUri yields for a missing key goes
            // straight into the constructor.
            var fronendUri = serverInformation.SafeGetNamedUri("frontend_uri");
            return new ServerInformation(fronendUri);
        }

        public static ServerInformation SafeGetNamedServerInformation(this JsonObject json, string name)
        {
            var serverInformation = json.SafeGetNamedObject(name, null);
            if (serverInformation == null) { return null; }

            var fronendUri = serverInformation.SafeGetNamedUri("frontend_uri");
            return new ServerInformation(fronendUri);
        }

        public static IJsonValue CreateServerInformationValue(ServerInformation serverInformation)
        {
            var result = new JsonObject();
            result.Add("frontend_uri", serverInformation.FrontendUri.CreateUriValue());
            return result;
        }
    }
}
