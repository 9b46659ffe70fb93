/*
 * Resolves asynchronously the root folder path for locally stored data, either for a server or for
 * a signed-in user.
 */
using System.Threading.Tasks;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Repositories
{
    public interface ILocalDataPathRootProvider
    {
        Task<string> GetServerLocalDataPathRootAsync(ServerInformation serverInformation);
        Task<string> GetUserLocalDataPathRootAsync(ISignedInUser signedInUser);
    }
}
