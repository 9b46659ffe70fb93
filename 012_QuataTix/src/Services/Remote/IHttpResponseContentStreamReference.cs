/*
 * Adds HTTP response and content headers to a content stream reference, and makes it disposable.
 */
using System;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    public interface IHttpResponseContentStreamReference : IContentStreamReference, IDisposable
    {
        HttpResponseHeaderCollection ResponseHeaders { get; }

        HttpContentHeaderCollection ContentHeaders { get; }
    }
}
