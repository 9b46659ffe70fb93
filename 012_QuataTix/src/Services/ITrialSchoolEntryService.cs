using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.Remote;

namespace QuataTix.Services
{
    /// <summary>
    /// Provides trialing school entry capabilities.
    /// </summary>
    public interface ITrialSchoolEntryService
    {
        /// <summary>
        /// Gets <see cref="ServerCapabilities"/>.
        /// </summary>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Capabilities.</returns>
        Task<ServerCapabilities> QueryServerCapabilitiesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Verifies whether granted school identifier.
        /// </summary>
        /// <param name="code">School identifier.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Verified result.</returns>
        Task<bool> IsAvailableSchoolIdAsync(string code, CancellationToken cancellationToken);

        /// <summary>
        /// Creates trial school.
        /// </summary>
        /// <param name="entry">New trial school informations.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Async operation.</returns>
        Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken);
    }
}
