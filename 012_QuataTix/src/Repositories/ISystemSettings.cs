using QuataTix.Models.Remote;
using QuataTix.Services;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents system-wide settings.
    /// </summary>
    public interface ISystemSettings
    {
        /// <summary>
        /// Server information.
        /// </summary>
        ServerInformation ServerInformation { get; }

        /// <summary>
        /// Gets or sets notification settings.
        /// </summary>
        NotificationAcceralatorSettings? NotificationAcceralatorSettings { get; set; }

        /// <summary>
        /// Gets or sets quick login settings.
        /// </summary>
        Credential QuickLoginSettings { get; set; }

        /// <summary>
        /// Gets or sets whether internal camera is used.
        /// </summary>
        bool? UseInternalCamera { get; set; }
    }
}
