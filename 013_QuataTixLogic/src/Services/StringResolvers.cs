/*
 * Two string resolvers produce label text on request from a resource loader. The static one
 * returns its fixed string and ignores the loader. The resource one looks up a template by id and
 * fills in any stored arguments.
 */
using System.Globalization;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Services
{
    public sealed class StaticStringProvider : IStringResolver
    {
        private readonly string _value;

        public StaticStringProvider(string value)
        {
            _value = value;
        }

        public string GetString(IResourceLoader resourceLoader)
        {
            return _value;
        }
    }
    /// <summary>
    /// Prismのリソースローダを使ってLabel名を解決する実装
    /// </summary>
    public sealed class ResourceStringResolver : IStringResolver
    {
        private readonly string _resourceId;
        private readonly object[] _parameters;

        public ResourceStringResolver(string resourceId, params object[] parameters)
        {
            _resourceId = resourceId;
            _parameters = parameters;
        }

        public string GetString(IResourceLoader resourceLoader)
        {
            var template = resourceLoader.GetString(_resourceId);
            // With no arguments the template is returned untouched, so braces in it are never
            // parsed as format placeholders.
            if (_parameters == null || _parameters.Length == 0)
            {
                return template;
            }

            // Example: template "{0} seats" with parameters (3) gives "3 seats", using the current
            // UI culture's number formatting.
            return string.Format(CultureInfo.CurrentUICulture, template, _parameters);
        }
    }
}
