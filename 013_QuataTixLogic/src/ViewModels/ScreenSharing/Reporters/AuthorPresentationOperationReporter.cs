/*
 * Turns the presenter's current card, its playback state and any drawn pointer trajectories into
 * fullscreen screen-sharing messages, then sends them through the course session.
 * ReportCurrentPage stores the card and position, and pointer notifications fill a double buffer.
 * Both then call ClearPush with Send on a SingleTaskAgent and push Delay after it. When the agent
 * handles Send, SendAsync flips the buffer, updates the sync state from the card and builds a
 * string with ScreenSharingCommandFactory. It sends that string unless it equals the last one
 * sent. Each entry point returns early unless the signed-in user's capabilities report screen
 * sharing as supported.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Services.Remote.ScreenSharing;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.ScreenSharing.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters {

    public sealed class AuthorPresentationOperationReporter : IDisposable {
        readonly IExceptionHandlingService _exceptionHandlingService;
        readonly ICourseSession _courseSession;
        readonly ScreenSharingSyncState _syncState;
        /// <summary>
        /// Handles pushed commands with HandleSendCommandAsync and routes exceptions it reports to
        /// OnUnhandledException.
        /// </summary>
        readonly SingleTaskAgent<OperationReportTaskCommand> _messageAgent;

        /// <summary>
        /// Written by ReportCurrentPage and read later, when the agent runs SendAsync. A Send
        /// therefore uses the card and position reported most recently.
        /// </summary>
        int _currentPosition;
        CardViewModel _currentItem;
        /// <summary>
        /// Holds the last string passed to UpdateSharedScreenAsync. It starts null, so the first
        /// non-null message is sent.
        /// </summary>
        string _lastMessage;
        readonly TrajectoryPointerEvent _trajectoryPointerEvent;
        SubscriptionToken _trajectoryPointerEventToken;
        readonly TrajectoryPointerDoubleBuffer _trajectoryPointerDoubleBuffer;
        readonly AuthorPresentationBaseParameter _baseParams;
        readonly ScreenSharingCommandFactory _commandFactory;

        /// <summary>
        /// Holds values read once from a parser whose type is fullscreen, and reused for every
        /// message. The document and author are read from the fullscreen command with argument 0.
        /// </summary>
        sealed class AuthorPresentationBaseParameter {
            readonly string _screenSharingId;
            readonly string _clinetId;
            readonly long _publisher;
            readonly long _presenter;
            readonly List<long> _documentDependency;
            readonly long _document;
            readonly long _author;
            readonly bool _anonymous;

            public AuthorPresentationBaseParameter(ScreenSharingCommandParser parser) {
                // Any other type throws ArgumentException, which escapes this reporter's
                // constructor and therefore the monitor's as well.
                if (parser.ParseType() != "fullscreen") { throw new ArgumentException(); }
                _screenSharingId = parser.ParseId();
                _clinetId = parser.ParseClientId();
                _publisher = parser.ParsePublisher();
                _presenter = parser.ParsePresenter();
                _anonymous = parser.ParseAnonymous();
                var documentDependency = parser.ParseDocumentDependency();
                // A null dependency list stays null. The factory then falls back to the document
                // id alone.
                if (documentDependency != null) {
                    _documentDependency = documentDependency.ToList();
                }
                var fullscreen = parser.ParseFullscreenCommand();
                _document = fullscreen.ParseDocument(0);
                _author = fullscreen.ParseAuthor(0);
            }

            public string ScreenSharingId {
                get {
                    return _screenSharingId;
                }
            }
            public string ClinetId {
                get {
                    return _clinetId;
                }
            }
            public long Publisher {
                get {
                    return _publisher;
                }
            }
            public long Presenter {
                get {
                    return _presenter;
                }
            }
            public List<long> DocumentDependency {
                get {
                    return _documentDependency;
                }
            }
            public long Document {
                get {
                    return _document;
                }
            }
            public long Author {
                get {
                    return _author;
                }
            }
            public bool Anonymous {
                get {
                    return _anonymous;
                }
            }
        }

        public AuthorPresentationOperationReporter(IEventAggregator eventAggregator,
            IExceptionHandlingService exceptionHandlingService, ICourseSession courseSession, ScreenSharingCommandParser parser,
            ScreenSharingSyncState syncState
            ) {
            // Parsed first, so an unsuitable parser throws before the agent is created or the
            // pointer event is subscribed.
            _baseParams = new AuthorPresentationBaseParameter(parser);
            _messageAgent = new SingleTaskAgent<OperationReportTaskCommand>(HandleSendCommandAsync, OnUnhandledException);
            _exceptionHandlingService = exceptionHandlingService;
            _courseSession = courseSession;
            _syncState = syncState;
            _trajectoryPointerEvent = eventAggregator.GetEvent<TrajectoryPointerEvent>();
            _trajectoryPointerDoubleBuffer = new TrajectoryPointerDoubleBuffer();
            _commandFactory = new ScreenSharingCommandFactory();
            // A non-null token means pointer notifications are accepted. Dispose sets it back to
            // null.
            _trajectoryPointerEventToken = _trajectoryPointerEvent.Subscribe(OnTrajectoryPointerNotified);
        }

        public async Task FlushAsync() {
            await _messageAgent.FlushAsync();
        }

        public bool IsCurrentScreenSharing(string id) {
            return _baseParams.ScreenSharingId == id;
        }

        void OnUnhandledException(Exception ex) {
            _exceptionHandlingService.HandleException(ex);
        }

        async Task HandleSendCommandAsync(Guid session, OperationReportTaskCommand command, CancellationToken cancellationToken) {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported) {
                return;
            }
            // Only Send does any work. Delay, which is pushed after each Send, falls through and
            // does nothing.
            switch (command) {
                case OperationReportTaskCommand.Send:
                    await SendAsync(cancellationToken);
                    break;
                case OperationReportTaskCommand.Delay:
                    break;
            }
        }

        void OnTrajectoryPointerNotified(IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>> obj) {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported) {
                return;
            }
            // A null token means Dispose has already run, so late notifications are ignored.
            if (_trajectoryPointerEventToken == null) {
                return;
            }
            // Points collect here until SendAsync calls Flip and reads them with GetFront.
            _trajectoryPointerDoubleBuffer.PushBack(obj);
            _messageAgent.ClearPush(OperationReportTaskCommand.Send);
            _messageAgent.Push(OperationReportTaskCommand.Delay);
        }

        async Task SendShareMessageAsync(string data, CancellationToken cancellationToken) {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported) {
                return;
            }
            // The ordinal comparison skips a repeat, for example a zoom event that leaves the
            // built string unchanged. _lastMessage is set only after the await completes. If the
            // update throws or is cancelled, it keeps its old value and the same string is tried
            // again next time.
            if (!string.Equals(_lastMessage, data, StringComparison.Ordinal)) {
                await _courseSession.UpdateSharedScreenAsync(_baseParams.ScreenSharingId, data, cancellationToken);
                _lastMessage = data;
            }
        }

        async Task SendAsync(CancellationToken cancellationToken) {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported) {
                return;
            }
            // The finally clause calls ClearFront on every path after Flip, including the early
            // return and an exception. This stops a batch from being carried into the next send.
            _trajectoryPointerDoubleBuffer.Flip();
            try {
                // The fields are read once into locals, so the card and position used below stay
                // matched even if ReportCurrentPage runs during the await.
                var item = _currentItem;
                var position = _currentPosition;
                var screenSize = item.ScreenSize;
                // A card whose width or height fails Math2D.IsNaNOrInfinityOrZero, such as a width
                // of 0, sends nothing. Its flipped pointers are still cleared.
                if (Math2D.IsNaNOrInfinityOrZero(screenSize.Width) || Math2D.IsNaNOrInfinityOrZero(screenSize.Height)) {
                    return;
                }
                // Runs before the command is built, because the factory reads PlayToken and
                // IsUserPlaying from this same sync state.
                _syncState.SetUserState(item.PlaySession, item.IsPlaying, item.CanPlaying);
                var pointers = _trajectoryPointerDoubleBuffer.GetFront();
                // Calls the full overload with the parsed client id, publisher, presenter and
                // dependencies. It passes true for isDelegating and 0 for expiration.
                var data = _commandFactory.CreateFullscreenCommand(
                    _baseParams.ClinetId,
                    _baseParams.Publisher,
                    _baseParams.Document,
                    _baseParams.Author,
                    _baseParams.Anonymous,
                    position,
                    item,
                    _syncState,
                    pointers,
                    true,
                    _baseParams.Presenter,
                    _baseParams.DocumentDependency,
                    0
                    );
                await SendShareMessageAsync(data, cancellationToken);
            } finally {
                _trajectoryPointerDoubleBuffer.ClearFront();
            }
        }

        void HandleScreenSharing() {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported) {
                return;
            }
            _messageAgent.ClearPush(OperationReportTaskCommand.Send);
            _messageAgent.Push(OperationReportTaskCommand.Delay);
        }

        public void ReportCurrentPage(int index, CardViewModel cardViewModel) {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported) {
                return;
            }
            _currentPosition = index;
            _currentItem = cardViewModel;
            HandleScreenSharing();
        }

        /// <summary>
        /// Unsubscribes and resets the buffer only while the token is set, so a repeated call skips
        /// that part. Cancelling the agent and clearing the card happen on every call.
        /// </summary>
        public void Dispose() {
            if (_trajectoryPointerEventToken != null) {
                _trajectoryPointerEvent.Unsubscribe(_trajectoryPointerEventToken);
                _trajectoryPointerEventToken = null;
                _trajectoryPointerDoubleBuffer.Reset();
            }
            _messageAgent.Cancel();
            _currentPosition = -1;
            _currentItem = null;
        }
    }
}
