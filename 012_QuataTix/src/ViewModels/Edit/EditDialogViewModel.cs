/*
 * Backs the dialog where cards are edited and shown. The constructor stores the injected services,
 * builds the preset sources for the alignment, colour, font-size, background and duration pickers,
 * creates the sub-dialog view models, and binds each command it creates to a handler guarded by a
 * process state. ShowDialogAsync records the note session and card screen rect, schedules OnShown
 * and starts loading the drawn content. Edits drawn on the content go to a dirty handler that
 * calls back into save and note-session update. Network loss and some realtime errors lead to
 * OnScreenSharingOffline, and screen-lock changes switch non-teachers to the pen.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Events.Print;
using QuataTix.Events.ScreenSharing;
using QuataTix.Events.Services;
using QuataTix.Models.Cards;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Services.Print;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.BackgroundTaskMonitor;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.CourseManagement;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using Prism.Events;
using Prism.Windows.AppModel;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.UI.DX;
using DravoNia.UI.Desktop;
using QuataTix.Models.Cards.Gadgets;

namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// カードの編集や表示が行われるダイアログのViewModel。
    /// </summary>
    public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel
    {
        /// <summary>
        /// Webカード追加のためのブラウズを行うダイアログのViewModel。
        /// </summary>
        private readonly WebCardBrowserDialogViewModel _webCardBrowserDialogViewModel;
        /// <summary>
        /// Mapカード追加の為ブラウズを行うダイアログのViewModel。
        /// </summary>
        private readonly MapCardBrowserDialogViewModel _mapCardBrowserDialogViewModel;

        /// <summary>
        /// カードの並びを表す<see cref="CollectionViewSource"/>。
        /// </summary>
        private readonly CollectionViewSource _cardSeries;

		/// <summary>
		/// Webの背景プリセット配列
		/// </summary>
		private readonly CollectionViewSource _backgroundPresetViewSource;

		/// <summary>
		/// Web表示のタイミングの配列
		/// </summary>
		private readonly CollectionViewSource _durationSecondsSource;

		/// <summary>
		/// フォントサイズプリセット
		/// </summary>
		private readonly CollectionViewSource _fontSizePresetViewSource;

		/// <summary>
		/// 文字色プリセットの配列
		/// </summary>
		private readonly CollectionViewSource _foregroundPresetViewSource;

		/// <summary>
		/// 水平方向配置の配列
		/// </summary>
		private readonly CollectionViewSource _horizontalAlignmentViewSource;

		/// <summary>
		/// 垂直方向配置の配列
		/// </summary>
		private readonly CollectionViewSource _verticalAlignmentViewSource;

		/// <summary>
		/// アプリケーションパッケージの情報サービス。
		/// </summary>
		private readonly IAppPackageInformationService _appPackageInformationService;

        /// <summary>
        /// イベント集約機構。
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// リソース読み込みオブジェクト。
        /// </summary>
        private readonly IResourceLoader _resourceLoader;

        /// <summary>
        /// 例外ハンドリングサービス。
        /// </summary>
        private readonly IExceptionHandlingService _exceptionHandlingService;

        /// <summary>
        /// メッセージダイアログサービス。
        /// </summary>
        private readonly IMessageDialogService _messageDialogService;

        /// <summary>
        /// 印刷サービス。
        /// </summary>
        private readonly IPrintService _printService;

        /// <summary>
        /// 安全なコマンドファクトリ。
        /// </summary>
        private readonly ISafeCommandFactory _safeCommandFactory;

        /// <summary>
        /// 「編集状態」プロセス状態オブジェクト。
        /// </summary>
        private readonly ProcessState _processState;

        /// <summary>
        /// プログレス表示状態オブジェクト。
        /// </summary>
        private readonly ProcessState _showProgressState;

        /// <summary>
        /// 画面共有中状態を表す値。
        /// </summary>
        private readonly BooleanViewModel _isScreenSharing;

        /// <summary>
        /// 画面共有ステータス表示ビューViewModel。
        /// </summary>
        private readonly IScreenSharingStatusViewViewModel _screenSharingStatusViewViewModel;

        /// <summary>
        /// レーザーポインタービューViewModel。
        /// </summary>
        private readonly ITrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;

        /// <summary>
        /// 授業ツールパネルViewModel。
        /// </summary>
        private readonly ICourseManagementToolPanelViewModel _courseManagementToolPanelViewModel;

        /// <summary>
        /// カード移動状態オブジェクト。
        /// </summary>
        private readonly ProcessState _moveCurrentState;

        /// <summary>
        /// ユーザーセッションサービス
        /// </summary>
        private readonly IUserSessionService _userSessionService;

        /// <summary>
        /// ネットワーク状態を監督するもの
        /// </summary>
        private readonly INetworkStatusMonitor _networkStatusMonitor;

        /// <summary>
        /// アニメーションが一時延期されているか。
        /// </summary>
        private bool _isAnimationSuspended;

        /// <summary>
        /// 노트 세션 뷰모델
        /// </summary>
        private NoteSessionViewModel _noteSessionViewModel;

        /// <summary>
        /// 選択されているカード。
        /// </summary>
        private CardViewModel _selectedCard;

        /// <summary>
        /// ドキュメントがアンロードされたときの位置。
        /// </summary>
        private int _unloadingPosition = -1;

        /// <summary>
        /// ダイアログ表示セマフォ。
        /// </summary>
        private readonly SemaphoreContext _semaphoreContext;

        /// <summary>
        /// 描画パレットを表示すべきか。
        /// </summary>
        private bool _shouldDrawPaletteShowing;

        /// <summary>
        /// カードクリップ操作を監視するもの。
        /// </summary>
        private ScreenSharing.Reporters.CardClipOperationMonitor _opMonitor;

        /// <summary>
        /// 画面共有開始ダイアログモデル。
        /// </summary>
        private IWaitingDialogViewModel _screenSharingStartingDialog;

        /// <summary>
        /// ネットワーク状態変更イベント。
        /// </summary>
        private readonly NetworkStatusChangedEvent _networkStatusChangedEvent;

        /// <summary>
        /// リアルタイム通信エラーイベント。
        /// </summary>
        private readonly RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;

        /// <summary>
        /// ネットワーク状態変更イベント購読トークン。
        /// </summary>
        private SubscriptionToken _networkStatusChangedEventToken;

        /// <summary>
        /// リアルタイム通信エラーイベント購読トークン。
        /// </summary>
        private SubscriptionToken _realtimeCommunicationErrorEventToken;

        /// <summary>
        /// 表示用カード再生位置。
        /// </summary>
        private string _displayCurrentFramePosition;

        /// <summary>
        /// 制御非表示のためのタイマー。
        /// </summary>
        private DelayProcessTimer _delayProcessTimer;

        /// <summary>
        /// 印刷 シーン操作変更用タイマー
        /// </summary>
        private IDisposable _printScenePeriod;

		/// <summary>
		/// 印刷時の各カードのサイズ情報を表す KnownCardScreenRect
		/// </summary>
		private IKnownCardScreenRect _knownCardScreenRect;

        /// <summary>
        /// 印刷用DXRenderer
        /// </summary>
        private DXImageRendererHost _printingImgeRendererHost;

        /// <summary>
        /// 印刷タスクイベント。
        /// </summary>
        private readonly PrintTaskEvent _printTaskEvent;

        /// <summary>
        /// 印刷タスクイベント購読トークン
        /// </summary>
        private SubscriptionToken _printTaskEventToken;

        /// <summary>
        /// エクスポート プログレスダイアログ
        /// </summary>
        private IWaitingDialogViewModel _exportProgressDialog;

        /// <summary>
        /// 遷移先コンテンツ表示状態。
        /// </summary>
        /// <remarks>遷移利用ビューが利用。</remarks>
        private VisibleState _visibleState = VisibleState.Hidden;

        /// <summary>
        /// 遷移先コンテンツスケールX。
        /// </summary>
        /// <remarks>遷移利用ビューが利用。</remarks>
        private double _transitionScaleX = 1.0;

        /// <summary>
        /// 遷移先コンテンツスケールY。
        /// </summary>
        /// <remarks>遷移利用ビューが利用。</remarks>
        private double _transitionScaleY = 1.0;

        /// <summary>
        /// 遷移先コンテンツピボット。
        /// </summary>
        /// <remarks>遷移利用ビューが利用。</remarks>
        private Point _transitionPivot = new Point(0.5, 0.5);

        /// <summary>
        /// 描画編集ダーティハンドラ。
        /// </summary>
        private readonly DirtyHandler _drawnDitryHandler;

        /// <summary>
        /// ダイアログ表示完了時の処理。
        /// </summary>
        private IDisposable _showing;

        /// <summary>
        /// システムポップアップのみでアクセスするトークン。
        /// </summary>
        private readonly CancellationTokenContext _systemPopupCancellationTokenContext;

        /// <summary>
        /// 素材箱ダイアログのViewModel
        /// </summary>
        private readonly SelectMaterialBoxFolderDialogViewModel _selectMaterialBoxFolderDialogViewModel;

        /// <summary>
        /// バックグラウンドタスクモニターViewModel
        /// </summary>
        private readonly IBackgroundTaskMonitorViewModel _backgroundTaskMonitorViewModel;

        /// <summary>
        /// 素材名問い合わせダイアログ
        /// </summary>
        private readonly QueryTextDialogViewModel _queryMaterialNameDialogViewModel;

        /// <summary>
        /// カメラで撮影するダイアログ
        /// </summary>
        private readonly IDravoNiaCameraDialogViewModel _cameraDialogViewModel;

        /// <summary>
        /// カメラサービス設定を表すリポジトリ
        /// </summary>
        private readonly ICameraServiceSettingsRepository _cameraServiceSettingsRepository;

		/// <summary>
		/// 初期化を行います。
		/// </summary>
		/// <param name="appPackageInformationService">
		/// アプリケーションパッケージ情報サービス。
		/// </param>
		/// <param name="eventAggregator">イベント集約機構。</param>
		/// <param name="resourceLoader">リソース読み込みオブジェクト。</param>
		/// <param name="exceptionHandlingService">例外ハンドリングサービス。</param>
		/// <param name="messageDialogService">メッセージダイアログサービス。</param>
		/// <param name="printService">印刷サービス。</param>
		/// <param name="safeCommandFactory">安全なコマンドファクトリ。</param>
		/// <param name="userSessionService">ユーザーセッションサービス。</param>
		/// <param name="networkStatusMonitor">ネットワーク状態を監督するもの。</param>
		/// <param name="webBrowseInformationService">ウェブブラウズ情報サービス</param>
		/// <param name="drawingSettingsViewModel">描画設定。</param>
		/// <param name="editState">「編集状態」プロセス状態オブジェクト。</param>
		/// <param name="showProgressState">
		/// プログレス表示状態オブジェクト。
		/// </param>
		/// <param name="isScreenSharing">
		/// 画面共有中状態を変更するオブジェクト。
		/// </param>
		/// <param name="screenSharingStatusViewModel">
		/// 画面共有ステータス表示ビューModel。
		/// </param>
		/// <param name="trajectoryPointerViewViewModel">
		/// レーザーポインタービューViewModel。
		/// </param>
		/// <param name="courseManagementToolPanelViewModel">
		/// 授業ツールパネルViewModel。
		/// </param>
		/// <param name="backgroundTaskMonitorViewModel">
		/// バックグラウンドタスクモニターViewModel。
		/// </param>
		/// <param name="windowInformationService">ウィンドウ情報
		/// サービスオブジェクト。</param>
		/// <param name="cardClipViewModelFactory">
		/// カードクリップViewModelファクトリ
		/// </param>
		/// <param name="cameraDialogViewModel">カメラダイアログViewModel</param>
		/// <param name="cameraServiceSettingsRepository">カメラサービス設定リポジトリ</param>
		public EditDialogViewModel(
            IAppPackageInformationService appPackageInformationService,
            IEventAggregator eventAggregator,
            IResourceLoader resourceLoader,
            IExceptionHandlingService exceptionHandlingService,
            IMessageDialogService messageDialogService,
            IPrintService printService,
            ISafeCommandFactory safeCommandFactory,
            IUserSessionService userSessionService,
            INetworkStatusMonitor networkStatusMonitor,
			IWebBrowseInformationService webBrowseInformationService,
			IServerCapabilitiesViewModel serverCapabilities,
            DrawingSettingsViewModel drawingSettingsViewModel,
            ProcessState editState,
            ProcessState showProgressState,
            BooleanViewModel isScreenSharing,
            IScreenSharingStatusViewViewModel screenSharingStatusViewModel,
            ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel,
            ICourseManagementToolPanelViewModel courseManagementToolPanelViewModel,
			IBackgroundTaskMonitorViewModel backgroundTaskMonitorViewModel,
            IWindowInformationService windowInformationService,
			ICardClipViewModelFactory cardClipViewModelFactory,
			IDravoNiaCameraDialogViewModel cameraDialogViewModel,
			ICameraServiceSettingsRepository cameraServiceSettingsRepository)
        {
            // The injected services are stored first so that the preset and sub-dialog setup below
            // can use them, for example the resource loader for font sizes.
            _appPackageInformationService = appPackageInformationService;
            _eventAggregator = eventAggregator;
            _resourceLoader = resourceLoader;
            _exceptionHandlingService = exceptionHandlingService;
            _messageDialogService = messageDialogService;
            _printService = printService;
            _safeCommandFactory = safeCommandFactory;
            _userSessionService = userSessionService;
            _networkStatusMonitor = networkStatusMonitor;
            // ServerCapabilities is kept only through the property; no private field mirrors it.
            ServerCapabilities = serverCapabilities;
            _processState = editState;
            _showProgressState = showProgressState;
            _isScreenSharing = isScreenSharing;
            _screenSharingStatusViewViewModel = screenSharingStatusViewModel;
            _trajectoryPointerViewViewModel = trajectoryPointerViewViewModel;
            _courseManagementToolPanelViewModel = courseManagementToolPanelViewModel;
            // The card-move state is created here rather than injected, so no other component
            // shares it.
            _moveCurrentState = new ProcessState();

            // Joins the edit state and the progress-display state into one state. Most editing
            // commands below are bound to this combined state. Delete, undo and new narration,
            // pick file, camera and remove card are bound to _processState alone instead.
            var compound = new ProgressProcessState(_processState, showProgressState);
            // A separate state for the web and map browse commands. It keeps them apart from the
            // edit and progress states that the other commands use.
            SubDialogState = new ProcessState();

            // IsSourceGrouped tells the view source to treat whatever is assigned to Source as a
            // collection of groups rather than a flat list of cards.
            _cardSeries = new CollectionViewSource
            {
                IsSourceGrouped = true,
            };

            // Created with both arguments set to 1 and stored for the dialog-display flow.
            _semaphoreContext = new SemaphoreContext(1, 1);

            // Kept apart from other cancellation sources so that system popups can be cancelled on
            // their own.
            _systemPopupCancellationTokenContext = new CancellationTokenContext();

            // The events are looked up once and kept in fields. A subscription token and a later
            // unsubscribe must then refer to the same event instance.
            _networkStatusChangedEvent = eventAggregator
                .GetEvent<Events.Services.NetworkStatusChangedEvent>();

            // The realtime error event is resolved from the same aggregator, and
            // OnRealtimeCommunicationError handles its payload.
            _realtimeCommunicationErrorEvent = eventAggregator
                .GetEvent<Events.ScreenSharing.RealtimeCommunicationErrorEvent>();

            // Print task event, paired with the _printTaskEventToken field for its subscription.
            _printTaskEvent = eventAggregator.GetEvent<Events.Print.PrintTaskEvent>();

            // 水平方向配置の配列
            _horizontalAlignmentViewSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetHorizontalAlignmentPreset(),
            };

            // 垂直方向配置の配列
            _verticalAlignmentViewSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetVerticalAlignmentPreset(),
            };

            // 文字色プリセットの配列
            _foregroundPresetViewSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetForegroundPreset(),
            };

            // フォントサイズプリセット
            _fontSizePresetViewSource = new CollectionViewSource
            {
                Source = CardPropertyPresets.GetFontSizePreset(_resourceLoader),
            };

            // Webの背景プリセット 配列
            _backgroundPresetViewSource = new CollectionViewSource()
            {
                Source = CardPropertyPresets.GetBackgroundPreset(),
            };

            // Web表示のタイミングの配列
            _durationSecondsSource = new CollectionViewSource()
            {
                Source = CardPropertyPresets.GetDurationSecondsPreset(),
            };

            // The drawing settings are the injected instance, not a copy, so pen settings are
            // shared with anything else that holds it.
            DrawingSettings = drawingSettingsViewModel;

            // The recorder receives the combined state, which ties recording to the same state as
            // the commands built on compound.
            AudioRecorder = new AudioRecorder(resourceLoader, compound, messageDialogService);

            // The web browser dialog receives the edit state and the progress state as two
            // separate arguments, not the combined one.
            _webCardBrowserDialogViewModel = new WebCardBrowserDialogViewModel(
				safeCommandFactory,
				messageDialogService,
				webBrowseInformationService,
				_processState,
				showProgressState);

            // The map browser dialog receives only the edit state. Unlike the web browser it gets
            // no progress state and no browse-information service.
            _mapCardBrowserDialogViewModel = new MapCardBrowserDialogViewModel(
                               safeCommandFactory,
                               messageDialogService,
                               _processState);

			// The injected monitor is stored here rather than constructed, unlike the sub-dialogs
			// around it.
			_backgroundTaskMonitorViewModel = backgroundTaskMonitorViewModel;

            // The material-box folder dialog receives the network monitor and the clip factory, so
            // it can check connectivity and build clip view models itself.
            _selectMaterialBoxFolderDialogViewModel = new SelectMaterialBoxFolderDialogViewModel(
                resourceLoader,
                safeCommandFactory,
                windowInformationService,
                networkStatusMonitor,
				cardClipViewModelFactory);

            // The material-name query dialog is built with null for both of its last two
            // arguments.
            _queryMaterialNameDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory, null, null);

            // The camera dialog and its settings repository are injected, not created here, so
            // ExternalCameraAsync uses shared instances.
            _cameraDialogViewModel = cameraDialogViewModel;

			_cameraServiceSettingsRepository = cameraServiceSettingsRepository;

            // Going back runs SubmitEditAsync under the combined state, so the edit is submitted
            // before the dialog returns.
            GoBackCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                SubmitEditAsync);

            // Starting a drawing edit, a title edit and ending an edit all use the combined state,
            // so they are keyed to the same state as one another.
            BeginEditDrawnCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                TouchDrawOnContentAsync);

            BeginEditTitleCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                TouchInputTitleAsync);

            EndEditCommand = safeCommandFactory.FromAsyncHandler(compound,
                TouchEndEditSelectedCardAsync);

            // Browse and map use SubDialogState. The browser sub-dialogs are gated apart from the
            // editing commands.
            BrowseCommand = safeCommandFactory.FromAsyncHandler(
                SubDialogState,
                TouchRenderWebOnCardAsync);

            MapCommand = safeCommandFactory.FromAsyncHandler(
                SubDialogState,
                ShowMapCardBrowserAsync);

            // Start, end and submit of audio capture all use the combined state.
            BeginAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                StartAudioRecordingAsync);

            EndAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                EndAudioRecordingAsync);

            SubmitAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                TouchSaveRecordingAsync);

            // Deleting narration uses only _processState, so the progress state plays no part in
            // this command.
            DeleteAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(
                _processState,
                DeleteNarrationAsync);

            // StartAudioCaptureCommand runs TouchNewCardAsync, bound to the edit state alone.
            StartAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(
                _processState,
                TouchNewCardAsync);

            // StopAudioCaptureCommand runs TouchStopAsync under the combined state, unlike the
            // undo command below, which uses _processState.
            StopAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                TouchStopAsync);

            UndoAudioCaptureCommand = safeCommandFactory.FromAsyncHandler(
                _processState,
                TouchUndoRecordingAsync);

            // Pen, eraser and laser-pointer selection are synchronous handlers, so they run to
            // completion without awaiting anything.
            DrawingSelectPenCommand = safeCommandFactory.FromSyncHandler(
                compound,
                SelectPen);

            DrawingSelectEraserCommand = safeCommandFactory.FromSyncHandler(
                compound,
                SelectEraser);

            DrawingSelectLaserPointerCommand = safeCommandFactory.FromSyncHandler(
                compound,
                ToggleLaserPointer);

            // A fresh ProcessState that nothing else shares. A card's end of playback therefore
            // does not depend on the edit or progress state.
            PlayEndedCommand = safeCommandFactory.FromAsyncHandler(
                new ProcessState(),
                PlayEndedAsync);

            // The control toggle also gets its own state, so tapping to show or hide the controls
            // works apart from the editing commands.
            ToggleVisibleControlCommand = safeCommandFactory.FromSyncHandler(
                new ProcessState(),
                ToggleVisibleControl);

            // CopySelectedCardCommand runs BackwardCard and CopyEditingCardCommand runs
            // ForwardCard, both under the combined state.
            CopySelectedCardCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                BackwardCard);

            // CopyCardSeriesCommand runs SubmitSelectedCardAsync.
            CopyCardSeriesCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                SubmitSelectedCardAsync);

            CopyEditingCardCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                ForwardCard);

			// The camera command is bound to the edit state alone.
			CameraCommand = safeCommandFactory.FromAsyncHandler(
				_processState,
				ExternalCameraAsync);

			// The four add-card commands (title, drawn, web, map) share the combined state.
			AddTitleCardCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                AddTitleCard);

            AddDrawnCardCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                AddDrawnCard);

            AddWebCardCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                AddWebPageCard);

            AddMapCardCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                AddMapCard);

            // File import uses only the edit state.
            PickFileCommand = safeCommandFactory.FromAsyncHandler(
                _processState,
                ImportFromFile);

            // RemoveSelectedCardCommand runs NextCardAsync under the edit state.
            RemoveSelectedCardCommand = safeCommandFactory.FromAsyncHandler(
                _processState,
                NextCardAsync);

            // Toggling screen sharing uses the combined state.
            ToggleScreenSharingCommand = safeCommandFactory.FromAsyncHandler(
                compound,
                RootScreenSharingAsync);

            // Print, PDF, movie export and prev/next moves use the ProcessState property, not the
            // _processState field or the combined state.
            PrintCommand = safeCommandFactory.FromAsyncHandler(
                ProcessState,
                ShowPrintUIAsync);

            SaveAsPdfCommand = safeCommandFactory.FromAsyncHandler(
                ProcessState,
                SaveAsPdfAsync);

            SaveAsMovieCommand = safeCommandFactory.FromAsyncHandler(
                ProcessState,
                SaveVideoButton_ExecuteAsync);

            MovePrevCommand = safeCommandFactory.FromSyncHandler(
                ProcessState,
                MovePrev);

            MoveNextCommand = safeCommandFactory.FromSyncHandler(
                ProcessState,
                MoveNext);

            // A typed command whose extra predicate decides whether a pinch-out may run
            // PinchOutAsync at all.
            GoBackForPinchOutCommad = safeCommandFactory.FromAsyncHandler<DXPinchOutCommandArgs>(
                compound,
                PinchOutAsync,
                (DXPinchOutCommandArgs args) =>
                {
                    // Pinch-out is allowed only when not screen sharing and the selected card is
                    // absent or in CardEditMode.Nothing. For example, while sharing it is refused
                    // whatever card is selected, and when not sharing a card in any other edit
                    // mode also refuses it.
                    return IsScreenSharing.Value == false
                        && (SelectedCard == null || SelectedCard.EditMode == CardEditMode.Nothing);
                });

            // The handler is built with a two-second interval and two async callbacks,
            // SaveSelectedCardAsync and UpdateNoteSessionAsync, and it is marked dirty on content
            // drawing.
            _drawnDitryHandler = DirtyHandler.WithAsyncCallback(
                TimeSpan.FromSeconds(2),
                SaveSelectedCardAsync,
                UpdateNoteSessionAsync);
        }

        /// <summary>
        /// DrawnChangedイベントのハンドラ
        /// </summary>
        private void loading_DrawnChanged(object sender, DrawnChangedEventArgs e)
        {
            // Only strokes on the content target count. Changes on any other DXDrawTarget return
            // early and leave the dirty state untouched.
            if (e.Target != DravoNia.UI.DX.DXDrawTarget.Content) return;

            // Marks the drawing dirty so that the handler built in the constructor can run its
            // save and session-update callbacks.
            _drawnDitryHandler.SetDirty();
        }

        /// <summary>
        /// レーザーポインタースイッチモデル。
        /// </summary>
        public ITrajectoryPointerSwitch TrajectoryPointerSwitch
        {
            // Exposes the laser-pointer view model through the narrower switch interface.
            get { return _trajectoryPointerViewViewModel; }
        }

        /// <summary>
        /// 画面共有開始ダイアログモデル。
        /// </summary>
        public IWaitingDialogViewModel ScreenSharingStartingDialog
        {
            // The starting dialog can be replaced only inside this class.
            get { return _screenSharingStartingDialog; }
            // The setter goes through SetProperty so that bindings on the starting dialog can
            // follow a new instance.
            private set { SetProperty(ref _screenSharingStartingDialog, value); }
        }

        /// <summary>
        /// 画面共有を終了する。
        /// </summary>
        private void EndScreenSharing()
        {
            // Playback of the selected card is paused; with no card selected the null-conditional
            // skips it.
            SelectedCard?.Pause();

            // The operation monitor may still be null if sharing never set one, so the call is
            // null-conditional.
            _opMonitor?.StopSharing();

            // The controls are forced visible after sharing ends, even if they were auto-hidden.
            IsVisibleControl.Value = true;
        }

        /// <summary>
        /// Opens the dialog for a note session with an initial card and the screen rects used for
        /// layout and printing.
        /// </summary>
        public Task<DialogResult<EditDialogResult>> ShowDialogAsync(
            NoteSessionViewModel noteSessionViewModel,
            CardViewModel initialCard,
            IKnownCardScreenRect knownCardScreenRect)
        {
            // The setup runs as the action passed to the base ShowDialogAsync, and the returned
            // task is that call's result.
            return ShowDialogAsync(() =>
            {
                // The rect and the session are stored before anything else reads them. InCourse
                // and Session_ScreenLockChanged return early while the session is null.
                _knownCardScreenRect = knownCardScreenRect;
                _noteSessionViewModel = noteSessionViewModel;
                // OnShown is scheduled on the UI thread. The returned IDisposable is kept so that
                // OnShown can dispose it and clear the field.
                _showing = DravoNia.Foundation.UIThreadDispatcher.Schedule(OnShown);
                // Loading the drawn content is started but not awaited. Its task goes to the
                // exception service, so the setup action returns at once and any load failure is
                // reported there.
                _exceptionHandlingService.HandleExceptionAsync(LoadDrawnAsync(initialCard));
            });
        }

        /// <summary>
        /// 画面ロック状態が変更されたときに呼び出します。
        /// </summary>
        private void Session_ScreenLockChanged(object sender, EventArgs e)
        {
            // The event may be raised on another thread, so the work is posted to the UI thread
            // before touching view-model state.
            DravoNia.Foundation.UIThreadDispatcher.Post(() =>
            {
                // Exceptions are caught inside the posted lambda, since nothing awaits the posted
                // work.
                try
                {
                    // A disabled dialog ignores screen-lock changes.
                    if (!IsEnabled)
                    {
                        return;
                    }

                    // With no note session there is no role to check, so nothing changes.
                    if (_noteSessionViewModel == null)
                    {
                        return;
                    }

                    // A teacher keeps the current tool when the lock state changes.
                    if (_noteSessionViewModel.CurrentRole == Role.Teacher)
                    {
                        return;
                    }

                    // Any other role is switched to the pen when the screen lock changes.
                    SelectPen();
                }
                catch (Exception exception)
                {
                    // Failures are passed to the exception service rather than rethrown, so one
                    // failed update does not stop the dispatcher.
                    _exceptionHandlingService.HandleException(exception);
                }
            });
        }

        /// <summary>
        /// ダイアログの表示が完了したときに呼び出します。
        /// </summary>
        private void OnShown()
        {
            // The null check makes a repeat call harmless: after the first call the field is null
            // and nothing is disposed again.
            if (_showing != null)
            {
                _showing.Dispose();
                // Clearing the field stops a later call from disposing the same object twice.
                _showing = null;
            }
        }

        /// <summary>
        /// 制御を隠す。
        /// </summary>
        private void AutoHideControl()
        {
            // With no selected card there is nothing to judge, so the controls stay as they are.
            if (SelectedCard == null)
            {
                return;
            }

            // The controls hide only when all four flags are false. For example, a card that is
            // seeking, or an enabled laser pointer, keeps them visible.
            if (SelectedCard.IsEditing == false
                && SelectedCard.IsSeeking == false
                && SelectedCard.IsNarrationRecording == false
                && _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled == false)
            {
                IsVisibleControl.Value = false;
            }
        }

        /// <summary>
        /// 授業中かどうか。
        /// </summary> 
        public bool InCourse
        {
            // Returns false while no note session has been given, for example before
            // ShowDialogAsync has run its setup.
            get
            {
                if (_noteSessionViewModel == null)
                {
                    return false;
                }

                return _noteSessionViewModel.InCourse;
            }
        }

        /// <summary>
        /// Sorts realtime errors into going offline and ordinary failures.
        /// </summary>
        private void OnRealtimeCommunicationError(Exception exception)
        {
            // An HttpAccessException counts as going offline only when the network monitor also
            // reports no connection.
            if (exception is Exceptions.HttpAccessException)
            {
                if (_networkStatusMonitor.IsAvailable == false)
                {
                    // Offline handling replaces the general handler here, so the error itself is
                    // not reported.
                    OnScreenSharingOffline();
                    return;
                }
            }

            // Any other exception, and an HTTP error while the network is up, goes to the general
            // exception handler.
            _exceptionHandlingService.HandleException(exception);
        }

        /// <summary>
        /// Reacts to network status changes with the new availability flag.
        /// </summary>
        private void OnNetworkStatusChanged(bool isAvailable)
        {
            // A network becoming available needs no action here.
            if (isAvailable)
            {
                return;
            }

            // Losing the network takes the same offline path as an HTTP error raised while
            // offline.
            OnScreenSharingOffline();
        }

        /// <summary>
        /// ブラウズコマンド。
        /// </summary>
        public ICommand BrowseCommand { get; }

        /// <summary>
        /// マップコマンド。
        /// </summary>
        public ICommand MapCommand { get; }

        /// <summary>
        /// 再生が終了したときに呼び出されるコマンド。
        /// </summary>
        private ICommand PlayEndedCommand { get; }
		
	}
}
