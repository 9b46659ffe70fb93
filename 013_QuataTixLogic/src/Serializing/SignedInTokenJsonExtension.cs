/*
 * Stores a signed-in token as an object with nested server information, an auth token string and a
 * numeric API version. The strict reader throws when the token object or its server information is
 * missing, but it accepts a missing auth token. The safe reader returns null if any of those three
 * parts is missing. A missing api_version reads as 0 in both readers.
 */
using QuataTix.Logic.Models.Remote;
using DravoNia.Foundation;
using System;
using Windows.Data.Json;

namespace QuataTix.Logic.Serializing
{
    public static class SignedInTokenJsonExtension
    {
        public static SignedInToken GetNamedSignedInToken(this JsonObject json, string name)
        {
            var tokenJsonObject = json.SafeGetNamedObject(name, null);
            if (tokenJsonObject == null) { throw new ArgumentException(); }

            // Uses the throwing server-information reader, so a token without "server_information"
            // fails here with ArgumentException.
            var serverInformation = ServerInformationJsonExtension.GetNamedServerInformation(tokenJsonObject, "server_information");

            var authToken = tokenJsonObject.SafeGetNamedString("auth_token", null);
            var apiVersion = tokenJsonObject.SafeGetNamedInt64("api_version", 0);

            return new SignedInToken(serverInformation, authToken, apiVersion);
        }

        public static SignedInToken SafeGetNamedSignedInToken(this JsonObject json, string name)
        {
            var tokenJsonObject = json.SafeGetNamedObject(name, null);
            if (tokenJsonObject == null) { return null; }

            var serverInformation = tokenJsonObject.SafeGetNamedServerInformation("server_information");
            if (serverInformation == null) { return null; }

            var authToken = tokenJsonObject.SafeGetNamedString("auth_token", null);
            // Unlike the strict reader, this one treats a token without "auth_token" as absent.
            if (authToken == null) { return null; }

            var apiVersion = tokenJsonObject.SafeGetNamedInt64("api_version", 0);

            return new SignedInToken(serverInformation, authToken, apiVersion);
        }

        public static IJsonValue CreateSignedInTokenValue(SignedInToken token)
        {
            var result = new JsonObject();
            // Nests the server information object inside the token, which is the shape both
            // readers above expect.
            result.Add("server_information", ServerInformationJsonExtension.CreateServerInformationValue(token.ServerInformation));
            result.Add("auth_token", token.AuthToken.SafeCreateStringValue());
            result.Add("api_version", JsonValue.CreateNumberValue(token.ApiVersion));
            return result;
        }
    }
}
