/*
 * An immutable sign-in result holding the server, the auth token and the API version. Each change
 * returns a new instance or this one, and a null token marks the sign-in as expired.
 */
using System;

namespace QuataTix.Models.Remote
{
    public sealed class SignedInToken
    {
        public SignedInToken(ServerInformation serverInformation, string authToken, Int64 apiVersion)
        {
            ServerInformation = serverInformation;
            AuthToken = authToken;
            ApiVersion = apiVersion;
        }

        public ServerInformation ServerInformation { get; }

        public string AuthToken { get; }

        public bool IsExpired => AuthToken == null;

        public Int64 ApiVersion { get; }

        internal SignedInToken Expire(string authToken)
        {
            if (AuthToken == null)
            {
                return this;
            }

            // Expires only when the given token is the current one; passing any other token
            // returns this instance unchanged.
            if (!string.Equals(AuthToken, authToken, StringComparison.Ordinal))
            {
                return this;
            }

            return new SignedInToken(ServerInformation, null, ApiVersion);
        }

        internal SignedInToken Refresh(string authToken, Int64 apiVersion)
        {
            return new SignedInToken(ServerInformation, authToken, apiVersion);
        }

        internal SignedInToken UpdateApiVersion(Int64 apiVersion)
        {
            // Returns the same instance when the version is unchanged.
            if (ApiVersion == apiVersion)
            {
                return this;
            }
            else
            {
                return new SignedInToken(ServerInformation, AuthToken, apiVersion);
            }
        }
    }

    public static class SignedInTokenExtension
    {
        public static ServerCapabilities GetCapabilities(this SignedInToken token)
        {
            // Capabilities are derived only from the API version.
            return new ServerCapabilities(token.ApiVersion);
        }
    }
}
