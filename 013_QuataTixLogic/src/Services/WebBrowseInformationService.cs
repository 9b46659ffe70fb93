/*
 * Supplies a fixed default page URI and builds search URIs for keywords. Both come from the
 * constructor, and the search URI is produced entirely by the supplied delegate.
 */
using System;

namespace QuataTix.Logic.Services
{
    public sealed class WebBrowseInformationService : IWebBrowseInformationService
    {
        private readonly Uri _defaultPageUri;
        private readonly Func<string, Uri> _buildSearchQuery; 

        public WebBrowseInformationService(Uri defaultPageUri, Func<string, Uri> buildSearchQuery)
        {
            _defaultPageUri = defaultPageUri;
            _buildSearchQuery = buildSearchQuery;
        }
        public Uri GetDefaultPageUri()
        {
            return _defaultPageUri;
        }

        public Uri BuildSearrchQuery(string keyword)
        {
            // Whatever the delegate returns or throws for the keyword goes straight back to the
            // caller.
            return _buildSearchQuery.Invoke(keyword);
        }
    }
}
