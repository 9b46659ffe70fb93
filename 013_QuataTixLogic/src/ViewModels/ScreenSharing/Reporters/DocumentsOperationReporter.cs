/*
 * Reports the local screen-sharing view of documents to the course session. Callers report
 * entering and leaving comparison and fullscreen views, the shown page, the comparison layout and
 * anonymity; a stack of view types, whose top is combined with the shared on/off flag, decides
 * what is sent. Each change that should reach the server queues a Send followed by a Delay on a
 * single-task agent. The agent's handler builds a fullscreen or comparison command string, or ends
 * sharing when no type applies, and skips a message identical to the last one. Trajectory pointer
 * events are subscribed only while a type is active; their points collect in a double buffer that
 * each send flips and then clears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.ScreenSharing.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// 操作レポーター
    /// </summary>
    public sealed class DocumentsOperationReporter : IDocumentsOperationReporter
    {
        /// <summary>
        /// 解放済みかどうか
        /// </summary>
        bool _isDisposed;

        /// <summary>
        /// 授業セッション
        /// </summary>
        readonly ICourseSession _courseSession;

        /// <summary>
        /// 共有するかどうか
        /// </summary>
        readonly BooleanViewModel _isScreenSharing;

        /// <summary>
        /// メッセージ送信用エージェント
        /// </summary>
        readonly SingleTaskAgent<OperationReportTaskCommand> _messageAgent;

        /// <summary>
        /// 共有タイプスタック
        /// </summary>
        readonly Stack<ScreenSharingType> _screenSharingTypeStack;

        /// <summary>
        /// 比較共有ステートマネージャー
        /// </summary>
        readonly ComparisonSharingStateManager _comparisonSharingStateManager;

        /// <summary>
        /// 同期ステート
        /// </summary>
        readonly ScreenSharingSyncState _syncState;

        /// <summary>
        /// フルスクリーンドキュメントIDを返します。
        /// </summary>
        long _fullscreenDocumentId;

        /// <summary>
        /// 作成者に委譲中かどうかを示す値、又は、設定します。
        /// </summary>
        bool _isDelegatedOwnershipToAuthor;

        /// <summary>
        /// 委譲中の画面共有が有効かどうかを示す値、又は、設定します。
        /// </summary>
        bool _isScreenSharingOnDelegating;

        /// <summary>
        /// 前回の値、又は、設定します。
        /// </summary>
        bool _lastIsDelegatedOwnershipToAuthor;

        /// <summary>
        /// 前回のメッセージを返します。
        /// </summary>
        string _lastMessage;

        /// <summary>
        /// 座標イベント
        /// </summary>
        readonly TrajectoryPointerEvent _trajectoryPointerEvent;

        /// <summary>
        /// 座標イベント購読トークン
        /// </summary>
        SubscriptionToken _trajectoryPointerEventToken;

        /// <summary>
        /// 座標バッファペア
        /// </summary>
        readonly TrajectoryPointerDoubleBuffer _trajectoryPointerDoubleBuffer;

        /// <summary>
        /// コマンドファクトリー
        /// </summary>
        readonly ScreenSharingCommandFactory _commandFactory;

        /// <summary>
        /// リアルタイム通信エラーイベント
        /// </summary>
        readonly RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;

        /// <summary>
        /// 名前付き参加者を示す値、又は、設定します。
        /// </summary>
        bool _anonymous;

        /// <summary>
        /// コンストラクタのデフォルト実装
        /// </summary>
        /// <param name="eventAggregator">イベントアグリゲータ</param>
        /// <param name="courseSession">授業セッション</param>
        /// <param name="isScreenSharing">共有するかどうか</param>
        /// <param name="syncState">同期ステート</param>
        public DocumentsOperationReporter(IEventAggregator eventAggregator, ICourseSession courseSession, BooleanViewModel isScreenSharing, ScreenSharingSyncState syncState)
        {
            // The agent is given HandleSendCommandAsync as its handler and OnUnhandledException as
            // its error callback, so every queued command passes through the capability check and
            // the sharing-type switch below.
            this._messageAgent = new SingleTaskAgent<OperationReportTaskCommand>(this.HandleSendCommandAsync, this.OnUnhandledException);
            this._courseSession = courseSession;
            this._isScreenSharing = isScreenSharing;
            this._syncState = syncState;
            this._trajectoryPointerEvent = eventAggregator.GetEvent<TrajectoryPointerEvent>();
            this._realtimeCommunicationErrorEvent = eventAggregator.GetEvent<RealtimeCommunicationErrorEvent>();
            this._screenSharingTypeStack = new Stack<ScreenSharingType>();
            this._comparisonSharingStateManager = new ComparisonSharingStateManager();
            this._trajectoryPointerDoubleBuffer = new TrajectoryPointerDoubleBuffer();
            this._commandFactory = new ScreenSharingCommandFactory();
            // Toggling the shared flag reruns HandleScreenSharing, which subscribes to or
            // unsubscribes from pointer events and queues the next send.
            this._isScreenSharing.PropertyChanged += this._isScreenSharing_PropertyChanged;
            // At construction the type stack is empty, so CurrentSharingType is None and this call
            // subscribes nothing; it takes effect once a view type is pushed and sharing is on.
            this.SyncTrajectoryPointEvent();
        }

        /// <summary>
        /// 処理されない例外が発生した時
        /// </summary>
        /// <param name="ex">例外</param>
        void OnUnhandledException(Exception ex)
        {
            // Errors escaping the agent's handler are not rethrown here but published to
            // subscribers of RealtimeCommunicationErrorEvent.
            this._realtimeCommunicationErrorEvent.Publish(ex);
        }

        /// <summary>
        /// 共有する
        /// </summary>
        /// <param name="session">セッション</param>
        /// <param name="command">コマンド</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        async Task HandleSendCommandAsync(Guid session, OperationReportTaskCommand command, CancellationToken cancellationToken)
        {
            // The capability is read again when each command runs, so a command queued while
            // sharing was supported is dropped if support is gone by then.
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // Only Send does work; a Delay command completes at once in this handler. The sharing
            // type is not fixed when a command is queued: SendAsync reads the current one when it
            // runs.
            switch (command)
            {
                case OperationReportTaskCommand.Delay:
                    break;
                case OperationReportTaskCommand.Send:
                    await this.SendAsync(cancellationToken);
                    break;
            }
        }

        /// <summary>
        /// 終了メッセージを送信する
        /// </summary>
        async Task SendEndMessageAsync(CancellationToken cancellationToken)
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // Clearing the last message after ending means the next share is sent even if its data
            // matches the message sent before the end.
            await this._courseSession.EndScreenSharingAsync(cancellationToken);
            this._lastMessage = string.Empty;
        }

        /// <summary>
        /// 画面共有コマンドを送信する
        /// </summary>
        /// <param name="data">内容</param>
        /// <param name="isDelegatedOwnershipToAuthor">作成者に委譲しているかどうか</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        async Task SendShareMessageAsync(string data, bool isDelegatedOwnershipToAuthor, CancellationToken cancellationToken)
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // A message is skipped only when both the data, compared ordinally, and the delegation
            // flag equal the last ones sent. Example: the same fullscreen data sent first with the
            // flag true and then false differs in the flag, so the second one goes out.
            if (!(string.Equals(this._lastMessage, data, StringComparison.Ordinal)
                && this._lastIsDelegatedOwnershipToAuthor == isDelegatedOwnershipToAuthor))
            {
                // Only the change from delegated (true) to not delegated (false) takes the
                // EnsureNew path; false to false, false to true and true to true all use
                // ShareScreenAsync.
                if (this._lastIsDelegatedOwnershipToAuthor && !isDelegatedOwnershipToAuthor)
                {
                    await this._courseSession.EnsureNewScreenSharingAsync(data, cancellationToken);    //public -> private への遷移時は前回送付してない可能性があるので、@EnsureNewを利用する
                }
                else
                {
                    await this._courseSession.ShareScreenAsync(data, cancellationToken);
                }
                // The last values are recorded only after the awaited call returns, so a call that
                // throws or is cancelled leaves them unchanged and the same message is tried again
                // on the next send.
                this._lastMessage = data;
                this._lastIsDelegatedOwnershipToAuthor = isDelegatedOwnershipToAuthor;
            }
        }

        /// <summary>
        /// 送信する
        /// </summary>
        async Task SendAsync(CancellationToken cancellationToken)
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // The type is read once, so the branch below acts on one value even if the stack or
            // the flag changes during the awaits.
            ScreenSharingType currentSharingType = this.CurrentSharingType;
            // Flipping makes the points gathered since the last send the front buffer that the
            // command builders read, while new pointer events are pushed into the other side.
            this._trajectoryPointerDoubleBuffer.Flip();

            try
            {
                switch (currentSharingType)
                {
                    case ScreenSharingType.Fullscreen:
                        FullscreenSharingState fullscreenSharingState;
                        // An id of 0 means no fullscreen page is set; ReportEndPreview and both
                        // comparison reports reset it to 0.
                        if (this._fullscreenDocumentId != 0 &&
                            this._comparisonSharingStateManager.TryGetFullscreenSharingState(this._fullscreenDocumentId, out fullscreenSharingState))
                        {
                            CardViewModel displayCard = fullscreenSharingState.DisplayCard;
                            // A card whose width or height is NaN, infinite or within 1e-10 of
                            // zero has no usable size, so nothing is sent this turn and the
                            // flipped points are discarded by the finally block.
                            if (!Math2D.IsNaNOrInfinityOrZero(displayCard.ScreenSize.Width, 1e-10)
                                && !Math2D.IsNaNOrInfinityOrZero(displayCard.ScreenSize.Height, 1e-10))
                            {
                                TrajectoryPointerBuffer trajectoryPointerBuffer = this._trajectoryPointerDoubleBuffer.GetFront();
                                IEnumerable<long> documentPageTagIds = null;

                                ComparisonSharingState comparisonSharingState;
                                // When fullscreen sits over a comparison view, the ids of the
                                // comparison's non-null tags are passed along; otherwise
                                // documentPageTagIds stays null. The query is lazy and runs only
                                // if the factory enumerates it.
                                if (this._comparisonSharingStateManager.TryGetComparisonSharingState(out comparisonSharingState))
                                {
                                    documentPageTagIds = comparisonSharingState.Tags
                                            .Where(entry => entry != null)
                                            .Select(entry => entry.DocumentPageTag.Id);
                                }

                                // The sync state is updated from the card's play session and play
                                // flags before the command is built, because that same object is
                                // handed to the factory.
                                this._syncState.SetUserState(displayCard.PlaySession, displayCard.IsPlaying, displayCard.CanPlaying);
                                ISignedInUser signedInUser = this._courseSession.SignedInUser;
                                string data = this._commandFactory.CreateFullscreenCommand(signedInUser,
                                                                                           fullscreenSharingState.PageTag.Id,
                                                                                           fullscreenSharingState.PageTag.Author,
                                                                                           this._anonymous,
                                                                                           fullscreenSharingState.PageTag.Page,
                                                                                           displayCard,
                                                                                           this._syncState,
                                                                                           trajectoryPointerBuffer,
                                                                                           this._isDelegatedOwnershipToAuthor,
                                                                                           documentPageTagIds);
                                // Passing the current delegation flag lets SendShareMessageAsync
                                // detect the moment delegation ends.
                                await this.SendShareMessageAsync(data, this._isDelegatedOwnershipToAuthor, cancellationToken);
                            }
                        }
                        break;

                    case ScreenSharingType.Comparison:
                        ComparisonSharingState comparisonSharingStateTemp;
                        if (!this._comparisonSharingStateManager.TryGetComparisonSharingState(out comparisonSharingStateTemp))
                        {
                            // Without comparison state nothing is sent, and the finally block
                            // still clears the flipped points.
                            break;
                        }

                        TrajectoryPointerBuffer trajectoryPainterBufferBothCardFront = this._trajectoryPointerDoubleBuffer.GetFront();
                        ISignedInUser signedInUserBoth = this._courseSession.SignedInUser;
                        string dataBoth = this._commandFactory.CreateComparisonCommand(signedInUserBoth,
                                                                                       this._anonymous,
                                                                                       comparisonSharingStateTemp.GridLayout,
                                                                                       comparisonSharingStateTemp.Tags,
                                                                                       trajectoryPainterBufferBothCardFront);
                        // Comparison messages always carry false for delegation;
                        // DelegateOwnershipToAuthor acts only when fullscreen is on top, and
                        // ReportBeginComparison clears the flag.
                        await this.SendShareMessageAsync(dataBoth, false, cancellationToken);
                        break;

                    case ScreenSharingType.None:
                        // None is reached when sharing is switched off or the stack has emptied;
                        // HandleScreenSharing queues this Send right after cancelling the agent.
                        await this.SendEndMessageAsync(cancellationToken);
                        break;
                }
            }
            finally
            {
                // Runs on every path, including cancellation and errors, so points from one send
                // are not sent again by the next.
                this._trajectoryPointerDoubleBuffer.ClearFront();
            }
        }

        /// <summary>
        /// プロパティの変更を通知した時
        /// </summary>
        void _isScreenSharing_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.HandleScreenSharing();
        }

        /// <summary>
        /// 共通イベントを購読・解除を同期
        /// </summary>
        void SyncTrajectoryPointEvent()
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // Subscription follows the current type: subscribed while a type is active and sharing
            // is on, unsubscribed otherwise. The null token doubles as the unsubscribed marker,
            // which keeps repeated calls from subscribing twice.
            if (this.CurrentSharingType != ScreenSharingType.None)
            {
                if (this._trajectoryPointerEventToken == null)
                {
                    // The buffer is reset before subscribing so points left over from an earlier
                    // sharing period are not sent.
                    this._trajectoryPointerDoubleBuffer.Reset();
                    // PublisherThread makes the handler run on the publishing thread, so points
                    // enter the buffer during the publish call itself.
                    this._trajectoryPointerEventToken = this._trajectoryPointerEvent.Subscribe(this.OnTrajectoryPointerNotified, ThreadOption.PublisherThread);
                }
            }
            else
            {
                if (this._trajectoryPointerEventToken != null)
                {
                    this._trajectoryPointerEvent.Unsubscribe(this._trajectoryPointerEventToken);
                    this._trajectoryPointerEventToken = null;
                    // Resetting after unsubscribing drops any points gathered but not yet sent.
                    this._trajectoryPointerDoubleBuffer.Reset();
                }
            }
        }

        /// <summary>
        /// 座標を通知した時
        /// </summary>
        void OnTrajectoryPointerNotified(IReadOnlyDictionary<uint, IEnumerable<TrajectoryPoint>> obj)
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // Events that arrive after unsubscription are ignored.
            if (this._trajectoryPointerEventToken == null)
            {
                return;
            }

            //権限を作者に委譲しているときは座標送信しない.
            if (this._isDelegatedOwnershipToAuthor)
            {
                return;
            }

            if (this.CurrentSharingType != ScreenSharingType.None)
            {
                // The points go to the back buffer, and the same Send-then-Delay pair as in
                // HandleScreenSharing is queued, so they leave inside the next full command rather
                // than as a separate message.
                this._trajectoryPointerDoubleBuffer.PushBack(obj);
                this._messageAgent.ClearPush(OperationReportTaskCommand.Send);
                this._messageAgent.Push(OperationReportTaskCommand.Delay);
            }
        }

        /// <summary>
        /// 現在の画面共有タイプを返します。
        /// </summary>
        ScreenSharingType CurrentSharingType
        {
            get
            {
                // With sharing off the type is None whatever the stack holds, which is what lets
                // toggling the flag alone start or end sharing.
                if (!this._isScreenSharing.Value)
                {
                    return ScreenSharingType.None;
                }

                if (this._screenSharingTypeStack.Count <= 0)
                {
                    return ScreenSharingType.None;
                }

                // A fullscreen view pushed over a comparison view makes Fullscreen current;
                // popping it makes Comparison current again.
                return this._screenSharingTypeStack.Peek();  //現状のタイプを返す
            }
        }

        /// <summary>
        /// 画面共有処理を行う
        /// </summary>
        void HandleScreenSharing()
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // The subscription is synchronised first so the pointer handler is active or inactive
            // to match the type that the queued send will find.
            this.SyncTrajectoryPointEvent();

            switch (this.CurrentSharingType)
            {
                case ScreenSharingType.Fullscreen:
                case ScreenSharingType.Comparison:
                    // For an active type a Send is queued followed by a Delay; the Delay does no
                    // work in HandleSendCommandAsync.
                    this._messageAgent.ClearPush(OperationReportTaskCommand.Send);
                    this._messageAgent.Push(OperationReportTaskCommand.Delay);
                    break;
                case ScreenSharingType.None:
                    // The agent is cancelled before a single Send is queued; if the type is still
                    // None when it runs, SendAsync ends sharing.
                    this._messageAgent.Cancel();
                    this._messageAgent.Push(OperationReportTaskCommand.Send);
                    break;
            }
        }

        /// <summary>
        /// タスクを完了まで待機する。
        /// </summary>
        public Task FlushAsync()
        {
            // No capability check is made here; completion depends only on the agent.
            return this._messageAgent.FlushAsync();
        }

        /// <summary>
        /// 作成者に操作委譲
        /// </summary>
        public void DelegateOwnershipToAuthor()
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            //共有が有効化されているかを取得
            if (this._screenSharingTypeStack.Count <= 0)
            {
                return;
            }

            if (this._screenSharingTypeStack.Peek() != ScreenSharingType.Fullscreen)
            {
                return;
            }

            this._isDelegatedOwnershipToAuthor = true;
            // The prior shared state is saved so TakeBackOwnership can restore it.
            this._isScreenSharingOnDelegating = this._isScreenSharing.Value;
            if (!this._isScreenSharing.Value)
            {
                // Switching sharing on relies on the PropertyChanged handler to call
                // HandleScreenSharing; when sharing is already on the value does not change, so
                // the call is made directly.
                this._isScreenSharing.Value = true;
            }
            else
            {
                this.HandleScreenSharing();
            }
        }

        /// <summary>
        /// 操作権を返却する。
        /// </summary>
        public void TakeBackOwnership()
        {
            // The flag is cleared before the capability check, so ownership is taken back even
            // when screen sharing is unsupported.
            this._isDelegatedOwnershipToAuthor = false;

            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            if (this.CurrentSharingType != ScreenSharingType.Fullscreen)
            {
                return;
            }

            if (!this._isScreenSharing.Value)
            {
                return;
            }

            // Example: sharing was off, delegation turned it on, so taking back turns it off
            // again, which ends sharing through the PropertyChanged handler. If it was on before,
            // a fresh send goes out with the flag now false, and SendShareMessageAsync uses
            // EnsureNewScreenSharingAsync.
            if (!this._isScreenSharingOnDelegating)
            {
                this._isScreenSharing.Value = false;
            }
            else
            {
                this.HandleScreenSharing();
            }
        }

        /// <summary>
        /// 比較画面の開始を報告する
        /// </summary>
        public void ReportBeginComparison()
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // Reporting the start of comparison twice in a row pushes only one entry.
            if (this._screenSharingTypeStack.Count > 0 && this._screenSharingTypeStack.Peek() == ScreenSharingType.Comparison)
            {
                return;
            }

            // A comparison view has no fullscreen page and no delegation, so both are reset before
            // the push.
            this._fullscreenDocumentId = 0;
            this._isDelegatedOwnershipToAuthor = false;
            this._screenSharingTypeStack.Push(ScreenSharingType.Comparison);

            // With sharing off only the stack changes; the new view is sent once sharing is
            // switched on.
            if (this._isScreenSharing.Value)
            {
                this.HandleScreenSharing();
            }
        }

        /// <summary>
        /// 比較画面の終了を報告する
        /// </summary>
        public void ReportEndComparison()
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // An end report is ignored unless comparison is the top view, so an end that arrives
            // while fullscreen is over it does nothing.
            if (this._screenSharingTypeStack.Count <= 0 || this._screenSharingTypeStack.Peek() != ScreenSharingType.Comparison)
            {
                return;
            }

            // The comparison state is cleared on leaving, so a later comparison starts without old
            // layout or tags.
            this._screenSharingTypeStack.Pop();
            this._comparisonSharingStateManager.Clear();
            this._fullscreenDocumentId = 0;
            this._isDelegatedOwnershipToAuthor = false;

            if (this._isScreenSharing.Value)
            {
                this.HandleScreenSharing();
            }
        }

        /// <summary>
        /// フルスクリーンの開始を報告する
        /// </summary>
        public void ReportBeginPreview(IDocumentPageTag documentPageTag)
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // The id is stored before the stack check, so moving to another page while already
            // fullscreen changes the document that later sends use; no send is queued by this call
            // in that case.
            this._fullscreenDocumentId = documentPageTag.Id;

            //比較画面の上にフルスクリーン表示する可能性がある
            if (this._screenSharingTypeStack.Count > 0 && this._screenSharingTypeStack.Peek() == ScreenSharingType.Fullscreen)
            {
                return;
            }

            // Pushing over a comparison view keeps it underneath, to be restored by
            // ReportEndPreview.
            this._screenSharingTypeStack.Push(ScreenSharingType.Fullscreen);
            if (this._isScreenSharing.Value)
            {
                this.HandleScreenSharing();
            }
        }

        /// <summary>
        /// フルスクリーンの終了を報告する
        /// </summary>
        public void ReportEndPreview()
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // The id and delegation are reset even when fullscreen is not on top, so no stale
            // fullscreen state survives an unmatched end report.
            this._fullscreenDocumentId = 0;
            this._isDelegatedOwnershipToAuthor = false;

            if (this._screenSharingTypeStack.Count <= 0 || this._screenSharingTypeStack.Peek() != ScreenSharingType.Fullscreen)
            {
                return;
            }

            this._screenSharingTypeStack.Pop();

            //比較画面出ない時はクリア	
            if (this._screenSharingTypeStack.Count <= 0)
            {
                // If a comparison view remains underneath, its state is kept, so sending resumes
                // with the same layout and tags.
                this._comparisonSharingStateManager.Clear();
            }

            if (this._isScreenSharing.Value)
            {
                // After the pop the current type is Comparison or None, so this either sends the
                // comparison view or ends sharing.
                this.HandleScreenSharing();
            }
        }

        /// <summary>
        /// 比較画面の状態を送出
        /// </summary>
        /// <param name="layout">比較グリット</param>
        /// <param name="tags">ドキュメントタグ</param>
        public void ReportComparisonState(GridLayout layout, List<DocumentTagWithOrder> tags)
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // State is stored before the delegation and shared checks so the latest layout is
            // ready for whichever send happens next.
            this._comparisonSharingStateManager.UpdateComparisonState(layout, tags);

            //権限を作者に委譲しているときは比較画面更新しない.
            if (this._isDelegatedOwnershipToAuthor)
            {
                return;
            }

            //共有が無効
            if (!this._isScreenSharing.Value)
            {
                return;
            }

            this.HandleScreenSharing();
        }

        /// <summary>
        /// 現在表示しているページを送出
        /// </summary>
        /// <param name="documentPageTag">ドキュメントタグ</param>
        /// <param name="cardViewModel">カード</param>
        public void ReportCurrentPage(IDocumentPageTag documentPageTag, CardViewModel cardViewModel)
        {
            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            // The last argument tells the manager whether this page belongs to the fullscreen
            // document; documentPageTag must not be null, since its Id is read here.
            this._comparisonSharingStateManager.UpdateCurrentPage(documentPageTag, cardViewModel, this._fullscreenDocumentId == documentPageTag.Id);

            //権限を作者に委譲しているときは送信しない
            if (this._isDelegatedOwnershipToAuthor)
            {
                return;
            }

            //共有が無効
            if (!this._isScreenSharing.Value)
            {
                return;
            }

            this.HandleScreenSharing();
        }

        /// <summary>
        /// 名前付き参加者かどうかを設定する。
        /// </summary>
        /// <param name="anonymous">名前付き参加者かどうか</param>
        public void SetAnonymous(bool anonymous)
        {
            // Stored before the capability check so later commands use the value even when this
            // call sends nothing.
            this._anonymous = anonymous;

            ServerCapabilities serverCapabilities = this._courseSession.SignedInUser.GetCapabilities();
            if (!serverCapabilities.IsScreenSharingSupported)
            {
                return;
            }

            //権限を作者に委譲しているときは送信しない
            if (this._isDelegatedOwnershipToAuthor)
            {
                return;
            }

            //共有が無効
            if (!this._isScreenSharing.Value)
            {
                return;
            }

            this.HandleScreenSharing();
        }

        /// <summary>
        /// 解放する
        /// </summary>
        public async Task DisposeAsync()
        {
            // Repeated calls return at once, so the end message is sent at most once.
            if (this._isDisposed) return;
            this._isDisposed = true;

            // Detaching first stops shared-flag changes from queuing new sends during disposal.
            this._isScreenSharing.PropertyChanged -= this._isScreenSharing_PropertyChanged;
            if (this._trajectoryPointerEventToken != null)
            {
                // Same teardown as in SyncTrajectoryPointEvent, done here regardless of the
                // current type.
                this._trajectoryPointerEvent.Unsubscribe(this._trajectoryPointerEventToken);
                this._trajectoryPointerEventToken = null;
                this._trajectoryPointerDoubleBuffer.Reset();
            }


            // Cancelling the agent stops queued work, and the end message is then sent directly
            // instead of through the agent.
            this._messageAgent.Cancel();

            try
            {
                // No token is passed, so the end message cannot be cancelled through this call.
                await this.SendEndMessageAsync(CancellationToken.None);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Other errors are logged as warnings and not rethrown, so DisposeAsync completes
                // even if ending the session fails.
                Log.Warn(ex);
            }
        }
    }
}
