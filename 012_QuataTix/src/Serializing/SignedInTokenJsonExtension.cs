/*
 * Serializes a SignedInToken as an object that nests the server information under
 * "server_information" next to "auth_token" and "api_version". It reads the token back either in a
 * throwing form or in a form that returns null.
 */
using System;
using Windows.Data.Json;
using DravoNia.Foundation;
using QuataTix.Models.Remote;

namespace QuataTix.Serializing
{
    public static class SignedInTokenJsonExtension
    {
        /// <summary>
        /// Throws ArgumentException when the token object or its server_information is missing, the
        /// latter through GetNamedServerInformation; auth_token and api_version are passed on
        /// without any check.
        /// </summary>
        public static SignedInToken GetNamedSignedInToken(this JsonObject json, string name)
        {
            var obj = json.SafeGetNamedObject(name);
            if (obj == null)
            {
                throw new ArgumentException();
            }

            return new SignedInToken(
                obj.GetNamedServerInformation("server_information"),
                obj.SafeGetNamedString("auth_token"),
                obj.SafeGetNamedInt64("api_version")
            );
        }

        /// <summary>
        /// Returns null if the token object, its server information or its auth token is missing;
        /// api_version is not required and takes whatever SafeGetNamedInt64 yields.
        /// </summary>
        public static SignedInToken SafeGetNamedSignedInToken(this JsonObject json, string name)
        {
            var obj = json.SafeGetNamedObject(name);
            if (obj == null)
            {
                return null;
            }

            var serverInformation = obj.SafeGetNamedServerInformation("server_information");
            if (serverInformation == null)
            {
                return null;
            }

            var authToken = obj.SafeGetNamedString("auth_token");
            if (authToken == null)
            {
                return null;
            }

            var apiVersion = obj.SafeGetNamedInt64("api_version");

            return new SignedInToken(serverInformation, authToken, apiVersion);
        }

        /// <summary>
        /// Writing uses the same three keys that both readers look up, with the server information
        /// built by the static helper rather than an extension call.
        /// </summary>
        public static IJsonValue CreateSignedInTokenValue(this SignedInToken token)
        {
            return new JsonObject
            {
                { "server_information", ServerInformationJsonExtension.CreateServerInformationValue(token.ServerInformation) },
                { "auth_token", JsonExtension.SafeCreateStringValue(token.AuthToken) },
                { "api_version", JsonValue.CreateNumberValue(token.ApiVersion) },
            };
        }
    }
}
