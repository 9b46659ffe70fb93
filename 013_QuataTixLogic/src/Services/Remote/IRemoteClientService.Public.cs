/*
 * Declares the asynchronous operations a client runs against a remote server: signing in and out,
 * listing courses and notes, moving notes, assets, documents and thumbnails to and from storage
 * files, managing material-box folders and files, running submissions and screen sharing, reading
 * and pushing per-page document layers, and administering user groups and subjects. Signing in
 * yields an ISignedInUserCore, and nearly every other member takes that object first, so a session
 * must exist before those calls. Five members need no user: capability query, school-id check,
 * trial school creation, server date and direct download. Every member returns a Task and accepts
 * a CancellationToken, and transfer members also take an IProgress<AmountOfDataTransferred> placed
 * after the token.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
	/// <summary>
	/// No member has a default body, so adding a member here forces every implementing class to add
	/// it too. Many reads come in pairs, a plain form and a Try form with identical parameters;
	/// callers choose between them by how a failing call should be treated.
	/// </summary>
	public interface IRemoteClientService
	{
		/// <summary>
		/// Takes a Credential instead of a user because no session exists yet; the returned
		/// ISignedInUserCore is the value the later members expect as their first argument.
		/// </summary>
		Task<ISignedInUserCore> SignInAsync(Credential credential, CancellationToken cancellationToken);
		/// <summary>
		/// Ends the session held by the given user; GenericSignOutAsync is a separate member with
		/// the same parameter shape.
		/// </summary>
		Task SignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken);
		/// <summary>
		/// School-wide and teacher listings share one result type, a category whose first type
		/// argument is RemoteSubject and second is RemoteUserGroup; the archive flag is passed
		/// through to the server unchanged.
		/// </summary>
		Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
		/// <summary>
		/// Same parameters and result type as ListCoursesInSchoolAsync; only the name separates the
		/// plain and Try forms here.
		/// </summary>
		Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
		/// <summary>
		/// Same result shape as the school listing, so one piece of display code can handle both.
		/// </summary>
		Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
		Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
		/// <summary>
		/// The student listing swaps the type arguments to RemoteUserGroup then RemoteSubject, so
		/// code that handles teacher and student lists together cannot treat them as one type.
		/// </summary>
		Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> ListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
		Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> TryListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);
		/// <summary>
		/// Courses are addressed by a long courseId, the same key the timeline, submission, status,
		/// lock and screen-sharing members take.
		/// </summary>
		Task<RemoteCourseDetails> GetCourseDetailsAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		/// <summary>
		/// Lists note headers for one course; ListFreeNoteHeadersAsync takes no course id at all.
		/// </summary>
		Task<List<RemoteNoteHeader>> ListNoteHeadersAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		Task<List<RemoteNoteHeader>> ListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken);
		Task<List<RemoteNoteHeader>> TryListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken);
		/// <summary>
		/// Returns a plain long, while TryGetNoteVersionAsync returns long?, so only the Try form's
		/// result can carry no value and callers must check HasValue before using it.
		/// </summary>
		Task<long> GetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken);
		Task<long?> TryGetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken);
		/// <summary>
		/// Notes are addressed by long noteId, the same key used by version lookup, download and
		/// CopyNotesAsync.
		/// </summary>
		Task DeleteNoteAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken);
		/// <summary>
		/// The note upload is described by an INoteUploadPackage; the result comes back as a
		/// NoteUploadResult, not a bare id.
		/// </summary>
		Task<NoteUploadResult> UploadNoteAsync(ISignedInUserCore user, INoteUploadPackage noteUploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// The caller supplies the target IStorageFile, and the call returns an
		/// IResponseInformation rather than the file's content.
		/// </summary>
		Task<IResponseInformation> DownloadNoteAsync(ISignedInUserCore user, long noteId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		Task<IResponseInformation> TryDownloadNoteAsync(ISignedInUserCore user, long noteId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// Assets are keyed by Guid, unlike notes and documents which use long ids; the Guid
		/// returned here is the type DownloadAssetAsync and DownloadAssetThumbnailAsync take.
		/// </summary>
		Task<Guid> UploadAssetPackageAsync(ISignedInUserCore user, IAssetUploadPackage assetUploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		Task<IResponseInformation> DownloadAssetAsync(ISignedInUserCore user, Guid assetId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// The thumbnail index is a uint, so a negative index cannot be passed; size is picked
		/// through the ThumbnailSize type.
		/// </summary>
		Task<IResponseInformation> DownloadAssetThumbnailAsync(ISignedInUserCore user, Guid assetId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// Share timeline pages are selected by a long beforeId cursor, whereas the submission
		/// timeline below uses a timestamp.
		/// </summary>
		Task<RemoteTimeline> ListShareTimelineAsync(ISignedInUserCore user, long courseId, long beforeId, CancellationToken cancellationToken);
		/// <summary>
		/// beforeTimestamp is nullable, so a call may omit the cursor; the current submission
		/// number is passed alongside it.
		/// </summary>
		Task<RemoteTimeline> ListSubmissionTimelineAsync(ISignedInUserCore user, long courseId, DateTimeOffset? beforeTimestamp, long currentSubmissionNumber, CancellationToken cancellationToken);
		/// <summary>
		/// Takes both an isMultiSubmissionEnabled flag and a legacyCurrentSubmissionNumber, plus a
		/// nullable beforeSubmissionNumber cursor and a ServerClock, so the same call serves both
		/// submission styles.
		/// </summary>
		Task<SubmissionList> ListSubmissionHeadlineAsync(ISignedInUserCore user, long courseId, bool isMultiSubmissionEnabled, long legacyCurrentSubmissionNumber, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken);
		Task<OpenSubmissionList> ListOpenSubmissionsAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		/// <summary>
		/// timeoutMinutes is an int count of minutes passed with the course id.
		/// </summary>
		Task AttendCourseAsync(ISignedInUserCore user, long courseId, int timeoutMinutes, CancellationToken cancellationToken);
		/// <summary>
		/// The legacy start takes only a message, while StartNewSubmissionAsync also takes an
		/// expiry; both return NewSubmissionResult.
		/// </summary>
		Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(ISignedInUserCore user, long courseId, string message, CancellationToken cancellationToken);
		/// <summary>
		/// Takes no submission number, unlike UpdateSubmissionMessageAsync, so it names the course
		/// only.
		/// </summary>
		Task LegacyUpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, string message, CancellationToken cancellationToken);
		/// <summary>
		/// Reopens a numbered submission and returns a long result.
		/// </summary>
		Task<long> LegacyReOpenSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken);
		/// <summary>
		/// Lists documents for one submission number within a course.
		/// </summary>
		Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken);
		Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		/// <summary>
		/// LockScreenAsync and UnlockScreenAsync form a pair keyed by course.
		/// </summary>
		Task LockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		Task UnlockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		/// <summary>
		/// One member both enables and disables, chosen by isEnabled.
		/// </summary>
		Task SetEnableTunnelAsync(ISignedInUserCore user, long courseId, bool isEnabled, CancellationToken cancellationToken);
		/// <summary>
		/// Takes only the user, with no course id.
		/// </summary>
		Task EnterBackgroundAsync(ISignedInUserCore user, CancellationToken cancellationToken);
		Task PingAsync(ISignedInUserCore user, CancellationToken cancellationToken);
		Task<RemoteUser> GetUserAsync(ISignedInUserCore user, long userId, CancellationToken cancellationToken);
		/// <summary>
		/// Material-box contents are located by a string documentGroupToken, while renaming,
		/// moving, copying and deleting folders use long documentGroupId values.
		/// </summary>
		Task<RemoteMaterialBoxContents> GetMaterialBoxContentsAsync(ISignedInUserCore user, string documentGroupToken, CancellationToken cancellationToken);
		Task<RemoteMaterialBoxContents> TryGetMaterialBoxContentsAsync(ISignedInUserCore user, string documentGroupToken, CancellationToken cancellationToken);
		/// <summary>
		/// Returns a long, the same type that RenameMaterialBoxFolderAsync and the plural folder
		/// members take as a group id.
		/// </summary>
		Task<long> AddMaterialBoxFolderAsync(ISignedInUserCore user, string toDocumentGroupToken, string name, CancellationToken cancellationToken);
		Task RenameMaterialBoxFolderAsync(ISignedInUserCore user, long documentGroupId, string name, CancellationToken cancellationToken);
		/// <summary>
		/// Sources are a sequence of long ids and the destination is a string token; copy below
		/// takes the same parameters.
		/// </summary>
		Task MoveMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);
		Task CopyMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);
		/// <summary>
		/// Deleting folders takes only the id sequence, with no destination.
		/// </summary>
		Task DeleteMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, CancellationToken cancellationToken);
		/// <summary>
		/// Files are addressed by long documentId, separate from folder ids.
		/// </summary>
		Task RenameMaterialBoxFileAsync(ISignedInUserCore user, long documentId, string name, CancellationToken cancellationToken);

		/// <summary>
		/// Moves files by id into the folder named by the destination token.
		/// </summary>
		Task MoveMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);
		Task CopyMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);
		/// <summary>
		/// A single-file delete and a plural DeleteMaterialBoxFilesAsync both exist.
		/// </summary>
		Task DeleteMaterialBoxFileAsync(ISignedInUserCore user, long documentId, CancellationToken cancellationToken);
		Task DeleteMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, CancellationToken cancellationToken);
		/// <summary>
		/// Upload is described by an IMaterialBoxUploadPackage and returns a long.
		/// </summary>
		Task<long> UploadFileToMaterialBoxAsync(ISignedInUserCore user, IMaterialBoxUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);

		/// <summary>
		/// Both unread counts return int?, so a result may carry no value.
		/// </summary>
		Task<int?> TryCountUnreadSharedFilesAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		Task<int?> TryCountUnreadDistributedFilesAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		/// <summary>
		/// Filters by one submission number and a since timestamp;
		/// TryGetAllRecentlySubmittedFilesAsync drops the submission number.
		/// </summary>
		Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, long submissionNumber, DateTimeOffset since, CancellationToken cancellationToken);
		Task MarkDocumentAsReadAsync(ISignedInUserCore user, long documentId, CancellationToken cancellationToken);
		Task DeleteSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken);
		Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		/// <summary>
		/// Copies a set of notes into the course given by courseId, passing a suffix string along.
		/// </summary>
		Task CopyNotesAsync(ISignedInUserCore user, IEnumerable<long> noteIds, long courseId, string suffix, CancellationToken cancellationToken);

		/// <summary>
		/// Screen-sharing state comes back as a string.
		/// </summary>
		Task<string> TryGetCurrentScreenSharingStateAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		/// <summary>
		/// Returns a string that the later screen-sharing members take as screenId, so a share is
		/// started here, then updated, kept alive and announced, and finally ended with that id.
		/// </summary>
		Task<string> StartScreenSharingAsync(ISignedInUserCore user, long courseId, string data, CancellationToken cancellationToken);
		Task UpdateScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, string data, CancellationToken cancellationToken);
		Task EndScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken);
		/// <summary>
		/// Uploads a temporary document for sharing and returns a long.
		/// </summary>
		Task<long> UploadScreenSharingTemporaryDocumentAsync(ISignedInUserCore user, IScreenSharingDocumentUploadPackage uploadPackage,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// Preparing and readied notices are both keyed by course and screenId;
		/// GetScreenSharingReadiedUsersAsync reads back who has readied.
		/// </summary>
		Task NotifyScreenSharingPreparingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken);
		Task NotifyScreenSharingReadiedAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken);
		Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken);

		/// <summary>
		/// Needs no signed-in user, so it can run before SignInAsync.
		/// </summary>
		Task<ServerCapabilities> QueryServerCapabilitiesAsync(CancellationToken cancellationToken);
		/// <summary>
		/// Checks a proposed school id string without a session.
		/// </summary>
		Task<bool> IsAvailableSchoolIdAsync(string id, CancellationToken cancellationToken);
		Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken);
		/// <summary>
		/// Returns an ISignedInUserCore, a separate object from the argument passed in.
		/// </summary>
		Task<ISignedInUserCore> RefreshSignedInUserIfPossibleAsync(ISignedInUserCore user, CancellationToken cancellationToken);

		/// <summary>
		/// Share, distribute and submit each take their own package interface and return a long.
		/// </summary>
		Task<long> ShareDocumentAsync(ISignedInUserCore user, IShareUploadPackage uploadPackage,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		Task<long> DistributeDocumentAsync(ISignedInUserCore user, IDistributeUploadPackage uploadPackage,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		Task<long> SubmitDocumentAsync(ISignedInUserCore user, ISubmitUploadPackage uploadPackage,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// Same as SubmitDocumentAsync but adds an explicit submissionNumber.
		/// </summary>
		Task<long> SubmitDocumentToSelectedAsync(ISignedInUserCore user, ISubmitUploadPackage uploadPackage, long submissionNumber,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		Task<IResponseInformation> DownloadDocumentAsync(ISignedInUserCore user, long documentId, IStorageFile storageFile,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// The generation read here is a long, the same type UpdateDocumentThumbnailAsync takes as
		/// generation; that update addresses an int page, whereas thumbnail reads use a uint index.
		/// </summary>
		Task<long> GetDocumentThumbnailGenerationAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken);
		Task<IResponseInformation> DownloadDocumentThumbnailAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		Task UpdateDocumentThumbnailAsync(ISignedInUserCore user, long documentId, int page, long generation, IStorageFile thumbnailFile,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// Annotation thumbnails mirror the plain document-thumbnail trio: read generation,
		/// download, update.
		/// </summary>
		Task<long> GetDocumentAnnotationThumbnailGenerationAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken);
		Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		Task UpdateDocumentAnnotationThumbnailAsync(ISignedInUserCore user, long documentId, int page, long generation, IStorageFile thumbnailFile,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// Layer generation is read per page and DocumentAttachmentLayerType.
		/// </summary>
		Task<long> GetDocumentAttachmentLayerGenerationAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken);
		/// <summary>
		/// Returns the layer as an in-memory IInkObjectDataSet and takes a generation, while
		/// TryGetDocumentAttachmentLayerAsync writes into a storage file and returns a bool.
		/// </summary>
		Task<IInkObjectDataSet> TryFastGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, long generation,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		Task<bool> TryGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// Pushes an IInkObjectDataSet to the chosen layer of one page and returns a long.
		/// </summary>
		Task<long> PushDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);

		/// <summary>
		/// Snapshot variants add a long snapshotId to the matching current-document members.
		/// </summary>
		Task<IResponseInformation> DownloadDocumentThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);
		/// <summary>
		/// Reports existence as a bool without transferring the layer.
		/// </summary>
		Task<bool> ExistDocumentAttachmentLayerSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken);
		Task<bool> TryGetDocumentAttachmentLayerSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);

		/// <summary>
		/// expiration is a long passed with the course and screenId.
		/// </summary>
		Task KeepAliveScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, long expiration, CancellationToken cancellationToken);
		/// <summary>
		/// Returns a nullable DateTimeOffset and needs no user.
		/// </summary>
		Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken);
		/// <summary>
		/// Takes the target user id and the password as SecretText, whereas
		/// GenericUserValidateTeacherPasswordAsync takes a plain string.
		/// </summary>
		Task ImpersonateAsync(ISignedInUserCore user, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken);
		Task GenericSignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken);
		/// <summary>
		/// The generic-user listings return RemoteGrade and UserTag lists.
		/// </summary>
		Task<List<RemoteGrade>> GenericUserListGradeUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken);
		Task<List<UserTag>> GenericUserListUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken);
		Task GenericUserValidateTeacherPasswordAsync(ISignedInUserCore user, string teacherPassword, CancellationToken cancellationToken);
		Task<List<UserTag>> GenericUserListTeachersAsync(ISignedInUserCore user, CancellationToken cancellationToken);

		/// <summary>
		/// Group and subject members name their user parameter signedInUser, but it is the same
		/// ISignedInUserCore type.
		/// </summary>
		Task<List<RemoteUserGroup>> ListUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken);
		/// <summary>
		/// Creation returns RemoteUserGroupEx, while listing returns RemoteUserGroup.
		/// </summary>
		Task<RemoteUserGroupEx> CreateUserGroupAsync(ISignedInUserCore signedInUser, string name, CancellationToken cancellationToken);
		/// <summary>
		/// A group's code is a string; GetUserGroupByCodeAsync resolves such a code to a group, and
		/// JoinUserGroupAsync then joins by long id.
		/// </summary>
		Task<string> GetUserGroupCodeAsync(ISignedInUserCore signedInUser, long groupId, CancellationToken cancellationToken);
		/// <summary>
		/// Joining, creating a subject with a course, and creating a course all return the same
		/// category shape as the teacher listings.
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
		/// Returns an int user count for one group.
		/// </summary>
		Task<int> CountUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken);
		Task LeaveSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken);
		/// <summary>
		/// Looks up subjects sharing subjectName within the target group.
		/// </summary>
		Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(ISignedInUserCore signedInUser, long targetUserGroupId, string subjectName, CancellationToken cancellationToken);

		/// <summary>
		/// Clearing is separate for shared and distributed files, matching the two count members.
		/// </summary>
		Task ClearUnreadSharedFilesCountAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		Task ClearUnreadDistributedFilesCountAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
		/// <summary>
		/// hideAuthor is set per submission number.
		/// </summary>
		Task SetSubmissionSuppressNameStateAsync(ISignedInUserCore user, long courseId, long submissionNumber, bool hideAuthor, CancellationToken cancellationToken);

		/// <summary>
		/// Adds an expiry to the start, unlike LegacyStartNewSubmissionAsync.
		/// </summary>
		Task<NewSubmissionResult> StartNewSubmissionAsync(ISignedInUserCore user, long courseId, string message, DateTimeOffset expiry, CancellationToken cancellationToken);

		Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, DateTimeOffset since, CancellationToken cancellationToken);

        /// <summary>
        /// The reveal-answer, expiry and message updates each address one submission by course and
        /// number.
        /// </summary>
        Task UpdateRevealAnswerInSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken);
        Task UpdateExpiryDateInSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken);
		Task UpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, long submissionNumber, string message, CancellationToken cancellationToken);

        /// <summary>
        /// Mirrors ListStudentStatusAsync with the same parameters and result type.
        /// </summary>
        Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);

        /// <summary>
        /// Downloads from a plain URL string with no user, into a caller-supplied storage file.
        /// </summary>
        Task<IResponseInformation> DirectDownloadAsync(string directUrl, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);

        /// <summary>
        /// Reads details for one submission number in a course.
        /// </summary>
        Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(ISignedInUserCore user, long courseId, long submissionNumber,
            CancellationToken cancellationToken);
        /// <summary>
        /// Takes a concrete ReplyDocumentPackage rather than an interface and returns no id.
        /// </summary>
        Task ReplyDocumentAsync(ISignedInUserCore user, ReplyDocumentPackage package, CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress);

        /// <summary>
        /// queryId and queryAfter are both nullable, so the paging cursor and its direction can be
        /// omitted.
        /// </summary>
        Task<Timeline2> ListTimelineEntriesAsync(ISignedInUserCore user, long courseId, long? queryId, bool? queryAfter, CancellationToken cancellationToken);
        /// <summary>
        /// Returns int?, like the other unread counts.
        /// </summary>
        Task<int?> TryCountUnreadTimelineEntriesAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
	}
}
