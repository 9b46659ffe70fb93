/*
 * Looks up a string by resource id through the loader passed at call time. When format arguments
 * were given, it fills the string's placeholders using the current UI culture.
 */
using System.Globalization;
using DravoNia.UI;
using Prism.Windows.AppModel;

namespace QuataTix.Services
{
    public sealed class ResourceStringResolver : IStringResolver
    {
        private readonly string _resourceId;
        private readonly object[] _parameters;

        public ResourceStringResolver(string resourceId, params object[] parameters )
        {
            _resourceId = resourceId;
            _parameters = parameters;
        }

        public string GetString(IResourceLoader resourceLoader)
        {
            var source = resourceLoader.GetString(_resourceId);

            // With no arguments the text is returned unformatted, so literal braces in it never
            // reach string.Format.
            if (_parameters == null || _parameters.Length == 0)
            {
                return source;
            }

            return string.Format(CultureInfo.CurrentUICulture, source, _parameters);
        }
    }
}
