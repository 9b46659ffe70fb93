// Stands in for Prism for Windows (Prism.Windows.AppModel.IResourceLoader, ResourceLoaderAdapter), which is not served.
using Windows.ApplicationModel.Resources;

namespace Prism.Windows.AppModel
{
    public interface IResourceLoader
    {
        string GetString(string resource);
    }

    public class ResourceLoaderAdapter : IResourceLoader
    {
        readonly ResourceLoader _resourceLoader;

        public ResourceLoaderAdapter(ResourceLoader resourceLoader)
        {
            _resourceLoader = resourceLoader;
        }

        public string GetString(string resource)
        {
            return _resourceLoader.GetString(resource);
        }
    }
}
