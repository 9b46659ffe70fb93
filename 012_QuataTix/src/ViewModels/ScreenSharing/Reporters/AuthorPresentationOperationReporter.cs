/*
 * Sends the author's fullscreen presentation state to a shared screen. The constructor reads fixed
 * session parameters from a parser and subscribes to pen-pointer notifications, and
 * ReportCurrentPage records the current page index and card. Page reports and pointer
 * notifications both only queue a Send task and then a Delay task on a TaskQueue. The message is
 * built when the Send task runs, from whatever page, card and pointer data are current then.
 * Pointer points pass through a double buffer that SendAsync flips, reads and clears, and a
 * message equal to the last one sent is skipped.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Events.ScreenSharing;
using QuataTix.Models.Publishes;
using QuataTix.Services.Remote.ScreenSharing;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing.Trajectory;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using DravoNia.UI.Lite;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    // Authorのプレゼンテーション交信クラス
    public sealed class AuthorPresentationOperationReporter : IDisposable
    {
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly ICourseSession _courseSession;
        private readonly ScreenSharingSyncState _syncState;
        private readonly TaskQueue _messageAgent;
        private int _currentPosition;
        private CardViewModel _currentItem;
        private string _lastMessage;
        private readonly TrajectoryPointerEvent _trajectoryPointerEvent;
        private SubscriptionToken _trajectoryPointerEventToken;
        private readonly TrajectoryPointerDoubleBuffer _trajectoryPointerDoubleBuffer;
        private readonly AuthorPresentationBaseParameter _baseParams;
        private readonly ScreenSharingCommandFactory _commandFactory;

        #region 基本パラメータ

        // 基本パラメータ
        private sealed class AuthorPresentationBaseParameter
        {
            /// <summary>
            /// Reads every parameter once; a command whose type is not "fullscreen" throws
            /// ArgumentException before any property is set. DocumentDependency stays null when the
            /// parser returns no list, and that null is later passed as documentDependencyOverride.
            /// Document and Author come from the nested fullscreen command, not the top-level
            /// parser.
            /// </summary>
            public AuthorPresentationBaseParameter(ScreenSharingCommandParser parser)
            {
                if (parser.ParseType() != "fullscreen")
                    throw new ArgumentException();

                ScreenSharingId = parser.ParseId();
                ClinetId = parser.ParseClientId();
                Publisher = parser.ParsePublisher();
                Presenter = parser.ParsePresenter();
                Anonymous = parser.ParseAnonymous();
                var items = parser.ParseDocumentDependency();
                if (items != null)
                {
                    DocumentDependency = items.ToList();
                }
                var fullscreen = parser.ParseFullscreenCommand();
                Document = fullscreen.ParseDocument();
                Author = fullscreen.ParseAuthor();
            }

            // 共有IDを取得する
            public string ScreenSharingId { get; }

            // クライアントIDを取得する
            public string ClinetId { get; }

            // 発行者ユーザーIDを取得する
            public long Publisher { get; }

            // プレゼンテーターユーザーIDを取得する
            public long Presenter { get; }

            // 教材依存リストを取得する
            public List<long> DocumentDependency { get; }

            // 配布物IDを取得する
            public long Document { get; }

            // 作成者ユーザーIDを取得する
            public long Author { get; }

            // 匿名フラグを取得する
            public bool Anonymous { get; }
        }

        #endregion

        #region コンストラクタ

        // AuthorPresentationOperationReporterクラスの新しいインスタンスを生成する
        public AuthorPresentationOperationReporter(IEventAggregator eventAggregator, IExceptionHandlingService exceptionHandlingService, ICourseSession courseSession, ScreenSharingCommandParser parser, ScreenSharingSyncState syncState)
        {
            // Parsed first so a non-fullscreen command throws before the pointer event
            // subscription below; a throw after Subscribe would leave a handler on the event for
            // an instance the caller never receives.
            _baseParams = new AuthorPresentationBaseParameter(parser);
            _messageAgent = new TaskQueue();
            _exceptionHandlingService = exceptionHandlingService;
            _courseSession = courseSession;
            _syncState = syncState;
            _trajectoryPointerEvent = eventAggregator.GetEvent<TrajectoryPointerEvent>();
            _trajectoryPointerDoubleBuffer = new TrajectoryPointerDoubleBuffer();
            _commandFactory = new ScreenSharingCommandFactory();
            // ThreadOption.PublisherThread runs OnTrajectoryPointerNotified on the thread that
            // publishes the event. The token also serves as the active flag that the handler and
            // Dispose check.
            _trajectoryPointerEventToken = _trajectoryPointerEvent.Subscribe((o) => OnTrajectoryPointerNotified(o), ThreadOption.PublisherThread);
        }

        #endregion

        #region 終了処理

        // 未処理のタスクを待ちます。
        public async Task FlushAsync()
        {
            // Awaits the queue's pending tasks, including Send tasks not yet run, so the last
            // reported page can go out before teardown.
            await _messageAgent.FlushAsync();
        }

        // 共有IDが一致するかを取得する
        public bool IsCurrentScreenSharing(string id)
        {
            return _baseParams.ScreenSharingId == id;
        }

        #endregion

        #region 内部の管理

        // タスク送信中にエラーが発生した場合の処理を行います。
        private void HandleTaskException(TaskCallbackArgs args)
        {
            // Only failed tasks reach the exception service; an exception from a send, such as one
            // from UpdateSharedScreenAsync, is handled here rather than thrown to the code that
            // posted the task.
            if (args.Exception != null)
            {
                _exceptionHandlingService.HandleException(args.Exception);
            }
        }

        // 送信メッセージ送信中のタスクに毎回アクセスするわけには行かないので，
        // タスク消化直前に状態を更新するようにしているので，
        // 以下のような条件で短期的に本プログラムかサーバー側のremote更新により何もかわっていない送信があったとしても気にしない事
        // 
        // Login
        // Sync frame=0
        // Publisher
        // Thumbnail
        // Sync frame>0
        // Page
        // Sync frame>0
        // Page (td=1/1)
        async private Task HandleSendCommandAsync(OperationReportTaskCommand command, CancellationToken cancellationToken)
        {
            // Checked again when the task runs, not only when it was queued, so a task queued
            // while sharing was supported does nothing if support is gone by then.
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported)
            {
                return;
            }
            switch (command)
            {
                // Delay does no work; it only holds a place in the queue after the Send task.
                case OperationReportTaskCommand.Delay:
                    break;
                case OperationReportTaskCommand.Send:
                    await SendAsync(cancellationToken);
                    break;
            }
        }

        #endregion

        #region メッセージ送信部

        // ペンポインタコマンドを送信する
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
            // Points go into the back buffer and are read only after SendAsync flips them to the
            // front, so points arriving while a send runs wait for the next send.
            _trajectoryPointerDoubleBuffer.PushBack(obj);
            // キューにポインタ送信が残っている場合は待ちに置き換える
            _messageAgent.ClearPost(async (ct) =>
            {
                await HandleSendCommandAsync(OperationReportTaskCommand.Send, ct);
            },
            new TaskCallback(HandleTaskException));
            _messageAgent.Post(async (ct) =>
            {
                await HandleSendCommandAsync(OperationReportTaskCommand.Delay, ct);
            },
            new TaskCallback(HandleTaskException));

        }

        // 差分メッセージを送信する
        private async Task SendShareMessageAsync(string data, CancellationToken cancellationToken)
        {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported)
            {
                return;
            }
            // Ordinal comparison with the last sent string; _lastMessage starts null, so the first
            // non-null message is sent. For example, reporting page 3 twice with nothing else
            // changed builds the same string twice, and the second is dropped here.
            if (string.Equals(_lastMessage, data, StringComparison.Ordinal))
            {
                return;
            }
            await _courseSession.UpdateSharedScreenAsync(_baseParams.ScreenSharingId, data, cancellationToken);
            // Set only after the await completes; if UpdateSharedScreenAsync throws, the old value
            // stays and the same data can be sent by a later send.
            _lastMessage = data;
        }

        // メッセージを送信する
        async private Task SendAsync(CancellationToken cancellationToken)
        {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported)
            {
                return;
            }
            // Flipped before the try so the ClearFront in finally always follows this flip,
            // including the early return for a bad size; in that case the flipped points are
            // dropped, not resent.
            _trajectoryPointerDoubleBuffer.Flip();
            try
            {
                {
                    // Page index and card are read when the queued task runs, so several reports
                    // queued in a row all send the latest values.
                    var item = _currentItem;
                    var pageIndex = _currentPosition;
                    var size = item.ScreenSize;
                    // For example, a card with a ScreenSize of 0 x 0, or a NaN width, sends
                    // nothing.
                    if (Math2D.IsNaNOrInfinityOrZero(size.Width) || Math2D.IsNaNOrInfinityOrZero(size.Height))
                    {
                        // 不正なサイズだったら送らない
                        return;
                    }
                    // Writes the card's play session and playing flags into the sync state before
                    // that state is passed to the command factory.
                    _syncState.SetUserState(item.PlaySession, item.IsPlaying, item.CanPlaying);
                    var pointer = _trajectoryPointerDoubleBuffer.GetFront();
                    // Built with isDelegating true, the parsed Presenter as delegated presenter
                    // and expiration 0; the client, publisher, document, author, anonymous flag
                    // and dependency list come from the parsed parameters.
                    var data = _commandFactory.CreateFullscreenCommand(_baseParams.ClinetId, _baseParams.Publisher, _baseParams.Document, _baseParams.Author, _baseParams.Anonymous, pageIndex, item, _syncState, pointer, isDelegating: true, delegatedPresenter: _baseParams.Presenter, documentDependencyOverride: _baseParams.DocumentDependency, expiration: 0);
                    await SendShareMessageAsync(data, cancellationToken);
                }
            }
            finally
            {
                _trajectoryPointerDoubleBuffer.ClearFront();
            }
        }

        // サイズ変更時に位置が変わるなどして古い表示が送信されてしまう不具合があったため表示データ作成直前にサイズを取得するように修正
        // また，画面サイズが変更されていないのにも送信されてしまう不具合があったため，送信内容を覚えておいて不要な物は送信しないように修正

        // プレゼンテーション用のデータが更新内容があれば送信する
        private void HandleScreenSharing()
        {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported)
            {
                return;
            }
            // キューに送信が残っている場合は待ちに置き換える
            _messageAgent.ClearPost(async (ct) =>
            {
                await HandleSendCommandAsync(OperationReportTaskCommand.Send, ct);
            },
            new TaskCallback(HandleTaskException));
            _messageAgent.Post(async (ct) =>
            {
                await HandleSendCommandAsync(OperationReportTaskCommand.Delay, ct);
            },
            new TaskCallback(HandleTaskException));
        }

        // 選択中のページ位置を変更します
        public void ReportCurrentPage(int index, CardViewModel cardViewModel)
        {
            var capabilities = _courseSession.SignedInUser.GetCapabilities();
            if (!capabilities.IsScreenSharingSupported)
            {
                return;
            }
            // Only stores the values; the queued Send task reads these fields later, so the index
            // and card current at that time are what gets sent.
            _currentPosition = index;
            _currentItem = cardViewModel;
            HandleScreenSharing();
        }

        #endregion

        #region リソース開放

        // リソースを開放する
        public void Dispose()
        {
            // The token check makes unsubscribe and buffer reset run once; notifications arriving
            // afterwards see the null token and return.
            if (_trajectoryPointerEventToken != null)
            {
                _trajectoryPointerEvent.Unsubscribe(_trajectoryPointerEventToken);
                _trajectoryPointerEventToken = null;
                _trajectoryPointerDoubleBuffer.Reset();
            }
            // Queued tasks are cancelled through the queue, then the page state is cleared to -1
            // and null.
            _messageAgent.CancelAll();
            _currentPosition = -1;
            _currentItem = null;
        }

        #endregion
    }
}
