using QuataTix.Services;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents local settings of notification accralation.
    /// </summary>
    public interface INotificationSettingsRepository
    {
        /// <summary>
        /// System requires restart application for changing notification accralator.
        /// </summary>
        bool CanChangeNotificationAcceralatorSettings { get; }

        /// <summary>
        /// Read current notification settings.
        /// </summary>
        /// <returns>Read settings.</returns>
        NotificationAcceralatorSettings GetNotificationAcceralatorSettings();

        /// <summary>
        /// Save notification settings.
        /// </summary>
        /// <param name="notificationAcceralatorSettings">Save it.</param>
        void SaveNotificationAcceralatorSettings(NotificationAcceralatorSettings notificationAcceralatorSettings);
    }
}
