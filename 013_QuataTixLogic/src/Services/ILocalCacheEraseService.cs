/*
 * Controls local cache erasing through Run and StopAsync, plus a cancellable pass that erases
 * missing assets.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services
{
    public interface ILocalCacheEraseService
    {
        void Run();
        Task StopAsync();

        Task EraseMissingAssetsAsync(CancellationToken cancellationToken);
    }
}
