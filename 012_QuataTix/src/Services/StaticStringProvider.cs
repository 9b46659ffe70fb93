/*
 * Returns a fixed string given at construction and ignores the loader, so literal text can stand
 * where an IStringResolver is expected.
 */
using DravoNia.UI;
using Prism.Windows.AppModel;

namespace QuataTix.Services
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
}
