using QuataTix.Models.Remote;
using System.Threading.Tasks;
using System.Threading;

namespace QuataTix.Services
{
    /// <summary>
    /// Sign-in service.
    /// </summary>
    public interface ISignInService : ITrialSchoolEntryService
    {
        /// <summary>
        /// Discords current credential.
        /// </summary>
        /// <remarks>
        /// Should be called if SignedInUser exists.
        /// </remarks>
        /// <returns>New credential.</returns>
        Credential ResetCredential();

        /// <summary>
        /// Sign-in with credential.
        /// </summary>
        /// <param name="credential">Credential.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Signed-in user.</returns>
        Task<ISignedInUser> SignInAsync(Credential credential, CancellationToken cancellationToken);

        /// <summary>
        /// Senses whether the specified password is accepted.
        /// </summary>
        /// <param name="credential">Credential.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        Task GenericSignInAsync(Credential credential, CancellationToken cancellationToken);
    }
}
