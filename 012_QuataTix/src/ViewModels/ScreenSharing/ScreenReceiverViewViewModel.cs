/*
 * Receives screen-sharing notifications for a course session and decides, for each one, whether
 * this client shows the shared content fullscreen, shows it as a comparison, shows it as the
 * presenter, or hides it. SubscribeAsync creates a document cache and the fullscreen and
 * comparison child view models for the session, subscribes to ScreenSharingEvent on the UI thread,
 * and replays the session's current state. Each message is turned into a ScreenReceiverState,
 * which is stored in the shared SyncState and then acted on by its behavior. Message handling and
 * readiness reports to the session run on two separate TaskQueues, so each can be cancelled alone.
 * UnsubscribeAsync tears all of this down and must run before SubscribeAsync can be called again.
 */
using System;
using System.Threading.Tasks;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Edit;
using QuataTix.UI;
using QuataTix.ViewModels.Trajectory;
using QuataTix.ViewModels.ScreenSharing.Trajectory;
using Prism.Events;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System.Threading;
using DravoNia.Foundation;
using DravoNia.UI;
using Windows.UI;
using Windows.UI.Xaml;
using QuataTix.Events.ScreenSharing;
using QuataTix.Models;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Services.Remote.ScreenSharing;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing
{
    using Log = DravoNia.Logging.Log;

    public sealed class ScreenReceiverViewViewModel :
        BindableBase
        , IScreenReceiverViewViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IResourceLoader _resourceLoader;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly IServerCapabilitiesViewModel _serverCapabilities;
        private readonly DrawingSettingsViewModel _drawingSettingsViewModel;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly IViewSwitch _viewSwitch;
        private readonly ITrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;
        private readonly ScreenSharingEvent _screenSharingEvent;
        private readonly ScreenSharingAuthorPresentationEndEvent _screenSharingAuthorPresentationEndEvent;
        /// <summary>
        /// Queue for message handling. An "end" message cancels everything pending here before it
        /// is posted.
        /// </summary>
        private readonly TaskQueue _messageAgent = new TaskQueue();
        /// <summary>
        /// Non-null exactly while subscribed. IsSubscribed and OnNotified check it, and
        /// SubscribeAsync throws if it is already set.
        /// </summary>
        private SubscriptionToken _subscriptionToken;
        private bool _isSharing;
        private FullscreenReceiverViewViewModel _fullscreenReceiverViewViewModel;
        private ComparisonReceiverViewViewModel _comparisonReceiverViewViewModel;
        private ScreenSharingDocumentCache _sharingDocumentCache;
        private bool _isDownloading;
        private double _downloadPercentage;
        /// <summary>
        /// One pointer instance for the whole lifetime. ShowPointer deserializes each message's
        /// pointer commands into it, and the view reads it through TrajectoryPointer.
        /// </summary>
        private readonly TrajectoryPointer _trajectoryPointer = new TrajectoryPointer();
        private ICourseSession _courseSession;
        /// <summary>
        /// Kept apart from _messageAgent so that EndScreenSharingAsync can cancel pending readiness
        /// reports without touching message handling.
        /// </summary>
        private readonly TaskQueue _readyStateReporter = new TaskQueue();
        /// <summary>
        /// Last readiness sent to the session, together with _lastScreenSharingId. Null means
        /// nothing has been reported yet, so the next report always goes out.
        /// </summary>
        private bool? _lastReportReadyState;
        private string _lastScreenSharingId;
        private bool _isScreenSharingOwner;
        /// <summary>
        /// Raw text of the latest notification. It is stored even when the message is later
        /// ignored, and EndAuthorPresentation publishes it.
        /// </summary>
        private string _lastMessage;
        /// <summary>
        /// Dimensions of the shared screen. Each message's parse falls back to the current value
        /// when the field is absent.
        /// </summary>
        private double _screenWidth;
        private double _screenHeight;
        private bool _isTrajectoryScreenEnabled;

        public ScreenReceiverViewViewModel(
            IEventAggregator eventAggregator,
            IResourceLoader resourceLoader,
            IExceptionHandlingService exceptionHandlingService,
            ISafeCommandFactory safeCommandFactory,
            IServerCapabilitiesViewModel serverCapabilities,
            DrawingSettingsViewModel drawingSettingsViewModel,
            ICardClipViewModelFactory clipViewModelFactory,
            IViewSwitch viewSwitch,
            IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel,
            ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel)
        {
            _eventAggregator = eventAggregator;
            _resourceLoader = resourceLoader;
            _exceptionHandlingService = exceptionHandlingService;
            _safeCommandFactory = safeCommandFactory;
            _serverCapabilities = serverCapabilities;
            _drawingSettingsViewModel = drawingSettingsViewModel;
            _clipViewModelFactory = clipViewModelFactory;
            _viewSwitch = viewSwitch;
            ScreenSharingStatusViewViewModel = screenSharingStatusViewViewModel;
            _trajectoryPointerViewViewModel = trajectoryPointerViewViewModel;

            _screenSharingEvent = eventAggregator.GetEvent<ScreenSharingEvent>();
            _screenSharingAuthorPresentationEndEvent = eventAggregator.GetEvent<ScreenSharingAuthorPresentationEndEvent>();

            // The command runs EndAuthorPresentation synchronously through the safe command
            // factory, with a fresh ProcessState.
            EndAuthorPresentationCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), EndAuthorPresentation);
        }

        /// <summary>
        /// Completion callback for tasks on both queues. It only forwards a task that ended with an
        /// exception to the exception handling service.
        /// </summary>
        private void HandleTaskException(TaskCallbackArgs args)
        {
            if (args.Exception != null)
            {
                _exceptionHandlingService.HandleException(args.Exception);
            }
        }
        
        private bool IsSubscribed => _subscriptionToken != null;

        /// <summary>
        /// Sends a notification only when the id or the state differs from the last successful
        /// report. The cache is updated after the await, so a failed or cancelled call leaves it
        /// unchanged and the next report retries. Example: after ("a", false) was sent, ("a", true)
        /// sends Readied; a second ("a", true) sends nothing; ("b", true) sends again.
        /// </summary>
        private async Task ReportReadyStateAsync(string screenSharingId, bool isReadied, CancellationToken cancellationToken)
        {
            if (_lastScreenSharingId != screenSharingId || _lastReportReadyState != isReadied)
            {
                if (isReadied)
                {
                    await _courseSession.NotifyScreenSharingReadiedAsync(screenSharingId, cancellationToken);
                }
                else
                {
                    await _courseSession.NotifyScreenSharingPreparingAsync(screenSharingId, cancellationToken);
                }
                _lastScreenSharingId = screenSharingId;
                _lastReportReadyState = isReadied;
            }
        }

        private enum ReadyStateReportCommand
        {
            Report,
            Reset,
        }

        /// <summary>
        /// Report reads the current behavior. Both publisher roles always report ready. The
        /// fullscreen roles use the fullscreen child's IsReadied, and the comparison role uses the
        /// comparison child's. Idle sends nothing. Reset only clears the cache, so the next Report
        /// is sent even when the id and state repeat.
        /// </summary>
        private async Task ReportReadyStateAsync(ReadyStateReportCommand order, CancellationToken cancellationToken)
        {
            if (!IsSubscribed)
            {
                return;
            }
            if (order == ReadyStateReportCommand.Report)
            {
                switch (SyncState.ReceiverState.Behavior)
                {
                    case ScreenReceiverBehavior.AsPublisherInFullscreen:
                    case ScreenReceiverBehavior.AsPublisherInComparison:
                        await ReportReadyStateAsync(SyncState.ReceiverState.ScreenSharingId, true, cancellationToken);
                        break;
                    case ScreenReceiverBehavior.AsObserverInFullscreen:
                    case ScreenReceiverBehavior.AsReceiverInFullscreen:
                    case ScreenReceiverBehavior.AsPresenterInFullscreen:
                        await ReportReadyStateAsync(SyncState.ReceiverState.ScreenSharingId, _fullscreenReceiverViewViewModel.IsReadied, cancellationToken);
                        break;
                    case ScreenReceiverBehavior.AsReceiverInComparison:
                        await ReportReadyStateAsync(SyncState.ReceiverState.ScreenSharingId, _comparisonReceiverViewViewModel.IsReadied, cancellationToken);
                        break;
                }
            }
            else if (order == ReadyStateReportCommand.Reset)
            {
                _lastScreenSharingId = null;
                _lastReportReadyState = null;
            }
        }

        /// <summary>
        /// Either child raises this when its readiness changes. Nothing is sent here; a fresh
        /// Report is queued through ClearPost on the reporter queue.
        /// </summary>
        private void OnIsReadiedChanged(object sender, EventArgs e)
        {
            _readyStateReporter.ClearPost(ct => ReportReadyStateAsync(ReadyStateReportCommand.Report, ct), HandleTaskException);
        }

        public async Task SubscribeAsync(ICourseSession courseSession, CancellationToken cancellationToken)
        {
            // A second subscribe without UnsubscribeAsync in between is rejected.
            if (_subscriptionToken != null)
            {
                throw new InvalidOperationException();
            }

            // The readiness cache and the receiver state start empty, so the first report of the
            // new session is never suppressed by an earlier one.
            _lastReportReadyState = null;
            _lastScreenSharingId = null;
            // Reset state before subscription.
            SyncState.ReceiverState = ScreenReceiverState.Idle;

            _courseSession = courseSession;
            _subscriptionToken = _screenSharingEvent.Subscribe(OnNotified, ThreadOption.UIThread);

            // One cache is shared by both child view models and is recreated for every
            // subscription.
            _sharingDocumentCache = new ScreenSharingDocumentCache(_eventAggregator, _resourceLoader, _clipViewModelFactory, courseSession);
            _fullscreenReceiverViewViewModel = new FullscreenReceiverViewViewModel(_eventAggregator, _safeCommandFactory, _exceptionHandlingService, _serverCapabilities, _drawingSettingsViewModel, courseSession, _sharingDocumentCache, _viewSwitch, _trajectoryPointerViewViewModel, ScreenSharingStatusViewViewModel);
            _comparisonReceiverViewViewModel = new ComparisonReceiverViewViewModel(_sharingDocumentCache);

            _fullscreenReceiverViewViewModel.IsReadiedChanged += OnIsReadiedChanged;
            _comparisonReceiverViewViewModel.IsReadiedChanged += OnIsReadiedChanged;

            // The child properties are computed from fields, so bindings must be told explicitly
            // that new instances exist.
            OnPropertyChanged(nameof(FullscreenReceiverViewViewModel));
            OnPropertyChanged(nameof(ComparisonReceiverViewViewModel));

            // Failing to fetch the current state is only logged, so the subscription still
            // succeeds. A null result means there is nothing to replay.
            string lastMessage = null;
            try
            {
                lastMessage = await courseSession.TryGetCurrentScreenSharingStateAsync(cancellationToken);
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }
            if (lastMessage != null)
            {
                // The fetched state goes through the same path as a live notification.
                OnNotified(lastMessage);
            }
        }

        /// <summary>
        /// Hides first, while the children still exist. Each child's IsReadiedChanged handler is
        /// removed before disposal, so disposal cannot queue a report. Both queues are then
        /// cancelled, the session is dropped and the event subscription is removed last. Every step
        /// checks for null, so a call without an earlier subscribe only hides.
        /// </summary>
        public async Task UnsubscribeAsync()
        {
            await HideAsync();
            if (_fullscreenReceiverViewViewModel != null)
            {
                _fullscreenReceiverViewViewModel.IsReadiedChanged -= OnIsReadiedChanged;
                await _fullscreenReceiverViewViewModel.DisposeAsync();
                _fullscreenReceiverViewViewModel = null;
                OnPropertyChanged(nameof(FullscreenReceiverViewViewModel));
            }
            if (_comparisonReceiverViewViewModel != null)
            {
                _comparisonReceiverViewViewModel.IsReadiedChanged -= OnIsReadiedChanged;
                _comparisonReceiverViewViewModel.Dispose();
                _comparisonReceiverViewViewModel = null;
                OnPropertyChanged(nameof(ComparisonReceiverViewViewModel));
            }
            if (_sharingDocumentCache != null)
            {
                _sharingDocumentCache.Dispose();
                _sharingDocumentCache = null;
            }

            _messageAgent.CancelAll();
            _readyStateReporter.CancelAll();

            _courseSession = null;

            if (_subscriptionToken != null)
            {
                _screenSharingEvent.Unsubscribe(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        /// <summary>
        /// Runs on the UI thread for each ScreenSharingEvent. Messages that cannot be parsed and
        /// unknown types are dropped after _lastMessage is updated. "fullscreen" and "comparison"
        /// messages are appended to the queue. "end" first cancels pending handling, so it is not
        /// stuck behind stale show work.
        /// </summary>
        private void OnNotified(string message)
        {
            _lastMessage = message;

            // The event can still deliver a message after UnsubscribeAsync has cleared the token.
            if (_subscriptionToken == null)
            {
                // Maybe already unsubscribed.
                return;
            }
            ScreenSharingCommandParser parser;
            if (!ScreenSharingCommandParser.TryCreateParser(message, out parser))
            {
                return;
            }
            var type = parser.ParseType();
            if (type == "fullscreen" || type == "comparison")
            {
                _messageAgent.Post(ct => HandleEventDataAsync(message, ct), HandleTaskException);
            }
            else if (type == "end")
            {
                _messageAgent.CancelAll();
                _messageAgent.Post(ct => HandleEventDataAsync(message, ct), HandleTaskException);
            }
        }

        /// <summary>
        /// Maps a message to a role. "end", or a message with no id, gives Idle. If this user is
        /// the publisher, only the same client id counts; otherwise the result is Idle. Fullscreen
        /// with presenter 7 gives AsObserverInFullscreen, fullscreen with presenter 0 gives
        /// AsPublisherInFullscreen, and anything else gives AsPublisherInComparison. For other
        /// users, fullscreen gives AsPresenterInFullscreen when presenter equals this user and
        /// AsReceiverInFullscreen otherwise, comparison gives AsReceiverInComparison, and any other
        /// type gives Idle.
        /// </summary>
        private ScreenReceiverState GetReceiverState(long currentUser, ScreenSharingCommandParser parser)
        {
            var type = parser.ParseType();
            if (type == "end")
            {
                return ScreenReceiverState.Idle;
            }
            else
            {
                var screenSharingId = parser.ParseId();
                if (string.IsNullOrEmpty(screenSharingId))
                {
                    return ScreenReceiverState.Idle;
                }
                var publisher = parser.ParsePublisher();
                var presenter = parser.ParsePresenter();
                if (publisher == currentUser)
                {
                    if (parser.ParseClientId() != ClientConstants.ClientId)
                    {
                        return ScreenReceiverState.Idle;
                    }
                    if (type == "fullscreen" && presenter != 0)
                    {
                        return new ScreenReceiverState(ScreenReceiverBehavior.AsObserverInFullscreen, screenSharingId, publisher);
                    }
                    if (type == "fullscreen")
                    {
                        return new ScreenReceiverState(ScreenReceiverBehavior.AsPublisherInFullscreen, screenSharingId, publisher);
                    }
                    return new ScreenReceiverState(ScreenReceiverBehavior.AsPublisherInComparison, screenSharingId, publisher);
                }
                else
                {
                    if(type == "fullscreen"){
                        if(_courseSession.SignedInUser.PersonalUser.Id == presenter){
                            return new ScreenReceiverState(ScreenReceiverBehavior.AsPresenterInFullscreen, screenSharingId, publisher);
                        }
                        else {
                            return new ScreenReceiverState(ScreenReceiverBehavior.AsReceiverInFullscreen, screenSharingId, publisher);
                        }
                    } else if(type == "comparison"){
                        return new ScreenReceiverState(ScreenReceiverBehavior.AsReceiverInComparison, screenSharingId, publisher);
                    }
                    return ScreenReceiverState.Idle;
                }
            }
        }

        /// <summary>
        /// Runs on the message queue. The download indicators are reset first, and the message is
        /// parsed again because only the raw string is queued.
        /// </summary>
        private async Task HandleEventDataAsync(string message, CancellationToken cancellationToken)
        {
            IsDownloading = false;
            DownloadPercentage = 0;
            ScreenSharingCommandParser parser;
            if (!ScreenSharingCommandParser.TryCreateParser(message, out parser))
            {
                return;
            }
            var receiverState = GetReceiverState(_courseSession.SignedInUser.PersonalUser.Id, parser);
            // Compared against the previous state before it is overwritten. A change triggers a
            // readiness report at the end.
            bool changed = this.SyncState.ReceiverState != receiverState;
            SyncState.ReceiverState = receiverState;
            switch (receiverState.Behavior)
            {
                case ScreenReceiverBehavior.AsPublisherInFullscreen:
                    var fullscreenCommandParser = parser.ParseFullscreenCommand();
                    bool remotePlayState = fullscreenCommandParser.ParseIsPlaying(defaultValue: false);
                    // The current play token is the fallback when the message carries none.
                    Guid remoteToken = fullscreenCommandParser.ParsePlayToken(SyncState.PlayToken);
                    SyncState.SetRemoteState(remotePlayState, remoteToken);
                    // The publisher's own sharing is not displayed: the remote play state is
                    // recorded, then everything is hidden.
                    await EndScreenSharingAsync();
                    break;
                case ScreenReceiverBehavior.AsPublisherInComparison:
                    await EndScreenSharingAsync();
                    break;
                case ScreenReceiverBehavior.AsObserverInFullscreen:
                    this.IsScreenSharingOwner = true;
                    // Observers and both kinds of receiver take the screen size, enable the
                    // trajectory layer and draw pointers before opening the view.
                    this.ScreenWidth = parser.ParseScreenWidth(ScreenWidth);
                    this.ScreenHeight = parser.ParseScreenHeight(ScreenHeight);
                    IsTrajectoryScreenEnabled = true;
                    ShowPointer(parser);
                    await ShowFullscreenAsync(parser, true, cancellationToken);
                    break;
                case ScreenReceiverBehavior.AsReceiverInComparison:
                    this.IsScreenSharingOwner = false;
                    this.ScreenWidth = parser.ParseScreenWidth(ScreenWidth);
                    this.ScreenHeight = parser.ParseScreenHeight(ScreenHeight);
                    IsTrajectoryScreenEnabled = true;
                    ShowPointer(parser);
                    await ShowComparisonAsync(parser);
                    break;
                case ScreenReceiverBehavior.AsReceiverInFullscreen:
                    this.IsScreenSharingOwner = false;
                    this.ScreenWidth = parser.ParseScreenWidth(ScreenWidth);
                    this.ScreenHeight = parser.ParseScreenHeight(ScreenHeight);
                    IsTrajectoryScreenEnabled = true;
                    ShowPointer(parser);
                    await ShowFullscreenAsync(parser, false, cancellationToken);
                    break;
                case ScreenReceiverBehavior.AsPresenterInFullscreen:
                    // The presenter records the remote play state like the publisher does, but
                    // keeps the trajectory layer off and draws no pointers.
                    var fullscreenCommand = parser.ParseFullscreenCommand();
                    bool playState = fullscreenCommand.ParseIsPlaying(defaultValue: false);
                    Guid token = fullscreenCommand.ParsePlayToken(SyncState.PlayToken);
                    SyncState.SetRemoteState(playState, token);
                    this.IsScreenSharingOwner = false;
                    this.ScreenWidth = parser.ParseScreenWidth(ScreenWidth);
                    this.ScreenHeight = parser.ParseScreenHeight(ScreenHeight);
                    IsTrajectoryScreenEnabled = false;
                    await ShowAuthorPresenterAsync(parser, cancellationToken);
                    break;
                default:
                    // Idle and any unlisted behavior end the sharing.
                    await EndScreenSharingAsync();
                    break;
            }
            // When EndScreenSharingAsync has just posted a Reset, this Report follows it on the
            // same queue and is therefore sent even if it repeats the previous one.
            if (changed)
            {
                _readyStateReporter.ClearPost(ct => ReportReadyStateAsync(ReadyStateReportCommand.Report, ct), HandleTaskException);
            }
        }

        /// <summary>
        /// Hides the view, drops pending reports and queues a Reset. A later sharing with the same
        /// id then reports its readiness again.
        /// </summary>
        private async Task EndScreenSharingAsync()
        {
            await HideAsync();
            _readyStateReporter.CancelAll();
            _readyStateReporter.Post(ct => ReportReadyStateAsync(ReadyStateReportCommand.Reset, ct), HandleTaskException);
        }

        public bool IsSharing
        {
            get { return _isSharing; }
            private set { SetProperty(ref _isSharing, value); }
        }

        public bool IsDownloading
        {
            get { return _isDownloading; }
            private set { SetProperty(ref _isDownloading, value); }
        }

        public double DownloadPercentage
        {
            get { return _downloadPercentage; }
            private set { SetProperty(ref _downloadPercentage, value); }
        }

        /// <summary>
        /// Opens the fullscreen child as presenter and closes the comparison view first. Progress
        /// callbacks switch the download indicator on and set the percentage. The finally block
        /// clears the indicator whether the show completes, fails or is cancelled.
        /// </summary>
        private async Task ShowAuthorPresenterAsync(ScreenSharingCommandParser parser, CancellationToken cancellationToken)
        {
            IsDownloading = false;
            DownloadPercentage = 0;
            _comparisonReceiverViewViewModel.Close();
            IsSharing = true;
            try
            {
                // Progress<T> raises its callback through the synchronization context that was
                // captured at construction, so the bound properties are updated from that context.
                var progress = new TransferProgress(new Progress<AmountOfDataTransferred>(entry => {
                    IsDownloading = true;
                    DownloadPercentage = entry.Percentage;
                }));
                await _fullscreenReceiverViewViewModel.ShowAsync(parser, isPresenter: true, isObserver: false, cancellationToken: cancellationToken, progress: progress);
                // A cancellation that ShowAsync did not throw itself still ends the queued task
                // with an OperationCanceledException.
                cancellationToken.ThrowIfCancellationRequested();
            }
            finally
            {
                IsDownloading = false;
                DownloadPercentage = 0;
            }
        }

        /// <summary>
        /// Same flow as ShowAuthorPresenterAsync, except the fullscreen child is opened as observer
        /// or receiver according to isObserver.
        /// </summary>
        private async Task ShowFullscreenAsync(ScreenSharingCommandParser parser, bool isObserver, CancellationToken cancellationToken)
        {
            IsDownloading = false;
            DownloadPercentage = 0;
            _comparisonReceiverViewViewModel.Close();
            IsSharing = true;
            try
            {
                var progress = new TransferProgress(new Progress<AmountOfDataTransferred>(entry =>
                {
                    IsDownloading = true;
                    DownloadPercentage = entry.Percentage;
                }));
                await _fullscreenReceiverViewViewModel.ShowAsync(parser, isPresenter: false, isObserver: isObserver, cancellationToken: cancellationToken, progress: progress);
                cancellationToken.ThrowIfCancellationRequested();
            }
            finally
            {
                IsDownloading = false;
                DownloadPercentage = 0;
            }
        }

        /// <summary>
        /// Ends any running trajectory pointer and closes the fullscreen view before showing the
        /// comparison. The comparison path has no download progress.
        /// </summary>
        private async Task ShowComparisonAsync(ScreenSharingCommandParser parser)
        {
            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
            IsDownloading = false;
            DownloadPercentage = 0;
            await _fullscreenReceiverViewViewModel.CloseAsync();
            IsSharing = true;
            _comparisonReceiverViewViewModel.Show(parser);
        }

        /// <summary>
        /// A pointer entry with an empty id, empty points or an empty type is skipped, and unknown
        /// types are ignored. A spotlight passes separate pivot and range radii. A laser pointer or
        /// stroke passes its single radius as both values.
        /// </summary>
        private void ShowPointer(ScreenSharingCommandParser parser)
        {
            var pointerParsers = parser.ParsePointerCommands();
            if (pointerParsers == null)
            {
                return;
            }
            foreach (var pointerParser in pointerParsers)
            {
                var id = pointerParser.ParseId();
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                var points = pointerParser.ParsePoints();
                if (string.IsNullOrEmpty(points))
                {
                    continue;
                }
                var type = pointerParser.ParseType();
                if (string.IsNullOrEmpty(type))
                {
                    continue;
                }
                var color = pointerParser.ParseColor();
                var duration = pointerParser.ParseDuration();
                switch (type)
                {
                    case "spotlight":
                        double radius = pointerParser.ParsePivotRadius();
                        double range = pointerParser.ParseRangeRadius();
                        TrajectoryPointerDeserializer.Deserialize(id, TrajectoryMode.Spotlight, duration, color, radius, range, points, _trajectoryPointer);
                        break;
                    case "laserPointer":
                        double ray = pointerParser.ParseRadius();
                        TrajectoryPointerDeserializer.Deserialize(id, TrajectoryMode.LaserPointer, duration, color, ray, ray, points, _trajectoryPointer);
                        break;
                    case "stroke":
                        double strokeWidth = pointerParser.ParseRadius();
                        TrajectoryPointerDeserializer.Deserialize(id, TrajectoryMode.Stroke, duration, color, strokeWidth, strokeWidth, points, _trajectoryPointer);
                        break;
                }
            }
        }

        /// <summary>
        /// Clears all displayed state, including the document cache. Children are null-checked
        /// because UnsubscribeAsync calls this method before they exist, or after they are gone.
        /// </summary>
        private async Task HideAsync()
        {
            IsSharing = false;
            IsTrajectoryScreenEnabled = false;
            if (_fullscreenReceiverViewViewModel != null)
            {
                await _fullscreenReceiverViewViewModel.CloseAsync();
            }
            _comparisonReceiverViewViewModel?.Close();
            _sharingDocumentCache?.Clear();
            IsDownloading = false;
            DownloadPercentage = 0;
            IsScreenSharingOwner = false;
        }

        /// <summary>
        /// Null before SubscribeAsync and after UnsubscribeAsync. Those two methods raise
        /// PropertyChanged for it by hand.
        /// </summary>
        public IFullscreenReceiverViewViewModel FullscreenReceiverViewViewModel => _fullscreenReceiverViewViewModel;

        public IComparisonReceiverViewViewModel ComparisonReceiverViewViewModel => _comparisonReceiverViewViewModel;

        public double ScreenWidth
        {
            get { return _screenWidth; }
            private set { SetProperty(ref _screenWidth, value); }
        }

        public double ScreenHeight
        {
            get { return _screenHeight; }
            private set { SetProperty(ref _screenHeight, value); }
        }

        public TrajectoryPointer TrajectoryPointer => _trajectoryPointer;

        public bool IsScreenSharingOwner
        {
            get { return _isScreenSharingOwner; }
            private set { SetProperty(ref _isScreenSharingOwner, value); }
        }

        private void EndAuthorPresentation()
        {
            // Publishes the last raw message on the author-presentation-end event. Any reaction to
            // it happens in the event's subscribers.
            _screenSharingAuthorPresentationEndEvent.Publish(_lastMessage);
        }

        public System.Windows.Input.ICommand EndAuthorPresentationCommand { get; }

        /// <summary>
        /// Null when there is no status view model. Message handling and readiness reporting
        /// dereference it directly.
        /// </summary>
        public ScreenSharingSyncState SyncState => this.ScreenSharingStatusViewViewModel?.SyncState;

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        /// <summary>
        /// True only for observers and receivers. The presenter role sets it false, and hiding sets
        /// it false.
        /// </summary>
        public bool IsTrajectoryScreenEnabled
        {
            get { return _isTrajectoryScreenEnabled; }
            private set { SetProperty(ref _isTrajectoryScreenEnabled, value); }
        }
    }
}
