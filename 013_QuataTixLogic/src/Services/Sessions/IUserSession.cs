/*
 * Declares the user session used to list and update courses and notes, open note sessions, track
 * course selection, and manage subjects and user groups. It inherits resource, asset and document
 * resolution and the signed-in token. It does not inherit IUserTemporaryFileFactory or
 * IDocumentPublisher.
 */
using QuataTix.Logic.Commands;
using QuataTix.Logic.Infrastructure;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Contents;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Preferences;
using QuataTix.Logic.Services.Database;
using QuataTix.Logic.Services.Documents;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public interface IUserSession
        : IResourceResolver
        , IAssetResolver
        , ISignedInToken
        , IDocumentResolver
    {
        /// <summary>
        /// Same signature as IUserTemporaryFileFactory.CreateUserTemporaryFileAsync, declared
        /// directly because this interface does not inherit that one.
        /// </summary>
        Task<TemporaryFile> CreateUserTemporaryFileAsync(
            string extension, 
            CancellationToken cancellationToken
            );

        /// <summary>
        /// Read-only, so callers receive the watcher but cannot replace it through this interface.
        /// </summary>
        ICourseUserGroupWatcher CourseUserGroupWatcher { get; }

        /// <summary>
        /// Each List method pairs with a TryUpdateAndList method that has identical parameters and
        /// result type.
        /// </summary>
        Task<IReadOnlyCollection<LocalCourseGroupView>> ListOwnCoursesAsync(CancellationToken cancellationToken);
        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListOtherCoursesAsync(CancellationToken cancellationToken);
        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Archive listings take the year as a string, the element type ListArchiveYearsAsync
        /// returns.
        /// </summary>
        Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken);
        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken);
        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<string>> ListArchiveYearsAsync(CancellationToken cancellationToken);
        Task<IReadOnlyCollection<string>> TryUpdateAndListArchiveYearsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Courses are addressed by Guid here, while DeleteCourseAsync and the subject and group
        /// members use long ids.
        /// </summary>
        Task<LocalCourseNotesView> ListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken);
        Task<LocalCourseNotesView> TryUpdateAndListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken);

        Task<LocalCourseNoteView> GetCourseNoteAsync(
            Guid noteId,
            CancellationToken cancellationToken
            );

        Task<LocalNote> RenameNoteAsync(
            Guid noteId,
            string newName,
            CancellationToken cancellationToken
            );

        Task DeleteNoteAsync(
            Guid noteId,
            CancellationToken cancellationToken
            );

        /// <summary>
        /// The CancellationToken comes before the progress argument, as in every progress-taking
        /// member of this interface.
        /// </summary>
        Task CopyNotesAsync(
            IEnumerable<Guid> noteIds,
            Guid courseId,
            string suffix,
            CancellationToken cancellationToken,
            IProgress<double> progress
            );
        
        /// <summary>
        /// Returns an INoteSession while reporting AmountOfDataTransferred, so obtaining a session
        /// can involve transferring data.
        /// </summary>
        Task<INoteSession> GetNoteSessionAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        Task<LocalNoteView> ResolveNoteVersionConflictAsync(Guid noteId, CancellationToken cancellationToken);
        Task<NoteConflictState> GetNoteConflictStateAsync(Guid noteId, CancellationToken cancellationToken);

        /// <summary>
        /// No setter is declared. The members touching selection are SelectCourse, which takes a
        /// LocalCourseView, and ResetCourse, which takes nothing. Changes are announced through
        /// IsCourseSelectedChanged.
        /// </summary>
        bool IsCourseSelected { get; }

        event EventHandler IsCourseSelectedChanged;

        void SelectCourse(LocalCourseView course);
        void ResetCourse();

        Task EnsureNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// Like GetNoteSessionAsync, it yields an INoteSession and reports download progress.
        /// </summary>
        Task<INoteSession> CopyIncompatibleNoteAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
        Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken);
        Task<List<RemoteUserGroup>> ListUserGroupAsync(CancellationToken cancellationToken);
        Task<RemoteUserGroupEx> CreateUserGroupAsync(string name, CancellationToken cancellationToken);
        Task<Guid> CreateNoteAsync(
            Guid courseId,
            string title,
            CancellationToken cancellationToken
            );

        Task DeleteCourseAsync(long courseId, CancellationToken cancellationToken);

        Task<List<string>> ListSubjectSuggestionNamesAsync(long userGroupId, CancellationToken cancellationToken);

        Task<RemoteUserGroup> GetUserGroupByCodeAsync(string groupCode, CancellationToken cancellationToken);

        Task JoinUserGroupAsync(long groupId, CancellationToken cancellationToken);

        Task DeleteUserGroupAsync(long userGroupId, CancellationToken cancellationToken);

        Task<int> CountUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken);

        Task LeaveSubjectAsync(long subjectId, CancellationToken cancellationToken);

        Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(long subjectId, CancellationToken cancellationToken);

        /// <summary>
        /// JoinSubjectAsync and CreateCourseAsync share parameters and result;
        /// CreateSubjectAndCourseAsync takes a subject name string instead of a RemoteSubject.
        /// </summary>
        Task<LocalCourseView> JoinSubjectAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken);

        Task<LocalCourseView> CreateCourseAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken);
        Task<LocalCourseView> CreateSubjectAndCourseAsync(string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken);

        Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(long targetUserGroupId, string subjectName, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a bare Task, so its outcome reaches callers only as completion or an exception.
        /// </summary>
        Task ThrowIfExistSameNameOwnSubjectAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken);
    }
}
