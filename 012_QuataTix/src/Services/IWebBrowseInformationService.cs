using System;

namespace QuataTix.Services
{
    /// <summary>
    /// Behaviors related to web browsing.
    /// </summary>
    public interface IWebBrowseInformationService
    {
        /// <summary>
        /// Gets default home uri.
        /// </summary>
        /// <returns>Home uri.</returns>
        Uri GetDefaultPageUri();

        /// <summary>
        /// Builds search querry.
        /// </summary>
        /// <param name="keyword">Keywords.</param>
        /// <returns>Uri for search query.</returns>
        Uri BuildSearrchQuery(string keyword);
    }
}
