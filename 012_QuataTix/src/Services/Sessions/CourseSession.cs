/*
 * Keeps one course's remote work in one place: each call goes through the signed-in UserContext,
 * passing Course.RemoteCourseId where the call is course-scoped. The constructor resolves the
 * Prism events and sets up a one-second DispatcherTimer. When the course has a remote id, it
 * subscribes to that course's notification channel. When the course has a remote id or is
 * self-study, it queues the first attendance update. Notifications come in through the
 * IRemoteNotificationCallback members and go out again as C# events or Prism publishes, and each
 * is dropped once _isDisposed is set. Roster and submission reads await LoadCourseDataAsync before
 * touching _courseData, and DisposeAsync tears the session down and waits for queued attendance
 * work.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Materials;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Remote;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Prism.Events;
using Prism.Windows.AppModel;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Events.ScreenSharing;
using QuataTix.Models.Assets;
using Windows.UI.Xaml;
using Windows.Storage;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local;
using QuataTix.Models.Submissions;

namespace QuataTix.Services.Sessions
{
    // コース内での変更はこのクラスを通して行う
    // コースに対してのリクエストがあっても、CourseData と別のメソッドは定義しない
    // 基本的にこのクラスはコースの情報だけに依存し、画面の状態や ScreenSharing の情報には依存しない
    // 一部、_submissionCountDownTimer で ScreenSharing の情報に依存していたものを
    // CourseOpenSessionManager の OnScreenSharingChanged でなんとかしているので、それと依存してる
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, DravoNia.Foundation.IAsyncDisposable, QuataTix.Services.Remote.IRemoteNotificationCallback
    {
        // 出席の更新は 30 分ごとなので、それより長く有効にしておく
        private const int AttendCourseTimeoutMinutes = 35;

        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowActivityMonitor _windowActivityMonitor;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly INotificationAcceralator _notificationAcceralator;
        private readonly UserContext _userContext;
        private readonly CourseData _courseData;
        private readonly TaskRunner _courseDataUpdater = new TaskRunner(1);
        private readonly TaskRunner _userStatusProxy = new TaskRunner(1);
        /// <summary>
        /// Holds the attendance work. The constructor posts the first request with
        /// OnUpdateCourseAttendanceCompleted as its completion callback, and DisposeAsync calls
        /// CancelAll and then awaits FlushAsync.
        /// </summary>
        private readonly TaskQueue _courseAttendanceUpdater = new TaskQueue();
        /// <summary>
        /// DisposeAsync cancels this context, and it does so before the attendance queue is
        /// cancelled and flushed.
        /// </summary>
        private readonly CancellationTokenContext _cancellationTokenContext = new CancellationTokenContext();
        /// <summary>
        /// Runs on the UI dispatcher with a one-second interval. SyncSubmissionCountDownTimer
        /// starts or stops it through UIThreadDispatcher.Post, and every tick refreshes submission
        /// times and raises OpenSubmissionsChanged.
        /// </summary>
        private readonly DispatcherTimer _submittionCountDownTimer;
        /// <summary>
        /// These event instances are resolved once in the constructor, so each notification handler
        /// publishes on a cached instance instead of calling GetEvent every time.
        /// </summary>
        private readonly ScreenSharingEvent _screenSharingEvent;
        private readonly ScreenSharingReadyEvent _screenSharingReadyEvent;
        private readonly UserStatusChangedEvent _userStatusChangedEvent;
        private readonly DocumentExtensionLayerUpdateEvent _documentExtensionLayerUpdateEvent;
        private readonly DocumentAnnotationLayerUpdateEvent _documentAnnotationLayerUpdateEvent;
        private readonly DocumentThumbnailUpdateEvent _documentThumbnailUpdateEvent;
        private readonly DocumentAnnotationLayerThumbnailUpdateEvent _documentAnnotationLayerThumbnailUpdateEvent;
        /// <summary>
        /// Not readonly because DisposeAsync sets it to null. It also stays null for a course whose
        /// RemoteCourseId is 0, so every use must tolerate null.
        /// </summary>
        private RemoteSubscription<RemoteCourseChannel> _subscription;
        /// <summary>
        /// Set once by DisposeAsync and never cleared. The notification handlers, the timer tick
        /// and the posted timer sync all check it, so callbacks that arrive after disposal change
        /// nothing.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// A course with a remote id subscribes to its notification channel; the attendance
        /// updates start at once and repeat until the session is disposed.
        /// </summary>
        public CourseSession(IResourceLoader resourceLoader, IEventAggregator eventAggregator, IWindowActivityMonitor windowActivityMonitor, INetworkStatusMonitor networkStatusMonitor, INotificationAcceralator notificationAcceralator, UserContext userContext, LocalCourseView course, bool isSelfStudy)
        {
            _eventAggregator = eventAggregator;
            _windowActivityMonitor = windowActivityMonitor;
            _networkStatusMonitor = networkStatusMonitor;
            _notificationAcceralator = notificationAcceralator;
            _userContext = userContext;
            // Course must be assigned before the RemoteCourseId checks at the end of the
            // constructor, because both checks read it.
            Course = course;
            IsSelfStudy = isSelfStudy;
            _courseData = new CourseData(resourceLoader);

            // These lookups use the eventAggregator parameter directly; their results are kept in
            // readonly fields for the handlers below.
            _screenSharingEvent = eventAggregator.GetEvent<ScreenSharingEvent>();
            _screenSharingReadyEvent = eventAggregator.GetEvent<ScreenSharingReadyEvent>();
            _userStatusChangedEvent = eventAggregator.GetEvent<UserStatusChangedEvent>();
            _documentExtensionLayerUpdateEvent = eventAggregator.GetEvent<DocumentExtensionLayerUpdateEvent>();
            _documentAnnotationLayerUpdateEvent = eventAggregator.GetEvent<DocumentAnnotationLayerUpdateEvent>();
            _documentThumbnailUpdateEvent = eventAggregator.GetEvent<DocumentThumbnailUpdateEvent>();
            _documentAnnotationLayerThumbnailUpdateEvent = eventAggregator.GetEvent<DocumentAnnotationLayerThumbnailUpdateEvent>();

            // The timer is created stopped. Only SyncSubmissionCountDownTimer starts it, and only
            // when _courseData reports a submission expiry.
            _submittionCountDownTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            // DisposeAsync detaches this handler before it posts Stop to the UI thread.
            _submittionCountDownTimer.Tick += OnSubmissionCountDownTick;

            // A RemoteCourseId of 0 gets no subscription, so this session receives no remote
            // notifications and _subscription stays null.
            if (Course.RemoteCourseId != 0)
                _subscription = _userContext.SubscribeCourse(Course.RemoteCourseId, this);
            // With id 0 and IsSelfStudy true, attendance is still posted even though nothing is
            // subscribed. With id 0 and IsSelfStudy false, neither happens.
            if (Course.RemoteCourseId != 0 || IsSelfStudy)
                _courseAttendanceUpdater.Post(OnUpdateCourseAttendanceRequested, OnUpdateCourseAttendanceCompleted);
        }

        public LocalCourseView Course { get; }

        public bool IsSelfStudy { get; }

        /// <summary>
        /// True while a reload of the course data is under way; that reload replaces the open
        /// submission list itself.
        /// </summary>
        private bool IsRemoteRequestScheduled { get; set; }

        /// <summary>
        /// ShareWillComming and DistributeWillComming are raised from OnUploadingNotified, each
        /// carrying the expected upload duration as a TimeSpan.
        /// </summary>
        public event EventHandler<WillComingNotifiedEventArgs> ShareWillComming;
        public event EventHandler<WillComingNotifiedEventArgs> DistributeWillComming;
        public event EventHandler<ShareNotifiedEventArgs> ShareNotified;
        public event EventHandler<DistributeNotifiedEventArgs> DistributeNotified;
        public event EventHandler<SubmitNotifiedEventArgs> SubmitNotified;
        public event EventHandler<ReplyNotifiedEventArgs> ReplyNotified;
        /// <summary>
        /// Raised on every countdown tick, so while a submission has an expiry, subscribers hear it
        /// about once a second.
        /// </summary>
        public event EventHandler OpenSubmissionsChanged;
        public event EventHandler<SubmissionNotification> SubmissionNotified;
        public event EventHandler TunnelEnableChanged;
        public event EventHandler ScreenLockChanged;

        public async Task DisposeAsync()
        {
            // A second call returns at once. The flag is set before the first await, so the
            // teardown below runs at most once per instance.
            if (_isDisposed) return;
            _isDisposed = true;

            // The subscription is released first so that no new notifications are delivered.
            // Callbacks already in flight are stopped by the _isDisposed checks instead.
            _subscription?.Dispose();
            _subscription = null;
            _cancellationTokenContext.Cancel();
            _courseAttendanceUpdater.CancelAll();
            // The handler is removed here at once. Stop only runs later on the UI thread, so ticks
            // queued before then never reach OnSubmissionCountDownTick.
            _submittionCountDownTimer.Tick -= OnSubmissionCountDownTick;
            // Stop is posted to the UI thread because the DispatcherTimer belongs to that
            // dispatcher, while DisposeAsync may run elsewhere.
            UIThreadDispatcher.Post(() => _submittionCountDownTimer.Stop());
            // Attendance work still queued was cancelled above. Awaiting the flush means that when
            // DisposeAsync completes, no attendance callback is still running.
            await _courseAttendanceUpdater.FlushAsync();
        }

        #region Users

        public async Task<List<RemoteUser>> GetTeachersAsync(CancellationToken cancellationToken)
        {
            // The roster is loaded before it is read. ToList hands the caller its own copy, so
            // changes to the list don't reach _courseData.Teachers.
            await LoadCourseDataAsync(cancellationToken);
            return _courseData.Teachers.ToList();
        }

        public Task<List<RemoteUser>> GetTemporaryTeachersAsync(CancellationToken cancellationToken)
        {
            // Goes straight to the server with no course-data load, and the RemoteCourseId is
            // passed as is, even when it is 0.
            return _userContext.GetTemporaryTeachersInCourseAsync(Course.RemoteCourseId, cancellationToken);
        }

        /// <summary>
        /// Users outside the roster are fetched once and kept as temporary entries; a failed
        /// lookup gives null.
        /// </summary>
        public async Task<RemoteUser> RetrieveUserAsync(long userId, CancellationToken cancellationToken)
        {
            // This load sits outside the try block, so its failures reach the caller instead of
            // turning into a null result.
            await LoadCourseDataAsync(cancellationToken);
            try
            {
                // A null here means the id is not yet known to _courseData, and only then is the
                // server asked.
                var user = _courseData.PickupUser(userId);
                if (user == null)
                {
                    user = await _userContext.GetUserAsync(userId, cancellationToken);
                    // The fetched user is kept in _courseData, so PickupUser can return it on a
                    // later call without another request.
                    _courseData.AddTemporaryUser(user);
                }
                return user;
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                // Any failure other than cancellation is logged and becomes null. Cancellation is
                // rethrown above so the caller still sees it.
                Log.Warn(ex);
                return null;
            }
        }

        /// <summary>
        /// Lookups run one after another in input order. A failed lookup adds a null entry, so the
        /// result has one element per input id: for ids {5, 9} with 9 failing, the result is
        /// [user5, null]. An empty input gives an empty list.
        /// </summary>
        public async Task<List<RemoteUser>> RetrieveUsersAsync(IEnumerable<long> userIds, CancellationToken cancellationToken)
        {
            var users = new List<RemoteUser>();
            foreach (var userId in userIds)
                users.Add(await RetrieveUserAsync(userId, cancellationToken));
            return users;
        }

        public async Task<bool> IsCourseMemberAsync(long id, CancellationToken cancellationToken)
        {
            // Membership is checked only after the course data has loaded, against whatever roster
            // _courseData holds.
            await LoadCourseDataAsync(cancellationToken);
            return _courseData.IsMember(id);
        }

        #endregion

        #region Publishing

        /// <summary>
        /// These publishing calls return void and pass the course id and items straight to
        /// UserContext. Nothing is awaited here, so failures don't surface through these methods.
        /// </summary>
        public void DistributeCards(IEnumerable<ICard> cards) => _userContext.DistributeCards(Course.RemoteCourseId, cards);

        public void ShareCards(IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo) => _userContext.ShareCards(Course.RemoteCourseId, cards, sendTo);

        public void ShareCardsWithAll(IEnumerable<ICard> cards) => _userContext.ShareCardsWithAll(Course.RemoteCourseId, cards);

        public void SubmitCards(IEnumerable<ICard> cards) => _userContext.SubmitCards(Course.RemoteCourseId, cards);

        public void SubmitCardsToSelected(SubmissionTag submissionTag, IEnumerable<ICard> cards) => _userContext.SubmitCardsToSelected(Course.RemoteCourseId, submissionTag, cards);

        /// <summary>
        /// A null folder passes a null token to UserContext; otherwise the folder's Token is used.
        /// </summary>
        public void UploadCardsToMaterialBox(string name, IEnumerable<ICard> cards, MaterialBoxFolder folder) => _userContext.UploadCardsToMaterialBox(Course.RemoteCourseId, name, cards, folder?.Token);

        public void UploadUnusableFilesToMaterialBox(IEnumerable<StorageFile> files, MaterialBoxFolder destination) => _userContext.UploadUnusableFilesToMaterialBox(Course.RemoteCourseId, files, destination.Token);

        #endregion

        #region Counts

        /// <summary>
        /// The unread-count calls forward the course id unchanged. A null result means no count
        /// could be obtained.
        /// </summary>
        public Task<int?> TryCountUnreadSharedFilesAsync(CancellationToken cancellationToken) => _userContext.TryCountUnreadSharedFilesAsync(Course.RemoteCourseId, cancellationToken);

        public Task<int?> TryCountUnreadDistributedFilesAsync(CancellationToken cancellationToken) => _userContext.TryCountUnreadDistributedFilesAsync(Course.RemoteCourseId, cancellationToken);

        /// <summary>
        /// Counts the documents submitted since the last check; null when the count is unavailable.
        /// </summary>
        public async Task<int?> TryCountRecentlySubmittedFilesAsync(CancellationToken cancellationToken)
        {
            // A local course returns null without asking the server, so callers see "unknown"
            // rather than zero.
            if (Course.RemoteCourseId == 0) return null;
            // The stored last-check time bounds the query; ResetLastCheckSubmittedFiles is what
            // moves it forward.
            var since = _userContext.RestoreLastCheckSubmittedFilesAt(Course.RemoteCourseId);
            var recent = await _userContext.TryGetAllRecentlySubmittedFilesAsync(Course.RemoteCourseId, since, cancellationToken);
            // A null list from the server becomes a null count. An empty list gives 0.
            return recent?.Count;
        }

        /// <summary>
        /// Stores the local DateTimeOffset.Now, so the next recent-submission count only covers
        /// files after this moment.
        /// </summary>
        public void ResetLastCheckSubmittedFiles() => _userContext.SaveLastCheckSubmittedFilesAt(Course.RemoteCourseId, DateTimeOffset.Now);

        public Task ClearUnreadSharedFilesCountAsync(CancellationToken cancellationToken) => _userContext.ClearUnreadSharedFilesCountAsync(Course.RemoteCourseId, cancellationToken);

        public Task ClearUnreadDistributedFilesCountAsync(CancellationToken cancellationToken) => _userContext.ClearUnreadDistributedFilesCountAsync(Course.RemoteCourseId, cancellationToken);

        /// <summary>
        /// Only the document id is passed; the course id plays no part here.
        /// </summary>
        public Task MarkDocumentAsReadAsync(long documentId, CancellationToken cancellationToken) => _userContext.MarkDocumentAsReadAsync(documentId, cancellationToken);

        #endregion

        #region Resolvers

        /// <summary>
        /// The resolver members pass their arguments to UserContext unchanged and add no course id,
        /// caching or error handling of their own.
        /// </summary>
        public Task<Document> PrepareDocumentAsync(long remoteId, string extension, int frameCount, CancellationToken cancellationToken) => _userContext.PrepareLocalDocumentAsync(remoteId, extension, frameCount, cancellationToken);

        public Task<StorageFile> GetAssetFileAsync(Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => _userContext.GetAssetFileAsync(asset, cancellationToken, downloadProgress);

        public Task<StorageFile> GetAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => _userContext.GetAssetThumbnailFileAsync(asset, size, frameIndex, cancellationToken, downloadProgress);

        public Task<CardClip> GetDocumentDataAsync(long documentRemoteId, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => _userContext.GetDocumentDataAsync(documentRemoteId, authorId, attachment, cancellationToken, downloadProgress);

        public Task<CardClip> GetDocumentDataAsync(Document document, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => _userContext.GetDocumentDataAsync(document, authorId, attachment, cancellationToken, downloadProgress);

        public Task<CardClip> GetDocumentDataAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => _userContext.GetDocumentDataAsync(document, cancellationToken, downloadProgress);

        public Task<StorageFile> GetDocumentThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => _userContext.GetDocumentThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);

        public Task<StorageFile> GetDocumentThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => _userContext.GetDocumentThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);

        public Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => _userContext.TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, generation, cancellationToken, downloadProgress);

        public Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) => _userContext.TryGetFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, isImmutable, cancellationToken, downloadProgress);

        #endregion

        #region Notifications without course data

        void IRemoteNotificationCallback.OnNotificationConnected()
        {
            // Reconnected: what may have been missed meanwhile is read again.
            ReloadCourseData();
            // Course data is reloaded first and screen-sharing state second, both right after the
            // channel reconnects.
            ReloadScreenSharingData();
        }

        void IRemoteNotificationCallback.OnUploadingNotified(UploadingNotification notification)
        {
            // A notification that lands after disposal raises nothing, so a torn-down session
            // never calls its subscribers.
            if (_isDisposed) return;

            // Duration is in seconds; other upload types raise nothing.
            switch (notification.UploadingType)
            {
                case UploadingNotificationType.Share:
                    // Duration goes through TimeSpan.FromSeconds: a Duration of 30 becomes
                    // 00:00:30.
                    ShareWillComming?.Invoke(this, new WillComingNotifiedEventArgs(TimeSpan.FromSeconds(notification.Duration)));
                    break;
                case UploadingNotificationType.Distribute:
                    DistributeWillComming?.Invoke(this, new WillComingNotifiedEventArgs(TimeSpan.FromSeconds(notification.Duration)));
                    break;
            }
        }

        void IRemoteNotificationCallback.OnScreenSharingNotified(ScreenSharingNotification notification)
        {
            if (_isDisposed) return;
            // Only notification.Data is published here, whereas the document handlers below
            // publish the whole notification object.
            _screenSharingEvent.Publish(notification.Data);
        }

        void IRemoteNotificationCallback.OnScreenSharingReadyNotified(ScreenSharingReadyNotification notification)
        {
            if (_isDisposed) return;
            // Same pattern as the handler above: after the disposal check, only the Data payload
            // goes to the ready event.
            _screenSharingReadyEvent.Publish(notification.Data);
        }

        void IRemoteNotificationCallback.OnDocumentAnnotationUpdateNotified(DocumentAttachmentLayerUpdateNotification notification)
        {
            if (_isDisposed) return;

            // Only the extension and annotation layers are published.
            switch (notification.LayerType)
            {
                case DocumentAttachmentLayerType.ExtensionLayer:
                    _documentExtensionLayerUpdateEvent.Publish(notification);
                    break;
                case DocumentAttachmentLayerType.AnnotationLayer:
                    _documentAnnotationLayerUpdateEvent.Publish(notification);
                    break;
            }
        }

        void IRemoteNotificationCallback.OnDocumentThumbnailUpdateNotified(DocumentThumbnailUpdateNotificatoin notification)
        {
            if (_isDisposed) return;
            // The thumbnail notification is republished unchanged, and subscribers filter it for
            // themselves.
            _documentThumbnailUpdateEvent.Publish(notification);
        }

        void IRemoteNotificationCallback.OnDocumentAnnotationLayerThumbnailUpdateNotified(DocumentAnnotationLayerThumbnailUpdateNotification notification)
        {
            if (_isDisposed) return;
            // The annotation-layer thumbnail notification is republished unchanged, after the same
            // disposal check.
            _documentAnnotationLayerThumbnailUpdateEvent.Publish(notification);
        }

        #endregion

        public async Task<RemoteTimeline> ListShareTimelineAsync(long beforeId, CancellationToken cancellationToken)
        {
            // beforeId is passed through for paging. No course data is loaded, so this works
            // without the roster.
            var rv = await _userContext.ListShareTimelineAsync(Course.RemoteCourseId, beforeId, cancellationToken);

            return rv;
        }

        // 現状の実装としては
        // type == ANNOUNCE の時のみ使う
        // 現状、生徒アプリ・権限暗号化アリなしでは呼ばれない
        // もしそんなバカなことがあるなら生徒アプリ側に
        // IsReadOnly の考え方が入ってないうんぬんでバグが出ます
        public async Task<RemoteTimeline> LegacyListSubmissionTimelineAsync(DateTimeOffset? beforeTimestamp, CancellationToken cancellationToken)
        {
            // Legacy path: the timeline of the current (legacy) submission.
            await LoadCourseDataAsync(cancellationToken);
            // With no legacy current submission, 0 is sent as the submission number.
            var rv = await _userContext.ListSubmissionTimelineAsync(Course.RemoteCourseId, beforeTimestamp, _courseData.LegacyCurrentSubmission?.Number ?? 0, cancellationToken);

            return rv;
        }

        public async Task<SubmissionList> ListSubmissionHeadlineAsync(bool isMultiSubmissionEnabled, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken)
        {
            // Syncs the course data from the open list before loading the headline.
            await LoadCourseDataAsync(cancellationToken);
            // The open list is fetched using the current legacy submission and loaded into
            // _courseData before the headline request. The number read on the next call therefore
            // reflects the refreshed state.
            var openList = await ListOpenSubmissionsAsync(_courseData.LegacyCurrentSubmission, cancellationToken);
            _courseData.LoadOpenSubmissionList(openList);

            // As in the legacy timeline, a missing current submission is sent as number 0.
            var headline = await _userContext.ListSubmissionHeadlineAsync(Course.RemoteCourseId, isMultiSubmissionEnabled, _courseData.LegacyCurrentSubmission?.Number ?? 0, beforeSubmissionNumber, serverClock, cancellationToken);

            return headline;
        }

        public async Task SetSubmissionSuppressNameStateAsync(long submissionNumber, bool hideAuthor, CancellationToken cancellationToken)
        {
            // Forwards directly to UserContext; the course data is not reloaded.
            await _userContext.SetSubmissionSuppressNameStateAsync(Course.RemoteCourseId, submissionNumber, hideAuthor, cancellationToken);
        }

        public async Task UpdateRevealAnswerInSubmissionAsync(long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken)
        {
            // Like the call above, this forwards with the course id and does not reload course
            // data.
            await _userContext.UpdateRevealAnswerInSubmissionAsync(Course.RemoteCourseId, submissionNumber, revealAnswer, cancellationToken);
        }

        public async Task<List<SubmittedDocumentInfo>> ListSubmitDocumentsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            var rv = new List<SubmittedDocumentInfo>();
            // The submitted documents are fetched before the course data loads. If the load or the
            // open-list refresh below fails, that list is discarded.
            var submittedList = await ListSubmittedDocumentsAsync(submissionNumber, cancellationToken);

            await LoadCourseDataAsync(cancellationToken);
            var openList = await ListOpenSubmissionsAsync(_courseData.LegacyCurrentSubmission, cancellationToken);
            // Refreshing the open submission list here is a side effect: the returned documents do
            // not depend on it.
            _courseData.LoadOpenSubmissionList(openList);
            // The loop copies the documents into a new list in the same order, so the caller's
            // list is separate from the one that was fetched.
            foreach (var doc in submittedList)
            {
                rv.Add(doc);
            }
            return rv;
        }

        // 画面のロックとタブレット送信権限取り消し
        // ドキュメントの操作権限も取り消すが 13.2 でドキュメント権限を
        // 授受できるようになったら解除する
        // ドキュメント権限を授受したままロックした状態で
        // 再接続したクライアントはロックしてるのに操作できる状態になるが
        // 緊急性はないのでいずれ修正すればいい
        //
        // 以前の実装としては UpdateConductor にまとめられていたが
        // 属性操作 API には極力責任を持たせないようにする
        public Task LockScreenAsync(CancellationToken cancellationToken)
        {
            // A local course (id 0) throws before any remote call is made. UnlockScreenAsync and
            // SetEnableTunnelAsync do the same.
            if (Course.RemoteCourseId == 0)
                throw new InvalidOperationException();
            return _userContext.LockScreenAsync(Course.RemoteCourseId, cancellationToken);
        }

        // 画面のロック解除
        // 直接 ContactCounter にシグナルを送信するが
        // 15.0 基準原則につき SynchronizationArgs を介すべき
        //
        // AccessControl を使わない事は変わらないため
        // 生徒側のフォアグラウンド状態と合致させるために引き続きイベントを使用
        //
        // 生徒アプリだと合致させるタイミングがない気がするけど
        // このまま AccessControl から変える訳には行かない……。
        //
        // 以前の実装としては UpdateConductor にまとめられていたが
        // 属性操作 API には極力責任を持たせないようにする
        public Task UnlockScreenAsync(CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0)
                throw new InvalidOperationException();
            // Id 0 was rejected above, so only a remote course id reaches UserContext here.
            return _userContext.UnlockScreenAsync(Course.RemoteCourseId, cancellationToken);
        }

        // タブレット送信権限取り消し・復帰
        //
        // 以前の実装としては UpdateConductor にまとめられていたが
        // 属性操作 API には極力責任を持たせないようにする
        public Task SetEnableTunnelAsync(bool isEnabled, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0)
                throw new InvalidOperationException();
            // isEnabled is passed straight through. The same call both revokes the right (false)
            // and restores it (true).
            return _userContext.SetEnableTunnelAsync(Course.RemoteCourseId, isEnabled, cancellationToken);
        }

        // フォルダの中身を取得
        public Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken)
        {
            // The material-box calls identify folders and files by group id, document id or token.
            // None of them passes a course id.
            return _userContext.TryGetMaterialBoxContentsAsync(folder, cancellationToken);
        }

        // 新しいフォルダを作る
        public Task<MaterialBoxFolder> AddMaterialBoxFolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken)
        {
            // DocumentGroup を作るので操作に関わらず属性はなんでも構わないけど……。
            return _userContext.AddMaterialBoxSubfolderAsync(toFolder, name, cancellationToken);
        }

        // フォルダ名を変える
        public Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, CancellationToken cancellationToken)
        {
            return _userContext.RenameMaterialBoxFolderAsync(documentGroupId, name, cancellationToken);
        }

        // フォルダを移動
        public Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.MoveMaterialBoxFoldersAsync(documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        // フォルダを(移動を伴わない)コピー
        public Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.CopyMaterialBoxFoldersAsync(documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        // フォルダを削除
        public Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, CancellationToken cancellationToken)
        {
            return _userContext.DeleteMaterialBoxFoldersAsync(documentGroupIds, cancellationToken);
        }

        // ファイルの名前を変える
        public Task RenameMaterialBoxFileAsync(long documentId, string name, CancellationToken cancellationToken)
        {
            return _userContext.RenameMaterialBoxFileAsync(documentId, name, cancellationToken);
        }

        // ファイルを移動
        public Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.MoveMaterialBoxFilesAsync(documentIds, toDocumentGroupToken, cancellationToken);
        }

        // ファイルを(移動を伴わない)コピー
        public Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.CopyMaterialBoxFilesAsync(documentIds, toDocumentGroupToken, cancellationToken);
        }

        // ファイルを削除
        public Task DeleteMaterialBoxFilesAsync(IEnumerable<long> documentIds, CancellationToken cancellationToken)
        {
            return _userContext.DeleteMaterialBoxFilesAsync(documentIds, cancellationToken);
        }

        /// <summary>
        /// 現在画面共有されているかどうかを判定します。
        /// 
        /// newest-meeting-screen-sharing が空の場合画面共有中ではありません。
        /// </summary>
        /// <returns>
        /// 現在の共有状態を判定する一意の文字列を返します。
        /// この文字列に差異が検出された場合 ScreenShraing の
        /// Start / Stop や差し替えと判定しても大丈夫です。
        /// </returns>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(CancellationToken cancellationToken)
        {
            var shared = await GetScreenSharingStateAsync(cancellationToken);
            // A null state is mapped to an empty string, so callers comparing successive results
            // never have to handle null.
            return shared ?? "";
        }

        public async Task EnsureNewScreenSharingAsync(string data, CancellationToken cancellationToken)
        {
            // Like the two methods below, this is a thin wrapper that awaits the auto
            // screen-sharing helper of the same purpose.
            await EnsureAutoScreenSharingAsync(data, cancellationToken);
        }

        public async Task UpdateSharedScreenAsync(string screenSharingId, string data, CancellationToken cancellationToken)
        {
            await ShareAutoScreenSharingAsync(screenSharingId, data, cancellationToken);
        }

        public async Task EndScreenSharingAsync(CancellationToken cancellationToken)
        {
            await StopAutoScreenSharingAsync(cancellationToken);
        }

        public Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            // Uploads go straight to UserContext, and progress is reported through uploadProgress.
            return _userContext.PushDocumentAttachmentLayerAsync(documentId, page, targetLayer, dataSet, cancellationToken, uploadProgress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The snapshot variants take a snapshotId and forward it with the other arguments
            // unchanged.
            return _userContext.GetDocumentThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            return _userContext.TryGetDocumentAttachmentLayerSnapshotAsync(documentId, snapshotId, page, layerType, cancellationToken, progress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetDocumentAnnotationThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task ReserveUpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
        {
            return _userContext.ReserveUpdateDocumentThumbnailAsync(documentId, page, cancellationToken);
        }

        public Task ReserveUpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
        {
            return _userContext.ReserveUpdateDocumentAnnotationThumbnailAsync(documentId, page, cancellationToken);
        }

        public ISignedInUser SignedInUser
        {
            // Read from UserContext on every access, so it follows any change there.
            get { return _userContext.SignedInUser; }
        }

        public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken)
        {
            return _userContext.CreateUserTemporaryFileAsync(extension, cancellationToken);
        }

        public async Task<RemoteUserGroupEx> GetUserGroupDetailsAsync(CancellationToken cancellationToken)
        {
            // The value returned by GetAccessLinkIdAsync is returned unchanged as the group
            // details.
            var result = await GetAccessLinkIdAsync(cancellationToken);
            return result;
        }

        private void OnSubmissionCountDownTick(object sender, object e)
        {
            // A tick that was already queued can run after disposal, so it returns here before it
            // touches _courseData.
            if (_isDisposed)
                return;

            // Submission times are recalculated before OpenSubmissionsChanged is raised, so
            // handlers read updated values.
            _courseData.UpdateSubmissionTime();
            OpenSubmissionsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnUpdateCourseAttendanceCompleted(TaskCallbackArgs args)
        {
            // A failed attendance update is only logged. The exception is not rethrown and does
            // not affect the session.
            if (args.Exception != null)
            {
                Log.Warn(args.Exception);
            }
        }

        private void SyncSubmissionCountDownTimer()
        {
            // Posted to the UI thread because the DispatcherTimer must be started and stopped on
            // its own dispatcher.
            UIThreadDispatcher.Post(() =>
            {
                // Disposal can happen between the post and its run. This check keeps a late sync
                // from restarting a timer that DisposeAsync stopped.
                if (_isDisposed)
                    return;

                // The timer runs only while some submission has an expiry. Once none does, it is
                // stopped and the per-second events end.
                if (_courseData.HasSubmissionExpiry)
                    _submittionCountDownTimer.Start();
                else
                    _submittionCountDownTimer.Stop();
            });
        }
    }
}
