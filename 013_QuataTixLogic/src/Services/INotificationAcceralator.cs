/*
 * Controls the notification accelerator. Callers can activate or deactivate it, reset it with new
 * settings, and start or stop both listening and short polling. TestAsync takes settings and a
 * cancellation token to test them.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services
{
    public interface INotificationAcceralator
    {
        NotificationAcceralatorSettings CurrentSettings { get; }
        bool CanChangeNotificationAcceralatorSettings { get; }

        void Activate();
        void Deactivate();

        void Reset(NotificationAcceralatorSettings settings);

        void StopListen();
        void StartListen();

        void EndShortPolling();
        void StartShortPolling();

        Task TestAsync(NotificationAcceralatorSettings settings, CancellationToken cancellationToken);
    }
}
