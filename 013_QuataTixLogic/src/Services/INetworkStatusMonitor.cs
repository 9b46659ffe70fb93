/*
 * Tracks network availability. IsAvailable and two WaitHandles expose the state, and
 * CheckStatusAsync probes it. The Wait methods await either the available or the disabled state,
 * and their timeout overloads return a bool. EnsureOnline runs synchronously.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services
{
    public interface INetworkStatusMonitor
    {
        WaitHandle AvailableEvent { get; }
        WaitHandle DisableEvent { get; }

        bool IsAvailable { get; }

        Task<bool> CheckStatusAsync();

        Task WaitAvailableAsync(CancellationToken cancellationToken);
        Task<bool> WaitAvailableAsync(int millisecondsTimeout, CancellationToken cancellationToken);

        Task WaitDisableAsync(CancellationToken cancellationToken);
        Task<bool> WaitDisableAsync(int millisecondsTimeout, CancellationToken cancellationToken);

        void EnsureOnline();
    }
}
