/*
 * Produces a string by looking it up through a Prism resource loader.
 */
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Services
{
    public interface IStringResolver
    {
        string GetString(IResourceLoader resourceLoader);
    }
}
