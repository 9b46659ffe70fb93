/*
 * Declares a user-level contract that overlaps IUserContext: course and archive listings, course
 * notes and their conflicts, note sessions, user groups, subjects and courses. It also holds a
 * course-selection state with a change event, on top of the resolver and signed-in-token
 * interfaces it extends. Where IUserContext returns note data or views, this contract hands back
 * INoteSession objects. Every asynchronous member takes a CancellationToken; SelectCourse,
 * ResetCourse, the two properties and the event are the synchronous members.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Sessions
{
    public interface IUserSession : IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver
    {
        /// <summary>
        /// This has the same signature as IUserTemporaryFileFactory's method, but IUserSession does
        /// not extend that interface, so an IUserSession cannot be passed where an
        /// IUserTemporaryFileFactory is expected.
        /// </summary>
        Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken);

        /// <summary>
        /// These listing methods match IUserContext's signatures one for one, including the List
        /// and TryUpdateAndList pairs.
        /// </summary>
        Task<IReadOnlyCollection<LocalCourseGroupView>> ListOwnCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListOtherCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<string>> ListArchiveYearsAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<string>> TryUpdateAndListArchiveYearsAsync(CancellationToken cancellationToken);

        Task<LocalCourseNotesView> ListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken);

        Task<LocalCourseNotesView> TryUpdateAndListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken);

        /// <summary>
        /// IUserContext names this GetCourseNoteViewAsync; here too the result is non-nullable.
        /// </summary>
        Task<LocalCourseNoteView> GetCourseNoteAsync(Guid noteId, CancellationToken cancellationToken);

        Task<LocalNote> RenameNoteAsync(Guid noteId, string newName, CancellationToken cancellationToken);

        Task DeleteNoteAsync(Guid noteId, CancellationToken cancellationToken);

        Task CopyNotesAsync(IEnumerable<Guid> noteIds, Guid courseId, string suffix, CancellationToken cancellationToken, IProgress<double> progress);

        /// <summary>
        /// Returns an INoteSession; the token comes before the optional download progress.
        /// </summary>
        Task<INoteSession> GetNoteSessionAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress);

        Task<LocalNoteView> ResolveNoteVersionConflictAsync(Guid noteId, CancellationToken cancellationToken);

        Task<NoteConflictState> GetNoteConflictStateAsync(Guid noteId, CancellationToken cancellationToken);

        Task<Guid> CreateNoteAsync(Guid courseId, string title, CancellationToken cancellationToken);

        /// <summary>
        /// Takes a whole RemoteUserGroup, while deletion, counting and subject suggestions take a
        /// long group id.
        /// </summary>
        Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken);

        Task<List<RemoteUserGroup>> ListUserGroupAsync(CancellationToken cancellationToken);

        Task<RemoteUserGroupEx> CreateUserGroupAsync(string name, CancellationToken cancellationToken);

        Task DeleteCourseAsync(long courseId, CancellationToken cancellationToken);

        Task<List<string>> ListSubjectSuggestionNamesAsync(long userGroupId, CancellationToken cancellationToken);

        /// <summary>
        /// The result is nullable, so a code can yield no group.
        /// </summary>
        Task<RemoteUserGroup?> GetUserGroupByCodeAsync(string groupCode, CancellationToken cancellationToken);

        Task JoinUserGroupAsync(long groupId, CancellationToken cancellationToken);

        Task DeleteUserGroupAsync(long userGroupId, CancellationToken cancellationToken);

        Task<int> CountUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken);

        Task LeaveSubjectAsync(long subjectId, CancellationToken cancellationToken);

        Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(long subjectId, CancellationToken cancellationToken);

        /// <summary>
        /// Join, create-course and create-subject-and-course all return a LocalCourseView, the type
        /// SelectCourse accepts.
        /// </summary>
        Task<LocalCourseView> JoinSubjectAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken);

        Task<LocalCourseView> CreateCourseAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken);

        Task<LocalCourseView> CreateSubjectAndCourseAsync(string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken);

        Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(long targetUserGroupId, string subjectName, CancellationToken cancellationToken);

        /// <summary>
        /// The task carries no result, so a failed check can only surface by faulting it.
        /// </summary>
        Task ThrowIfExistSameNameOwnSubjectAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken);

        ICourseUserGroupWatcher CourseUserGroupWatcher { get; }

        /// <summary>
        /// IsCourseSelected pairs with its nullable change event, so an implementation raising it
        /// must allow for no subscribers. SelectCourse and ResetCourse are the synchronous ways to
        /// set and clear the selection.
        /// </summary>
        Boolean IsCourseSelected { get; }
        event EventHandler? IsCourseSelectedChanged;
        void SelectCourse(LocalCourseView course);
        void ResetCourse();

        Task EnsureNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress);

        /// <summary>
        /// Unlike IUserContext's counterpart, the result is an INoteSession.
        /// </summary>
        Task<INoteSession> CopyIncompatibleNoteAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress);
    }
}
