/*
 * Declares the per-user surface for courses, remote users, submissions, notes, material-box
 * folders and files, unread counts, screen sharing and user groups. It also inherits
 * temporary-file creation, the signed-in token, resource, asset and document resolution, and
 * document publishing. Most members are asynchronous and take a CancellationToken. The six
 * exceptions are SubscribeCourse, SubmitCardsToSelected, SaveLastCheckSubmittedFilesAt,
 * RestoreLastCheckSubmittedFilesAt, SetCurrentNoteId and ClearCurrentNoteId, which are
 * synchronous. Notes and local courses use Guid ids, while remote courses, documents, groups and
 * submissions use long ids. BeginTransactionAsync hands out an IUserTransaction for one local
 * note.
 */
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Remote;
using DravoNia.Foundation;
using DravoNia.UI;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
    public interface IUserContext
        : IUserTemporaryFileFactory
        , ISignedInToken
        , IResourceResolver
        , IAssetResolver
        , IDocumentResolver
        , IDocumentPublisher
    {
        Task RunSynchronizeAsync(CancellationToken cancellationToken);

        Task<RemoteUser> GetUserAsync(long userId, CancellationToken cancellationToken);
        Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(long courseId, CancellationToken cancellationToken);

        /// <summary>
        /// Own, other and archive course listings come in pairs: a List method and a
        /// TryUpdateAndList method with identical parameters and the same result type, so a caller
        /// can swap one for the other.
        /// </summary>
        Task<IReadOnlyCollection<LocalCourseGroupView>> ListOwnCoursesAsync(CancellationToken cancellationToken);
        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListOtherCoursesAsync(CancellationToken cancellationToken);
        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken);
        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken);
        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken);

        /// <summary>
        /// Years are strings, the same type the archive listing methods take as their year
        /// argument.
        /// </summary>
        Task<IReadOnlyCollection<string>> ListArchiveYearsAsync(CancellationToken cancellationToken);
        Task<IReadOnlyCollection<string>> TryUpdateAndListArchiveYearsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Synchronous and without a CancellationToken, it returns a RemoteSubscription typed to
        /// RemoteCourseChannel and receives the IRemoteNotificationCallback at subscription time.
        /// </summary>
        RemoteSubscription<RemoteCourseChannel> SubscribeCourse(long courseId, IRemoteNotificationCallback callback);
        Task<RemoteCourseDetails> GetCourseDetailsAsync(long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// The timeout is given in whole minutes as an int.
        /// </summary>
        Task AttendCourseAsync(long remoteCourseId, int timeoutMinutes, CancellationToken cancellationToken);
        Task EnterBackgroundAsync(CancellationToken cancellationToken);
        Task PingAsync(CancellationToken cancellationToken);
        Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(long courseId, CancellationToken cancellationToken);

        Task LockScreenAsync(long courseId, CancellationToken cancellationToken);
        Task UnlockScreenAsync(long courseId, CancellationToken cancellationToken);

        Task SetEnableTunnelAsync(long courseId, bool isEnabled, CancellationToken cancellationToken);

        /// <summary>
        /// The share timeline is bounded by a long beforeId. The submission timeline is bounded
        /// instead by a nullable DateTimeOffset plus the current submission number, so a null
        /// timestamp is allowed there.
        /// </summary>
        Task<RemoteTimeline> ListShareTimelineAsync(long courseId, long beforeId, CancellationToken cancellationToken);
        Task<RemoteTimeline> ListSubmissionTimelineAsync(long courseId, DateTimeOffset? beforeTimestamp, long currentSubmissionNumber, CancellationToken cancellationToken);

        /// <summary>
        /// The caller supplies both a multi-submission flag and a legacy submission number, a
        /// nullable beforeSubmissionNumber, and the ServerClock the listing is computed against.
        /// </summary>
        Task<SubmissionList> ListSubmissionHeadlineAsync(long courseId, bool isMultiSubmissionEnabled, long legacyCurrentSubmissionNumber, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken);

        Task<OpenSubmissionList> ListOpenSubmissionsAsync(long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// The Legacy variants differ from their counterparts further down:
        /// LegacyStartNewSubmissionAsync takes no expiry, and LegacyUpdateSubmissionMessageAsync
        /// takes no submission number.
        /// </summary>
        Task<long> LegacyReOpenSubmissionAsync(long courseId, long submissionNumber, CancellationToken cancellationToken);
        Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(long courseId, string message, CancellationToken cancellationToken);
        Task LegacyUpdateSubmissionMessageAsync(long courseId, string message, CancellationToken cancellationToken);
        Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(long courseId, long submissionNumber, CancellationToken cancellationToken);
        /// <summary>
        /// Returns void and takes no CancellationToken, so callers get no completion or failure
        /// signal from this call itself.
        /// </summary>
        void SubmitCardsToSelected(long remoteCourseId, SubmissionTag submissionTag, IEnumerable<ICard> cards);

        Task<LocalCourseNotesView> ListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken);
        Task<LocalCourseNoteView> GetCourseNoteViewAsync(Guid noteId, CancellationToken cancellationToken);
        Task DeleteNoteAsync(Guid noteId, CancellationToken cancellationToken);
        Task<LocalNote> RenameNoteAsync(Guid noteId, string newName, CancellationToken cancellationToken);

        Task<LocalNote> FindLastAccessedNoteAsync(CancellationToken cancellationToken);

        Task<bool> IsNewerNoteAvailableAsync(Guid noteId, CancellationToken cancellationToken);
        /// <summary>
        /// The CancellationToken comes before the IProgress argument here, as in every
        /// progress-taking member of this interface.
        /// </summary>
        Task<CardClip> GetNoteDataAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
        Task<Guid> CreateNoteAsync(Guid courseId, string title, CancellationToken cancellationToken);
        Task SaveNoteDataAsync(Guid noteId, CardClip cardClip, bool immediateUpload, CancellationToken cancellationToken);

        Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken);

        /// <summary>
        /// Folders are created under a MaterialBoxFolder but renamed, moved, copied and deleted by
        /// long documentGroupId. Moves and copies name the destination by a string token rather
        /// than an id.
        /// </summary>
        Task<MaterialBoxFolder> AddMaterialBoxSubfolderAsync(
            MaterialBoxFolder toFolder,
            string name,
            CancellationToken cancellationToken
            );

        Task RenameMaterialBoxFolderAsync(
            long documentGroupId,
            string name,
            CancellationToken cancellationToken
            );

        Task MoveMaterialBoxFoldersAsync(
            IEnumerable<long> documentGroupIds,
            string toDocumentGroupToken,
            CancellationToken cancellationToken
            );

        Task CopyMaterialBoxFoldersAsync(
            IEnumerable<long> documentGroupIds,
            string toDocumentGroupToken,
            CancellationToken cancellationToken
            );

        Task DeleteMaterialBoxFoldersAsync(
            IEnumerable<long> documentGroupIds,
            CancellationToken cancellationToken
            );

        /// <summary>
        /// File operations mirror the folder ones by long documentId, with
        /// DeleteMaterialBoxFileAsync for one id and DeleteMaterialBoxFilesAsync for a batch.
        /// </summary>
        Task RenameMaterialBoxFileAsync(
            long documentId,
            string name,
            CancellationToken cancellationToken
            );

        Task MoveMaterialBoxFilesAsync(
            IEnumerable<long> documentIds,
            string toDocumentGroupToken,
            CancellationToken cancellationToken
            );

        Task CopyMaterialBoxFilesAsync(
            IEnumerable<long> documentIds,
            string toDocumentGroupToken,
            CancellationToken cancellationToken
            );

        Task DeleteMaterialBoxFileAsync(
            long documentId,
            CancellationToken cancellationToken
            );

        Task DeleteMaterialBoxFilesAsync(
            IEnumerable<long> documentIds,
            CancellationToken cancellationToken
            );

        /// <summary>
        /// Returns int?, so a caller must handle a null count as well as zero.
        /// </summary>
        Task<int?> TryCountUnreadSharedFilesAsync(
            long courseId, 
            CancellationToken cancellationToken);

        Task<int?> TryCountUnreadDistributedFilesAsync(
            long courseId,
            CancellationToken cancellationToken);

        /// <summary>
        /// Takes a since timestamp of the same DateTimeOffset type that the synchronous per-course
        /// Save and Restore pair below takes and returns.
        /// </summary>
        Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(long courseId, long submissionNumber, DateTimeOffset since, CancellationToken cancellationToken);

        Task MarkDocumentAsReadAsync(long documentId, CancellationToken cancellationToken);
        
        /// <summary>
        /// Save takes a DateTimeOffset for a course id and Restore returns one. Because Restore's
        /// return type is not nullable, a course never saved still yields some DateTimeOffset or an
        /// exception.
        /// </summary>
        void SaveLastCheckSubmittedFilesAt(
            long courseId, 
            DateTimeOffset timestamp);

        DateTimeOffset RestoreLastCheckSubmittedFilesAt(long courseId);

        /// <summary>
        /// The returned IUserTransaction is IAsyncDisposable and has its own CommitAsync, so the
        /// caller is responsible for committing and disposing it.
        /// </summary>
        Task<IUserTransaction> BeginTransactionAsync(Guid localNoteId, CancellationToken cancellationToken);

        Task<Document> PrepareLocalDocumentAsync(long remoteId, string extension, int frameCount, CancellationToken cancellationToken);

        Task DeleteSubmissionAsync(long courseId, long submissionNumber, CancellationToken cancellationToken);
        Task<LocalCourseNotesView> TryUpdateAndListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken);

        Task CopyNotesAsync(
            IEnumerable<Guid> noteIds,
            Guid courseId,
            string suffix,
            CancellationToken cancellationToken,
            IProgress<double> progress
            );

        /// <summary>
        /// Returns a bool and reports ProgressMessage values, whereas CopyNotesAsync reports
        /// progress as a double.
        /// </summary>
        Task<bool> UploadAllDirtyNotesAsync(
            CancellationToken cancellationToken,
            IProgress<ProgressMessage> progress
            );

        Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken);
        Task<LocalNoteView> ResolveNoteVersionConflictAsync(Guid noteId, CancellationToken cancellationToken);
        /// <summary>
        /// Returns one of the three NoteConflictState values declared at the end of this file.
        /// </summary>
        Task<NoteConflictState> GetNoteConflictStateAsync(Guid noteId, CancellationToken cancellationToken);

        /// <summary>
        /// Synchronous setter and clearer for a current note id; no getter is declared here.
        /// </summary>
        void SetCurrentNoteId(Guid noteId);
        void ClearCurrentNoteId();

        Task<LocalNoteView> GetNoteViewAsync(Guid noteId, CancellationToken cancellationToken);

        /// <summary>
        /// ShareScreenAsync, EnsureNewScreenSharingAsync and UpdateSharedScreenAsync carry the
        /// shared state as a string data payload. The preparing, readied and update calls also name
        /// a string screen or sharing id.
        /// </summary>
        Task<string> TryGetCurrentScreenSharingStateAsync(long courseId, CancellationToken cancellationToken);
        Task ShareScreenAsync(long courseId, string data, CancellationToken cancellationToken);
        Task EndScreenSharingAsync(long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// Returns a long and reports UploadProgressInfo rather than AmountOfDataTransferred.
        /// </summary>
        Task<long> UploadScreenSharingTemporaryDocumentAsync(long courseId, IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress);
        Task NotifyScreenSharingPreparingAsync(long courseId, string screenId, CancellationToken cancellationToken);
        Task NotifyScreenSharingReadiedAsync(long courseId, string screenId, CancellationToken cancellationToken);
        Task UpdateSharedScreenAsync(long courseId, string screenSharingId, string data, CancellationToken cancellationToken);
        Task EnsureNewScreenSharingAsync(long courseId, string data, CancellationToken cancellationToken);
        Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(long courseId, string screenSharingId, CancellationToken cancellationToken);

        Task TriggerUploadNoteAsync(Guid localNoteId, CancellationToken cancellationToken);
        Task DelayNoteUploadingAsync(Guid localNoteId, CancellationToken cancellationToken);

        Task<RemoteUserGroupEx> CreateUserGroupAsync(string name, CancellationToken cancellationToken);

        Task<string> GetUserGroupCodeAsync(long groupId, CancellationToken cancellationToken);

        Task<int> CountUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken);

        /// <summary>
        /// Counterparts of the two TryCount methods above, taking the same long course id.
        /// </summary>
        Task ClearUnreadSharedFilesCountAsync(long courseId, CancellationToken cancellationToken);

        Task ClearUnreadDistributedFilesCountAsync(long courseId, CancellationToken cancellationToken);

        Task SetSubmissionSuppressNameStateAsync(long courseId, long submissionNumber, bool hideAuthor, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike LegacyStartNewSubmissionAsync, this takes an expiry;
        /// UpdateExpiryDateInSubmissionAsync takes a new one by submission number.
        /// </summary>
        Task<NewSubmissionResult> StartNewSubmissionAsync(long courseId, string message, DateTimeOffset expiry, CancellationToken cancellationToken);
        Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(long courseId, DateTimeOffset since, CancellationToken cancellationToken);

        Task UpdateRevealAnswerInSubmissionAsync(long courseId, long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken);
        Task UpdateSubmissionMessageAsync(long courseId, long submissionNumber, string message, CancellationToken cancellationToken);
        Task UpdateExpiryDateInSubmissionAsync(long courseId, long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken);

        Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(long courseId, long submissionNumber, CancellationToken cancellationToken);

        Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(long courseId, CancellationToken cancellationToken);
        Task EnsureNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
        Task<LocalCourseNoteView> CopyIncompatibleNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);

        /// <summary>
        /// queryId and queryAfter are both nullable, and Timeline2 is a different result type from
        /// the RemoteTimeline of the earlier timeline methods.
        /// </summary>
        Task<Timeline2> ListTimelineEntriesAsync(long courseId, long? queryId, bool? queryAfter, CancellationToken cancellationToken);
        Task<int?> TryCountUnreadTimelineEntriesAsync(long courseId, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Values follow declaration order, so Normal is 0 and default(NoteConflictState) is Normal.
    /// </summary>
    public enum NoteConflictState
    {
        Normal,
        VersionConflict,
        NewVersionAvailable
    }
}
