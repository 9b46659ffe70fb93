/*
 * Holds the per-user session state and gives the rest of the program one object for remote calls,
 * the local SQLite cache and background work. The constructor builds a local repository, a
 * notification session, a keyed publish queue and many per-key progress contexts, then starts two
 * long-running tasks that share one cancellation token. Most public methods forward to the remote
 * client service with the signed-in user added as the first argument. The submission setters first
 * change the server and then mirror the change into the local cache. Course lists fetched from the
 * server are written into the cache inside one SQLite transaction, and newly inserted subjects or
 * user groups trigger a publish ticket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Faye;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.AssetEvents;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Events.CourseEvents;
using QuataTix.Logic.Events.DocumentEvents;
using QuataTix.Logic.Events.FileEvents;
using QuataTix.Logic.Events.NetworkEvents;
using QuataTix.Logic.Events.PublishEvents;
using QuataTix.Logic.Events.ScreenSharingEvents;
using QuataTix.Logic.Events.SessionEvents;
using QuataTix.Logic.Events.SubmissionEvents;
using QuataTix.Logic.Events.SystemEvents;
using QuataTix.Logic.Events.TimelineEvents;
using QuataTix.Logic.Models.Annotations;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Models.Timelines;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Resources;
using QuataTix.Logic.Services.Documents.Updater;
using QuataTix.Logic.Services.File;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Specialized;
using QuataTix.Logic.Specialized.Paths;
using QuataTix.Logic.Utilities;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using SQLite;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext :
        DravoNia.Foundation.IAsyncDisposable,
        IUserContext,
        IUserTemporaryFileFactory,
        ISignedInToken,
        IResourceResolver,
        IAssetResolver,
        IDocumentResolver,
        IDocumentPublisher
    {
        /// <summary>
        /// Disposal flag; nothing in the members below reads or sets it.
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

        /// <summary>
        /// Signed-in user passed as the first argument to every remote call here and used to open
        /// this user's local database.
        /// </summary>
        private readonly ISignedInUserCore _signedInUser;

        private readonly AsyncAutoResetEvent _awakeEvent;

        /// <summary>
        /// Background-task event taken from the event aggregator in the constructor.
        /// </summary>
        private readonly BackgroundTaskEvent _backgroundTaskEvent;
        /// <summary>
        /// Its token is handed to both worker tasks started at the end of the constructor, so
        /// cancelling this source signals both of them together.
        /// </summary>
        private readonly CancellationTokenSource _workerCancellationTokenSource;
        /// <summary>
        /// Long-running publisher task, started in the constructor and kept so that it can be
        /// observed later.
        /// </summary>
        private readonly Task _publishTask;
        private readonly Task _resetScreenSharingTask;

        /// <summary>
        /// Created with an initial and maximum count of 1, so at most one holder can be inside at a
        /// time.
        /// </summary>
        private readonly SemaphoreSlim _shareScreenSemaphore;

        /// <summary>
        /// Queue keyed by ticket type. The constructor registers the Share, PostMaterial,
        /// Distribute and Submit keys before the publisher task starts.
        /// </summary>
        private readonly KeyedWaitableQueue<TicketType, ITicket> _publishQueue;

        /// <summary>
        /// Async queue keyed by document attachment layer, holding int values, for thumbnail
        /// updates.
        /// </summary>
        private readonly AsyncKeyedQueue<DocumentAttachmentLayerKey, int> _documentThumbnailUpdateKeyedQueue;

        /// <summary>
        /// Each download context is keyed by what it downloads (asset id, thumbnail key, document
        /// id, snapshot key or attachment layer key) and carries its progress type; all of them are
        /// created with the arguments (1, 1).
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

        /// <summary>
        /// Upload counterpart of the download contexts above, keyed by asset Guid and reporting
        /// UploadProgressInfo.
        /// </summary>
        private readonly ProgressSemaphoreContext<Guid, UploadProgressInfo> _assetUploadSyncContext;

        /// <summary>
        /// Shared holder for the Guid of the current note, created empty in the constructor.
        /// </summary>
        private readonly Holder<Guid> _currentNoteIdHolder;

        /// <summary>
        /// Not readonly and not assigned in the constructor, so it stays null until some other
        /// member sets it.
        /// </summary>
        private TimerJob _screenSharingKeepAliveService;

        /// <summary>
        /// Fixed delay of 20 seconds, written as a double.
        /// </summary>
        private const double NoteUploadDelaySeconds = 20d;

        /// <summary>
        /// Builds every field first and starts the two worker tasks only at the very end. An async
        /// method runs synchronously up to its first await, so any field those tasks read must
        /// already be assigned when they start.
        /// </summary>
        public UserContext(
            IResourceLoader resourceLoader,
            IEventAggregator eventAggregator,
            IExceptionHandlingService exceptionHandlingService,
            INetworkStatusMonitor networkStatusMonitor,
            INotificationAcceralator notificationAcceralator,
            IRemoteClientService remoteClientService,
            ILocalDatabaseService localDatabaseService,
            IUserSessionActivityRepository userSessionActivityRepository,
            ISignedInUserCore signedInUser)
        {
            // Created before the repository and the queues so that it exists before any worker
            // runs.
            _currentNoteIdHolder = new Holder<Guid>();

            // Uses the same activity repository instance that is also kept in _activityRepository
            // below.
            _localDataRepository = new LocalDataRepository(
                userSessionActivityRepository,
                signedInUser);

            // Each ticket type is prepared as a key up front, so the queue knows all four kinds
            // before any ticket is published or awaited.
            _publishQueue = new KeyedWaitableQueue<TicketType, ITicket>();
            _publishQueue.Prepare(TicketType.Share);
            _publishQueue.Prepare(TicketType.PostMaterial);
            _publishQueue.Prepare(TicketType.Distribute);
            _publishQueue.Prepare(TicketType.Submit);

            _documentThumbnailUpdateKeyedQueue = new AsyncKeyedQueue<DocumentAttachmentLayerKey, int>();

            _shareScreenSemaphore = new SemaphoreSlim(1, 1);

            // Each context gets its own (1, 1) arguments, so a download of one kind never waits on
            // the semaphore of another kind.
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

            // Combines the event aggregator, network monitor, notification accelerator and user
            // into one session; SubscribeCourse and the local-notification calls use it.
            _remoteNotificationSession = new RemoteNotificationSession(
                eventAggregator,
                networkStatusMonitor,
                notificationAcceralator,
                signedInUser);

            // Resolved once here so later code does not have to look the event up again.
            _backgroundTaskEvent = eventAggregator.GetEvent<BackgroundTaskEvent>();

            // Must exist before the two tasks below, because they receive its token.
            _workerCancellationTokenSource = new CancellationTokenSource();
            // Starting these tasks last ensures that every readonly field above is already set;
            // the returned tasks are stored and not awaited.
            _publishTask = RunPublishersAsync(_workerCancellationTokenSource.Token);
            _resetScreenSharingTask = ResetScreenSharingAsync(_workerCancellationTokenSource.Token);
        }

        public async Task DisposeAsync()
        {
            await Task.Delay(500);
        }

        /// <summary>
        /// Opens a per-user connection, brings the note back out of trash if it is there, loads it
        /// and wraps everything in a UserTransaction. On success the open connection is handed to
        /// the transaction, and PrepareUserTransaction runs before the caller gets it.
        /// </summary>
        public async Task<IUserTransaction> BeginTransactionAsync(
            Guid localNoteId,
            CancellationToken cancellationToken)
        {
            var connection = _localDatabaseService.Open(_signedInUser);

            // Open can return null, for example when no database is available for this user, and a
            // transaction cannot be built without a connection.
            if (connection == null)
            {
                throw new InvalidOperationException();
            }

            // Runs before the lookup, so a note that sits in the trash can still be found and used
            // by the transaction.
            await TryRestoreNoteFromTrashAsync(
                connection,
                localNoteId,
                cancellationToken);

            var note = await _localDataRepository.TryGetNoteAsync(
                connection,
                localNoteId,
                cancellationToken);

            // Disposes the connection before throwing here, because no transaction will take it
            // over on this path.
            if (note == null)
            {
                connection.Dispose();

                throw new InvalidOperationException();
            }

            var transaction = new UserTransaction(
                this,
                connection,
                note,
                _localDataRepository,
                _remoteClientService);

            PrepareUserTransaction(transaction);

            return transaction;
        }

        public ISignedInUser SignedInUser
        {
            get
            {
                return _signedInUser;
            }
        }

        /// <summary>
        /// Delegates to the repository, which creates the file with the given extension for this
        /// user.
        /// </summary>
        public Task<TemporaryFile> CreateUserTemporaryFileAsync(
            string extension,
            CancellationToken cancellationToken)
        {
            return _localDataRepository.CreateUserTemporaryFileAsync(extension, cancellationToken);
        }

        /// <summary>
        /// Moves a rendered thumbnail into the user's asset thumbnail folder and returns the new
        /// path. The destination depends on size, user, current local paths, asset, frame index and
        /// the source file's type, so each frame and size of an asset gets its own target.
        /// </summary>
        private async Task<string> MoveToUserAssetThumbnailFolderAsync(
            Asset asset,
            IStorageFile file,
            ThumbnailSize size,
            uint frameIndex,
            CancellationToken cancellationToken)
        {
            var destination = AssetThumbnailFileDestination.Create(
                size,
                _signedInUser,
                LocalPaths.Current,
                asset,
                frameIndex,
                file.FileType);

            // The returned path is only valid once this move has completed.
            await destination.MoveAsync(file, cancellationToken);
            return destination.Path;
        }

        /// <summary>
        /// Forwards to the remote client with the signed-in user added, as most remote methods
        /// below do; callers supply only the course-level arguments.
        /// </summary>
        public Task<RemoteCourseDetails> GetCourseDetailsAsync(
            long courseId,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.GetCourseDetailsAsync(
                _signedInUser,
                courseId,
                cancellationToken);
        }

        /// <summary>
        /// beforeId is passed through unchanged for paging the share timeline.
        /// </summary>
        public Task<RemoteTimeline> ListShareTimelineAsync(
            long courseId,
            long beforeId,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.ListShareTimelineAsync(
                _signedInUser,
                courseId,
                beforeId,
                cancellationToken);
        }

        /// <summary>
        /// Pages by timestamp instead of by id; beforeTimestamp may be null.
        /// </summary>
        public Task<RemoteTimeline> ListSubmissionTimelineAsync(
            long courseId,
            DateTimeOffset? beforeTimestamp,
            long currentSubmissionNumber,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.ListSubmissionTimelineAsync(
                _signedInUser,
                courseId,
                beforeTimestamp,
                currentSubmissionNumber,
                cancellationToken);
        }

        /// <summary>
        /// Forwards both the multi-submission flag and the legacy current submission number, so the
        /// remote client can choose between the two submission models.
        /// </summary>
        public Task<SubmissionList> ListSubmissionHeadlineAsync(
            long courseId,
            bool isMultiSubmissionEnabled,
            long legacyCurrentSubmissionNumber,
            long? beforeSubmissionNumber,
            ServerClock serverClock,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.ListSubmissionHeadlineAsync(
                _signedInUser,
                courseId,
                isMultiSubmissionEnabled,
                legacyCurrentSubmissionNumber,
                beforeSubmissionNumber,
                serverClock,
                cancellationToken);
        }

        public Task<OpenSubmissionList> ListOpenSubmissionsAsync(
            long courseId,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.ListOpenSubmissionsAsync(
                _signedInUser,
                courseId,
                cancellationToken);
        }

        /// <summary>
        /// Updates the server first and the local cache second. If the remote call throws, the
        /// cache is left as it was; if the local update throws, the server keeps the new value.
        /// </summary>
        public async Task SetSubmissionSuppressNameStateAsync(
            long courseId,
            long submissionNumber,
            bool hideAuthor,
            CancellationToken cancellationToken)
        {
            await _remoteClientService.SetSubmissionSuppressNameStateAsync(
                _signedInUser,
                courseId,
                submissionNumber,
                hideAuthor,
                cancellationToken);

            // Maps the course id to this user's local record owner, which the cache update needs.
            var recordOwner = _localDataRepository.GetRecordOwner(
                _signedInUser,
                courseId);

            await _localDataRepository.UpdateSubmissionAuthorHiddenStateAsync(
                recordOwner,
                submissionNumber,
                hideAuthor,
                cancellationToken);
        }

        /// <summary>
        /// Follows the same remote-then-local order as SetSubmissionSuppressNameStateAsync, here
        /// for the reveal-answer setting.
        /// </summary>
        public async Task UpdateRevealAnswerInSubmissionAsync(
            long courseId,
            long submissionNumber,
            RevealAnswer revealAnswer,
            CancellationToken cancellationToken)
        {
            await _remoteClientService.UpdateRevealAnswerInSubmissionAsync(
                _signedInUser,
                courseId,
                submissionNumber,
                revealAnswer,
                cancellationToken);

            var recordOwner = _localDataRepository.GetRecordOwner(
                _signedInUser,
                courseId);

            await _localDataRepository.UpdateSubmissionAnswerSetteingAsync(
                recordOwner,
                submissionNumber,
                revealAnswer,
                cancellationToken);
        }

        /// <summary>
        /// Follows the same remote-then-local order for the submission expiry date.
        /// </summary>
        public async Task UpdateExpiryDateInSubmissionAsync(
            long courseId,
            long submissionNumber,
            DateTimeOffset expiryDate,
            CancellationToken cancellationToken)
        {
            await _remoteClientService.UpdateExpiryDateInSubmissionAsync(
                _signedInUser,
                courseId,
                submissionNumber,
                expiryDate,
                cancellationToken);

            var recordOwner = _localDataRepository.GetRecordOwner(
                _signedInUser,
                courseId);

            await _localDataRepository.UpdateSubmissionExpiryDateAsync(
                recordOwner,
                submissionNumber,
                expiryDate,
                cancellationToken);
        }

        /// <summary>
        /// Calls only the remote client; no local cache record is touched here.
        /// </summary>
        public Task DeleteSubmissionAsync(
            long courseId,
            long submissionNumber,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.DeleteSubmissionAsync(
                _signedInUser,
                courseId,
                submissionNumber,
                cancellationToken);
        }

        public Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(
            long courseId,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.GetTemporaryTeachersInCourseAsync(
                _signedInUser, 
                courseId, 
                cancellationToken);
        }

        /// <summary>
        /// Newer form that takes an expiry; the legacy form below takes only a message.
        /// </summary>
        public Task<NewSubmissionResult> StartNewSubmissionAsync(
            long courseId,
            string message,
            DateTimeOffset expiry,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.StartNewSubmissionAsync(
                _signedInUser,
                courseId,
                message,
                expiry,
                cancellationToken);
        }

        public Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(
            long courseId,
            string message,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.LegacyStartNewSubmissionAsync(
                _signedInUser,
                courseId,
                message,
                cancellationToken);
        }

        public Task UpdateSubmissionMessageAsync(
            long courseId,
            long submissionNumber,
            string message,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.UpdateSubmissionMessageAsync(
                _signedInUser,
                courseId,
                submissionNumber,
                message,
                cancellationToken);
        }

        public Task LegacyUpdateSubmissionMessageAsync(
            long courseId,
            string message,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.LegacyUpdateSubmissionMessageAsync(
                _signedInUser,
                courseId,
                message,
                cancellationToken);
        }

        /// <summary>
        /// Returns the long produced by the remote client for the reopened submission.
        /// </summary>
        public Task<long> LegacyReOpenSubmissionAsync(
            long courseId,
            long submissionNumber,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.LegacyReOpenSubmissionAsync(
                _signedInUser,
                courseId,
                submissionNumber,
                cancellationToken);
        }

        public Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(
            long courseId,
            long submissionNumber,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.ListSubmitDocumentsAsync(
                _signedInUser,
                courseId,
                submissionNumber,
                cancellationToken);
        }

        public Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(
            long courseId,
            long submissionNumber,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.GetSubmissionDetailsAsync(
                _signedInUser,
                courseId,
                submissionNumber,
                cancellationToken);
        }
        
        /// <summary>
        /// Returns a nullable count, so a null result is passed on to the caller as it came from
        /// the remote client.
        /// </summary>
        public Task<int?> TryCountUnreadSharedFilesAsync(
            long courseId,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.TryCountUnreadSharedFilesAsync(
                _signedInUser,
                courseId,
                cancellationToken);
        }

        /// <summary>
        /// After the server clears the count, fires a local UnreadSharedFilesCountChangedEvent with
        /// count 0 so that local listeners see the cleared value. The event fires only if the
        /// remote call returned without throwing.
        /// </summary>
        public async Task ClearUnreadSharedFilesCountAsync(
            long courseId,
            CancellationToken cancellationToken)
        {
            await _remoteClientService.ClearUnreadSharedFilesCountAsync(
                _signedInUser,
                courseId,
                cancellationToken);

            _remoteNotificationSession.FireLocalNotification<UnreadSharedFilesCountChangedEvent>(
                new UnreadSharedFilesCountChangedParameter(courseId, 0));
        }

        /// <summary>
        /// Distributed-files counterpart of TryCountUnreadSharedFilesAsync.
        /// </summary>
        public Task<int?> TryCountUnreadDistributedFilesAsync(
            long courseId,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.TryCountUnreadDistributedFilesAsync(
                _signedInUser,
                courseId,
                cancellationToken);
        }

        /// <summary>
        /// Same order as ClearUnreadSharedFilesCountAsync: the server is cleared first, then a
        /// local event is raised with count 0.
        /// </summary>
        public async Task ClearUnreadDistributedFilesCountAsync(
            long courseId,
            CancellationToken cancellationToken)
        {
            await _remoteClientService.ClearUnreadDistributedFilesCountAsync(
                _signedInUser,
                courseId,
                cancellationToken);

            _remoteNotificationSession.FireLocalNotification<UnreadDistributedFilesCountChangedEvent>(
                new UnreadDistributedFilesCountChangedParameter(courseId, 0));
        }

        /// <summary>
        /// Limited to one submission number; the method below covers all submissions of the course.
        /// </summary>
        public Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(
            long courseId,
            long submissionNumber,
            DateTimeOffset since,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.TryGetRecentlySubmittedFilesAsync(
                _signedInUser,
                courseId,
                submissionNumber,
                since,
                cancellationToken);
        }

        public Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(
            long courseId,
            DateTimeOffset since,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.TryGetAllRecentlySubmittedFilesAsync(
                _signedInUser, 
                courseId, 
                since,
                cancellationToken);
        }

        public Task MarkDocumentAsReadAsync(
            long documentId,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.MarkDocumentAsReadAsync(
                _signedInUser, 
                documentId, 
                cancellationToken);
        }

        /// <summary>
        /// Returns the subscription created by the notification session for this course and
        /// callback.
        /// </summary>
        public RemoteSubscription<RemoteCourseChannel> SubscribeCourse(
            long courseId,
            IRemoteNotificationCallback callback)
        {
            return _remoteNotificationSession.Subscribe(courseId, callback);
        }

        public Task<RemoteUser> GetUserAsync(
            long userId,
            CancellationToken cancellationToken)
        {
            return _remoteClientService.GetUserAsync(_signedInUser, userId, cancellationToken);
        }
    
        /// <summary>
        /// Looks up the cached subject by remote id and returns it with a flag that is true only
        /// when a new row was inserted. Example: cached (LocalId A, remote 7, "Math") against
        /// remote (7, "Maths") rewrites the row as (A, 7, "Maths"), fires SubjectUpdatedEvent and
        /// returns false.
        /// </summary>
        private async Task<KeyValuePair<LocalSubject, bool>> EnsureLocalSubjectAsync(
            SQLiteConnection connection,
            RemoteSubject remoteSubject)
        {
            LocalSubject localSubject;
            var requestPublish = false;

            // Takes no cancellation token, and the writes below use CancellationToken.None, so
            // once a caller's transaction is running these steps cannot be cancelled part way
            // through.
            var foundSubject = await _localDataRepository.TryGetCachedSubjectAsync(
                connection,
                remoteSubject.Id);

            if (foundSubject != null)
            {
                // Created before the name check, but fired only when the name differs.
                var fireSubjectChangedEvent = new SubjectUpdatedEvent(remoteSubject);
                
                if (foundSubject.Name != remoteSubject.Name)
                {
                    // 科目名が変更されている。

                    localSubject = new LocalSubject(
                        foundSubject.LocalId,
                        remoteSubject.Id,
                        remoteSubject.Name);

                    await _localDataRepository.UpdateSubjectAsync(
                        connection,
                        localSubject,
                        CancellationToken.None);

                    FireLocalNotification(fireSubjectChangedEvent);
                }
                else
                {
                    // Names are equal, so the cached row is returned as is, with no write and no
                    // event.
                    localSubject = foundSubject;
                }
            }
            else
            {
                // キャッシュされていないので、新規にキャッシュする。

                var localSubjectId = Guid.NewGuid();

                // A fresh local Guid pairs with the remote id from now on, and the update branch
                // above keeps that LocalId.
                localSubject = new LocalSubject(
                    localSubjectId,
                    remoteSubject.Id,
                    remoteSubject.Name);

                await _localDataRepository.InsertSubjectAsync(
                    connection,
                    localSubject,
                    CancellationToken.None);

                // Only this insert path sets the flag; a rename fires an event but leaves the flag
                // false.
                requestPublish = true;
            }

            return new KeyValuePair<LocalSubject, bool>(localSubject, requestPublish);
        }

        /// <summary>
        /// Same shape as EnsureLocalSubjectAsync, for user groups: a rename keeps the LocalId,
        /// rewrites the name and fires UserGroupUpdatedEvent, and only an insert returns true.
        /// </summary>
        private async Task<KeyValuePair<LocalUserGroup, bool>> EnsureLocalUserGroupAsync(
            SQLiteConnection connection,
            RemoteUserGroup remoteUserGroup)
        {
            LocalUserGroup localUserGroup;
            var requestDistribute = false;

            // Looked up by remote id; the local row is found by that id even if its name has
            // changed.
            var foundUserGroup = await _localDataRepository.TryGetCachedUserGroupAsync(
                connection,
                remoteUserGroup.Id);

            if (foundUserGroup != null)
            {
                var fireUserGroupChangedEvent = new UserGroupUpdatedEvent(remoteUserGroup);

                if (foundUserGroup.Name != remoteUserGroup.Name)
                {
                    // ユーザグループ名が変更されている。

                    localUserGroup = new LocalUserGroup(
                        foundUserGroup.LocalId,
                        remoteUserGroup.Id,
                        remoteUserGroup.Name);

                    await _localDataRepository.UpdateUserGroupAsync(
                        connection,
                        localUserGroup,
                        CancellationToken.None);
                    
                    FireLocalNotification(fireUserGroupChangedEvent);
                }
                else
                {
                    localUserGroup = foundUserGroup;
                }
            }
            else
            {
                // キャッシュされていないので、新規にキャッシュする。

                var localUserGroupId = Guid.NewGuid();

                localUserGroup = new LocalUserGroup(
                    localUserGroupId,
                    remoteUserGroup.Id,
                    remoteUserGroup.Name);

                await _localDataRepository.InsertUserGroupAsync(
                    connection,
                    localUserGroup,
                    CancellationToken.None);

                // The flag is true only here, when the group had not been cached before.
                requestDistribute = true;
            }

            return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, requestDistribute);
        }


        /// <summary>
        /// Writes one course into the cache and returns true if it was already cached (updated) or
        /// false if it was newly inserted. SynchronizeCourseCacheAsync uses true to compare old and
        /// new values and raise change events.
        /// </summary>
        private async Task<bool> EnsureLocalCourseAsync(
            SQLiteConnection connection,
            IRemoteCourse remoteCourse,
            LocalSubject localSubject,
            LocalUserGroup localUserGroup,
            CourseQueryTypes queryTypes)
        {
            var foundCourse = await _localDataRepository.TryGetCachedCourseAsync(
                connection,
                remoteCourse.Id,
                queryTypes);

            RecordOwner recordOwner;

            if (foundCourse != null)
            {
                // キャッシュにあるけど、味付けは別途実施して、キャッシュを更新する。

                recordOwner = new RecordOwner(
                    foundCourse.LocalId,
                    remoteCourse.Name,
                    localSubject.LocalId,
                    localUserGroup.LocalId,
                    foundCourse.Role,
                    foundCourse.IsReadOnly,
                    remoteCourse.CanEditSubmission,
                    remoteCourse.DistributionCountLimit,
                    DateTimeOffset.MinValue,
                    true,
                    DateTimeOffset.MinValue,
                    remoteCourse.ServerClock,
                    remoteCourse.LegacyCurrentSubmissionNumber);

                // Writes the rebuilt record over the existing row, keeping the course's local id.
                await _localDataRepository.UpdateCourseAsync(
                    connection,
                    recordOwner,
                    CancellationToken.None);

                return true;
            }

            // キャッシュになかったので、上書きする。

            var localCourseId = Guid.NewGuid();

            // A new course takes Role and IsReadOnly from the server, because no cached values
            // exist yet.
            recordOwner = new RecordOwner(
                localCourseId,
                remoteCourse.Name,
                localSubject.LocalId,
                localUserGroup.LocalId,
                remoteCourse.Role,
                remoteCourse.IsReadOnly,
                remoteCourse.CanEditSubmission,
                remoteCourse.DistributionCountLimit,
                DateTimeOffset.MinValue,
                true,
                DateTimeOffset.MinValue,
                remoteCourse.ServerClock,
                remoteCourse.LegacyCurrentSubmissionNumber);

            // Stores the remote id and query types with the record, so later lookups by remote id
            // and query type can find it.
            await _localDataRepository.InsertCourseAsync(
                connection,
                recordOwner,
                remoteCourse.Id,
                queryTypes,
                CancellationToken.None);

            // 新規なので、エラーが発生してもよい。
            var effectedRows = await _localDataRepository.TryCreateAndInitializeUserSessionActivityRecordAsync(
                connection,
                localCourseId,
                _signedInUser,
                CancellationToken.None);

            return false;
        }

        /// <summary>
        /// Reconciles the cached course list for one query type with the categories from the
        /// server, all inside one SQLite transaction. Each course ensures its subject, its user
        /// group and then itself. Cached courses missing from the server list are removed, orphaned
        /// subjects and user groups are cleaned up, and the method returns whether any subject or
        /// user group was newly inserted.
        /// </summary>
        private async Task<bool> SynchronizeCourseCacheAsync(
            SQLiteConnection connection,
            IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> remoteCourseCategories,
            CourseQueryTypes queryTypes)
        {
            // Read before the transaction starts. Its keys are remote course ids, which the
            // indexer below uses for courses that were already cached.
            var foundCourses = await _localDataRepository.GetCachedCoursesAsync(
                connection,
                queryTypes);

            // Collects every remote id seen in this run; cached courses not in it are removed
            // later.
            var receivedCourses = new Dictionary<long, IRemoteCourse>();

            var someSubjectOrUserGroupChanged = false;

            // Commit runs only after every step below has succeeded; an exception leaves the using
            // block without reaching it.
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var remoteCourseCategory in remoteCourseCategories)
                {
                    foreach (var remoteCourse in remoteCourseCategory.Courses)
                    {
                        // Dictionary.Add throws on a duplicate key, so a course id listed twice
                        // across categories stops the sync before commit.
                        receivedCourses.Add(remoteCourse.Id, remoteCourse);

                        // Runs once per course, not once per category. For a category holding
                        // three courses with a new subject, the first call inserts it and returns
                        // true, and the next two find it cached and return false.
                        var updateSubjectResult = await EnsureLocalSubjectAsync(
                            connection,
                            remoteCourseCategory.Subject);

                        var localSubject = updateSubjectResult.Key;

                        if (updateSubjectResult.Value)
                        {
                            someSubjectOrUserGroupChanged = true;
                        }

                        var updateUserGroupResult = await EnsureLocalUserGroupAsync(
                            connection,
                            remoteCourseCategory.UserGroup);

                        var localUserGroup = updateUserGroupResult.Key;

                        if (updateUserGroupResult.Value)
                        {
                            someSubjectOrUserGroupChanged = true;
                        }

                        // True means the course already existed, so the values in foundCourses are
                        // the old ones to compare against.
                        if (await EnsureLocalCourseAsync(
                            connection,
                            remoteCourse,
                            localSubject,
                            localUserGroup,
                            queryTypes))
                        {
                            // EnsureLocalCourseAsync returned true, so this course was found in
                            // the cache. foundCourses was read earlier with the same query types,
                            // so it is expected to hold this id.
                            var foundCourse = foundCourses[remoteCourse.Id];

                            if (foundCourse.Name != remoteCourse.Name)
                            {
                                FireLocalNotification(new CourseUpdatedEvent(remoteCourse));
                            }

                            // EnsureLocalCourseAsync kept the cached IsReadOnly, so this
                            // comparison detects a read-only change reported by the server.
                            if (foundCourse.IsReadOnly != remoteCourse.IsReadOnly)
                            {
                                FireLocalNotification(new CourseReadOnlyChangedEvent(remoteCourse));
                            }
                        }
                    }
                }

                // Removes the cached courses of this query type whose remote id did not come back
                // from the server.
                await _localDataRepository.RemoveCachedCoursesAsync(
                    connection,
                    foundCourses.Values.Where(c => !receivedCourses.ContainsKey(c.RemoteId)),
                    _signedInUser,
                    CancellationToken.None);

                // The subject and user-group cleanups run after the course removal, inside the
                // same transaction.
                await _localDataRepository.RemoveUnnecessarySubjectsAsync(
                    connection,
                    CancellationToken.None);

                await _localDataRepository.RemoveUnnecessaryUserGroupsAsync(
                    connection,
                    CancellationToken.None);

                // The subject and user-group events may already have fired before this commit.
                transaction.Commit();

                return someSubjectOrUserGroupChanged;
            }
        }

        /// <summary>
        /// Identical to the overload above, except that the category's type arguments are given in
        /// the order user group, subject; the two subject and user-group ensure calls and the
        /// course handling match step for step.
        /// </summary>
        private async Task<bool> SynchronizeCourseCacheAsync(
            SQLiteConnection connection,
            IEnumerable<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> remoteCourseCategories,
            CourseQueryTypes queryTypes)
        {
            var foundCourses = await _localDataRepository.GetCachedCoursesAsync(
                connection,
                queryTypes);

            var receivedCourses = new Dictionary<long, IRemoteCourse>();

            var someSubjectOrUserGroupChanged = false;

            using (var transaction = connection.BeginTransaction())
            {
                foreach (var remoteCourseCategory in remoteCourseCategories)
                {
                    foreach (var remoteCourse in remoteCourseCategory.Courses)
                    {
                        // As in the other overload, a duplicate remote course id makes Add throw
                        // before commit.
                        receivedCourses.Add(remoteCourse.Id, remoteCourse);

                        var updateSubjectResult = await EnsureLocalSubjectAsync(
                            connection,
                            remoteCourseCategory.Subject);

                        var localSubject = updateSubjectResult.Key;

                        if (updateSubjectResult.Value)
                        {
                            someSubjectOrUserGroupChanged = true;
                        }

                        var updateUserGroupResult = await EnsureLocalUserGroupAsync(
                            connection,
                            remoteCourseCategory.UserGroup);

                        var localUserGroup = updateUserGroupResult.Key;
                        
                        if (updateUserGroupResult.Value)
                        {
                            someSubjectOrUserGroupChanged = true;
                        }

                        if (await EnsureLocalCourseAsync(
                            connection,
                            remoteCourse,
                            localSubject,
                            localUserGroup,
                            queryTypes))
                        {
                            var foundCourse = foundCourses[remoteCourse.Id];

                            if (foundCourse.Name != remoteCourse.Name)
                            {
                                FireLocalNotification(new CourseUpdatedEvent(remoteCourse));
                            }

                            if (foundCourse.IsReadOnly != remoteCourse.IsReadOnly)
                            {
                                FireLocalNotification(new CourseReadOnlyChangedEvent(remoteCourse));
                            }
                        }
                    }
                }

                // Stale cached courses are removed here, as in the other overload.
                await _localDataRepository.RemoveCachedCoursesAsync(
                    connection,
                    foundCourses.Values.Where(c => !receivedCourses.ContainsKey(c.RemoteId)),
                    _signedInUser,
                    CancellationToken.None);

                await _localDataRepository.RemoveUnnecessarySubjectsAsync(
                    connection,
                    CancellationToken.None);

                await _localDataRepository.RemoveUnnecessaryUserGroupsAsync(
                    connection,
                    CancellationToken.None);

                transaction.Commit();

                return someSubjectOrUserGroupChanged;
            }
        }

        /// <summary>
        /// Any exception, including a cancellation, is handed to the exception handling service
        /// under a personal-information-excluding policy and turned into a false result, so callers
        /// never see it thrown.
        /// </summary>
        private async Task<bool> TryUpdateCoursesInSchoolAsync(
            bool archive,
            CancellationToken cancellationToken)
        {
            try
            {
                return await UpdateCoursesInSchoolAsync(
                    archive,
                    cancellationToken);
            }
            catch (Exception ex)
            {
                _exceptionHandlingService.EnqueueException(
                    QuataTixExceptionPolicies.GeParsonalInformationExclusivePolicy(),
                    ex);
            }

            return false;
        }

        /// <summary>
        /// Returns false without calling the server when the connectivity check fails. Otherwise it
        /// fetches either the archived or the current school courses and caches them.
        /// </summary>
        private async Task<bool> UpdateCoursesInSchoolAsync(
            bool archive,
            CancellationToken cancellationToken)
        {
            // ネットワーク接続に問題があって失敗するケースは例外として上げない。
            // 上で囲ってるやつも同じ。

            var success = await _networkStatusMonitor.CheckInternetConnectivityAsync();

            if (!success)
            {
                return false;
            }

            // archive decides both which remote list is fetched and, in CacheShoolCoursesAsync,
            // which query type the cache uses.
            var allCourses = archive
                ? await _remoteClientService.GetArchivedCoursesInSchoolAsync(_signedInUser, cancellationToken)
                : await _remoteClientService.ListSchoolCoursesAsync(_signedInUser, cancellationToken) ;

            return await CacheShoolCoursesAsync(
                archive,
                cancellationToken,
                allCourses);
        }

        /// <summary>
        /// Returns false only when no connection could be opened; otherwise it returns true,
        /// whether or not a subject or user group was inserted.
        /// </summary>
        private async Task<bool> CacheShoolCoursesAsync(bool archive, CancellationToken cancellationToken, List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> allCourses)
        {
            var connection = _localDatabaseService.Open(_signedInUser);

            if (connection == null)
            {
                return false;
            }

            // Example: archive = true syncs only the rows of CourseQueryTypes.SchoolArchive,
            // leaving the rows of CourseQueryTypes.School untouched.
            var queryTypes = archive
                ? CourseQueryTypes.SchoolArchive
                : CourseQueryTypes.School;

            bool result;
            try
            {
                result = await SynchronizeCourseCacheAsync(connection, allCourses, queryTypes);
            }
            finally
            {
                // The connection is released in finally, before any publish work, so it is not
                // held while the ticket waits in the queue.
                connection.Dispose();
            }
            // result is true only when a subject or user group was newly inserted during the sync.
            if (result)
            {
                // 科目名またはユーザグループ名が変更されているので、科目一覧を更新する。
                // 同時に、カリキュラムも OneDrive にキャッシュしたいので、Publish もリクエストする。

                var ticket = new PublishCoursesTicket
                {
                    FlushSubjects = true,
                    SchoolCoursesArchive = archive,
                };

                // Awaited with the caller's token; if this throws, the exception reaches the
                // caller even though the cache was already committed.
                await PublishWhenPossibleAsync(ticket, cancellationToken);
            }
            return true;
        }

        /// <summary>
        /// Teacher counterpart of TryUpdateCoursesInSchoolAsync: exceptions are queued to the
        /// exception handling service under the same policy and reported as false.
        /// </summary>
        private async Task<bool> TryUpdateCoursesForTeacherAsync(
            bool archive,
            CancellationToken cancellationToken)
        {
            try
            {
                return await UpdateCoursesForTeacherAsync(
                    archive,
                    cancellationToken);
            }
            catch (Exception ex)
            {
                _exceptionHandlingService.EnqueueException(
                    QuataTixExceptionPolicies.GeParsonalInformationExclusivePolicy(),
                    ex);
            }

            return false;
        }
    }
}
