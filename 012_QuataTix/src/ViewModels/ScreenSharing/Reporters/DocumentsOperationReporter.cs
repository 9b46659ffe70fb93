/*
 * Reports the user's document viewing state, either a fullscreen page preview or a comparison
 * grid, plus pointer trajectories, to a course session as screen-sharing messages. The public
 * report, delegate and take-back methods update a stack of sharing modes, the previewed document
 * id and the delegation flags, then call HandleScreenSharing, which queues send work on a
 * TaskQueue. When that work runs, SendAsync builds a command from the mode on top of the stack and
 * the stored state, and sends it only if it differs from the last message. Changes to the shared
 * isScreenSharing flag also go through HandleScreenSharing, and the pointer event subscription is
 * held only while a mode is active. Most methods return at once when the signed-in user's
 * capabilities lack screen sharing support, and disposal unhooks events, cancels queued work and
 * sends an end message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Text;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Events.ScreenSharing;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing.Trajectory;
using Prism.Events;
using Windows.Foundation;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// One instance serves the document, comparison and fullscreen reporter roles over the same
    /// stack and state manager, so a call made through any of these interfaces changes what the
    /// others send.
    /// </summary>
    public sealed class DocumentsOperationReporter :
        IDocumentsOperationReporter,
        IComparisonOperationReporter,
        IFullscreenDocumentOperationReporter,
        DravoNia.Foundation.IAsyncDisposable
    {
        bool _isDisposed;
        /// <summary>
        /// Id of the page tag being previewed; 0 means none, and SendAsync then sends nothing in
        /// fullscreen mode.
        /// </summary>
        long _fullscreenDocumentId;
        readonly ICourseSession _courseSession;
        readonly BooleanViewModel _isScreenSharing;
        /// <summary>
        /// Holds the queued send work; failures in queued work are passed to HandleTaskException.
        /// </summary>
        readonly TaskQueue _messageAgent;
        readonly ScreenSharingCommandFactory _commandFactory;

        /// <summary>
        /// Sharing modes in nesting order. For example, begin comparison gives [Comparison], begin
        /// preview gives [Comparison, Fullscreen], and end preview pops back to [Comparison] with
        /// the comparison state kept.
        /// </summary>
        readonly Stack<ScreenSharingType> _screenSharingTypeStack;
        readonly ComparisonSharingStateManager _comparisonSharingStateManager;

        readonly ScreenSharingSyncState _syncState;

        /// <summary>
        /// While true, pointer notifications are dropped and the state-report methods store state
        /// without queuing a send; the flag is also passed into fullscreen commands.
        /// </summary>
        bool _isDelegatedOwnershipToAuthor;
        /// <summary>
        /// Value of isScreenSharing at the moment of delegation, so TakeBackOwnership can put the
        /// flag back the way it was.
        /// </summary>
        bool _isScreenSharingOnDelegating;

        readonly RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;

        /// <summary>
        /// Together with _lastMessage, this is the last sent state, used to skip sends that would
        /// repeat it.
        /// </summary>
        bool _lastIsDelegatedOwnershipToAuthor;
        string _lastMessage;

        readonly TrajectoryPointerEvent _trajectoryPointerEvent;
        Prism.Events.SubscriptionToken _trajectoryPointerEventToken;
        readonly TrajectoryPointerDoubleBuffer _trajectoryPointerDoubleBuffer;

        /// <summary>
        /// Passed into both command builders; SetAnonymous stores it even when sharing is
        /// unsupported.
        /// </summary>
        bool _anonymous;

        /// <summary>
        /// The stack is empty here, so CurrentSharingType is None and the closing
        /// SyncTrajectoryPointEvent call adds no subscription; it only subscribes once a mode is
        /// pushed while sharing.
        /// </summary>
        public DocumentsOperationReporter(IEventAggregator eventAggregator, ICourseSession courseSession, BooleanViewModel isScreenSharing, ScreenSharingSyncState syncState)
        {
            this._messageAgent = new TaskQueue();
            this._courseSession = courseSession;
            this._isScreenSharing = isScreenSharing;
            this._syncState = syncState;
            this._trajectoryPointerEvent = eventAggregator.GetEvent<TrajectoryPointerEvent>();
            this._realtimeCommunicationErrorEvent = eventAggregator.GetEvent<RealtimeCommunicationErrorEvent>();

            this._screenSharingTypeStack = new Stack<ScreenSharingType>();
            this._comparisonSharingStateManager = new ComparisonSharingStateManager();

            this._trajectoryPointerDoubleBuffer = new TrajectoryPointerDoubleBuffer();
            this._commandFactory = new ScreenSharingCommandFactory();
            _isScreenSharing.PropertyChanged += _isScreenSharing_PropertyChanged;
            SyncTrajectoryPointEvent();
        }

        /// <summary>
        /// Turns a failure in queued work into a published error event; a null exception means the
        /// work finished and is ignored.
        /// </summary>
        void HandleTaskException(TaskCallbackArgs args)
        {
            if (args.Exception != null)
            {
                _realtimeCommunicationErrorEvent.Publish(args.Exception);
            }
        }

        /// <summary>
        /// Delay does nothing when run, so its only effect is the queue slot it occupies after a
        /// Send; only Send reaches SendAsync.
        /// </summary>
        async Task HandleSendCommandAsync(OperationReportTaskCommand command, CancellationToken cancellationToken)
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported) return;

            switch (command)
            {
                case OperationReportTaskCommand.Delay:
                    break;
                case OperationReportTaskCommand.Send:
                    await this.SendAsync(cancellationToken);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clearing _lastMessage after ending ensures that the next share is sent even if its data
        /// matches the message sent before the end.
        /// </summary>
        async Task SendEndMessageAsync(CancellationToken cancellationToken)
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported) return;

            await this._courseSession.EndScreenSharingAsync(cancellationToken);
            _lastMessage = string.Empty;
        }

        /// <summary>
        /// Sends only when the data or the delegation flag differs from the last send. Only a
        /// change from delegated to not delegated uses EnsureNewScreenSharingAsync; for example,
        /// the same data with the flag going from true to false takes that branch. The last values
        /// are recorded after the await, so a send that throws leaves them unchanged and the next
        /// attempt is not skipped.
        /// </summary>
        async Task SendShareMessageAsync(string data, bool isDelegatedOwnershipToAuthor, CancellationToken cancellationToken)
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported) return;

            if (!string.Equals(_lastMessage, data, StringComparison.Ordinal) || this._lastIsDelegatedOwnershipToAuthor != isDelegatedOwnershipToAuthor)
            {
                if (this._lastIsDelegatedOwnershipToAuthor && !isDelegatedOwnershipToAuthor)
                {
                    await this._courseSession.EnsureNewScreenSharingAsync(data, cancellationToken);
                }
                else
                {
                    await this._courseSession.ShareScreenAsync(data, cancellationToken);
                }

                _lastMessage = data;
                this._lastIsDelegatedOwnershipToAuthor = isDelegatedOwnershipToAuthor;
            }
        }

        /// <summary>
        /// The mode is read before the flip, so the points taken from the front belong to this
        /// send. ClearFront runs in finally, so it also happens when a case breaks without sending
        /// or when a send throws.
        /// </summary>
        async Task SendAsync(CancellationToken cancellationToken)
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported) return;

            var type = this.CurrentSharingType;
            this._trajectoryPointerDoubleBuffer.Flip();
            try
            {
                switch (type)
                {
                    case ScreenSharingType.Fullscreen:
                        FullscreenSharingState entry;
                        // With no previewed id or no stored fullscreen state for it, nothing is
                        // sent and the current share stays as it is.
                        if (this._fullscreenDocumentId == 0
                            || !this._comparisonSharingStateManager.TryGetFullscreenSharingState(this._fullscreenDocumentId, out entry))
                        {
                            break;
                        }

                        var displayCard = entry.DisplayCard;
                        // A zero, NaN or infinite screen width or height means the card has no
                        // usable size yet, so the send is skipped.
                        if (Math2D.IsNaNOrInfinityOrZero(displayCard.ScreenSize.Width) || Math2D.IsNaNOrInfinityOrZero(displayCard.ScreenSize.Height))
                        {
                            break;
                        }

                        var trajectoryPoints = this._trajectoryPointerDoubleBuffer.GetFront();

                        // Stays null when no comparison is active; otherwise it lists the page ids
                        // of the non-null comparison tags, evaluated lazily by LINQ when the
                        // factory enumerates it.
                        IEnumerable<long> pages = null;
                        ComparisonSharingState state;
                        if (this._comparisonSharingStateManager.TryGetComparisonSharingState(out state))
                        {
                            pages = state.Tags.Where(entry_ => entry_ != null).Select(entry_ => entry_.DocumentPageTag.Id);
                        }
                        // The sync state is updated before the command is built because the same
                        // _syncState object is passed into the factory.
                        _syncState.SetUserState(displayCard.PlaySession, displayCard.IsPlaying, displayCard.CanPlaying);

                        var signedInUser = this._courseSession.SignedInUser;
                        var fullscreenCommand = this._commandFactory.CreateFullscreenCommand(
                            signedInUser,
                            entry.PageTag.Id, entry.PageTag.Author, _anonymous, entry.PageTag.Page,
                            displayCard,
                            _syncState,
                            trajectoryPoints,
                            this._isDelegatedOwnershipToAuthor, pages);
                        await this.SendShareMessageAsync(fullscreenCommand, this._isDelegatedOwnershipToAuthor, cancellationToken);
                        break;
                    case ScreenSharingType.Comparison:
                        ComparisonSharingState value;
                        if (!this._comparisonSharingStateManager.TryGetComparisonSharingState(out value))
                        {
                            break;
                        }

                        var syncTrajectoryPoints = this._trajectoryPointerDoubleBuffer.GetFront();
                        var signedInUser2 = this._courseSession.SignedInUser;
                        var comparisonCommand = this._commandFactory.CreateComparisonCommand(
                            signedInUser2, _anonymous,
                            value.GridLayout, value.Tags,
                            syncTrajectoryPoints);
                        // Comparison commands always report the delegation flag as false, so
                        // moving from a delegated fullscreen share into comparison goes through
                        // EnsureNewScreenSharingAsync.
                        await this.SendShareMessageAsync(comparisonCommand, false, cancellationToken);

                        break;
                    case ScreenSharingType.None:
                        // Reached when the flag is off or the stack is empty, so turning sharing
                        // off ends the remote share.
                        await this.SendEndMessageAsync(cancellationToken);
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                this._trajectoryPointerDoubleBuffer.ClearFront();
            }
        }

        void _isScreenSharing_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HandleScreenSharing();
        }

        /// <summary>
        /// The subscription token also serves as the subscribed flag. The buffer is reset on both
        /// transitions so that points gathered under an earlier mode are never sent under a new
        /// one.
        /// </summary>
        void SyncTrajectoryPointEvent()
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            if (this.CurrentSharingType != ScreenSharingType.None)
            {
                if (_trajectoryPointerEventToken == null)
                {
                    this._trajectoryPointerDoubleBuffer.Reset();
                    _trajectoryPointerEventToken = this._trajectoryPointerEvent.Subscribe(OnTrajectoryPointerNotified);
                }
            }
            else
            {
                if (_trajectoryPointerEventToken != null)
                {
                    this._trajectoryPointerEvent.Unsubscribe(_trajectoryPointerEventToken);
                    _trajectoryPointerEventToken = null;
                    this._trajectoryPointerDoubleBuffer.Reset();
                }
            }
        }

        /// <summary>
        /// Called for pointer updates. The token check drops notifications that arrive after
        /// unsubscription, and delegation drops them so the local user's pointer is not sent while
        /// the author owns the view.
        /// </summary>
        void OnTrajectoryPointerNotified(IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>> obj)
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            if (_trajectoryPointerEventToken == null) return;

            if (_isDelegatedOwnershipToAuthor) return;

            if (this.CurrentSharingType != ScreenSharingType.None)
            {
                this._trajectoryPointerDoubleBuffer.PushBack(obj);
                // Queues the same Send-then-Delay pair as HandleScreenSharing, so pointer updates
                // and state changes share one queue order.
                this._messageAgent.ClearPost(ct => HandleSendCommandAsync(OperationReportTaskCommand.Send, ct), HandleTaskException);
                this._messageAgent.Post(ct => HandleSendCommandAsync(OperationReportTaskCommand.Delay, ct), HandleTaskException);
            }
        }

        /// <summary>
        /// The flag takes precedence over the stack. For example, with the stack holding
        /// [Comparison] and the flag false, the result is None, and a later SendAsync sends the end
        /// message.
        /// </summary>
        ScreenSharingType CurrentSharingType
        {
            get
            {
                if (!_isScreenSharing.Value)
                {
                    return ScreenSharingType.None;
                }
                if (this._screenSharingTypeStack.Count > 0)
                {
                    return this._screenSharingTypeStack.Peek();
                }
                return ScreenSharingType.None;
            }
        }

        /// <summary>
        /// Resyncs the pointer subscription first, so it matches the mode that queued work will
        /// see.
        /// </summary>
        void HandleScreenSharing()
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            this.SyncTrajectoryPointEvent();

            Debug.WriteLine("CurrentSharingType: {0}", this.CurrentSharingType);
            switch (this.CurrentSharingType)
            {
                case ScreenSharingType.None:
                    {
                        // Pending work is cancelled before posting, so no queued share can run
                        // after the end request. The posted Send reads the mode again when it
                        // runs, and sends the end message only if it is still None.
                        this._messageAgent.CancelAll();
                        this._messageAgent.Post(ct => HandleSendCommandAsync(OperationReportTaskCommand.Send, ct), HandleTaskException);
                    }
                    break;
                case ScreenSharingType.Fullscreen:
                case ScreenSharingType.Comparison:
                    {
                        this._messageAgent.ClearPost(ct => HandleSendCommandAsync(OperationReportTaskCommand.Send, ct), HandleTaskException);
                        this._messageAgent.Post(ct => HandleSendCommandAsync(OperationReportTaskCommand.Delay, ct), HandleTaskException);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Lets callers wait until queued sends have been processed by the TaskQueue.
        /// </summary>
        public Task FlushAsync()
        {
            return this._messageAgent.FlushAsync();
        }

        /// <summary>
        /// Applies only when fullscreen preview is on top of the stack; otherwise nothing changes.
        /// </summary>
        public void DelegateOwnershipToAuthor()
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            if (this._screenSharingTypeStack.Count <= 0) return;
            if (this._screenSharingTypeStack.Peek() != ScreenSharingType.Fullscreen) return;

            this._isDelegatedOwnershipToAuthor = true;
            this._isScreenSharingOnDelegating = this._isScreenSharing.Value;
            // When sharing was off, the flag is switched on and the method returns without calling
            // HandleScreenSharing. The handler subscribed in the constructor calls it if the flag
            // raises PropertyChanged.
            if (!this._isScreenSharing.Value)
            {
                // NOTE: Watchしていなかった場合は、Watchし直す必要がある
                this._isScreenSharing.Value = true;
                return;
            }
            this.HandleScreenSharing();
        }

        public void TakeBackOwnership()
        {
            // Cleared before the capability check, so the delegation flag is reset even when
            // sharing is unsupported.
            this._isDelegatedOwnershipToAuthor = false;

            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            if (this.CurrentSharingType != ScreenSharingType.Fullscreen) return;
            if (!this._isScreenSharing.Value) return;
            // If sharing was off when ownership was delegated, the flag is switched back off,
            // leaving the handler to send the end message.
            if (!this._isScreenSharingOnDelegating)
            {
                // NOTE: Watchしていなかった場合は、Watchし直す必要がある
                this._isScreenSharing.Value = false;
                return;
            }
            this.HandleScreenSharing();
        }

        /// <summary>
        /// Does not push a second Comparison on top of one already there. A new comparison drops
        /// any previewed id and delegation, because comparison shares never carry them.
        /// </summary>
        public void ReportBeginComparison()
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            if (this._screenSharingTypeStack.Count > 0 && this._screenSharingTypeStack.Peek() == ScreenSharingType.Comparison) return;
            this._fullscreenDocumentId = 0;
            this._isDelegatedOwnershipToAuthor = false;
            this._screenSharingTypeStack.Push(ScreenSharingType.Comparison);
            if (!this._isScreenSharing.Value) return;
            this.HandleScreenSharing();
        }
        /// <summary>
        /// Ignored unless Comparison is on top, so an unmatched end call cannot pop a Fullscreen
        /// entry.
        /// </summary>
        public void ReportEndComparison()
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            if (this._screenSharingTypeStack.Count <= 0 || this._screenSharingTypeStack.Peek() != ScreenSharingType.Comparison) return;

            this._screenSharingTypeStack.Pop();
            this._comparisonSharingStateManager.Clear();
            this._fullscreenDocumentId = 0;
            this._isDelegatedOwnershipToAuthor = false;
            if (!this._isScreenSharing.Value) return;
            this.HandleScreenSharing();
        }

        /// <summary>
        /// The id is updated before the top check, so moving to another page during a preview only
        /// changes the target without pushing again.
        /// </summary>
        public void ReportBeginPreview(IDocumentPageTag documentPageTag)
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            this._fullscreenDocumentId = documentPageTag.Id;
            if (this._screenSharingTypeStack.Count > 0 && this._screenSharingTypeStack.Peek() == ScreenSharingType.Fullscreen) return;
            this._screenSharingTypeStack.Push(ScreenSharingType.Fullscreen);
            if (!this._isScreenSharing.Value) return;
            this.HandleScreenSharing();
        }
        /// <summary>
        /// The id and delegation are reset before the top check, so they are cleared even when
        /// Fullscreen is not on top.
        /// </summary>
        public void ReportEndPreview()
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            this._fullscreenDocumentId = 0;
            this._isDelegatedOwnershipToAuthor = false;
            if (this._screenSharingTypeStack.Count <= 0 || this._screenSharingTypeStack.Peek() != ScreenSharingType.Fullscreen) return;

            this._screenSharingTypeStack.Pop();
            // Comparison state is cleared only when the stack becomes empty, so ending a preview
            // opened from a comparison returns to that comparison with its layout intact.
            if (this._screenSharingTypeStack.Count <= 0) this._comparisonSharingStateManager.Clear();
            if (!this._isScreenSharing.Value) return;
            this.HandleScreenSharing();
        }
        /// <summary>
        /// State is stored even while delegated or not sharing, so a later send uses the latest
        /// layout and tags.
        /// </summary>
        public void ReportComparisonState(GridLayout layout, List<DocumentTagWithOrder> tags)
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            this._comparisonSharingStateManager.UpdateComparisonState(layout, tags);

            if (this._isDelegatedOwnershipToAuthor) return;
            if (!this._isScreenSharing.Value) return;
            this.HandleScreenSharing();
        }
        public void ReportCurrentPage(IDocumentPageTag documentPageTag, CardViewModel cardViewModel)
        {
            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            // The last argument is true only when this page is the one being previewed, linking it
            // to the fullscreen state SendAsync looks up.
            this._comparisonSharingStateManager.UpdateCurrentPage(documentPageTag, cardViewModel, this._fullscreenDocumentId == documentPageTag.Id);

            if (this._isDelegatedOwnershipToAuthor) return;
            if (!this._isScreenSharing.Value) return;
            this.HandleScreenSharing();
        }

        public void SetAnonymous(bool anonymous)
        {
            this._anonymous = anonymous;

            var serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
                return;

            if (this._isDelegatedOwnershipToAuthor) return;
            if (!this._isScreenSharing.Value) return;
            this.HandleScreenSharing();
        }

        /// <summary>
        /// Only the first call has any effect. Cancellation is swallowed and other failures of the
        /// end message are logged rather than thrown, so disposal still finishes when the session
        /// cannot be reached.
        /// </summary>
        public async Task DisposeAsync()
        {
            if (_isDisposed) return;

            _isDisposed = true;
            this._isScreenSharing.PropertyChanged -= _isScreenSharing_PropertyChanged;

            if (_trajectoryPointerEventToken != null)
            {
                this._trajectoryPointerEvent.Unsubscribe(_trajectoryPointerEventToken);
                _trajectoryPointerEventToken = null;
                this._trajectoryPointerDoubleBuffer.Reset();
            }

            // Queued work is cancelled first so that no share can follow the end message; the end
            // message is sent with no cancellation token.
            this._messageAgent.CancelAll();
            try
            {
                await this.SendEndMessageAsync(CancellationToken.None);
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }
    }
}
