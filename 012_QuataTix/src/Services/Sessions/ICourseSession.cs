/*
 * Gathers everything a course-scoped session offers. It inherits resource, asset and document
 * resolution, the signed-in user and course-membership queries, and adds events for incoming
 * share, distribute, submit, reply, tunnel and screen-lock changes. On top of these it declares
 * operations on the session's own course, none of which takes a course id (unlike
 * IDocumentPublisher): publishing cards, the submission lifecycle, material-box folders and files,
 * unread counters, screen locking and screen sharing. Most operations return a Task and take a
 * CancellationToken, but the card-publishing and material-box upload methods return void, so
 * callers get nothing to await from them.
 */
namespace QuataTix.Services.Sessions
{
	using QuataTix.Models.Assets;
	using QuataTix.Models.Cards;
	using QuataTix.Models.Documents;
	using QuataTix.Models.Local.Views;
	using QuataTix.Models.Materials;
	using QuataTix.Models.Remote;
    using QuataTix.Models.Submissions;
    using DravoNia.Logging;
    using DravoNia.UI;
    using System;
    using System.Collections.Generic;
	using System.Threading.Tasks;
	using QuataTix.Models.Publishes;
	using Windows.Storage;
	using DravoNia.Foundation;
	using System.Threading;
    using DravoNiaDX;

    public interface ICourseSession : IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher
	{
		/// <summary>
		/// Both advance-notice events use WillComingNotifiedEventArgs, so one handler method can
		/// serve either.
		/// </summary>
		event EventHandler<WillComingNotifiedEventArgs> ShareWillComming;

		event EventHandler<WillComingNotifiedEventArgs> DistributeWillComming;

		event EventHandler<ShareNotifiedEventArgs> ShareNotified;

		event EventHandler<DistributeNotifiedEventArgs> DistributeNotified;

		event EventHandler<SubmitNotifiedEventArgs> SubmitNotified;

		/// <summary>
		/// Carries no payload, so a handler has to read the new state itself, for example through
		/// GetOpenSubmissionInfoAsync.
		/// </summary>
		event EventHandler OpenSubmissionsChanged;

		/// <summary>
		/// Unlike the other notification events, its payload is the SubmissionNotification model
		/// itself rather than an EventArgs wrapper.
		/// </summary>
		event EventHandler<SubmissionNotification> SubmissionNotified;

		/// <summary>
		/// TunnelEnableChanged and ScreenLockChanged carry no data; the current values are read
		/// through TryGetTunnelEnableAsync and TryGetScreenLockStateAsync.
		/// </summary>
		event EventHandler TunnelEnableChanged;

		event EventHandler ScreenLockChanged;

		Task<List<RemoteUser>> GetTeachersAsync(CancellationToken cancellationToken);

		Task<List<RemoteUser>> GetTemporaryTeachersAsync(CancellationToken cancellationToken);

		Task<RemoteUser> RetrieveUserAsync(long userId, CancellationToken cancellationToken);

		/// <summary>
		/// Batch form of RetrieveUserAsync, taking any sequence of user ids and returning a list.
		/// </summary>
		Task<List<RemoteUser>> RetrieveUsersAsync(IEnumerable<long> userIds, CancellationToken cancellationToken);

		Task<SubmissionTag> GetLegacyCurrentSubmissionAsync(CancellationToken cancellationToken);

		Task<OpenSubmissionInfo> GetOpenSubmissionInfoAsync(CancellationToken cancellationToken);

		/// <summary>
		/// Yields a plain bool, whereas the Try variant below yields bool?, so its callers must
		/// handle null as a separate outcome.
		/// </summary>
		Task<bool> GetTunnelEnableAsync(CancellationToken cancellationToken);

		Task<bool?> TryGetTunnelEnableAsync(CancellationToken cancellationToken);

		Task<bool?> TryGetScreenLockStateAsync(CancellationToken cancellationToken);

		/// <summary>
		/// Returns void, so any upload it starts cannot be awaited from here; SendBackCardsAsync is
		/// the publishing call that returns a Task and reports UploadProgressInfo.
		/// </summary>
		void DistributeCards(IEnumerable<ICard> cards);

		/// <summary>
		/// Needs an explicit recipient list, while ShareCardsWithAll takes none.
		/// </summary>
		void ShareCards(IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo);

        void ShareCardsWithAll(IEnumerable<ICard> cards);

        Task SendBackCardsAsync(long documentId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress);

		void SubmitCards(IEnumerable<ICard> cards);

		/// <summary>
		/// Targets a given SubmissionTag, where SubmitCards takes no tag.
		/// </summary>
		void SubmitCardsToSelected(SubmissionTag submissionTag, IEnumerable<ICard> cards);

		/// <summary>
		/// Pages by a long id, while the legacy submission timeline below pages by an optional
		/// timestamp.
		/// </summary>
		Task<RemoteTimeline> ListShareTimelineAsync(long beforeId, CancellationToken cancellationToken);

		Task<RemoteTimeline> LegacyListSubmissionTimelineAsync(DateTimeOffset? beforeTimestamp, CancellationToken cancellationToken);

		/// <summary>
		/// beforeSubmissionNumber is nullable, and a ServerClock is passed in together with the
		/// multi-submission flag.
		/// </summary>
		Task<SubmissionList> ListSubmissionHeadlineAsync(bool isMultiSubmissionEnabled, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken);

		/// <summary>
		/// The Legacy start and message-update methods take no expiry, and the legacy message
		/// update takes no submission number, unlike StartNewSubmissionAsync and
		/// UpdateSubmissionMessageAsync further down.
		/// </summary>
		Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(string message, CancellationToken cancellationToken);

		Task LegacyUpdateSubmissionMessageAsync(string message, CancellationToken cancellationToken);

		Task<long> LegacyReOpenSubmissionAsync(long submissionNumber, CancellationToken cancellationToken);

		Task<List<SubmittedDocumentInfo>> ListSubmitDocumentsAsync(long submissionNumber, CancellationToken cancellationToken);

		Task LockScreenAsync(CancellationToken cancellationToken);

		Task UnlockScreenAsync(CancellationToken cancellationToken);

		Task SetEnableTunnelAsync(bool isEnabled, CancellationToken cancellationToken);

		/// <summary>
		/// Returns a bool outcome, unlike LockScreenAsync and UnlockScreenAsync, which return a
		/// bare Task.
		/// </summary>
		Task<bool> RequestUnlockScreenAsync(CancellationToken cancellationToken);

		Task<MaterialBoxRoot> GetMaterialBoxRootAsync(CancellationToken cancellationToken);

		/// <summary>
		/// Takes a MaterialBoxFolder object, whereas the move and copy calls take a string
		/// destination token and the rename and delete calls take numeric ids.
		/// </summary>
		Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken);

		Task<MaterialBoxFolder> AddMaterialBoxFolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken);

		Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, CancellationToken cancellationToken);

		/// <summary>
		/// Folders and files are both addressed by long ids and destinations by a string group
		/// token; move and copy share this shape for both kinds.
		/// </summary>
		Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);

		Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken);

		Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, CancellationToken cancellationToken);

		Task RenameMaterialBoxFileAsync(long documentId, string name, CancellationToken cancellationToken);

		Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);

		Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken);

		Task DeleteMaterialBoxFilesAsync(IEnumerable<long> documentIds, CancellationToken cancellationToken);

		/// <summary>
		/// Takes a MaterialBoxFolder, while the matching IDocumentPublisher method takes a string
		/// destination plus the course id.
		/// </summary>
		void UploadCardsToMaterialBox(string name, IEnumerable<ICard> cards, MaterialBoxFolder folder);

		void UploadUnusableFilesToMaterialBox(IEnumerable<StorageFile> files, MaterialBoxFolder destination);

		/// <summary>
		/// These three counters return int?, so a null result has to be told apart from a count of
		/// zero.
		/// </summary>
		Task<int?> TryCountUnreadSharedFilesAsync(CancellationToken cancellationToken);

		Task<int?> TryCountUnreadDistributedFilesAsync(CancellationToken cancellationToken);

		Task<int?> TryCountRecentlySubmittedFilesAsync(CancellationToken cancellationToken);

		Task MarkDocumentAsReadAsync(long documentId, CancellationToken cancellationToken);

		/// <summary>
		/// Synchronous and parameterless, unlike the asynchronous counter members around it.
		/// </summary>
		void ResetLastCheckSubmittedFiles();

		/// <summary>
		/// Builds a Document from its remote id, a file extension and a frame count.
		/// </summary>
		Task<Document> PrepareDocumentAsync(long remoteId, string extension, int frameCount, CancellationToken cancellationToken);

		Task DeleteSubmissionAsync(long submissionNumber, CancellationToken cancellationToken);

		/// <summary>
		/// Screen-sharing state and data travel as strings; UpdateSharedScreenAsync needs a
		/// screenSharingId alongside the new data.
		/// </summary>
		Task<string> TryGetCurrentScreenSharingStateAsync(CancellationToken cancellationToken);

		Task ShareScreenAsync(string data, CancellationToken cancellationToken);

		Task UpdateSharedScreenAsync(string screenSharingId, string data, CancellationToken cancellationToken);

		Task EndScreenSharingAsync(CancellationToken cancellationToken);

		/// <summary>
		/// Returns the long id of the uploaded temporary document and reports progress as
		/// UploadProgressInfo.
		/// </summary>
		Task<long> UploadScreenSharingTemporaryDocumentAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress);

		/// <summary>
		/// The preparing and readied notices take a screenId, while
		/// GetScreenSharingReadiedUsersAsync lists ready states for a screenSharingId.
		/// </summary>
		Task NotifyScreenSharingPreparingAsync(string screenId, CancellationToken cancellationToken);

		Task NotifyScreenSharingReadiedAsync(string screenId, CancellationToken cancellationToken);

		Task EnsureNewScreenSharingAsync(string data, CancellationToken cancellationToken);

		Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(string screenSharingId, CancellationToken cancellationToken);

		/// <summary>
		/// INoteSession also declares an overload of this method that takes no CancellationToken.
		/// </summary>
		Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken);

		Task ClearUnreadSharedFilesCountAsync(CancellationToken cancellationToken);

		Task ClearUnreadDistributedFilesCountAsync(CancellationToken cancellationToken);

		Task SetSubmissionSuppressNameStateAsync(long submissionNumber, bool hideAuthor, CancellationToken cancellationToken);

		/// <summary>
		/// The newer submission calls address a submission by number and carry an expiry
		/// DateTimeOffset.
		/// </summary>
		Task<NewSubmissionResult> StartNewSubmissionAsync(string message, DateTimeOffset expiry, CancellationToken cancellationToken);

		Task UpdateRevealAnswerInSubmissionAsync(long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken);

		Task UpdateSubmissionMessageAsync(long submissionNumber, string message, CancellationToken cancellationToken);

		Task UpdateExpiryDateInSubmissionAsync(long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken);

		Task<SubmissionDetails> GetSubmissionDetailsAsync(long submissionNumber, CancellationToken cancellationToken);

		Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress);

		/// <summary>
		/// Both paging parameters are nullable, so a call may pass neither.
		/// </summary>
		Task<Timeline2> ListTimelineEntriesAsync(long? queryId, bool? queryAfter, CancellationToken cancellationToken);

		Task<int?> TryCountUnreadTimelineEntriesAsync(CancellationToken cancellationToken);

		/// <summary>
		/// Belongs with the notification events at the top, carrying ReplyNotifiedEventArgs.
		/// </summary>
		event EventHandler<ReplyNotifiedEventArgs> ReplyNotified;
	}
}
