using System.Threading.Tasks;
using QuataTix.Models.Remote;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Contains local data specific root path.
    /// </summary>
    public interface ILocalDataPathRootProvider
    {
        /// <summary>
        /// Gets root for sync local data for persisting query results with <see cref="ServerInformation"/>.
        /// </summary>
        /// <param name="serverInformation">Target server</param>
        /// <returns>Local cache root</returns>
        Task<string> GetServerLocalDataPathRootAsync(ServerInformation serverInformation);

        /// <summary>
        /// Gets root for sync local data for persisting query results with <see cref="ISignedInUser"/>.
        /// </summary>
        /// <param name="signedInUser">Target user</param>
        /// <returns>Local cache root</returns>
        Task<string> GetUserLocalDataPathRootAsync(ISignedInUser signedInUser);
    }
}
