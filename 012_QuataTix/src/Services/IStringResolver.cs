using Prism.Windows.AppModel;

namespace QuataTix.Services
{
    /// <summary>
    /// Represents resolvable string for <see cref="IResourceLoader"/>.
    /// </summary>
    public interface IStringResolver
    {
        /// <summary>
        /// Resolves <see cref="string"/>.
        /// </summary>
        /// <param name="resourceLoader">Context.</param>
        /// <returns>Resolved string.</returns>
        string GetString(IResourceLoader resourceLoader);
    }
}
