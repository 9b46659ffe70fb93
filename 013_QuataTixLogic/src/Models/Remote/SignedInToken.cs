/*
 * Immutable sign-in session for one server, holding the auth token and the API version. Each
 * change returns a new instance, and a null token means the session has expired.
 */
using System;

namespace QuataTix.Logic.Models.Remote;

public sealed class SignedInToken
{
    public SignedInToken(ServerInformation serverInformation, string authToken, long apiVersion)
    {
        this.ServerInformation = serverInformation;

        this.AuthToken = authToken;

        this.ApiVersion = apiVersion;
    }

    public ServerInformation ServerInformation { get; }

    public string AuthToken { get; }

    public bool IsExpired
    {
        get { return this.AuthToken == null; }
    }

    public long ApiVersion { get; }

    internal SignedInToken Expire(string authToken)
    {
        if (this.AuthToken == null) return this;

        // Only the token this instance still holds can expire it. A mismatch returns this
        // instance, so an older token cannot clear a newer one.
        if (!string.Equals(this.AuthToken, authToken, StringComparison.Ordinal)) return this;

        return new SignedInToken(this.ServerInformation, null, ApiVersion);
    }

    internal SignedInToken Refresh(string authToken, long apiVersion)
    {
        return new SignedInToken(this.ServerInformation, authToken, apiVersion);
    }

    internal SignedInToken UpdateApiVersion(long apiVersion)
    {
        // An unchanged version returns this same instance rather than a copy.
        if (ApiVersion == apiVersion) return this;

        return new SignedInToken(this.ServerInformation, AuthToken, apiVersion);
    }
}
