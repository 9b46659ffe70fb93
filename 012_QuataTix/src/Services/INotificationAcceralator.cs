using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services
{
    /// <summary>
    /// Behaviors related to notification acceralator.
    /// </summary>
    public interface INotificationAcceralator
    {
        /// <summary>
        /// Gets current settings.
        /// </summary>
        NotificationAcceralatorSettings CurrentSettings { get; }

        /// <summary>
        /// Testing mode or not in store.
        /// </summary>
        bool CanChangeNotificationAcceralatorSettings { get; }

        /// <summary>
        /// Activates timer/background task configured with persisted settings and application life-timeine.
        /// </summary>
        void Activate();

        /// <summary>
        /// Deactivates timer/background task with persisted settings and application life-timeine.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Reconfigures immediately.
        /// </summary>
        /// <param name="settings">New settings</param>
        void Reset(NotificationAcceralatorSettings settings);

        /// <summary>
        /// Pauses accralation task or timer.
        /// </summary>
        void StopListen();

        /// <summary>
        /// Resume accralation task or timer.
        /// </summary>
        void StartListen();

        /// <summary>
        /// Stop short-polling mode.
        /// </summary>
        void EndShortPolling();

        /// <summary>
        /// Start short-polling mode.
        /// </summary>
        void StartShortPolling();

        /// <summary>
        /// Check current message test.
        /// </summary>
        /// <param name="settings">Settings for test.</param>
        /// <param name="cancellationToken">Cancel.</param>
        /// <returns>Operation.</returns>
        Task TestAsync(NotificationAcceralatorSettings settings, CancellationToken cancellationToken);
    }
}
