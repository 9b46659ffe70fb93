using System.Threading.Tasks;
using QuataTix.Models.Remote;

namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents persisted signed-in user.
    /// </summary>
    public interface ISignedInUserRepository
    {
        /// <summary>
        /// Saves signed-in user.
        /// </summary>
        /// <param name="signedInUser">Signed-in user.</param>
        /// <returns>Operation.</returns>
        Task SaveSignedInUserAsync(ISignedInUserCore signedInUser);

        /// <summary>
        /// Restores saved credential.
        /// </summary>
        /// <returns>Credential.</returns>
        Credential RestoreCredential();

        /// <summary>
        /// Restores saved signed-in user.
        /// </summary>
        /// <returns>Signed-in user.</returns>
        ISignedInUserCore RestoreSignedInUser();

        /// <summary>
        /// Clears saved signed-in user.
        /// </summary>
        void ClearSignedInUser();

        /// <summary>
        /// Clears saved personalized user.
        /// </summary>
        void ClearSignedInPersonalUser();
    }
}
