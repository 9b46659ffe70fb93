/*
 * Holds the current ServerInformation, which callers can get, save or reset. It also exposes a
 * default value and a flag saying whether it may be changed.
 */
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Repositories
{
    public interface IServerInformationRepository
    {
        ServerInformation GetServerInformation();
        void SaveServerInformation(ServerInformation serverInformation);
        void ResetServerInformation();

        bool CanChangeServerInformation { get; }
        ServerInformation DefaultServerInformation { get; }
    }
}
