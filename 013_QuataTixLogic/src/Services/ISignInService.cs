/*
 * Signs a user in with a Credential and returns the signed-in user, or runs a generic sign-in that
 * returns no user. ResetCredential returns a Credential, and the trial-school calls are inherited.
 */
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services
{
    public interface ISignInService : ITrialSchoolEntryService
    {
        Credential ResetCredential();

        Task<ISignedInUser> SignInAsync(Credential credential, CancellationToken cancellationToken);

        Task GenericSignInAsync(Credential credential, CancellationToken cancellationToken);
    }
}
