// Stands in for Bing.Maps.Search of the Bing Maps control (not served): without the Bing service every search answers with an error response.
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Bing.Maps.Search
{
    public sealed class GeocodeRequestOptions
    {
        /// <summary>
        /// The query is dropped here because no request is sent, while the Bing Maps class keeps it
        /// for its service search.
        /// </summary>
        public GeocodeRequestOptions(string query)
        {
        }

        public LocationRect Bounds { get; set; }
    }

    public sealed class ReverseGeocodeRequestOptions
    {
        /// <summary>
        /// The location is dropped in the same way.
        /// </summary>
        public ReverseGeocodeRequestOptions(Location location)
        {
        }
    }

    public sealed class GeocodeLocation
    {
        public string Name { get; set; }

        public Location Location { get; set; }
    }

    public sealed class LocationDataResponse
    {
        public bool HasError { get; set; }

        public string ErrorMessage { get; set; }

        public IReadOnlyList<GeocodeLocation> LocationData { get; set; }
    }

    public sealed class SearchManager
    {
        public IAsyncOperation<LocationDataResponse> GeocodeAsync(GeocodeRequestOptions options)
        {
            return NotAvailable();
        }

        public IAsyncOperation<LocationDataResponse> ReverseGeocodeAsync(ReverseGeocodeRequestOptions options)
        {
            return NotAvailable();
        }

        private static IAsyncOperation<LocationDataResponse> NotAvailable()
        {
            var response = new LocationDataResponse { HasError = true, ErrorMessage = "not available", LocationData = new GeocodeLocation[0] };
            return Task.FromResult(response).AsAsyncOperation();
        }
    }
}
