/*
 * Wraps a server's frontend URI, accepting only http or https, and derives the related endpoints
 * from it. TryCreate reports a bad scheme by returning false instead of throwing the exception the
 * constructor throws.
 */
using System;
using DravoNia.Foundation;

namespace QuataTix.Logic.Models.Remote;

public sealed class ServerInformation
{
    private readonly Uri _frontendUri;

    public static bool TryCreate(Uri frontendUri, out ServerInformation serverInformation)
    {
        if (frontendUri.Scheme != "http" && frontendUri.Scheme != "https")
        {
            serverInformation = null;
            return false;
        }

        serverInformation = new ServerInformation(frontendUri);
        return true;
    }

    public ServerInformation(Uri frontendUri)
    {
        if (frontendUri.Scheme != "http" && frontendUri.Scheme != "https") throw new ArgumentException();

        _frontendUri = frontendUri;
    }

    public bool IsSSL
    {
        get { return _frontendUri.Scheme == "https"; }
    }

    public string UriString
    {
        get { return _frontendUri.ToString().ToLowerInvariant(); }
    }

    public Uri FrontendUri
    {
        get { return _frontendUri; }
    }

    public Uri NotificationUri
    {
        get
        {
            // Substring removes the "http" or "https" prefix, and "ws" or "wss" is put in its
            // place. The root-relative "/notification" then replaces any path the frontend URI
            // had.
            if (_frontendUri.Scheme == "http") return new Uri(new Uri("ws" + _frontendUri.AbsoluteUri.Substring(4)), "/notification");
            if (_frontendUri.Scheme == "https") return new Uri(new Uri("wss" + _frontendUri.AbsoluteUri.Substring(5)), "/notification");
            throw new UnexpectedException();
        }
    }

    public Uri HealthCheckUri
    {
        get
        {
            if (_frontendUri.Scheme == "http") return new Uri(_frontendUri, "/health_check");
            // An https frontend is still checked over plain http. Only the scheme changes, and the
            // path is replaced by "/health_check".
            if (_frontendUri.Scheme == "https") return new Uri(new Uri("http" + _frontendUri.AbsoluteUri.Substring(5)), "/health_check");
            throw new UnexpectedException();
        }
    }
}
