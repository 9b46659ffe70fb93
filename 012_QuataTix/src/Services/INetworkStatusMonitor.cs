using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services
{
    /// <summary>
    /// Observes current network status.
    /// </summary>
    public interface INetworkStatusMonitor
    {
        /// <summary>
        /// Gets a wait handle for target object.
        /// Activated when <see cref="IsAvailable"/> becomes <c>true</c>.
        /// </summary>
        WaitHandle AvailableEvent { get; }

        /// <summary>
        /// Gets a wait handle for target object.
        /// Activated when <see cref="IsAvailable"/> becomes <c>false</c>.
        /// </summary>
        WaitHandle DisableEvent { get; }

        /// <summary>
        /// Gets whether network is available.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Requests immediate status update asynchronously.
        /// This method waits system -> (sleep) -> connection detection.
        /// </summary>
        /// <returns>Completion of monitoring operation.</returns>
        Task<bool> CheckStatusAsync();

        /// <summary>
        /// Blocks the caller thread until <see cref="IsAvailable"/> to be <c>true</c>.
        /// </summary>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Awaitable task.</returns>
        Task WaitAvailableAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Blocks the caller thread until <see cref="IsAvailable"/> to be <c>true</c>.
        /// </summary>
        /// <param name="millisecondsTimeout">The number of milliseconds to wait, or <see cref="Timeout.Infinite"/> to wait indefinitely.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Awaitable task about whether the signal event is set.</returns>
        Task<bool> WaitAvailableAsync(int millisecondsTimeout, CancellationToken cancellationToken);

        /// <summary>
        /// Blocks the caller thread until <see cref="IsAvailable"/> to be <c>false</c>.
        /// </summary>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Awaitable task.</returns>
        Task WaitDisableAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Blocks the caller thread until <see cref="IsAvailable"/> to be <c>false</c>.
        /// </summary>
        /// <param name="millisecondsTimeout">The number of milliseconds to wait, or <see cref="Timeout.Infinite"/> to wait indefinitely.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Awaitable task about whether the signal event is set.</returns>
        Task<bool> WaitDisableAsync(int millisecondsTimeout, CancellationToken cancellationToken);

        /// <summary>
        /// Ensures network is online.
        /// </summary>
        void EnsureOnline();
    }
}
