/*
 * Lets a signed-in teacher act as another user. Callers can list grade groups, the users in a
 * group and the teachers, and validate a teacher password. ImpersonateAsync takes a user id and a
 * SecretText password. The interface also inherits sign-out, sign-in status and server date
 * queries, and each call takes a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services
{
    public interface IImpersonateService : ISignOutService, ISignInStatusKnown, IServerDateKnown
    {
        Task<List<RemoteGrade>> ListGradeUserGoupAsync(CancellationToken cancellationToken);
        Task<List<UserTag>> ListUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken);
        Task ValidateTeacherPasswordAsync(string teacherPassword, CancellationToken cancellationToken);
        Task<List<UserTag>> ListTeachersAsync(CancellationToken cancellationToken);

        Task ImpersonateAsync(long userId, SecretText teacherPassword, CancellationToken cancellationToken);
    }
}
