/*
 * Holds one signed-in user's session, lets callers open local transactions, and caches that user's
 * subjects in SQLite. Most public methods pass the call straight to the remote client service,
 * adding the signed-in user. The constructor builds every queue, semaphore and progress context,
 * then starts two long-running worker tasks that share one cancellation token. DisposeAsync takes
 * things down in a fixed order. It stops the keep-alive job and cancels the token, then releases
 * the notification session, awaits both workers, and only then disposes the publish queue and
 * token source.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Repositories;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using Prism.Events;
using Prism.Windows.AppModel;
using SQLite;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Enumerable = System.Linq.Enumerable;

namespace QuataTix.Services.Sessions {
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher {
		/// <summary>
		/// Set to true only as the last step of DisposeAsync. DisposeAsync reads it to return
		/// early, and BeginTransactionAsync reads it to refuse new transactions.
		/// </summary>
		private bool _isDisposed;
		private readonly IResourceLoader _resourceLoader;
		private readonly IExceptionHandlingService _exceptionHandlingService;
		private readonly INetworkStatusMonitor _networkStatusMonitor;
		private readonly IRemoteClientService _remoteClientService;
		private readonly LocalDataRepository _localDataRepository;
		private readonly ILocalDatabaseService _localDatabaseService;
		private readonly IUserSessionActivityRepository _activityRepository;
		private readonly RemoteNotificationSession _remoteNotificationSession;
		private readonly ISignedInUserCore _signedInUser;
		private readonly AsyncAutoResetEvent _awakeEvent;

		/// <summary>
		/// There is one progress context per kind of transfer, and each is keyed by the identifier
		/// type of the item it moves: a Guid for assets, a long for documents, and composite keys
		/// for thumbnails, snapshots and attachment layers. All are created in the constructor with
		/// the same (1, 1) arguments.
		/// </summary>
		private readonly ProgressSemaphoreContext<Guid, AmountOfDataTransferred> _assetDownloadSyncContext;
		private readonly ProgressSemaphoreContext<ThumbnailKey, AmountOfDataTransferred> _assetThumbnailDownloadSyncContext;
		private readonly ProgressSemaphoreContext<long, AmountOfDataTransferred> _documentDownloadSyncContext;
		private readonly ProgressSemaphoreContext<ThumbnailKey, AmountOfDataTransferred> _documentThumbnailDownloadSyncContext;
		private readonly ProgressSemaphoreContext<ThumbnailSnapshotKey, AmountOfDataTransferred> _documentSnapshotThumbnailDownloadSyncContext;
		private readonly ProgressSemaphoreContext<ThumbnailKey, AmountOfDataTransferred> _documentAnnotationThumbnailDownloadSyncContext;
		private readonly ProgressSemaphoreContext<ThumbnailSnapshotKey, AmountOfDataTransferred> _documentSnapshotAnnotationThumbnailDownloadSyncContext;
		private readonly ProgressSemaphoreContext<DocumentAttachmentLayerKey, AmountOfDataTransferred> _documentAttachmentDownloadSyncContext;
		private readonly ProgressSemaphoreContext<DocumentAttachmentLayerSnapshotKey, AmountOfDataTransferred> _snapshotDocumentAttachmentDownloadSyncContext;
		private readonly ProgressSemaphoreContext<Guid, UploadProgressInfo> _assetUploadSyncContext;
		/// <summary>
		/// The event is looked up from the aggregator once, in the constructor, and then kept for
		/// the whole session.
		/// </summary>
		private readonly BackgroundTaskEvent _backgroundTaskEvent;
		/// <summary>
		/// Its token is handed to both worker tasks at construction. DisposeAsync cancels it to end
		/// them and disposes it only after both have completed.
		/// </summary>
		private readonly CancellationTokenSource _workerCancellationTokenSource;
		/// <summary>
		/// Holds the task that RunPublishersAsync returns, so that DisposeAsync can await it.
		/// </summary>
		private readonly Task _publishTask;
		/// <summary>
		/// Holds the task that ResetScreenSharingAsync returns, so that DisposeAsync can await it
		/// too.
		/// </summary>
		private readonly Task _resetScreenSharingTask;
		private readonly SemaphoreSlim _shareScreenSemaphore;
		/// <summary>
		/// Keyed by ticket type. The constructor prepares the keys Share, PostMaterial, Distribute,
		/// Submit and PostUnusableMaterial before the publisher worker starts.
		/// </summary>
		private readonly KeyedWaitableQueue<TicketType, ITicket> _publishQueue;
		private readonly AsyncKeyedQueue<DocumentAttachmentLayerKey, int> _documentThumbnailUpdateKeyedQueue;
		private readonly Holder<Guid> _currentNoteIdHolder;
		/// <summary>
		/// This field is not readonly because it can be replaced. DisposeAsync stops it if it is
		/// not null and then sets it back to null.
		/// </summary>
		private TimerJob _screenSharingKeepAliveService;
		/// <summary>
		/// The value is in seconds, held as a double (20.0).
		/// </summary>
		private const double NoteUploadDelaySeconds = 20d;

		/// <summary>
		/// Every field is assigned before the last two statements start the worker tasks. An async
		/// method runs synchronously up to its first await, so a worker started earlier could read
		/// fields that are still unassigned.
		/// </summary>
		public UserContext(IResourceLoader resourceLoader, IEventAggregator eventAggregator, IExceptionHandlingService exceptionHandlingService, INetworkStatusMonitor networkStatusMonitor, INotificationAcceralator notificationAcceralator, IRemoteClientService remoteClientService, ILocalDatabaseService localDatabaseService, IUserSessionActivityRepository userSessionActivityRepository, ISignedInUserCore signedInUser) {
			_currentNoteIdHolder = new Holder<Guid>();
			_localDataRepository = new LocalDataRepository(userSessionActivityRepository, signedInUser);
			// The five Prepare calls run here, in the constructor, so that all these ticket types
			// are already set up when RunPublishersAsync starts below.
			_publishQueue = new KeyedWaitableQueue<TicketType, ITicket>();
			_publishQueue.Prepare(TicketType.Share);
			_publishQueue.Prepare(TicketType.PostMaterial);
			_publishQueue.Prepare(TicketType.Distribute);
			_publishQueue.Prepare(TicketType.Submit);
			_publishQueue.Prepare(TicketType.PostUnusableMaterial);
			_documentThumbnailUpdateKeyedQueue = new AsyncKeyedQueue<DocumentAttachmentLayerKey, int>();
			// An initial and maximum count of 1 lets only one holder in at a time.
			_shareScreenSemaphore = new SemaphoreSlim(1, 1);
			_assetDownloadSyncContext = new ProgressSemaphoreContext<Guid, AmountOfDataTransferred>(1, 1);
			_assetThumbnailDownloadSyncContext = new ProgressSemaphoreContext<ThumbnailKey, AmountOfDataTransferred>(1, 1);
			_documentDownloadSyncContext = new ProgressSemaphoreContext<long, AmountOfDataTransferred>(1, 1);
			_documentThumbnailDownloadSyncContext = new ProgressSemaphoreContext<ThumbnailKey, AmountOfDataTransferred>(1, 1);
			_documentAnnotationThumbnailDownloadSyncContext = new ProgressSemaphoreContext<ThumbnailKey, AmountOfDataTransferred>(1, 1);
			_documentSnapshotThumbnailDownloadSyncContext = new ProgressSemaphoreContext<ThumbnailSnapshotKey, AmountOfDataTransferred>(1, 1);
			_documentSnapshotAnnotationThumbnailDownloadSyncContext = new ProgressSemaphoreContext<ThumbnailSnapshotKey, AmountOfDataTransferred>(1, 1);
			_documentAttachmentDownloadSyncContext = new ProgressSemaphoreContext<DocumentAttachmentLayerKey, AmountOfDataTransferred>(1, 1);
			_snapshotDocumentAttachmentDownloadSyncContext = new ProgressSemaphoreContext<DocumentAttachmentLayerSnapshotKey, AmountOfDataTransferred>(1, 1);
			_assetUploadSyncContext = new ProgressSemaphoreContext<Guid, UploadProgressInfo>(1, 1);
			_resourceLoader = resourceLoader;
			_exceptionHandlingService = exceptionHandlingService;
			_networkStatusMonitor = networkStatusMonitor;
			_remoteClientService = remoteClientService;
			_localDatabaseService = localDatabaseService;
			_activityRepository = userSessionActivityRepository;
			_signedInUser = signedInUser;
			_awakeEvent = new AsyncAutoResetEvent();
			// The session is given the same aggregator, network monitor and user as the rest of
			// this context. SubscribeCourse hands out subscriptions from it, and DisposeAsync
			// releases it.
			_remoteNotificationSession = new RemoteNotificationSession(eventAggregator, networkStatusMonitor, notificationAcceralator, signedInUser);
			_backgroundTaskEvent = eventAggregator.GetEvent<BackgroundTaskEvent>();
			_workerCancellationTokenSource = new CancellationTokenSource();
			// The method is called without await, so the constructor returns while the worker
			// keeps running. The field keeps the task so that any exception it raises surfaces
			// when DisposeAsync awaits it.
			_publishTask = RunPublishersAsync(_workerCancellationTokenSource.Token);
			_resetScreenSharingTask = ResetScreenSharingAsync(_workerCancellationTokenSource.Token);
		}

		/// <summary>
		/// A call made after a disposal has finished returns at once. If any await below throws,
		/// _isDisposed stays false, and a later call runs the whole sequence again.
		/// </summary>
		public async Task DisposeAsync() {
			if (_isDisposed) return;
			// A using block with an empty body disposes the semaphore straight away, before the
			// keep-alive job is stopped.
			using (_shareScreenSemaphore) { }
			// The keep-alive job is stopped and awaited before the token is cancelled, so it has
			// ended before the workers are told to stop.
			if (_screenSharingKeepAliveService != null) {
				await _screenSharingKeepAliveService.StopAsync();
				_screenSharingKeepAliveService = null;
			}
			// 停止してから Remote* のリソースを解放する
			_workerCancellationTokenSource.Cancel();
			await _remoteNotificationSession.DisposeAsync();
			// Both worker tasks must end before their queue and the token source are disposed,
			// because the loops still use those objects until they return.
			await _publishTask;
			await _resetScreenSharingTask;
			_publishQueue.Dispose();
			_workerCancellationTokenSource.Dispose();
			// The flag is set last, so it is true only when every step above has completed without
			// throwing.
			_isDisposed = true;
		}

		/// <summary>
		/// Throws once disposal has finished. Otherwise it hands the database service, the local
		/// repository, the user and the note id to UserTransaction.BeginAsync, and awaits the
		/// result.
		/// </summary>
		public async Task<IUserTransaction> BeginTransactionAsync(Guid localNoteId, CancellationToken cancellationToken) {
			if (_isDisposed) throw new ObjectDisposedException(nameof(UserContext));
			return await UserTransaction.BeginAsync(_localDatabaseService, _localDataRepository, _signedInUser, localNoteId, cancellationToken);
		}

		/// <summary>
		/// Returns the same object that was injected as ISignedInUserCore, exposed through the
		/// narrower ISignedInUser interface.
		/// </summary>
		public ISignedInUser SignedInUser => _signedInUser;

		/// <summary>
		/// Temporary files come from the local repository, which was built with this user and this
		/// activity repository.
		/// </summary>
		public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken) {
			return _localDataRepository.CreateUserTemporaryFileAsync(extension, cancellationToken);
		}

		/// <summary>
		/// From here on, each remote method adds _signedInUser as the first argument and passes its
		/// own arguments and token through unchanged. Results and exceptions reach the caller as
		/// the remote client service produces them.
		/// </summary>
		public Task<RemoteCourseDetails> GetCourseDetailsAsync(long courseId, CancellationToken cancellationToken) {
			return _remoteClientService.GetCourseDetailsAsync(_signedInUser, courseId, cancellationToken);
		}

		public Task<RemoteTimeline> ListShareTimelineAsync(long courseId, long beforeId, CancellationToken cancellationToken) {
			return _remoteClientService.ListShareTimelineAsync(_signedInUser, courseId, beforeId, cancellationToken);
		}

		/// <summary>
		/// A null beforeTimestamp is passed through as is. How the remote client service treats it
		/// is decided there.
		/// </summary>
		public Task<RemoteTimeline> ListSubmissionTimelineAsync(long courseId, DateTimeOffset? beforeTimestamp, long currentSubmissionNumber, CancellationToken cancellationToken) {
			return _remoteClientService.ListSubmissionTimelineAsync(_signedInUser, courseId, beforeTimestamp, currentSubmissionNumber, cancellationToken);
		}

		/// <summary>
		/// The serverClock argument and the legacy submission number are forwarded as given. This
		/// method applies no logic of its own.
		/// </summary>
		public Task<SubmissionList> ListSubmissionHeadlineAsync(long courseId, bool isMultiSubmissionEnabled, long legacyCurrentSubmissionNumber, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken) {
			return _remoteClientService.ListSubmissionHeadlineAsync(_signedInUser, courseId, isMultiSubmissionEnabled, legacyCurrentSubmissionNumber, beforeSubmissionNumber, serverClock, cancellationToken);
		}

		public Task<OpenSubmissionList> ListOpenSubmissionsAsync(long courseId, CancellationToken cancellationToken) {
			return _remoteClientService.ListOpenSubmissionsAsync(_signedInUser, courseId, cancellationToken);
		}

		public Task SetSubmissionSuppressNameStateAsync(long courseId, long submissionNumber, bool hideAuthor, CancellationToken cancellationToken) {
			return _remoteClientService.SetSubmissionSuppressNameStateAsync(_signedInUser, courseId, submissionNumber, hideAuthor, cancellationToken);
		}

		public Task UpdateRevealAnswerInSubmissionAsync(long courseId, long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken) {
			return _remoteClientService.UpdateRevealAnswerInSubmissionAsync(_signedInUser, courseId, submissionNumber, revealAnswer, cancellationToken);
		}

		public Task UpdateExpiryDateInSubmissionAsync(long courseId, long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken) {
			return _remoteClientService.UpdateExpiryDateInSubmissionAsync(_signedInUser, courseId, submissionNumber, expiryDate, cancellationToken);
		}

		public Task DeleteSubmissionAsync(long courseId, long submissionNumber, CancellationToken cancellationToken) {
			return _remoteClientService.DeleteSubmissionAsync(_signedInUser, courseId, submissionNumber, cancellationToken);
		}

		public Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(long courseId, CancellationToken cancellationToken) {
			return _remoteClientService.GetTemporaryTeachersInCourseAsync(_signedInUser, courseId, cancellationToken);
		}

		public Task<NewSubmissionResult> StartNewSubmissionAsync(long courseId, string message, DateTimeOffset expiry, CancellationToken cancellationToken) {
			return _remoteClientService.StartNewSubmissionAsync(_signedInUser, courseId, message, expiry, cancellationToken);
		}

		public Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(long courseId, string message, CancellationToken cancellationToken) {
			return _remoteClientService.LegacyStartNewSubmissionAsync(_signedInUser, courseId, message, cancellationToken);
		}

		public Task UpdateSubmissionMessageAsync(long courseId, long submissionNumber, string message, CancellationToken cancellationToken) {
			return _remoteClientService.UpdateSubmissionMessageAsync(_signedInUser, courseId, submissionNumber, message, cancellationToken);
		}

		public Task LegacyUpdateSubmissionMessageAsync(long courseId, string message, CancellationToken cancellationToken) {
			return _remoteClientService.LegacyUpdateSubmissionMessageAsync(_signedInUser, courseId, message, cancellationToken);
		}

		public Task<long> LegacyReOpenSubmissionAsync(long courseId, long submissionNumber, CancellationToken cancellationToken) {
			return _remoteClientService.LegacyReOpenSubmissionAsync(_signedInUser, courseId, submissionNumber, cancellationToken);
		}

		public Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(long courseId, long submissionNumber, CancellationToken cancellationToken) {
			return _remoteClientService.ListSubmitDocumentsAsync(_signedInUser, courseId, submissionNumber, cancellationToken);
		}

		public Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(long courseId, long submissionNumber, CancellationToken cancellationToken) {
			return _remoteClientService.GetSubmissionDetailsAsync(_signedInUser, courseId, submissionNumber, cancellationToken);
		}

		/// <summary>
		/// The nullable count is returned as the remote service gives it. This method does not turn
		/// a null into zero.
		/// </summary>
		public Task<int?> TryCountUnreadSharedFilesAsync(long courseId, CancellationToken cancellationToken) {
			return _remoteClientService.TryCountUnreadSharedFilesAsync(_signedInUser, courseId, cancellationToken);
		}

		public Task<int?> TryCountUnreadDistributedFilesAsync(long courseId, CancellationToken cancellationToken) {
			return _remoteClientService.TryCountUnreadDistributedFilesAsync(_signedInUser, courseId, cancellationToken);
		}

		public Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(long courseId, long submissionNumber, DateTimeOffset since, CancellationToken cancellationToken) {
			return _remoteClientService.TryGetRecentlySubmittedFilesAsync(_signedInUser, courseId, submissionNumber, since, cancellationToken);
		}

		public Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(long courseId, DateTimeOffset since, CancellationToken cancellationToken) {
			return _remoteClientService.TryGetAllRecentlySubmittedFilesAsync(_signedInUser, courseId, since, cancellationToken);
		}

		public Task MarkDocumentAsReadAsync(long documentId, CancellationToken cancellationToken) {
			return _remoteClientService.MarkDocumentAsReadAsync(_signedInUser, documentId, cancellationToken);
		}

		/// <summary>
		/// Subscriptions go through the notification session rather than the remote client service.
		/// They therefore depend on that session, which DisposeAsync releases.
		/// </summary>
		public RemoteSubscription<RemoteCourseChannel> SubscribeCourse(long courseId, IRemoteNotificationCallback callback) {
			return _remoteNotificationSession.Subscribe(courseId, callback);
		}

		public Task<RemoteUser> GetUserAsync(long userId, CancellationToken cancellationToken) {
			return _remoteClientService.GetUserAsync(_signedInUser, userId, cancellationToken);
		}

		#region CourceCache

		/// <summary>
		/// Returns the cached subject, together with true when the row was inserted or updated and
		/// false when it was already up to date. For example, with SubjectId 5 and name "Math": if
		/// no row exists, a row is inserted and true is returned; if the row's name is "Maths", the
		/// name is updated and true is returned; if the name is already "Math", false is returned
		/// and nothing is written.
		/// </summary>
		private async Task<KeyValuePair<LocalSubject, bool>> EnsureLocalSubjectAsync(SQLiteConnection connection, RemoteSubject remoteSubject) {
			// 教科キャッシュの保存: keyed like the user groups, by remote id, server URI and user serial.
			var localSubject = await connection.FindAsync<LocalSubject>(entry =>
				entry.RemoteId == remoteSubject.SubjectId &&
				entry.ServerUri == _signedInUser.ServerInformation.UriString &&
				entry.UserSerial == _signedInUser.PersonalUser.Id);
			// On a miss, a new local Guid is generated, and the row is tagged with the current
			// server URI and user id so that the next lookup finds it.
			if (localSubject == null) {
				localSubject = new LocalSubject {
					LocalId = Guid.NewGuid(),
					RemoteId = remoteSubject.SubjectId,
					Name = remoteSubject.SubjectName,
					ServerUri = _signedInUser.ServerInformation.UriString,
					UserSerial = _signedInUser.PersonalUser.Id
				};
				// The key of the pair is the newly created object itself. Callers get its LocalId
				// without reading the row back.
				await connection.InsertAsync(localSubject);
				return new KeyValuePair<LocalSubject, bool>(localSubject, true);
			}
			// For a subject that is already cached, only the name is refreshed.
			if (localSubject.Name != remoteSubject.SubjectName) {
				localSubject.Name = remoteSubject.SubjectName;
				// Only the changed name is written. The row's LocalId stays the same, so whatever
				// refers to it still matches.
				await connection.UpdateAsync(localSubject);
				return new KeyValuePair<LocalSubject, bool>(localSubject, true);
			}
			return new KeyValuePair<LocalSubject, bool>(localSubject, false);
		}

		/// <summary>
		/// A thin wrapper that returns, unchanged, the flag from EnsureLocalCourseCategoriesAsync
		/// for the given categories and query types.
		/// </summary>
		private Task<bool> SynchronizeCourseCacheAsync(SQLiteConnection connection, IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> remoteCourseCategories, CourseQueryTypes queryTypes) {
			return EnsureLocalCourseCategoriesAsync(connection, remoteCourseCategories, queryTypes);
		}

		#endregion
		#region 所属校のコース

		/// <summary>
		/// The Try and non-Try variants hand the archive flag and token to different cache methods,
		/// and each returns that method's flag unchanged.
		/// </summary>
		private Task<bool> TryUpdateCoursesInSchoolAsync(bool archive, CancellationToken cancellationToken) {
			return TryCacheShoolCoursesAsync(archive, cancellationToken);
		}

		private Task<bool> UpdateCoursesInSchoolAsync(bool archive, CancellationToken cancellationToken) {
			return CacheShoolCoursesAsync(archive, cancellationToken);
		}

		#endregion

		#region 担当中のコース

		/// <summary>
		/// Teacher courses follow the same pattern as school courses: this Try variant forwards to
		/// TryCacheOwnCoursesAsync.
		/// </summary>
		private Task<bool> TryUpdateCoursesForTeacherAsync(bool archive, CancellationToken cancellationToken) {
			return TryCacheOwnCoursesAsync(archive, cancellationToken);
		}

		/// <summary>
		/// The non-Try teacher variant forwards to SynchronizeCourseCacheForTeacherAsync rather
		/// than to a method named Cache*. Its boolean result is passed back as is.
		/// </summary>
		private Task<bool> UpdateCoursesForTeacherAsync(bool archive, CancellationToken cancellationToken) {
			return SynchronizeCourseCacheForTeacherAsync(archive, cancellationToken);
		}

		#endregion
	}
}
