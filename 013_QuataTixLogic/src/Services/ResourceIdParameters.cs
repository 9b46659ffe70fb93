/*
 * Pairs a resource id with format arguments. The constructor stores the array as given, so
 * Parameters may be null, e.g. when null is passed explicitly, or empty when no arguments follow.
 */
using System;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Services
{
    [Obsolete]
    public sealed class ResourceIdParameters
    {
        private readonly string _resourceId;
        private readonly object[] _parameters;

        public ResourceIdParameters(string resourceId, params object[] parameters)
        {
            _resourceId = resourceId;
            _parameters = parameters;
        }

        public string ResourceId { get { return _resourceId; } }
        public object[] Parameters { get { return _parameters; } }
    }
}
