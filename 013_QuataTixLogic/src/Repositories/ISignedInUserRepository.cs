/*
 * Persists the signed-in user. Saving is asynchronous. Restoring returns either the Credential or
 * the user record, and two clear methods remove the stored user or the personal one.
 */
using System.Threading.Tasks;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Repositories
{
    public interface ISignedInUserRepository
    {
        Task SaveSignedInUserAsync(ISignedInUserCore signedInUser);
        Credential RestoreCredential();
        ISignedInUserCore RestoreSignedInUser();
        void ClearSignedInUser();
        void ClearSignedInPersonalUser();
    }
}
