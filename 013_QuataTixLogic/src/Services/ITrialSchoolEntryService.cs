/*
 * Supports trial school entry: querying server capabilities, checking whether a school id code is
 * available, and creating a trial school from a RemoteTrialSchoolEntry. Every call is cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services
{
    public interface ITrialSchoolEntryService
    {
        Task<ServerCapabilities> QueryServerCapabilitiesAsync(CancellationToken cancellationToken);
        Task<bool> IsAvailableSchoolIdAsync(string code, CancellationToken cancellationToken);
        Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken);
    }
}
