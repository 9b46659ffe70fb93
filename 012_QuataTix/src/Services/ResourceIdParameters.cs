/*
 * Pairs a resource id with format arguments in read-only fields and is marked Obsolete.
 * ResourceStringResolver holds the same pair and also formats it.
 */
using System;

namespace QuataTix.Services
{
    [Obsolete]
    public sealed class ResourceIdParameters
    {
        private readonly string _resourceId;
        private readonly object[] _parameters;

        public ResourceIdParameters(string resourceId, params object[] parameters)
        {
            _resourceId = resourceId;
            // The caller's array is kept as is, so later changes to its elements show through
            // Parameters.
            _parameters = parameters;
        }

        public string ResourceId
        {
            get { return _resourceId; }
        }

        public object[] Parameters
        {
            get { return _parameters; }
        }
    }
}
