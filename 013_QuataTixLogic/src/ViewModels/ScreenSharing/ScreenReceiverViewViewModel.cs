/*
 * Turns raw screen-sharing messages from an event aggregator into what a receiver window shows,
 * and tells the course session whether that screen is ready. SubscribeAsync builds a document
 * cache and the fullscreen and comparison child view models, subscribes on the UI thread and
 * replays any sharing already under way. UnsubscribeAsync hides and disposes them and drops the
 * subscription, so the two calls must be paired. Each message is filtered in OnNotified, queued on
 * a single-task agent, classified by GetReceiverState into a behavior stored in SyncState, and
 * then routed to a show, present or hide step. Readiness goes through a second agent whose handler
 * reads SyncState and the children's IsReadied, and it sends a notification only when the sharing
 * id or the ready value differs from the last one sent.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.Services.Remote.ScreenSharing;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing.Trajectory;
using QuataTix.Logic.ViewModels.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.UI.Xaml;
using Windows.UI;
using ScreenSharingEvent = QuataTix.Logic.Events.ScreenSharing.ScreenSharingEvent;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
    /// <summary>
    /// Bindable view model for a receiver view, exposing sharing, download progress, screen size,
    /// pointer and owner flags. Every property is get-only or has a private setter, so state
    /// changes only through message handling and the subscribe and unsubscribe calls.
    /// </summary>
    public sealed class ScreenReceiverViewViewModel : BindableBase, IScreenReceiverViewViewModel
    {
        /// <summary>
        /// Orders for the ready-state agent. Report re-derives readiness from the current receiver
        /// state and sends it if it is new. Reset forgets what was last sent, so the next Report
        /// goes through even when its values repeat.
        /// </summary>
        private enum ReadyStateReportCommand
        {
            Report,
            Reset
        }

        #region Fields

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
        /// <summary>
        /// Serialises handling of incoming messages. Its handler is HandleEventDataAsync, and
        /// failures go to OnUnhandledException.
        /// </summary>
        private readonly SingleTaskAgent<string> _messageAgent;
        /// <summary>
        /// Non-null exactly between SubscribeAsync and UnsubscribeAsync; IsSubscribed and the guard
        /// in OnNotified both key off it.
        /// </summary>
        private SubscriptionToken _subscriptionToken;
        private bool _isSharing;
        /// <summary>
        /// Created in SubscribeAsync and set back to null in UnsubscribeAsync, so it is null
        /// outside a subscription; HideAsync checks for that.
        /// </summary>
        private FullscreenReceiverViewViewModel _fullscreenReceiverViewViewModel;
        private ComparisonReceiverViewViewModel _comparisonReceiverViewViewModel;
        /// <summary>
        /// Shared by both child view models and cleared on every hide, so it only keeps documents
        /// for the current sharing.
        /// </summary>
        private ScreenSharingDocumentCache _sharingDocumentCache;
        private bool _isDownloading;
        private double _downloadPercentage;
        private readonly TrajectoryPointer _trajectoryPointer;
        private ICourseSession _courseSession;
        /// <summary>
        /// A second agent, separate from the message agent, so readiness reports run apart from
        /// message handling and can be cancelled on their own.
        /// </summary>
        private readonly SingleTaskAgent<ReadyStateReportCommand> _readyStateReporter;
        /// <summary>
        /// Together with _lastScreenSharingId, records the last report actually sent. Null means
        /// nothing has been sent yet, which forces the next report through.
        /// </summary>
        private bool? _lastReportReadyState;
        private string _lastScreenSharingId;
        private bool _isScreenSharingOwner;
        /// <summary>
        /// Raw text of the most recent message, republished by EndAuthorPresentation.
        /// </summary>
        private string _lastMessage;
        private readonly ScreenSharingAuthorPresentationEndEvent _screenSharingAuthorPresentationEndEvent;
        /// <summary>
        /// Screen size from the latest message, kept as the fallback when a message omits a
        /// dimension.
        /// </summary>
        private double _screenWidth;
        private double _screenHeight;

        #endregion Fields

        /// <summary>
        /// Only stores dependencies and creates the two agents, the pointer and the command. The
        /// child view models and the cache wait for SubscribeAsync because they need a course
        /// session.
        /// </summary>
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
            _messageAgent = new SingleTaskAgent<string>(HandleEventDataAsync, OnUnhandledException);
            _screenSharingEvent = eventAggregator.GetEvent<ScreenSharingEvent>();
            _screenSharingAuthorPresentationEndEvent = eventAggregator.GetEvent<ScreenSharingAuthorPresentationEndEvent>();

            _trajectoryPointer = new TrajectoryPointer();
            _readyStateReporter = new SingleTaskAgent<ReadyStateReportCommand>(ReportReadyStateAsync, OnUnhandledException);
            // The command publishes the last raw message as an author-presentation end event,
            // running synchronously through the command factory.
            EndAuthorPresentationCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), EndAuthorPresentation);
        }

        private void OnUnhandledException(Exception ex)
        {
            _exceptionHandlingService.HandleException(ex);
        }

        private bool IsSubscribed
        {
            get { return _subscriptionToken != null; }
        }

        /// <summary>
        /// Sends readiness for one sharing id, without repeats. For example, after sending (id "a",
        /// true), a second (id "a", true) does nothing, while (id "a", false) or (id "b", true)
        /// calls the course session again. The remembered pair is updated only after the call
        /// completes, so a call that throws or is cancelled is sent again by the next Report.
        /// </summary>
        private async Task ReportReadyStateAsync(string screenSharingId, bool isReadied, CancellationToken cancellationToken)
        {
            if (screenSharingId != _lastScreenSharingId || (!_lastReportReadyState.HasValue || _lastReportReadyState.Value != isReadied))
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

        /// <summary>
        /// Agent handler; it does nothing once unsubscribed. For Report it picks the ready value by
        /// behavior: publishers always count as ready, fullscreen roles ask the fullscreen child,
        /// comparison receivers ask the comparison child, and Idle sends nothing.
        /// </summary>
        private async Task ReportReadyStateAsync(Guid session, ReadyStateReportCommand order, CancellationToken cancellationToken)
        {
            if (IsSubscribed)
            {
                switch (order)
                {
                    case ReadyStateReportCommand.Report:
                        var state = SyncState.ReceiverState;
                        switch (state.Behavior)
                        {
                            case ScreenReceiverBehavior.AsPublisherInFullscreen:
                            case ScreenReceiverBehavior.AsPublisherInComparison:
                                await ReportReadyStateAsync(state.ScreenSharingId, true, cancellationToken);
                                break;
                            case ScreenReceiverBehavior.AsObserverInFullscreen:
                            case ScreenReceiverBehavior.AsReceiverInFullscreen:
                            case ScreenReceiverBehavior.AsPresenterInFullscreen:
                                await ReportReadyStateAsync(state.ScreenSharingId, _fullscreenReceiverViewViewModel.IsReadied, cancellationToken);
                                break;
                            case ScreenReceiverBehavior.AsReceiverInComparison:
                                await ReportReadyStateAsync(state.ScreenSharingId, _comparisonReceiverViewViewModel.IsReadied, cancellationToken);
                                break;
                        }
                        break;
                    default:
                        // Reset only clears the memory of the last report; nothing is sent to the
                        // course session.
                        _lastScreenSharingId = null;
                        _lastReportReadyState = null;
                        break;
                }
            }
        }

        /// <summary>
        /// A readiness change in either child queues a fresh Report through ClearPush, which is
        /// then checked against the last value sent.
        /// </summary>
        private void OnIsReadiedChanged(object sender, EventArgs e)
        {
            _readyStateReporter.ClearPush(ReadyStateReportCommand.Report);
        }

        /// <summary>
        /// Throws InvalidOperationException if already subscribed. The report memory and the
        /// receiver state are reset, so a new session starts from Idle with nothing considered
        /// sent.
        /// </summary>
        public async Task SubscribeAsync(ICourseSession courseSession, CancellationToken cancellationToken)
        {
            if (_subscriptionToken != null)
            {
                throw new InvalidOperationException();
            }

            _lastReportReadyState = null;
            _lastScreenSharingId = null;
            SyncState.ReceiverState = ScreenReceiverState.Idle;
            _courseSession = courseSession;

            // Handlers are delivered on the UI thread, where the bound properties are updated.
            _subscriptionToken = _screenSharingEvent.Subscribe(OnNotified, ThreadOption.UIThread);

            _sharingDocumentCache = new ScreenSharingDocumentCache(_eventAggregator, _resourceLoader, _clipViewModelFactory, courseSession);

            // Both children share the one document cache; their IsReadiedChanged handlers are
            // removed again in UnsubscribeAsync.
            _fullscreenReceiverViewViewModel = new FullscreenReceiverViewViewModel(_eventAggregator, _safeCommandFactory, _exceptionHandlingService, _serverCapabilities, _drawingSettingsViewModel, courseSession, _sharingDocumentCache, _viewSwitch, _trajectoryPointerViewViewModel, ScreenSharingStatusViewViewModel);
            _comparisonReceiverViewViewModel = new ComparisonReceiverViewViewModel(_sharingDocumentCache);
            _fullscreenReceiverViewViewModel.IsReadiedChanged += OnIsReadiedChanged;
            _comparisonReceiverViewViewModel.IsReadiedChanged += OnIsReadiedChanged;

            // Raised so bindings pick up the new children, which were null before.
            OnPropertyChanged(nameof(FullscreenReceiverViewViewModel));
            OnPropertyChanged(nameof(ComparisonReceiverViewViewModel));

            // 新規の受信ウィンドウに画面共有が配信されていた場合状態を反映する
            string lastMessage = null;
            try
            {
                // A failure to fetch is only logged. The subscription still stands, and the window
                // waits for the next live message.
                lastMessage = await courseSession.TryGetCurrentScreenSharingStateAsync(cancellationToken);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
            if (lastMessage != null)
            {
                // Replayed through OnNotified so an existing sharing takes the same filter and
                // queue path as a live message.
                OnNotified(lastMessage);
            }
        }

        /// <summary>
        /// Hides first while the children still exist, then detaches and disposes them, cancels
        /// both agents and drops the subscription last. Each child is null-checked, so it also runs
        /// when nothing was subscribed.
        /// </summary>
        public async Task UnsubscribeAsync()
        {
            await HideAsync();
            if (_fullscreenReceiverViewViewModel != null)
            {
                _fullscreenReceiverViewViewModel.IsReadiedChanged -= OnIsReadiedChanged;
                await _fullscreenReceiverViewViewModel.DisposeAsync();
                _fullscreenReceiverViewViewModel = null;
                // Tells bindings the child is now null.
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

            // Cancels message handling and readiness work still queued or running for the ended
            // session.
            _messageAgent.Cancel();
            _readyStateReporter.Cancel();
            _courseSession = null;

            // ウィンドウをシングルトンし、表示が不要になったらHideするように変更したことにより、
            // 裏側で画面共有通知を受け取ってしまうことで開始直後に閉じてしまう現象を防ぐため
            // 画面共有が開始した時にサブスクリプションを行い。終了時にサブスクリプションを解除するように変更。
            if (_subscriptionToken != null)
            {
                _screenSharingEvent.Unsubscribe(_subscriptionToken);
                _subscriptionToken = null;
            }
        }

        /// <summary>
        /// Messages whose text cannot be parsed, or whose type is not fullscreen, comparison or
        /// end, are dropped here before they reach the agent.
        /// </summary>
        private void OnNotified(string message)
        {
            // 最終メッセージを記憶
            _lastMessage = message;
            // 画面共有の開始時にサブスクリプションを行い、終了時にサブスクリプションを解除するように変更。
            // 解除が行われたあとにOnNotifiedが呼ばれるのを防ぐため
            if (_subscriptionToken == null)
            {
                return;
            }
            ScreenSharingCommandParser commandParser;
            if (ScreenSharingCommandParser.TryCreateParser(message, out commandParser))
            {
                // 各ビューへの解析に簡易判定で一致しなかったら処理しない
                switch (commandParser.ParseType())
                {
                    case "fullscreen":
                    case "comparison":
                    case "end":
                        break;
                    default:
                        return;
                }

                if (commandParser.ParseType() == "end")
                {
                    // Only an end message calls Cancel on the agent before pushing. Work still
                    // running for an earlier message, such as a show that is downloading, is
                    // cancelled rather than finished before the end is handled.
                    _messageAgent.Cancel();
                    _messageAgent.Push(message);
                }
                else
                {
                    _messageAgent.Push(message);
                }
            }
        }

        /// <summary>
        /// Classifies a message for the given user. "end" or an empty id gives Idle. A fullscreen
        /// message published by this user on this client gives AsPublisherInFullscreen when
        /// presenter is 0, otherwise AsObserverInFullscreen. The same user on another client gives
        /// Idle. A fullscreen message published by user 5 with presenter 7 gives
        /// AsPresenterInFullscreen when seen by user 7 and AsReceiverInFullscreen when seen by user
        /// 9. A comparison message from another user gives AsReceiverInComparison.
        /// </summary>
        private ScreenReceiverState GetReceiverState(long currentUser, ScreenSharingCommandParser parser)
        {
            var id = parser.ParseId();
            var type = parser.ParseType();
            if (type == "end" || string.IsNullOrEmpty(id))
            {
                return ScreenReceiverState.Idle;
            }
            var publisher = parser.ParsePublisher();
            var presenter = parser.ParsePresenter();
            if (publisher == currentUser /* 自分が描画者 */)
            {
                // Same user but another client id: this window shows nothing.
                if (parser.ParseClientId() != ClientConstants.ClientId)
                {
                    return ScreenReceiverState.Idle;
                }
                // 同一クライアントならフルスクリーン表示
                if (type == "fullscreen")
                {
                    // プレゼン中ならオブザーバーとして表示
                    return presenter == 0 ?
                        new ScreenReceiverState(ScreenReceiverBehavior.AsPublisherInFullscreen, id, publisher) :
                        new ScreenReceiverState(ScreenReceiverBehavior.AsObserverInFullscreen, id, publisher);
                }
                else
                {
                    // Any type other than fullscreen reaches here; after the filter in OnNotified
                    // that means comparison.
                    return new ScreenReceiverState(ScreenReceiverBehavior.AsPublisherInComparison, id, publisher);
                }
            }
            else if (type == "fullscreen" && _courseSession.SignedInUser.PersonalUser.Id == presenter)
            {
                // フルスクリーン表示のとき プレゼンターを確認
                return new ScreenReceiverState(ScreenReceiverBehavior.AsPresenterInFullscreen, id, publisher);
            }
            else if (type == "comparison")
            {
                // 比較表示のとき 描画者とプレゼンターが一致しない
                return new ScreenReceiverState(ScreenReceiverBehavior.AsReceiverInComparison, id, publisher);
            }
            else if (type == "fullscreen")
            {
                // その他はフルスクリーンの閲覧モード
                return new ScreenReceiverState(ScreenReceiverBehavior.AsReceiverInFullscreen, id, publisher);
            }
            else
            {
                return ScreenReceiverState.Idle;
            }
        }


        /// <summary>
        /// Agent handler for one message. It derives the state, stores it in SyncState, then shows,
        /// presents or hides. The progress flags are reset first so nothing from an earlier message
        /// lingers.
        /// </summary>
        private async Task HandleEventDataAsync(Guid session, string message, CancellationToken cancellationToken)
        {
            IsDownloading = false;
            DownloadPercentage = 0;

            ScreenSharingCommandParser parser;
            if (ScreenSharingCommandParser.TryCreateParser(message, out parser))
            {
                // 状態を更新
                var state = GetReceiverState(_courseSession.SignedInUser.PersonalUser.Id, parser);
                // True when the newly derived state differs from the stored one; only then is
                // readiness re-reported below.
                var changed = SyncState.ReceiverState != state;
                SyncState.ReceiverState = state;
                switch (state.Behavior)
                {
                    case ScreenReceiverBehavior.AsPublisherInFullscreen:
                        {
                            // Publisher in fullscreen: syncs play state (not playing by default,
                            // keeping the current token if the message has none) and then hides
                            // this receiver.
                            var fullscreenCommandParser = parser.ParseFullscreenCommand();
                            bool isPlaying = fullscreenCommandParser.ParseIsPlaying(false);
                            Guid playToken = fullscreenCommandParser.ParsePlayToken(SyncState.PlayToken);
                            SyncState.SetRemoteState(isPlaying, playToken);
                        }
                        await EndScreenSharingAsync();
                        break;
                    case ScreenReceiverBehavior.AsPublisherInComparison:
                        await EndScreenSharingAsync();
                        break;
                    case ScreenReceiverBehavior.AsObserverInFullscreen:
                        // Only the observer case marks the window as owner; every other branch
                        // sets it false or leaves the hide step to do so.
                        IsScreenSharingOwner = true;
                        // Each dimension falls back to its current value when the message lacks
                        // it.
                        ScreenWidth = parser.ParseScreenWidth(ScreenWidth);
                        ScreenHeight = parser.ParseScreenHeight(ScreenHeight);

                        IsTrajectoryScreenEnabled = true;
                        // Pointer commands are applied before the awaited show call starts, so
                        // they don't wait on a document download.
                        ShowPointer(parser);
                        await ShowFullscreenAsync(parser, true, cancellationToken);
                        break;
                    case ScreenReceiverBehavior.AsReceiverInComparison:
                        IsScreenSharingOwner = false;
                        ScreenWidth = parser.ParseScreenWidth(ScreenWidth);
                        ScreenHeight = parser.ParseScreenHeight(ScreenHeight);

                        IsTrajectoryScreenEnabled = true;
                        ShowPointer(parser);
                        await ShowComparisonAsync(parser);
                        break;
                    case ScreenReceiverBehavior.AsReceiverInFullscreen:
                        IsScreenSharingOwner = false;
                        ScreenWidth = parser.ParseScreenWidth(ScreenWidth);
                        ScreenHeight = parser.ParseScreenHeight(ScreenHeight);

                        IsTrajectoryScreenEnabled = true;
                        ShowPointer(parser);
                        await ShowFullscreenAsync(parser, false, cancellationToken);
                        break;
                    case ScreenReceiverBehavior.AsPresenterInFullscreen:
                        {
                            var fullscreenCommandParser = parser.ParseFullscreenCommand();
                            bool isPlaying = fullscreenCommandParser.ParseIsPlaying(false);
                            Guid playToken = fullscreenCommandParser.ParsePlayToken(SyncState.PlayToken);
                            SyncState.SetRemoteState(isPlaying, playToken);
                        }
                        IsScreenSharingOwner = false;
                        ScreenWidth = parser.ParseScreenWidth(ScreenWidth);
                        ScreenHeight = parser.ParseScreenHeight(ScreenHeight);

                        // Presenter role: the trajectory layer is off and no pointer commands are
                        // applied.
                        IsTrajectoryScreenEnabled = false;

                        await ShowAuthorPresenterAsync(parser, cancellationToken);
                        break;
                    default:
                        // Idle, or any behavior not listed, ends the sharing.
                        await EndScreenSharingAsync();
                        break;
                }

                // 変更があった場合ready状態の報告を変更
                if (changed)
                {
                    _readyStateReporter.ClearPush(ReadyStateReportCommand.Report);
                }
            }
        }

        /// <summary>
        /// Hides the receiver, cancels any pending readiness report and queues a Reset, so the next
        /// report is sent even for the same id and value.
        /// </summary>
        private async Task EndScreenSharingAsync()
        {
            await HideAsync();
            _readyStateReporter.Cancel();
            _readyStateReporter.Push(ReadyStateReportCommand.Reset);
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
        /// Like ShowFullscreenAsync but asks the fullscreen child for presenter mode (first flag
        /// true, observer false). The comparison view is closed first so only one view shows.
        /// </summary>
        private async Task ShowAuthorPresenterAsync(ScreenSharingCommandParser parser, CancellationToken cancellationToken)
        {
            IsDownloading = false;
            DownloadPercentage = 0;
            _comparisonReceiverViewViewModel.Close();

            IsSharing = true;

            try
            {
                // Each progress report marks a download in progress and shows its percentage. The
                // finally block resets both whether ShowAsync returns, throws or is cancelled.
                var progress = new TransferProgress(new Progress<AmountOfDataTransferred>(x =>
                {
                    IsDownloading = true;
                    DownloadPercentage = x.Percentage;
                }));
                await _fullscreenReceiverViewViewModel.ShowAsync(parser, true, false, cancellationToken, progress);
                // Makes a cancellation surface as an exception even when ShowAsync returned
                // normally.
                cancellationToken.ThrowIfCancellationRequested();
            }
            finally
            {
                IsDownloading = false;
                DownloadPercentage = 0;
            }
        }

        /// <summary>
        /// Fullscreen show for receivers and observers; isObserver is passed through to the child
        /// unchanged.
        /// </summary>
        private async Task ShowFullscreenAsync(ScreenSharingCommandParser parser, bool isObserver, CancellationToken cancellationToken)
        {
            IsDownloading = false;
            DownloadPercentage = 0;
            _comparisonReceiverViewViewModel.Close();

            IsSharing = true;
            try
            {
                var progress = new TransferProgress(new Progress<AmountOfDataTransferred>(x =>
                {
                    IsDownloading = true;
                    DownloadPercentage = x.Percentage;
                }));
                await _fullscreenReceiverViewViewModel.ShowAsync(parser, false, isObserver, cancellationToken, progress);
                cancellationToken.ThrowIfCancellationRequested();
            }
            finally
            {
                IsDownloading = false;
                DownloadPercentage = 0;
            }
        }

        /// <summary>
        /// Comparison: ends the pointer trail and closes fullscreen, then shows the comparison
        /// child. It takes no cancellation token.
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
        /// Applies pointer commands to the shared TrajectoryPointer. Commands missing an id, points
        /// or type are skipped, and unknown types are ignored.
        /// </summary>
        private void ShowPointer(ScreenSharingCommandParser parser)
        {
            var enumerable = parser.ParsePointerCommands();
            if (enumerable == null)
            {
                return;
            }
            foreach (var pointerCommand in enumerable)
            {
                var id = pointerCommand.ParseId();
                if (string.IsNullOrEmpty(id))
                {
                    continue;
                }
                var points = pointerCommand.ParsePoints();
                if (string.IsNullOrEmpty(points))
                {
                    continue;
                }

                var type = pointerCommand.ParseType();
                if (string.IsNullOrEmpty(type))
                {
                    continue;
                }
                var color = pointerCommand.ParseColor();
                var duration = pointerCommand.ParseDuration();

                switch (type)
                {
                    // Spotlight draws in mask mode with separate pivot and range radii.
                    case "spotlight":
                        var pivotRadius = pointerCommand.ParsePivotRadius();
                        var rangeRadius = pointerCommand.ParseRangeRadius();
                        TrajectoryPointerDeserializer.Deserialize(id, TrajectoryMode.Mask, duration, color, pivotRadius, rangeRadius, points,
                            _trajectoryPointer);
                        break;
                    case "laserPointer":
                        // Laser pointer and stroke pass their single radius as both radii.
                        var spotRadius = pointerCommand.ParseRadius();
                        TrajectoryPointerDeserializer.Deserialize(id, TrajectoryMode.LaserPointer, duration, color, spotRadius, spotRadius, points,
                            _trajectoryPointer);
                        break;
                    case "stroke":
                        var strokeRadius = pointerCommand.ParseRadius();
                        TrajectoryPointerDeserializer.Deserialize(id, TrajectoryMode.Stroke, duration, color, strokeRadius, strokeRadius, points,
                            _trajectoryPointer);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the window to its not-sharing state: flags off, both children closed, cache
        /// cleared and progress reset. The null checks let it run before a subscription or after
        /// disposal.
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

        public bool IsSharing
        {
            get { return _isSharing; }
            private set { SetProperty(ref _isSharing, value); }
        }

        public IFullscreenReceiverViewViewModel FullscreenReceiverViewViewModel
        {
            get { return _fullscreenReceiverViewViewModel; }
        }

        public IComparisonReceiverViewViewModel ComparisonReceiverViewViewModel
        {
            get { return _comparisonReceiverViewViewModel; }
        }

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

        public TrajectoryPointer TrajectoryPointer
        {
            get { return _trajectoryPointer; }
        }

        public bool IsScreenSharingOwner
        {
            get { return _isScreenSharingOwner; }
            private set { SetProperty(ref _isScreenSharingOwner, value); }
        }

        /// <summary>
        /// Publishes the last raw message, which is null if none has arrived yet.
        /// </summary>
        private void EndAuthorPresentation()
        {
            _screenSharingAuthorPresentationEndEvent.Publish(_lastMessage);
        }

        public ICommand EndAuthorPresentationCommand { get; }
        /// <summary>
        /// Null when no status view model was given. The receiver state and play token read and
        /// written above live on it.
        /// </summary>
        public ScreenSharingSyncState SyncState => ScreenSharingStatusViewViewModel?.SyncState;
        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        private bool _isTrajectoryScreenEnabled;

        /// <summary>
        /// Turned on for the receiver and observer roles; the presenter role and HideAsync turn it
        /// off.
        /// </summary>
        public bool IsTrajectoryScreenEnabled
        {
            get { return _isTrajectoryScreenEnabled; }
            private set { SetProperty(ref _isTrajectoryScreenEnabled, value); }
        }
    }
}
