/*
 * Declares the operations the app can ask of the remote service: sign-in and sign-out, course,
 * subject and user-group management, note and document transfer, submissions, material-box files,
 * screen sharing and per-page annotation layers. Nearly every method takes the ISignedInUserCore
 * produced by SignInAsync or RefreshSignedInUserIfPossibleAsync as its first argument, so a caller
 * signs in first and passes that user to each later call. Only QueryServerCapabilitiesAsync,
 * IsAvailableSchoolIdAsync, CreateTrialSchoolAsync, QueryServerDateAsync and DirectDownloadAsync
 * take no user. Every method returns a Task and takes a CancellationToken, and wherever an
 * IProgress<AmountOfDataTransferred> appears it comes after that token. Many calls come in plain
 * and Try pairs with the same parameters, and some Try forms return nullable types where the plain
 * form does not.
 */
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using DravoNiaDX;
using DravoNia.Foundation;
using DravoNia.UI;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// RemoteClientService implements this interface and also IDisposable, which the interface
    /// itself does not extend, so disposal is not reachable through an IRemoteClientService
    /// reference without a cast.
    /// </summary>
    public interface IRemoteClientService
    {
        /// <summary>
        /// The ISignedInUserCore returned here is the handle the user-taking methods below expect,
        /// and SignOutAsync takes the same handle back.
        /// </summary>
        Task<ISignedInUserCore> SignInAsync(Credential credential, CancellationToken cancellationToken);
        Task SignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        /// <summary>
        /// School-wide and teacher course lists use RemoteCourseCategory&lt;RemoteSubject,
        /// RemoteUserGroup&gt;, and the archive flag selects which set is requested.
        /// </summary>
        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
        /// <summary>
        /// The student list reverses the type arguments to RemoteCourseCategory&lt;RemoteUserGroup,
        /// RemoteSubject&gt;, so its result cannot be stored in a variable typed for the school or
        /// teacher lists.
        /// </summary>
        Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> ListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
        Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> TryListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
        Task<RemoteCourseDetails> GetCourseDetailsAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// Note headers are listed per course here, while ListFreeNoteHeadersAsync takes no
        /// courseId at all.
        /// </summary>
        Task<List<RemoteNoteHeader>> ListNoteHeadersAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        Task<List<RemoteNoteHeader>> ListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        Task<List<RemoteNoteHeader>> TryListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        /// <summary>
        /// The plain form returns long and the Try form returns long?, so only
        /// TryGetNoteVersionAsync can report a missing version as null; callers of the plain form
        /// get no such value to test.
        /// </summary>
        Task<long> GetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken);
        Task<long?> TryGetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken);
        Task DeleteNoteAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken);
        /// <summary>
        /// The upload content arrives wrapped in an INoteUploadPackage and the result is a
        /// NoteUploadResult rather than a bare id.
        /// </summary>
        Task<NoteUploadResult> UploadNoteAsync(ISignedInUserCore user, INoteUploadPackage noteUploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Downloads write into an IStorageFile the caller supplies and return IResponseInformation
        /// instead of the content, so the caller must create the target file before calling.
        /// </summary>
        Task<IResponseInformation> DownloadNoteAsync(ISignedInUserCore user, long noteId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<IResponseInformation> TryDownloadNoteAsync(ISignedInUserCore user, long noteId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Asset packages are identified by a Guid, whereas notes and documents use long ids; the
        /// asset download and asset thumbnail methods take that Guid back.
        /// </summary>
        Task<Guid> UploadAssetPackageAsync(ISignedInUserCore user, IAssetUploadPackage assetUploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<IResponseInformation> DownloadAssetAsync(ISignedInUserCore user, Guid assetId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// A thumbnail is chosen by ThumbnailSize plus a uint index, and like other downloads it is
        /// written into the given file.
        /// </summary>
        Task<IResponseInformation> DownloadAssetThumbnailAsync(ISignedInUserCore user, Guid assetId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// The share timeline pages with a long beforeId cursor, while the submission timeline
        /// pages by an optional timestamp together with the current submission number.
        /// </summary>
        Task<RemoteTimeline> ListShareTimelineAsync(ISignedInUserCore user, long courseId, long beforeId, CancellationToken cancellationToken);
        Task<RemoteTimeline> ListSubmissionTimelineAsync(ISignedInUserCore user, long courseId, DateTimeOffset? beforeTimestamp, long currentSubmissionNumber, CancellationToken cancellationToken);
        /// <summary>
        /// Besides the cursor beforeSubmissionNumber, which may be null, this listing needs a
        /// ServerClock and both the multi-submission flag and a legacy current submission number.
        /// </summary>
        Task<SubmissionList> ListSubmissionHeadlineAsync(ISignedInUserCore user, long courseId, bool isMultiSubmissionEnabled, long legacyCurrentSubmissionNumber, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken);
        Task<OpenSubmissionList> ListOpenSubmissionsAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// Attendance takes a timeout in whole minutes as an int; the self-study form needs no
        /// course id.
        /// </summary>
        Task AttendCourseAsync(ISignedInUserCore user, long courseId, int timeoutMinutes, CancellationToken cancellationToken);
        Task AttendSelfStudyCourseAsync(ISignedInUserCore user, int timeoutMinutes, CancellationToken cancellationToken);
        /// <summary>
        /// The Legacy start takes no expiry; StartNewSubmissionAsync further down adds a
        /// DateTimeOffset expiry for the same course and message.
        /// </summary>
        Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(ISignedInUserCore user, long courseId, string message, CancellationToken cancellationToken);
        /// <summary>
        /// The Legacy message update names only the course, whereas UpdateSubmissionMessageAsync
        /// also takes a submission number.
        /// </summary>
        Task LegacyUpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, string message, CancellationToken cancellationToken);
        /// <summary>
        /// Re-opening needs an explicit submission number and yields a long back to the caller.
        /// </summary>
        Task<long> LegacyReOpenSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken);
        Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken);
        Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        Task LockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        Task UnlockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// The tunnel is toggled per course by the isEnabled flag rather than by separate enable
        /// and disable calls as with screen locking.
        /// </summary>
        Task SetEnableTunnelAsync(ISignedInUserCore user, long courseId, bool isEnabled, CancellationToken cancellationToken);
        Task EnterBackgroundAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        Task PingAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        Task<RemoteUser> GetUserAsync(ISignedInUserCore user, long userId, CancellationToken cancellationToken);
        /// <summary>
        /// Material-box contents are addressed by a string documentGroupToken, while folder rename
        /// and delete use numeric documentGroupId values; move and copy take numeric ids of the
        /// items plus the destination token.
        /// </summary>
        Task<RemoteMaterialBoxContents> GetMaterialBoxContentsAsync(ISignedInUserCore user, string documentGroupToken, CancellationToken cancellationToken);
        Task<RemoteMaterialBoxContents> TryGetMaterialBoxContentsAsync(ISignedInUserCore user, string documentGroupToken, CancellationToken cancellationToken);
        /// <summary>
        /// Adding a folder names its parent by token but returns the new folder as a long id, the
        /// form that rename, move, copy and delete expect.
        /// </summary>
        Task<long> AddMaterialBoxFolderAsync(ISignedInUserCore user, string toDocumentGroupToken, string name, CancellationToken cancellationToken);
        Task RenameMaterialBoxFolderAsync(ISignedInUserCore user, long documentGroupId, string name, CancellationToken cancellationToken);
        Task MoveMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);
        Task CopyMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);
        Task DeleteMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, CancellationToken cancellationToken);
        Task RenameMaterialBoxFileAsync(ISignedInUserCore user, long documentId, string name, CancellationToken cancellationToken);
        Task MoveMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);
        Task CopyMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);
        /// <summary>
        /// Single-file deletion takes one documentId; DeleteMaterialBoxFilesAsync takes an
        /// IEnumerable&lt;long&gt; for several files.
        /// </summary>
        Task DeleteMaterialBoxFileAsync(ISignedInUserCore user, long documentId, CancellationToken cancellationToken);
        Task DeleteMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, CancellationToken cancellationToken);
        /// <summary>
        /// The packaged upload returns a long id, whereas UploadUnusableFileToMaterialBoxAsync
        /// takes a string groupId and a raw IStorageFile and returns a string.
        /// </summary>
        Task<long> UploadFileToMaterialBoxAsync(ISignedInUserCore user, IMaterialBoxUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<string> UploadUnusableFileToMaterialBoxAsync(ISignedInUserCore user, string groupId, IStorageFile file, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Unread counts come back as int?, so a caller has to handle null apart from zero;
        /// ClearUnreadSharedFilesCountAsync and ClearUnreadDistributedFilesCountAsync reset the
        /// matching counts.
        /// </summary>
        Task<int?> TryCountUnreadSharedFilesAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        Task<int?> TryCountUnreadDistributedFilesAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// This query is limited to one submissionNumber, while
        /// TryGetAllRecentlySubmittedFilesAsync takes only the course and the since time.
        /// </summary>
        Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, long submissionNumber, DateTimeOffset since, CancellationToken cancellationToken);
        Task MarkDocumentAsReadAsync(ISignedInUserCore user, long documentId, CancellationToken cancellationToken);
        Task DeleteSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken);
        Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// Several notes are copied into one course in a single call, with a string suffix supplied
        /// alongside them.
        /// </summary>
        Task CopyNotesAsync(ISignedInUserCore user, IEnumerable<long> noteIds, long courseId, string suffix, CancellationToken cancellationToken);
        Task<string> TryGetCurrentScreenSharingStateAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// Starting returns a string, and the follow-up calls for update, end, the two
        /// notifications, ready-user listing and keep-alive each take a string screenId for the
        /// same course.
        /// </summary>
        Task<string> StartScreenSharingAsync(ISignedInUserCore user, long courseId, string data, CancellationToken cancellationToken);
        Task UpdateScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, string data, CancellationToken cancellationToken);
        Task EndScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken);
        /// <summary>
        /// Temporary documents for screen sharing are uploaded through their own package type and
        /// identified by a long.
        /// </summary>
        Task<long> UploadScreenSharingTemporaryDocumentAsync(ISignedInUserCore user, IScreenSharingDocumentUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Preparing and readied notifications are separate calls, and
        /// GetScreenSharingReadiedUsersAsync reads back the per-user ready states for that screen.
        /// </summary>
        Task NotifyScreenSharingPreparingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken);
        Task NotifyScreenSharingReadiedAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken);
        Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken);
        /// <summary>
        /// These three and QueryServerDateAsync take no user, so they can be issued without an
        /// ISignedInUserCore.
        /// </summary>
        Task<ServerCapabilities> QueryServerCapabilitiesAsync(CancellationToken cancellationToken);
        Task<bool> IsAvailableSchoolIdAsync(string id, CancellationToken cancellationToken);
        Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken);
        /// <summary>
        /// Returns a user of the same type it receives, which the caller can use in place of the
        /// one it held.
        /// </summary>
        Task<ISignedInUserCore> RefreshSignedInUserIfPossibleAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        /// <summary>
        /// Send-back, share, distribute and submit each take their own upload package interface and
        /// return a long.
        /// </summary>
        Task<long> SendBackDocumentAsync(ISignedInUserCore user, ISendBackUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<long> ShareDocumentAsync(ISignedInUserCore user, IShareUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<long> DistributeDocumentAsync(ISignedInUserCore user, IDistributeUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<long> SubmitDocumentAsync(ISignedInUserCore user, ISubmitUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Adds an explicit submissionNumber to the same ISubmitUploadPackage that
        /// SubmitDocumentAsync uses, to target a chosen submission.
        /// </summary>
        Task<long> SubmitDocumentToSelectedAsync(ISignedInUserCore user, ISubmitUploadPackage uploadPackage, long submissionNumber, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<IResponseInformation> DownloadDocumentAsync(ISignedInUserCore user, long documentId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// A thumbnail's generation is read as a long here and passed back to
        /// UpdateDocumentThumbnailAsync; get and download address the thumbnail by uint index,
        /// while the update takes an int page.
        /// </summary>
        Task<long> GetDocumentThumbnailGenerationAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken);
        Task<IResponseInformation> DownloadDocumentThumbnailAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task UpdateDocumentThumbnailAsync(ISignedInUserCore user, long documentId, int page, long generation, IStorageFile thumbnailFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Annotation thumbnails follow the same generation, download and update pattern as
        /// document thumbnails, with the download offered only in its Try form.
        /// </summary>
        Task<long> GetDocumentAnnotationThumbnailGenerationAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken);
        Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task UpdateDocumentAnnotationThumbnailAsync(ISignedInUserCore user, long documentId, int page, long generation, IStorageFile thumbnailFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Attachment layers are addressed by document, page and DocumentAttachmentLayerType, and
        /// each has a long generation.
        /// </summary>
        Task<long> GetDocumentAttachmentLayerGenerationAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken);
        /// <summary>
        /// The fast form takes a generation and returns an IInkObjectDataSet in memory, while
        /// TryGetDocumentAttachmentLayerAsync writes the layer into a file and returns bool.
        /// </summary>
        Task<IInkObjectDataSet> TryFastGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<bool> TryGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Pushing sends an IInkObjectDataSet to the target layer of one page and returns a long.
        /// </summary>
        Task<long> PushDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// The snapshot variants add a snapshotId to the document id and otherwise mirror the live
        /// thumbnail and layer calls.
        /// </summary>
        Task<IResponseInformation> DownloadDocumentThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// ExistDocumentAttachmentLayerSnapshotAsync answers with a bool before any download,
        /// without needing a target file.
        /// </summary>
        Task<bool> ExistDocumentAttachmentLayerSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken);
        Task<bool> TryGetDocumentAttachmentLayerSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Keep-alive carries a long expiration along with the course and screen identifiers.
        /// </summary>
        Task KeepAliveScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, long expiration, CancellationToken cancellationToken);
        Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Impersonation names the target by user id and passes the generic teacher password as a
        /// SecretText.
        /// </summary>
        Task ImpersonateAsync(ISignedInUserCore user, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken);
        Task GenericSignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        /// <summary>
        /// The Generic* calls run with the given user and list grade groups, group members and
        /// teachers or validate a teacher password.
        /// </summary>
        Task<List<RemoteGrade>> GenericUserListGradeUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        Task<List<UserTag>> GenericUserListUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken);
        Task GenericUserValidateTeacherPasswordAsync(ISignedInUserCore user, string teacherPassword, CancellationToken cancellationToken);
        Task<List<UserTag>> GenericUserListTeachersAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        Task<List<RemoteUserGroup>> ListUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken);
        /// <summary>
        /// Creation returns the richer RemoteUserGroupEx, while listing returns RemoteUserGroup
        /// values.
        /// </summary>
        Task<RemoteUserGroupEx> CreateUserGroupAsync(ISignedInUserCore signedInUser, string name, CancellationToken cancellationToken);
        /// <summary>
        /// GetUserGroupCodeAsync turns a group id into a string code, and GetUserGroupByCodeAsync
        /// resolves a code back to a group whose id JoinUserGroupAsync accepts.
        /// </summary>
        Task<string> GetUserGroupCodeAsync(ISignedInUserCore signedInUser, long groupId, CancellationToken cancellationToken);
        /// <summary>
        /// Joining or creating returns a RemoteCourseCategory&lt;RemoteSubject,
        /// RemoteUserGroup&gt;, the same element type as the teacher course list, so the result can
        /// be added to that list.
        /// </summary>
        Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> JoinSubjectAsync(ISignedInUserCore signedInUser, RemoteSubject subject, CancellationToken cancellationToken);
        Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateSubjectAndCourseAsync(ISignedInUserCore signedInUser, string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken);
        Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateCourseAsync(ISignedInUserCore signedInUser, RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken);
        Task DeleteCourseAsync(ISignedInUserCore signedInUser, long courseId, CancellationToken cancellationToken);
        Task<List<string>> ListSubjectSuggestionNamesAsycn(ISignedInUserCore signedInUser, long userGroupId, CancellationToken cancellationToken);
        Task<RemoteUserGroup> GetUserGroupByCodeAsync(ISignedInUserCore signedInUser, string groupCode, CancellationToken cancellationToken);
        Task JoinUserGroupAsync(ISignedInUserCore signedInUser, long groupId, CancellationToken cancellationToken);
        Task<List<UserTag>> GetTeachersOfSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken);
        Task DeleteUserGroupAsync(ISignedInUserCore signedInUser, long userGroupId, CancellationToken cancellationToken);
        /// <summary>
        /// Counts users in a group as a plain int, not nullable like the unread counts.
        /// </summary>
        Task<int> CountUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken);
        Task LeaveSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken);
        /// <summary>
        /// Looks up subjects with the given name for a target user group.
        /// </summary>
        Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(ISignedInUserCore signedInUser, long targetUserGroupId, string subjectName, CancellationToken cancellationToken);
        Task ClearUnreadSharedFilesCountAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        Task ClearUnreadDistributedFilesCountAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        
        /// <summary>
        /// The hideAuthor flag sets whether author names are suppressed for one submission.
        /// </summary>
        Task SetSubmissionSuppressNameStateAsync(ISignedInUserCore user, long courseId, long submissionNumber, bool hideAuthor, CancellationToken cancellationToken);
        /// <summary>
        /// Unlike the Legacy start, this takes a DateTimeOffset expiry;
        /// UpdateExpiryDateInSubmissionAsync can change it later for a given submission number.
        /// </summary>
        Task<NewSubmissionResult> StartNewSubmissionAsync(ISignedInUserCore user, long courseId, string message, DateTimeOffset expiry, CancellationToken cancellationToken);
        Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, DateTimeOffset since, CancellationToken cancellationToken);
        Task UpdateRevealAnswerInSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken);
        Task UpdateExpiryDateInSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken);
        Task UpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, long submissionNumber, string message, CancellationToken cancellationToken);
        Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
        /// <summary>
        /// Takes a URL string and no user, writing the response into the given file like the other
        /// downloads.
        /// </summary>
        Task<IResponseInformation> DirectDownloadAsync(string directUrl, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken);
        /// <summary>
        /// Takes a concrete ReplyDocumentPackage rather than a package interface and returns no id.
        /// </summary>
        Task ReplyDocumentAsync(ISignedInUserCore user, ReplyDocumentPackage package, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
        /// <summary>
        /// Both queryId and queryAfter are nullable, so the timeline can be requested with no
        /// cursor at all.
        /// </summary>
        Task<Timeline2> ListTimelineEntriesAsync(ISignedInUserCore user, long courseId, long? queryId, bool? queryAfter, CancellationToken cancellationToken);
        /// <summary>
        /// Returns int? like the other unread counts, so null must be handled apart from zero.
        /// </summary>
        Task<int?> TryCountUnreadTimelineEntriesAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
    }
}
