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
		private readonly BackgroundTaskEvent _backgroundTaskEvent;
		private readonly CancellationTokenSource _workerCancellationTokenSource;
		private readonly Task _publishTask;
		private readonly Task _resetScreenSharingTask;
		private readonly SemaphoreSlim _shareScreenSemaphore;
		private readonly KeyedWaitableQueue<TicketType, ITicket> _publishQueue;
		private readonly AsyncKeyedQueue<DocumentAttachmentLayerKey, int> _documentThumbnailUpdateKeyedQueue;
		private readonly Holder<Guid> _currentNoteIdHolder;
		private TimerJob _screenSharingKeepAliveService;
		private const double NoteUploadDelaySeconds = 20d;

		public UserContext(IResourceLoader resourceLoader, IEventAggregator eventAggregator, IExceptionHandlingService exceptionHandlingService, INetworkStatusMonitor networkStatusMonitor, INotificationAcceralator notificationAcceralator, IRemoteClientService remoteClientService, ILocalDatabaseService localDatabaseService, IUserSessionActivityRepository userSessionActivityRepository, ISignedInUserCore signedInUser) {
			_currentNoteIdHolder = new Holder<Guid>();
			_localDataRepository = new LocalDataRepository(userSessionActivityRepository, signedInUser);
			_publishQueue = new KeyedWaitableQueue<TicketType, ITicket>();
			// Every ticket type that can be published is prepared here, before the publish worker
			// starts, so each of them has a queue to wait on.
			_publishQueue.Prepare(TicketType.Share);
			_publishQueue.Prepare(TicketType.PostMaterial);
			_publishQueue.Prepare(TicketType.Distribute);
			_publishQueue.Prepare(TicketType.Submit);
			_publishQueue.Prepare(TicketType.PostUnusableMaterial);
			_documentThumbnailUpdateKeyedQueue = new AsyncKeyedQueue<DocumentAttachmentLayerKey, int>();
			_shareScreenSemaphore = new SemaphoreSlim(1, 1);
			// Each transfer context is created with initial and maximum counts of 1, which allows
			// one transfer at a time per context.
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
			_remoteNotificationSession = new RemoteNotificationSession(eventAggregator, networkStatusMonitor, notificationAcceralator, signedInUser);
			_backgroundTaskEvent = eventAggregator.GetEvent<BackgroundTaskEvent>();
			_workerCancellationTokenSource = new CancellationTokenSource();
			// Both workers start in the constructor and run for the lifetime of the context; only
			// DisposeAsync cancels and awaits them.
			_publishTask = RunPublishersAsync(_workerCancellationTokenSource.Token);
			_resetScreenSharingTask = ResetScreenSharingAsync(_workerCancellationTokenSource.Token);
		}

		public async Task DisposeAsync() {
			// Once disposal has completed, a second call returns at once.
			if (_isDisposed) return;
			// Taking and releasing the share-screen semaphore here disposes it before the
			// keep-alive job is stopped, so no new screen-sharing call can enter once disposal has
			// begun.
			using (_shareScreenSemaphore) { }
			if (_screenSharingKeepAliveService != null) {
				await _screenSharingKeepAliveService.DisposeAsync();
				_screenSharingKeepAliveService = null;
			}
			// The IDs are copied into an array before cancelling because cancelling an upload can
			// unregister it from the context while it is still being walked.
			var registeredPublishIds = new Guid[_assetUploadSyncContext.RegisteredCount];
			await _assetUploadSyncContext.TryForEachAsync(i => registeredPublishIds[i] = _assetUploadSyncContext.TryGetLocalResourceId(i));
			foreach (var id in registeredPublishIds)
				await CancelUploadAssetFileAsync(id);
			var assetTasks = new List<Task>();
			assetTasks.Add(_assetDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_assetThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentSnapshotThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentAnnotationThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentSnapshotAnnotationThumbnailDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_documentAttachmentDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_snapshotDocumentAttachmentDownloadSyncContext.DisposeAsync());
			assetTasks.Add(_assetUploadSyncContext.DisposeAsync());
			// All ten transfer contexts are independent of each other, so they are disposed
			// concurrently and awaited together.
			await Task.WhenAll(assetTasks);
			// 停止してから Remote* のリソースを解放する
			_workerCancellationTokenSource.Cancel();
			// The notification session and the local repository are disposed before the worker
			// tasks are awaited, which lets workers blocked on them wake up and finish.
			await _remoteNotificationSession.DisposeAsync();
			await _localDataRepository.DisposeAsync();
			// Both worker tasks must end before their queues, the token source and the awake event
			// are disposed, because the loops still use those objects until they return.
			await _publishTask;
			await _resetScreenSharingTask;
			_documentThumbnailUpdateKeyedQueue.Dispose();
			_publishQueue.Dispose();
			_workerCancellationTokenSource.Dispose();
			_awakeEvent.Dispose();
			// The flag is set only at the very end, so a second call made while disposal is still
			// running is not turned away and will run the same steps again.
			_isDisposed = true;
		}

		public async Task<IUserTransaction> BeginTransactionAsync(Guid localNoteId, CancellationToken cancellationToken) {
			if (_isDisposed) throw Errors.CreateObjectAlreadyDisposed();
			var transaction = await _localDataRepository.BeginTransactionAsync(localNoteId.ToLocalStorageKey(), cancellationToken);
			try {
				// Disposal may have started while the repository transaction was opening, so the
				// flag is checked a second time before the transaction is handed out.
				if (_isDisposed) throw Errors.CreateObjectAlreadyDisposed();
				var userTransaction = UserTransaction.CreateFromTransaction(transaction);
				// The returned task is not awaited, so activation runs after the transaction is
				// returned and any failure in it is not caught by the catch below.
				userTransaction.Notes[0].ActivateForStudentAsync(_signedInUser, cancellationToken);
				return userTransaction;
			}
			catch {
				await transaction.DisposeAsync();
				throw;
			}
		}

		public ISignedInUser SignedInUser => _signedInUser;

		public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken) {
			return _localDataRepository.CreateUserTemporaryFileAsync(extension, cancellationToken);
		}

		private async Task<string> MoveToUserAssetThumbnailFolderAsync(Asset asset, IStorageFile file, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken) {
			var mimeType = asset.MimeType;
			GraphicsImageFileExtension extension;
			// A null MIME type or one that does not map to an image extension is rejected before
			// any folder or file is created.
			if (mimeType == null || !mimeType.TryParseAsImageExtension(out extension)) {
				var ex = Errors.CreateInvalidThumbnail();
				ex.Source = this;
				throw ex;
			}
			var filename = Thumbnail.CreateName(size.Names, AssetThumbnail.CreateNamePrefix(frameIndex), extension);
			var userAssetStorageFolder = _localDataRepository.GetUserAssetStorageFolder(asset);
			var folder = await userAssetStorageFolder.CreateFolderAsync(ThumbnailFolder.Name, CreationCollisionOption.OpenIfExists);
			using (var releasePool = new ReleasePool()) {
				// OpenIfExists combined with CopyAndReplaceAsync overwrites a thumbnail that
				// already exists for the same size and frame instead of failing.
				var destFile = await folder.CreateFileAsync(filename, CreationCollisionOption.OpenIfExists);
				releasePool.Add(destFile);
				await file.CopyAndReplaceAsync(destFile);
				// The content is read while the release pool still holds the destination file,
				// before the using block releases it.
				return destFile.GetContent();
			}
		}

		public Task<RemoteCourseDetails> GetCourseDetailsAsync(long courseId, CancellationToken cancellationToken) {
			return _remoteClientService.GetCourseDetailsAsync(_signedInUser, courseId, cancellationToken);
		}

		public Task<RemoteTimeline> ListShareTimelineAsync(long courseId, long beforeId, CancellationToken cancellationToken) {
			return _remoteClientService.ListShareTimelineAsync(_signedInUser, courseId, beforeId, cancellationToken);
		}

		public Task<RemoteTimeline> ListSubmissionTimelineAsync(long courseId, DateTimeOffset? beforeTimestamp, long currentSubmissionNumber, CancellationToken cancellationToken) {
			return _remoteClientService.ListSubmissionTimelineAsync(_signedInUser, courseId, beforeTimestamp, currentSubmissionNumber, cancellationToken);
		}

		public Task<SubmissionList> ListSubmissionHeadlineAsync(long courseId, bool isMultiSubmissionEnabled, long legacyCurrentSubmissionNumber, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken) {
			return _remoteClientService.ListSubmissionHeadlineAsync(_signedInUser, courseId, isMultiSubmissionEnabled, legacyCurrentSubmissionNumber, beforeSubmissionNumber, serverClock, cancellationToken);
		}

		public Task<OpenSubmissionList> ListOpenSubmissionsAsync(long courseId, CancellationToken cancellationToken) {
			return _remoteClientService.ListOpenSubmissionsAsync(_signedInUser, courseId, cancellationToken);
		}

		public async Task SetSubmissionSuppressNameStateAsync(long courseId, long submissionNumber, bool hideAuthor, CancellationToken cancellationToken) {
			try {
				await _remoteClientService.SetSubmissionSuppressNameStateAsync(_signedInUser, courseId, submissionNumber, hideAuthor, cancellationToken);
			}
			catch (DravoNiaRemoteForbiddenException ex) {
				// A forbidden reply from the server is reported as a share-board permission error.
				throw Errors.CreateForbiddenShareBoard(ex);
			}
			catch (DravoNiaRemoteNotFoundException ex) {
				// 解答受付履歴またはコースに対する権限がない場合
				throw Errors.CreateForbiddenSubmission(ex);
			}
		}

		public async Task UpdateRevealAnswerInSubmissionAsync(long courseId, long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken) {
			try {
				await _remoteClientService.UpdateRevealAnswerInSubmissionAsync(_signedInUser, courseId, submissionNumber, revealAnswer, cancellationToken);
			}
			catch (DravoNiaRemoteForbiddenException ex) {
				throw Errors.CreateForbiddenShareBoard(ex);
			}
			catch (DravoNiaRemoteNotFoundException ex) {
				// 解答受付履歴またはコースに対する権限がない場合
				throw Errors.CreateForbiddenSubmission(ex);
			}
		}

		public async Task UpdateExpiryDateInSubmissionAsync(long courseId, long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken) {
			try {
				await _remoteClientService.UpdateExpiryDateInSubmissionAsync(_signedInUser, courseId, submissionNumber, expiryDate, cancellationToken);
			}
			catch (DravoNiaRemoteForbiddenException ex) {
				throw Errors.CreateForbiddenShareBoard(ex);
			}
			catch (DravoNiaRemoteNotFoundException ex) {
				// 解答受付履歴またはコースに対する権限がない場合
				throw Errors.CreateForbiddenSubmission(ex);
			}
			catch (DravoNiaRemoteInvalidDateTimeFormatException ex) {
				// The server's date and time format errors are mapped to the app's own separate
				// error types so that callers can tell them apart.
				throw Errors.CreateInvalidDateFormat(ex);
			}
			catch (DravoNiaRemoteInvalidTimeFormatException ex) {
				throw Errors.CreateInvalidTimeFormat(ex);
			}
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

		public RemoteSubscription<RemoteCourseChannel> SubscribeCourse(long courseId, IRemoteNotificationCallback callback) {
			return _remoteNotificationSession.Subscribe(courseId, callback);
		}

		public Task<RemoteUser> GetUserAsync(long userId, CancellationToken cancellationToken) {
			return _remoteClientService.GetUserAsync(_signedInUser, userId, cancellationToken);
		}

		#region CourceCache

		private async Task<KeyValuePair<LocalSubject, bool>> EnsureLocalSubjectAsync(SQLiteConnection connection, RemoteSubject remoteSubject) {
			// The load context is set first because the subject resource lookup below depends on
			// it.
			LoadContext.Set(QuataTixSetting.LoadContext);
			// 教科キャッシュの保存
			var localSubject = await LocalSubject.GetByIdAsync(connection, remoteSubject.Id);
			var modified = false;
			if (localSubject == null) {
				var subjectResource = await ResourcesContext.GetSubjectResourceAsync(remoteSubject.Group, _resourceLoader);
				localSubject = new LocalSubject {
					Id = remoteSubject.Id,
					Group = remoteSubject.Group,
					Name = remoteSubject.Name,
					Fullname = subjectResource?.Fullname ?? remoteSubject.Name, // fullName はアプリで定義済みのリソースなので、見つからなかったら name を使う。
					Color = subjectResource?.Color ?? 0 // color もアプリで定義済みのリソースなので、見つからなかったら 0 を使う。
				};
				await LocalSubject.CreateAsync(connection, localSubject);
				modified = true;
			}
			else {
				// For a subject that is already cached, only the name is refreshed; the full name
				// and colour kept from when it was first created stay as they are.
				if (localSubject.Name != remoteSubject.Name) {
					localSubject.Name = remoteSubject.Name;
					await localSubject.UpdateAsync(connection);
					modified = true;
				}
			}
			return new KeyValuePair<LocalSubject, bool>(localSubject, modified);
		}

		/// <summary>
		/// Returns true if any subject, user group or course was created or updated; the earlier
		/// assignments show that one change keeps the result true.
		/// </summary>
		private async Task<bool> SynchronizeCourseCacheAsync(SQLiteConnection connection, IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> remoteCourseCategories, CourseQueryTypes queryTypes) {
			var modified = false;
			foreach (var remoteCourseCategory in remoteCourseCategories) {
				var subject = await EnsureLocalSubjectAsync(connection, remoteCourseCategory.Subject);
				// Once modified is true it is never reset, so a later unchanged item cannot clear
				// an earlier change.
				if (!modified) modified = subject.Value;
				var userGroup = await EnsureLocalUserGroupAsync(connection, remoteCourseCategory.UserGroup);
				if (!modified) modified = userGroup.Value;
				foreach (var remoteCourse in remoteCourseCategory.Courses) {
					// コースキャッシュの保存
					var value = await EnsureLocalCourseAsync(connection, remoteCourse, subject.Key, userGroup.Key, queryTypes);
					if (!modified) modified = value;
				}
			}
			return modified;
		}

		#endregion
		#region 所属校のコース

		/// <summary>
		/// Failures are logged and reported as no change, so a failure here does not stop the
		/// caller from going on to other updates.
		/// </summary>
		private async Task<bool> TryUpdateCoursesInSchoolAsync(bool archive, CancellationToken cancellationToken) {
			try {
				return await UpdateCoursesInSchoolAsync(archive, cancellationToken);
			}
			catch (Exception ex) {
				// 常設コース以外で先に何らかの例外が発生すると、常設コースが更新されないので、
				// 常設コースのみ例外が発生した場合は無視する。
				_exceptionHandlingService.HandleException(this, ErrorId.CannotUpdateCurriculumCourses, ex, new object[] { archive });
				return false;
			}
		}

		private async Task<bool> UpdateCoursesInSchoolAsync(bool archive, CancellationToken cancellationToken) {
			var remoteCourseCategories = await _remoteClientService.GetCoursesInSchoolAsync(_signedInUser, new[] { QueryCourseType.Multi, QueryCourseType.Single, QueryCourseType.Special }, archive, cancellationToken);
			return await CacheShoolCoursesAsync(archive, cancellationToken, remoteCourseCategories);
		}

		#endregion

		#region 担当中のコース

		private async Task<bool> TryUpdateCoursesForTeacherAsync(bool archive, CancellationToken cancellationToken) {
			try {
				return await UpdateCoursesForTeacherAsync(archive, cancellationToken);
			}
			catch (Exception ex) {
				// 常設コース以外で先に何らかの例外が発生すると、常設コースが更新されないので、
				// 常設コースのみ例外が発生した場合は無視する。
				_exceptionHandlingService.HandleException(this, ErrorId.CannotUpdateCurriculumCourses, ex, new object[] { archive });
				return false;
			}
		}

		private async Task<bool> UpdateCoursesForTeacherAsync(bool archive, CancellationToken cancellationToken) {
			List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> remoteCourseCategories = null;
			// This branch always runs, because the list was set to null on the line just above.
			if (remoteCourseCategories == null) {
				remoteCourseCategories = await _remoteClientService.GetCoursesForTeacherAsync(_signedInUser, new[] { QueryCourseType.Multi, QueryCourseType.Single, QueryCourseType.Special }, archive, grade: null, cancellationToken: cancellationToken);
			}
			// cahce multi/single/special courses
			using (var operation = await _localDatabaseService.OpenAsync(cancellationToken)) {
				LocalItemBase.Set(operation.Value, operation.ConnectionPool);
				using (var atomic = await operation.Value.Connection.LockAsync(cancellationToken)) {
					try {
						// This follows the same delete, sync and recreate order as the school
						// cache, but courses are tagged ForTeacher, which is the value the status
						// comparison uses.
						var modified = (archive ? false : CurriculumCourses.DeleteAll(atomic.Value.Connection));
						modified = (await SynchronizeCourseCacheAsync(atomic.Value.Connection, remoteCourseCategories, CourseQueryTypes.ForTeacher)) || modified;
						if (!archive)
							modified = LocalCourse.CreateCurriculumCourses(atomic.Value.Connection) || modified;
						await atomic.CommitAsync();
						// The result is true only if the database actually changed and the
						// transaction committed.
						return modified;
					}
					catch (SQLiteException ex) {
						await atomic.RollbackAsync(cancellationToken);
						var ex2 = Errors.CreateCacheError(ex);
						ex2.Source = this;
						throw ex2;
					}
				}
			}
		}

		#endregion
	}
}
