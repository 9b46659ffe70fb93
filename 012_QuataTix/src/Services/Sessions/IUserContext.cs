/*
 * Declares the broad per-user contract: course listings and archives, remote course actions,
 * submissions, notes, material box folders and files, screen sharing, note uploading and user
 * groups. It adds these to six inherited interfaces, IUserTemporaryFileFactory, ISignedInToken,
 * IResourceResolver, IAssetResolver, IDocumentResolver and IDocumentPublisher. Every member
 * returning Task takes a CancellationToken; the only synchronous members are SubscribeCourse,
 * SubmitCardsToSelected, the last-check timestamp pair and the current-note setters. Remote course
 * calls take a long course id, while note calls take Guid ids. BeginTransactionAsync takes a note
 * Guid and returns an IUserTransaction, which the caller holds, commits and disposes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Materials;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Remote;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public interface IUserContext : IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region 資源系メソッド

        Task RunSynchronizeAsync(CancellationToken cancellationToken);

        Task<RemoteUser> GetUserAsync(long userId, CancellationToken cancellationToken);

        Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(long courseId, CancellationToken cancellationToken);

        /// <summary>
        /// Each List method here has a TryUpdateAndList twin with identical parameters and result
        /// type, and both return non-null read-only collections, so a caller can switch between
        /// them without changing how it consumes the result.
        /// </summary>
        Task<IReadOnlyCollection<LocalCourseGroupView>> ListOwnCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListOtherCoursesAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Archive calls take the year as a string, the same type that ListArchiveYearsAsync and
        /// TryUpdateAndListArchiveYearsAsync return in their collections.
        /// </summary>
        Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken);

        Task<IReadOnlyCollection<string>> ListArchiveYearsAsync(CancellationToken cancellationToken);

        Task<IReadOnlyCollection<string>> TryUpdateAndListArchiveYearsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Synchronous and without a cancellation token: the callback is supplied up front, and the
        /// RemoteSubscription comes back immediately for the caller to keep.
        /// </summary>
        RemoteSubscription<RemoteCourseChannel> SubscribeCourse(long courseId, IRemoteNotificationCallback callback);

        Task<RemoteCourseDetails> GetCourseDetailsAsync(long courseId, CancellationToken cancellationToken);

        /// <summary>
        /// The timeout is a whole number of minutes as an int; the self-study variant below takes
        /// the same timeout but no course id.
        /// </summary>
        Task AttendCourseAsync(long remoteCourseId, int timeoutMinutes, CancellationToken cancellationToken);

        Task AttendSelfStudyCourseAsync(int timeoutMinutes, CancellationToken cancellationToken);

        Task EnterBackgroundAsync(CancellationToken cancellationToken);

        Task PingAsync(CancellationToken cancellationToken);

        Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(long courseId, CancellationToken cancellationToken);

        Task LockScreenAsync(long courseId, CancellationToken cancellationToken);

        Task UnlockScreenAsync(long courseId, CancellationToken cancellationToken);

        Task SetEnableTunnelAsync(long courseId, bool isEnabled, CancellationToken cancellationToken);

        /// <summary>
        /// The share timeline pages by a long beforeId, while the submission timeline below pages
        /// by a nullable timestamp together with the current submission number.
        /// </summary>
        Task<RemoteTimeline> ListShareTimelineAsync(long courseId, long beforeId, CancellationToken cancellationToken);

        Task<RemoteTimeline> ListSubmissionTimelineAsync(long courseId, DateTimeOffset? beforeTimestamp, long currentSubmissionNumber, CancellationToken cancellationToken);

        /// <summary>
        /// Takes the multi-submission flag and a legacy current submission number together, plus a
        /// nullable before-number and a ServerClock.
        /// </summary>
        Task<SubmissionList> ListSubmissionHeadlineAsync(long courseId, bool isMultiSubmissionEnabled, long legacyCurrentSubmissionNumber, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken);

        Task<OpenSubmissionList> ListOpenSubmissionsAsync(long courseId, CancellationToken cancellationToken);

        Task<long> LegacyReOpenSubmissionAsync(long courseId, long submissionNumber, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike StartNewSubmissionAsync, this takes no expiry. The legacy message update below
        /// names only the course and no submission number, unlike UpdateSubmissionMessageAsync.
        /// </summary>
        Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(long courseId, string message, CancellationToken cancellationToken);

        Task LegacyUpdateSubmissionMessageAsync(long courseId, string message, CancellationToken cancellationToken);

        Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(long courseId, long submissionNumber, CancellationToken cancellationToken);

        /// <summary>
        /// Synchronous and void although it targets a remote course, so the call returns without
        /// any result, and no failure can reach the caller through its return value.
        /// </summary>
        void SubmitCardsToSelected(long remoteCourseId, SubmissionTag submissionTag, IEnumerable<ICard> cards);

        Task<LocalCourseNotesView> ListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken);

        Task<LocalCourseNoteView> GetCourseNoteViewAsync(Guid noteId, CancellationToken cancellationToken);

        Task DeleteNoteAsync(Guid noteId, CancellationToken cancellationToken);

        Task<LocalNote> RenameNoteAsync(Guid noteId, string newName, CancellationToken cancellationToken);

        /// <summary>
        /// May yield null, so callers must handle there being no such note.
        /// </summary>
        Task<LocalNote?> FindLastAccessedNoteAsync(CancellationToken cancellationToken);

        Task<Boolean> IsNewerNoteAvailableAsync(Guid noteId, CancellationToken cancellationToken);

        /// <summary>
        /// The cancellation token comes before the optional progress reporter, which may be null;
        /// the same order recurs in the note-file and document methods below.
        /// </summary>
        Task<CardClip> GetNoteDataAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress);

        Task<Guid> CreateNoteAsync(Guid courseId, String title, CancellationToken cancellationToken);

        Task SaveNoteDataAsync(Guid noteId, CardClip cardClip, Boolean immediateUpload, CancellationToken cancellationToken);

        /// <summary>
        /// May yield null, whereas adding a subfolder takes a MaterialBoxFolder and returns a new
        /// one.
        /// </summary>
        Task<MaterialBoxContents?> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken);

        Task<MaterialBoxFolder> AddMaterialBoxSubfolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken);

        /// <summary>
        /// Existing folders are addressed by a long documentGroupId, while move and copy name their
        /// destination by a string group token.
        /// </summary>
        Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, CancellationToken cancellationToken);

        Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);

        Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);

        Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, CancellationToken cancellationToken);

        Task RenameMaterialBoxFileAsync(long documentId, string name, CancellationToken cancellationToken);

        Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);

        Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);

        /// <summary>
        /// Single and batch deletes exist side by side; the batch form accepts any IEnumerable of
        /// ids.
        /// </summary>
        Task DeleteMaterialBoxFileAsync(long documentId, CancellationToken cancellationToken);

        Task DeleteMaterialBoxFilesAsync(IEnumerable<long> documentIds, CancellationToken cancellationToken);

        /// <summary>
        /// The result is int?, so null is a separate outcome from a count of 0; the Clear methods
        /// further down take the same course id.
        /// </summary>
        Task<int?> TryCountUnreadSharedFilesAsync(long courseId, CancellationToken cancellationToken);

        Task<int?> TryCountUnreadDistributedFilesAsync(long courseId, CancellationToken cancellationToken);

        /// <summary>
        /// The list here is nullable, while TryGetAllRecentlySubmittedFilesAsync further down
        /// returns a non-null list despite the same Try prefix.
        /// </summary>
        Task<List<RecentSubmittedDocument>?> TryGetRecentlySubmittedFilesAsync(long courseId, long submissionNumber, DateTimeOffset since, CancellationToken cancellationToken);

        Task MarkDocumentAsReadAsync(long documentId, CancellationToken cancellationToken);

        /// <summary>
        /// Synchronous pair keyed by course id. Restore returns a non-nullable DateTimeOffset, so
        /// an implementation must produce some value even for a course never saved.
        /// </summary>
        void SaveLastCheckSubmittedFilesAt(long courseId, DateTimeOffset timestamp);

        DateTimeOffset RestoreLastCheckSubmittedFilesAt(long courseId);

        Task<IUserTransaction> BeginTransactionAsync(Guid localNoteId, CancellationToken cancellationToken);

        Task<Document> PrepareLocalDocumentAsync(long remoteId, string extension, int frameCount, CancellationToken cancellationToken);

        Task DeleteSubmissionAsync(long courseId, long submissionNumber, CancellationToken cancellationToken);

        Task<LocalCourseNotesView> TryUpdateAndListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken);

        /// <summary>
        /// Progress here is a non-nullable IProgress&lt;double&gt;, unlike the nullable
        /// transfer-progress parameters elsewhere.
        /// </summary>
        Task CopyNotesAsync(IEnumerable<Guid> noteIds, Guid courseId, string suffix, CancellationToken cancellationToken, IProgress<double> progress);

        /// <summary>
        /// Returns a Boolean and requires a non-null IProgress&lt;ProgressMessage&gt;.
        /// </summary>
        Task<Boolean> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> progress);

        Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken);

        Task<LocalNoteView> ResolveNoteVersionConflictAsync(Guid noteId, CancellationToken cancellationToken);

        /// <summary>
        /// Yields one of Normal, VersionConflict or NewVersionAvailable.
        /// </summary>
        Task<NoteConflictState> GetNoteConflictStateAsync(Guid noteId, CancellationToken cancellationToken);
        #endregion

        #region 状態依存メソッド
        /// <summary>
        /// Synchronous setters with no matching getter on this interface, so the current note id is
        /// state kept inside the implementation.
        /// </summary>
        void SetCurrentNoteId(Guid noteId);
        void ClearCurrentNoteId();

        /// <summary>
        /// The result is nullable, unlike GetCourseNoteViewAsync, so a missing view must be
        /// handled.
        /// </summary>
        Task<LocalNoteView?> GetNoteViewAsync(Guid noteId, CancellationToken cancellationToken);
        #endregion

        #region 画面共有メソッド
        /// <summary>
        /// Screen-sharing state and payloads travel as strings; this read may yield null.
        /// </summary>
        Task<string?> TryGetCurrentScreenSharingStateAsync(long courseId, CancellationToken cancellationToken);
        Task ShareScreenAsync(long courseId, string data, CancellationToken cancellationToken);
        Task EndScreenSharingAsync(long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// Returns a long; the progress reporter is optional and follows the token.
        /// </summary>
        Task<long> UploadScreenSharingTemporaryDocumentAsync(long courseId, IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo>? progress);
        /// <summary>
        /// The two notifications take a screenId, while the update and the readied-users query take
        /// a screenSharingId.
        /// </summary>
        Task NotifyScreenSharingPreparingAsync(long courseId, string screenId, CancellationToken cancellationToken);
        Task NotifyScreenSharingReadiedAsync(long courseId, string screenId, CancellationToken cancellationToken);
        Task UpdateSharedScreenAsync(long courseId, string screenSharingId, string data, CancellationToken cancellationToken);
        /// <summary>
        /// Same parameters as ShareScreenAsync.
        /// </summary>
        Task EnsureNewScreenSharingAsync(long courseId, string data, CancellationToken cancellationToken);
        Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(long courseId, string screenSharingId, CancellationToken cancellationToken);
        #endregion

        #region ノートアップロード系メソッド
        /// <summary>
        /// Both upload controls take a note Guid rather than a remote id.
        /// </summary>
        Task TriggerUploadNoteAsync(Guid localNoteId, CancellationToken cancellationToken);

        Task DelayNoteUploadingAsync(Guid localNoteId, CancellationToken cancellationToken);
        #endregion

        #region ユーザー グループ系メソッド
        Task<RemoteUserGroupEx> CreateUserGroupAsync(string name, CancellationToken cancellationToken);
        Task<string> GetUserGroupCodeAsync(long groupId, CancellationToken cancellationToken);
        Task<int> CountUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken);
        #endregion

        /// <summary>
        /// Counterparts of the TryCount methods above, keyed by the same long course id.
        /// </summary>
        Task ClearUnreadSharedFilesCountAsync(long courseId, CancellationToken cancellationToken);

        Task ClearUnreadDistributedFilesCountAsync(long courseId, CancellationToken cancellationToken);

        Task SetSubmissionSuppressNameStateAsync(long courseId, long submissionNumber, bool hideAuthor, CancellationToken cancellationToken);

        #region 提出 (2018-11~)
        /// <summary>
        /// Unlike the legacy start, this carries an expiry, and later updates address the
        /// submission by course id plus submission number.
        /// </summary>
        Task<NewSubmissionResult> StartNewSubmissionAsync(long courseId, string message, DateTimeOffset expiry, CancellationToken cancellationToken);

        Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(long courseId, DateTimeOffset since, CancellationToken cancellationToken);

        Task UpdateRevealAnswerInSubmissionAsync(long courseId, long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken);

        Task UpdateSubmissionMessageAsync(long courseId, long submissionNumber, string message, CancellationToken cancellationToken);

        Task UpdateExpiryDateInSubmissionAsync(long courseId, long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken);

        /// <summary>
        /// May yield null.
        /// </summary>
        Task<RemoteSubmissionDetails?> GetSubmissionDetailsAsync(long courseId, long submissionNumber, CancellationToken cancellationToken);

        Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(long courseId, CancellationToken cancellationToken);
        #endregion

        Task EnsureNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress);

        /// <summary>
        /// Returns a LocalCourseNoteView, whereas IUserSession.CopyIncompatibleNoteAsync returns an
        /// INoteSession.
        /// </summary>
        Task<LocalCourseNoteView> CopyIncompatibleNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress);

        Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? progress);

        /// <summary>
        /// Both paging arguments are nullable, so either can be omitted.
        /// </summary>
        Task<Timeline2> ListTimelineEntriesAsync(long courseId, long? queryId, bool? queryAfter, CancellationToken cancellationToken);

        /// <summary>
        /// The count is nullable, as with the other TryCount methods.
        /// </summary>
        Task<int?> TryCountUnreadTimelineEntriesAsync(long courseId, CancellationToken cancellationToken);
    }
}
