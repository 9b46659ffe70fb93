using QuataTix.Models.Remote;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents persisted target server settings.
    /// </summary>
    public interface IServerInformationRepository
    {
        /// <summary>
        /// Gets current target server.
        /// </summary>
        /// <returns>Server information.</returns>
        ServerInformation GetServerInformation();

        /// <summary>
        /// Saves target server.
        /// </summary>
        /// <param name="serverInformation">Server information to be saved.</param>
        void SaveServerInformation(ServerInformation serverInformation);

        /// <summary>
        /// Resets target server setting.
        /// </summary>
        void ResetServerInformation();

        /// <summary>
        /// Whether the target server can be changed.
        /// </summary>
        bool CanChangeServerInformation { get; }

        /// <summary>
        /// Default target server.
        /// </summary>
        ServerInformation DefaultServerInformation { get; }
    }
}
