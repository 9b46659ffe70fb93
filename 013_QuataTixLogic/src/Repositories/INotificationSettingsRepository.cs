/*
 * Reads and saves the notification accelerator settings. A flag tells callers whether those
 * settings can be changed.
 */
using QuataTix.Logic.Services;

namespace QuataTix.Logic.Repositories
{
    public interface INotificationSettingsRepository
    {
        bool CanChangeNotificationAcceralatorSettings { get; }

        NotificationAcceralatorSettings GetNotificationAcceralatorSettings();
        void SaveNotificationAcceralatorSettings(NotificationAcceralatorSettings notificationAcceralatorSettings);
    }
}
