using System.Threading.Tasks;
using System.Threading;

namespace QuataTix.Services
{
    /// <summary>
    /// Run starts the service and StopAsync asks it to stop. EraseMissingAssetsAsync is cancelled
    /// separately through its own token.
    /// </summary>
    public interface ILocalCacheEraseService
    {
        /// <summary>
        /// Run service.
        /// </summary>
        void Run();

        /// <summary>
        /// Request to stop erasing cache.
        /// </summary>
        /// <returns>Operation.</returns>
        Task StopAsync();

        /// <summary>
        /// Begins asynchronous cleaning.
        /// </summary>
        /// <param name="cancellationToken">Cancel.</param>
        /// <returns>Operation.</returns>
        Task EraseMissingAssetsAsync(CancellationToken cancellationToken);
    }
}
