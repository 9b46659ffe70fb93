/*
 * Reports the presenter's current card page and pointer trajectories to a screen sharing session,
 * and runs every send through one task queue. StartSharingAsync uploads the cards as a temporary
 * document, tags each card with its page in it, subscribes to pointer events and queues a send.
 * ReportCurrentPage and pointer notifications then queue further sends. Each queued Send reads the
 * shared fields when it runs: while sharing it builds a fullscreen command from the current card,
 * and otherwise it ends the session. StopSharing clears the flag before queuing its last Send, and
 * DisposeAsync stops sharing and waits for the queue.
 */
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Events.ScreenSharing;
using QuataTix.Exceptions;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Publishes;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing.Trajectory;
using QuataTix.Services.Sessions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing.Reporters {
    public sealed class CardClipOperationReporter : IAsyncDisposable {
        private bool _isDisposed;
        private readonly ICourseSession _courseSession;
        private readonly BooleanViewModel _isScreenSharing;
        private readonly ScreenSharingSyncState _syncState;
        private readonly TaskQueue _messageAgent;
        /// <summary>
        /// ReportCurrentPage sets these even when not sharing, and a queued send reads them when it
        /// runs, not when it was posted.
        /// </summary>
        private int _currentPosition;
        private CardViewModel _currentItem;
        /// <summary>
        /// Last fullscreen command that was sent successfully, so an identical command is not sent
        /// again; it is reset to empty when sharing ends.
        /// </summary>
        private string _lastMessage;
        /// <summary>
        /// Id of the uploaded temporary document; 0 means none, and ReportCurrentPage then queues
        /// no send.
        /// </summary>
        private long _temporaryDocumentId;
        private readonly TrajectoryPointerEvent _trajectoryPointerEvent;
        private Prism.Events.SubscriptionToken _trajectoryPointerEventToken;
        private readonly TrajectoryPointerDoubleBuffer _trajectoryPointerDoubleBuffer;
        private readonly ScreenSharingCommandFactory _commandFactory;
        private readonly RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;

        public CardClipOperationReporter(Prism.Events.IEventAggregator eventAggregator, ICourseSession courseSession, BooleanViewModel isScreenSharing, ScreenSharingSyncState syncState) {
            _messageAgent = new TaskQueue();

            _courseSession = courseSession;
            _isScreenSharing = isScreenSharing;
            _syncState = syncState;

            _trajectoryPointerEvent = eventAggregator.GetEvent<TrajectoryPointerEvent>();
            _realtimeCommunicationErrorEvent = eventAggregator.GetEvent<RealtimeCommunicationErrorEvent>();

            _trajectoryPointerDoubleBuffer = new TrajectoryPointerDoubleBuffer();
            _commandFactory = new ScreenSharingCommandFactory();
        }

        public async Task FlushAsync() {
            await _messageAgent.FlushAsync();
        }

        public async Task StartSharingAsync(List<CardViewModel> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported) {
                throw new NotSupportedServerVersionApiException();
            }

            // Cards are uploaded in list order, so card i is tagged below as page i of this
            // document.
            _temporaryDocumentId = await _courseSession.UploadScreenSharingTemporaryDocumentAsync(cards.Select(entry => entry.Card), cancellationToken, progress);

            for (var i = 0; i < cards.Count; i++) {
                cards[i].AttachTemporaryDocument(new DocumentPageTag(_temporaryDocumentId, i, _courseSession.SignedInUser.PersonalUser.Id, DocumentAttachment.Latest));
            }

            // Subscribing only when no token is held means a second StartSharingAsync does not
            // register the handler twice. The reset keeps points from an earlier session out of
            // the buffer, and PublisherThread runs the handler on the publishing thread.
            if (_trajectoryPointerEventToken == null) {
                _trajectoryPointerDoubleBuffer.Reset();
                _trajectoryPointerEventToken = _trajectoryPointerEvent.Subscribe(OnTrajectoryPointerNotified, Prism.Events.ThreadOption.PublisherThread);
            }

            // The flag is set before queuing so that OnSendRequested takes the share branch
            // instead of ending the session.
            _isScreenSharing.Value = true;
            _messageAgent.ClearPost(ct => OnSendRequested(OperationReportTaskCommand.Send, ct), HandleTaskException);
        }

        public void StopSharing() {
            // Pending tasks are cancelled and the flag is cleared first, so the Send queued at the
            // end goes to SendEndMessageAsync.
            _messageAgent.CancelAll();

            _isScreenSharing.Value = false;

            if (_trajectoryPointerEventToken != null) {
                _trajectoryPointerEvent.Unsubscribe(_trajectoryPointerEventToken);
                _trajectoryPointerEventToken = null;

                _trajectoryPointerDoubleBuffer.Reset();
            }

            // Detaches the temporary document from every card in the last reported card's series,
            // from its top to its end.
            if (_currentItem != null) {
                foreach (var card in _currentItem.GetTopOfSeries().EnumerateUntilEndOfSeries()) {
                    card.DetachTemporaryDocument();
                }
            }

            _temporaryDocumentId = 0;

            _messageAgent.Post(ct => OnSendRequested(OperationReportTaskCommand.Send, ct), HandleTaskException);
        }

        public void ReportCurrentPage(int index, CardViewModel cardViewModel) {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported) {
                return;
            }

            _currentPosition = index;
            _currentItem = cardViewModel;

            // Position and card are kept even when not sharing, so the first send after
            // StartSharingAsync uses them; a send is queued only while sharing with an uploaded
            // document.
            if (!_isScreenSharing.Value || _temporaryDocumentId == 0) {
                return;
            }

            _messageAgent.ClearPost(ct => OnSendRequested(OperationReportTaskCommand.Send, ct), HandleTaskException);
        }

        private void OnTrajectoryPointerNotified(IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>> obj) {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported) {
                return;
            }

            // Ignores a notification that arrives after StopSharing has unsubscribed.
            if (_trajectoryPointerEventToken == null) {
                return;
            }

            if (_isScreenSharing.Value) {
                // Points collect in the back buffer until a share message flips them to the front.
                // A Delay task is queued after the Send, and OnSendRequested takes no action for
                // it.
                _trajectoryPointerDoubleBuffer.PushBack(obj);

                _messageAgent.ClearPost(ct => OnSendRequested(OperationReportTaskCommand.Send, ct), HandleTaskException);
                _messageAgent.Post(ct => OnSendRequested(OperationReportTaskCommand.Delay, ct), HandleTaskException);
            }
        }

        private enum OperationReportTaskCommand {
            Send,
            Delay
        }

        /// <summary>
        /// Callback for every queued task: a non-null exception is published as a realtime
        /// communication error, and success does nothing.
        /// </summary>
        private void HandleTaskException(TaskCallbackArgs args) {
            if (args.Exception != null) {
                _realtimeCommunicationErrorEvent.Publish(args.Exception);
            }
        }

        /// <summary>
        /// The flag is checked when the task runs, so a Send posted while sharing but run after
        /// StopSharing sends the end message instead.
        /// </summary>
        private async Task OnSendRequested(OperationReportTaskCommand command, CancellationToken cancellationToken) {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported) {
                return;
            }

            switch (command) {
            case OperationReportTaskCommand.Send:
                if (!_isScreenSharing.Value) {
                    await SendEndMessageAsync(cancellationToken);
                    return;
                }

                await SendShareMessageAsync(cancellationToken);
                break;
            case OperationReportTaskCommand.Delay:
                break;
            }
        }

        private async Task SendShareMessageAsync(CancellationToken cancellationToken) {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported) {
                return;
            }

            // The fields are read once here, because ReportCurrentPage can change them while the
            // send is awaited.
            var card = _currentItem;
            var position = _currentPosition;

            // A card whose width or height is NaN, infinite or within 1e-10 of zero sends nothing,
            // and the buffer is not flipped, so its points wait for the next send.
            if (Math2D.IsNaNOrInfinityOrZero(card.ScreenSize.Width, 1e-10) || Math2D.IsNaNOrInfinityOrZero(card.ScreenSize.Height, 1e-10)) {
                return;
            }

            // Flip moves the collected points to the front for this message. ClearFront in finally
            // drops them even if building or sending fails or is cancelled, so they are never sent
            // twice.
            _trajectoryPointerDoubleBuffer.Flip();
            try {
                _syncState.SetUserState(card.PlaySession, card.IsPlaying, card.CanPlaying);
                var trajectoryBuffer = _trajectoryPointerDoubleBuffer.GetFront();

                var message = _commandFactory.CreateFullscreenCommand(_courseSession.SignedInUser, _temporaryDocumentId, _courseSession.SignedInUser.PersonalUser.Id, false, position, card, _syncState, trajectoryBuffer);
                // The ordinal comparison skips a message equal to the last one. _lastMessage
                // changes only after ShareScreenAsync returns, so a failed send is not counted as
                // sent.
                if (!string.Equals(_lastMessage, message, StringComparison.Ordinal)) {
                    await _courseSession.ShareScreenAsync(message, cancellationToken);
                    _lastMessage = message;
                }
            } finally {
                _trajectoryPointerDoubleBuffer.ClearFront();
            }
        }

        private async Task SendEndMessageAsync(CancellationToken cancellationToken) {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported) {
                return;
            }

            await _courseSession.EndScreenSharingAsync(cancellationToken);
            // Clearing it lets the first message of the next session go out even if it equals the
            // last one of this session.
            _lastMessage = string.Empty;
        }

        public async Task DisposeAsync() {
            // Repeated calls return at once.
            if (_isDisposed) {
                return;
            }
            _isDisposed = true;

            try {
                if (_isScreenSharing.Value) {
                    StopSharing();
                }

                // Waits for the end message queued by StopSharing. Cancellation is ignored and
                // other failures are logged as warnings, so disposal does not throw them.
                await FlushAsync();
            } catch (OperationCanceledException) {
                // ignored
            } catch (Exception ex) {
                DravoNia.Logging.Log.Warn(ex);
            }

            // Cleared only after the flush completes, once queued sends have run.
            _currentPosition = -1;
            _currentItem = null;
        }
    }
}
