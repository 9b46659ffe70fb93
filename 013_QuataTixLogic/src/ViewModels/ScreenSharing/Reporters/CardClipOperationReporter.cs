/*
 * Streams the presenter's current card page and pointer trajectories to a screen-sharing session.
 * StartSharingAsync uploads the cards as a temporary document, tags each card with its page index
 * and turns sharing on. ReportCurrentPage and pointer notifications then queue Send commands on a
 * single-task agent, whose handler builds a fullscreen command and sends it only when it differs
 * from the last one sent. StopSharing turns the shared flag off before queueing Send, so the same
 * handler ends the session instead. The flag, the current card and the temporary document id are
 * shared between the public calls and the agent's handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Services.Sessions;
using DravoNia.Logging;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.ScreenSharing.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using DravoNia.UI.Lite;
using DravoNia.Series;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// Disposing through DisposeAsync lets the end-of-sharing message go out before the object is
    /// dropped.
    /// </summary>
    public sealed class CardClipOperationReporter : IAsyncDisposable
    {
        /// <summary>
        /// Makes DisposeAsync run its body only once.
        /// </summary>
        private bool _isDisposed;
        private readonly ICourseSession _courseSession;
        private readonly BooleanViewModel _isScreenSharing;
        private readonly ScreenSharingSyncState _syncState;
        private readonly SingleTaskAgent<OperationReportTaskCommand> _messageAgent;
        /// <summary>
        /// Page index and card last given to ReportCurrentPage; DisposeAsync sets them to -1 and
        /// null.
        /// </summary>
        private int _currentPosition;
        private CardViewModel _currentItem;
        /// <summary>
        /// Last fullscreen command sent successfully; identical repeats are skipped, and it is
        /// reset to empty after the end message so the next share is sent even if it matches.
        /// </summary>
        private string _lastMessage;
        /// <summary>
        /// Id of the uploaded temporary document; 0 means none is uploaded, and ReportCurrentPage
        /// queues nothing in that state.
        /// </summary>
        private long _temporaryDocumentId;
        private readonly TrajectoryPointerEvent _trajectoryPointerEvent;
        /// <summary>
        /// Non-null while subscribed to pointer events; it prevents a second subscription and lets
        /// late notifications be ignored.
        /// </summary>
        private SubscriptionToken _trajectoryPointerEventToken;
        private readonly TrajectoryPointerDoubleBuffer _trajectoryPointerDoubleBuffer;
        private readonly ScreenSharingCommandFactory _commandFactory;
        private readonly RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;

        public CardClipOperationReporter(IEventAggregator eventAggregator, ICourseSession courseSession, BooleanViewModel isScreenSharing, ScreenSharingSyncState syncState)
        {
            // The agent runs OnSendRequested for each queued command and hands exceptions it does
            // not handle to OnUnhandledException.
            _messageAgent = new SingleTaskAgent<OperationReportTaskCommand>(OnSendRequested, OnUnhandledException);
            _courseSession = courseSession;
            _isScreenSharing = isScreenSharing;
            _syncState = syncState;
            _trajectoryPointerEvent = eventAggregator.GetEvent<TrajectoryPointerEvent>();
            _realtimeCommunicationErrorEvent = eventAggregator.GetEvent<RealtimeCommunicationErrorEvent>();
            _trajectoryPointerDoubleBuffer = new TrajectoryPointerDoubleBuffer();
            _commandFactory = new ScreenSharingCommandFactory();
        }

        public async Task FlushAsync()
        {
            await _messageAgent.FlushAsync();
        }

        public async Task StartSharingAsync(List<CardViewModel> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            // Unlike the other entry points, which just return, this one throws so the caller
            // learns sharing cannot start.
            if (!capabilities.IsScreenSharingSupported)
            {
                throw new NotSupportedServerVersionApiException();
            }

            // 登録
            _temporaryDocumentId = await _courseSession.UploadScreenSharingTemporaryDocumentAsync(cards.Select(entry => entry.Card), cancellationToken, progress);

            for (var i = 0; i < cards.Count; i++)
            {
                // Tag i ties card i to page i of the uploaded document, e.g. the third card gets
                // page index 2.
                cards[i].AttachTemporaryDocument(new DocumentPageTag(_temporaryDocumentId, i, _courseSession.SignedInUser.PersonalUser.Id, DocumentAttachment.Latest));
            }

            // Repeated StartSharingAsync calls subscribe only once; the buffer is reset so pointer
            // data from before sharing is not sent.
            if (_trajectoryPointerEventToken == null)
            {
                _trajectoryPointerDoubleBuffer.Reset();
                _trajectoryPointerEventToken = _trajectoryPointerEvent.Subscribe(OnTrajectoryPointerNotified);
            }

            // The flag is set before queueing so the handler chooses the share message, not the
            // end message.
            _isScreenSharing.Value = true;
            _messageAgent.ClearPush(OperationReportTaskCommand.Send);
        }

        public void StopSharing()
        {
            _messageAgent.Cancel();

            // Must be false before the Send pushed at the end, because OnSendRequested reads this
            // flag to decide to end the session.
            _isScreenSharing.Value = false;

            if (_trajectoryPointerEventToken != null)
            {
                _trajectoryPointerEvent.Unsubscribe(_trajectoryPointerEventToken);
                _trajectoryPointerEventToken = null;
                _trajectoryPointerDoubleBuffer.Reset();
            }

            if (_currentItem != null)
            {
                // Detaches the temporary document from every card in the current card's series,
                // from its top to its end.
                foreach (var i in _currentItem.GetTopOfSeries().EnumerateUntilEndOfSeries())
                {
                    i.DetachTemporaryDocument();
                }
            }

            // Zero keeps ReportCurrentPage from queueing share messages until the next upload.
            _temporaryDocumentId = 0;

            _messageAgent.Push(OperationReportTaskCommand.Send);
        }

        public void ReportCurrentPage(int index, CardViewModel cardViewModel)
        {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported)
            {
                return;
            }

            // Position and card are stored before the sharing check so a later StartSharingAsync
            // shares this page.
            _currentPosition = index;
            _currentItem = cardViewModel;

            if (!_isScreenSharing.Value || _temporaryDocumentId == 0)
            {
                return;
            }

            _messageAgent.ClearPush(OperationReportTaskCommand.Send);
        }

        private void OnTrajectoryPointerNotified(IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>> obj)
        {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported)
            {
                return;
            }

            if (_trajectoryPointerEventToken == null)
            {
                return;
            }

            // Pointer data goes into the back buffer; the queued Send flips it to the front and
            // sends it with the page.
            if (_isScreenSharing.Value)
            {
                _trajectoryPointerDoubleBuffer.PushBack(obj);
                _messageAgent.ClearPush(OperationReportTaskCommand.Send);
                _messageAgent.Push(OperationReportTaskCommand.Delay);
            }
        }

        private void OnUnhandledException(Exception ex)
        {
            _realtimeCommunicationErrorEvent.Publish(ex);
        }

        private async Task OnSendRequested(Guid session, OperationReportTaskCommand command, CancellationToken cancellationToken)
        {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported)
            {
                return;
            }

            // Only Send is acted on here; the sharing flag is read when the command runs, so a
            // Send queued by StopSharing ends the session.
            switch (command)
            {
                case OperationReportTaskCommand.Send:
                    if (_isScreenSharing.Value)
                    {
                        await SendShareMessageAsync(cancellationToken);
                    }
                    else
                    {
                        await SendEndMessageAsync(cancellationToken);
                    }

                    break;
            }
        }

        private async Task SendShareMessageAsync(CancellationToken cancellationToken)
        {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported)
            {
                return;
            }

            // Read once into locals so the whole message uses one card and position even if
            // ReportCurrentPage changes the fields during the await.
            var card = _currentItem;
            var position = _currentPosition;
            var screenSize = card.ScreenSize;
            // A card with no usable size, e.g. width 0 before layout, is skipped without flipping,
            // so pending pointer data stays for the next send.
            if (Math2D.IsNaNOrInfinityOrZero(screenSize.Width) || Math2D.IsNaNOrInfinityOrZero(screenSize.Height))
            {
                return;
            }

            // Flip moves the points gathered since the last send to the front; the finally block
            // clears them whether or not the send succeeds.
            _trajectoryPointerDoubleBuffer.Flip();
            try
            {
                _syncState.SetUserState(card.PlaySession, card.IsPlaying, card.CanPlaying);

                var trajectoryPointerBuffer = _trajectoryPointerDoubleBuffer.GetFront();
                var message = _commandFactory.CreateFullscreenCommand(
                    _courseSession.SignedInUser,
                    _temporaryDocumentId,
                    _courseSession.SignedInUser.PersonalUser.Id,
                    false,
                    position,
                    card,
                    _syncState,
                    trajectoryPointerBuffer,
                    false,
                    null);
                // _lastMessage changes only after ShareScreenAsync returns, so a failed send is
                // tried again by the next identical request.
                if (!string.Equals(_lastMessage, message))
                {
                    await _courseSession.ShareScreenAsync(message, cancellationToken);
                    _lastMessage = message;
                }
            }
            finally
            {
                _trajectoryPointerDoubleBuffer.ClearFront();
            }
        }

        private async Task SendEndMessageAsync(CancellationToken cancellationToken)
        {
            if (!_courseSession.SignedInUser.GetCapabilities().IsScreenSharingSupported)
            {
                return;
            }

            await _courseSession.EndScreenSharingAsync(cancellationToken);
            _lastMessage = string.Empty;
        }

        public async Task DisposeAsync()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            // アウトリーチがあるので、このタイミングですべて送信しておく。
            try
            {
                // StopSharing only queues the end message; FlushAsync then waits for the agent so
                // it is sent before disposal finishes.
                if (_isScreenSharing.Value)
                {
                    StopSharing();
                }

                await FlushAsync();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Failures are only logged so disposal always completes and resets the current
                // page state.
                Log.Warn(ex);
            }

            _currentPosition = -1;
            _currentItem = null;
        }
    }
}
