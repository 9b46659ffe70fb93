/*
 * Wraps an http or https front-end address of a server and derives from it a WebSocket
 * notification address and a health check address. Both creation paths reject any other scheme, so
 * the scheme branches in the getters only ever see http or https.
 */
using System;
using DravoNia.Foundation;

namespace QuataTix.Models.Remote
{
    public sealed class ServerInformation
    {
        private readonly Uri _frontendUri;

        /// <summary>
        /// Runs the same scheme test as the constructor before calling it, so an unsupported scheme
        /// gives false instead of an ArgumentException.
        /// </summary>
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
            if (frontendUri.Scheme != "http" && frontendUri.Scheme != "https")
            {
                throw new ArgumentException();
            }

            _frontendUri = frontendUri;
        }

        public bool IsSSL => _frontendUri.Scheme == "https";

        /// <summary>
        /// Lowercases the whole address, path and query included, not only scheme and host.
        /// </summary>
        public string UriString => _frontendUri.ToString().ToLowerInvariant();

        public Uri FrontendUri => _frontendUri;

        public Uri NotificationUri
        {
            get
            {
                if (_frontendUri.Scheme == "http")
                {
                    return new Uri(new Uri("ws" + _frontendUri.AbsoluteUri.Substring(4)), "/notification");
                }

                if (_frontendUri.Scheme == "https")
                {
                    return new Uri(new Uri("wss" + _frontendUri.AbsoluteUri.Substring(5)), "/notification");
                }

                throw new UnexpectedException();
            }
        }

        public Uri HealthCheckUri
        {
            get
            {
                if (_frontendUri.Scheme == "http")
                {
                    return new Uri(_frontendUri, "/health_check");
                }
                
                if (_frontendUri.Scheme == "https")
                {
                    // Keeps host and port but builds the address with the http scheme, as the http
                    // branch does.
                    return new Uri(new Uri("http" + _frontendUri.AbsoluteUri.Substring(5)), "/health_check");
                }

                throw new UnexpectedException();
            }
        }
    }
}
