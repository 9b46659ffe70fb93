using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using QuataTix.Models.Local.Entities;
using QuataTix.Serializing;

namespace QuataTix.Services
{
    /// <summary>
    /// Student account privilege related procedures.
    /// </summary>
    public interface IImpersonateService : ISignOutService, ISignInStatusKnown, IServerDateKnown
    {
        /// <summary>
        /// Lists grade user group accessible by active student.
        /// </summary>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>User group collection.</returns>
        Task<List<RemoteGrade>> ListGradeUserGoupAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Enumerates user group.
        /// </summary>
        /// <param name="userGroupId">Target user group.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Operation.</returns>
        Task<List<UserTag>> ListUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken);

        /// <summary>
        /// Validates teacher password.
        /// </summary>
        /// <param name="teacherPassword">Teacher password.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Operation.</returns>
        Task ValidateTeacherPasswordAsync(string teacherPassword, CancellationToken cancellationToken);

        /// <summary>
        /// Enumerates teacher accounts.
        /// </summary>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Operation.</returns>
        Task<List<UserTag>> ListTeachersAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Begins impersonation.
        /// </summary>
        /// <param name="userId">Target user id.</param>
        /// <param name="teacherPassword">Teacher user password.</param>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Operation.</returns>
        Task ImpersonateAsync(long userId, SecretText teacherPassword, CancellationToken cancellationToken);
    }
}
