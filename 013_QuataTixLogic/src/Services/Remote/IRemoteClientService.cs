/*
 * Declares the remote-server operations that run on behalf of a signed-in user, split into two
 * layers. IInternalRemoteClientService covers sign-out, user groups, grades, teacher lookup,
 * teacher-password checks and impersonation. IRemoteClientService extends it with course listing,
 * temporary-teacher lookup and user refresh. Every method takes the ISignedInUserCore whose tokens
 * authorise the request, along with a CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;
using DravoNia.Foundation;


namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// Base contract. RemoteClientService in this document implements SignOutAsync,
    /// GenericUserValidateTeacherPasswordAsync, GenericUserListTeachersAsync and ImpersonateAsync
    /// through its token-renewing wrappers.
    /// </summary>
    internal interface IInternalRemoteClientService
    {

        Task SignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken);


        Task<List<RemoteGrade>> GenericUserListGradeUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken);


        Task<List<RemoteUserGroup>> ListUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken);

        Task<List<UserTag>> GenericUserListUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken);

        Task<int> CountUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken);

        Task GenericUserValidateTeacherPasswordAsync(ISignedInUserCore user, string teacherPassword, CancellationToken cancellationToken);

        Task<List<UserTag>> GenericUserListTeachersAsync(ISignedInUserCore user, CancellationToken cancellationToken);

        Task ImpersonateAsync(ISignedInUserCore user, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken);

    }


    /// <summary>
    /// Course operations come in pairs. In RemoteClientService the plain form throws on a
    /// non-success status, and the Try form returns null instead, both when offline and when the
    /// server replies with a failure.
    /// </summary>
    internal interface IRemoteClientService : IInternalRemoteClientService
    {
        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);

        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);

        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);

        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);

        Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);

        Task<ISignedInUserCore> RefreshSignedInUserIfPossibleAsync(ISignedInUserCore user, CancellationToken cancellationToken);
    }
}
