using System.Collections.Generic;
using System.Linq;

namespace QuataTix.Views
{
    /// <summary>
    /// The outcome of an IMapView search: either an error message, or the places found.
    /// </summary>
    public sealed class QueryLocationResultSet
    {
        public QueryLocationResultSet(bool hasError, string errorMessage, IEnumerable<QueryLocationResult> results)
        {
            HasError = hasError;
            ErrorMessage = errorMessage;
            Results = results == null ? new List<QueryLocationResult>() : results.ToList();
        }

        public bool HasError { get; private set; }

        public string ErrorMessage { get; private set; }

        public IReadOnlyList<QueryLocationResult> Results { get; private set; }
    }
}
