/*
 * Drives a full-screen screen-sharing display for either the sending side (IsPresenter) or a
 * receiving side, following commands read from a ScreenSharingCommandParser. ShowAsync parses each
 * command, picks presenter or receiver handling, and calls PrepareDocumentAsync, which keeps,
 * updates or swaps the document taken from ScreenSharingDocumentCache and attaches the current
 * card. Page moves come through the collection view: DocumentView_CurrentChanging records the
 * leaving position, and DocumentView_CurrentChanged, serialized by a one-slot semaphore, hands
 * edit mode, playback and event subscriptions from the old card to the new one and saves the old
 * card's drawing. Drawing-tool commands, a five-second auto-hide timer and the author operation
 * monitor all depend on state set by ShowAsync, and CloseAsync or DisposeAsync tears that state
 * down.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Services.Remote.ScreenSharing;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using QuataTix.Logic.ViewModels.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;

namespace QuataTix.Logic.ViewModels.ScreenSharing
{
	/// <summary>
	///  画面共有（全画面）の View Model。
	/// </summary>
	public sealed class FullscreenReceiverViewViewModel : BindableBase, IAsyncDisposable, IFullscreenReceiverViewViewModel
	{
		/// <summary>
		/// Set once by DisposeAsync so that later DisposeAsync calls return without running
		/// CloseAsync again.
		/// </summary>
		private bool _isDisposed;

		private readonly IEventAggregator _eventAggregator;
		private readonly IExceptionHandlingService _exceptionHandlingService;
		private readonly ICourseSession _courseSession;
		private readonly ScreenSharingDocumentCache _documentCache;
		private readonly IViewSwitch _viewSwitch;
		private readonly ITrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;

		/// <summary>
		/// The document being shown, or null when none is attached. PrepareDocumentAsync assigns it
		/// and ReleaseDocumentAsync clears it; DocumentView, LabelSource, IsReadied and the
		/// page-move members all read through it.
		/// </summary>
		private ScreenSharingDocumentViewModel _document;

		/// <summary>
		/// Exists only while showing on the sending side: ShowAsync creates it there and disposes
		/// it on the receiving branch or when the screen-sharing id changes, and CloseAsync
		/// disposes it.
		/// </summary>
		private AuthorPresentationOperationMonitor _opMonitor;

		private bool _shouldDrawPaletteShowing;
		/// <summary>
		/// Kept between ShowAsync calls; the stored value is handed to the parse call each time,
		/// and the receiving branch stretches the layout to this size.
		/// </summary>
		private double _screenWidth;
		private double _screenHeight;
		private bool _isPresenter;
		private FlexViewboxLayout _viewboxLayout;
		private bool _isPresenterFinished;
		private bool _isObserver;
		private bool _isShowing;
		/// <summary>
		/// One shared instance is placed on the current card's PlayEndedCommand and removed from a
		/// card when it stops being current, so a card's play-end reaches OnPlayEnded only while it
		/// is current.
		/// </summary>
		private readonly ISyncCommand _playEndedCommand;
		private bool _isAnimationSuspended;
		private CardViewModel _selectedCard;
		/// <summary>
		/// Reset to false whenever a card becomes current or its preview starts loading, and set to
		/// true when that preview finishes; IsReadied returns it once a document and card exist.
		/// </summary>
		private bool _isCurrentPreviewLoaded;

		/// <summary>
		/// One slot, initially free, so runs of the async void DocumentView_CurrentChanged execute
		/// one at a time even though each awaits EndEditAsync partway through.
		/// </summary>
		private readonly SemaphoreContext _semaphoreContext = new SemaphoreContext(maxCount: 1, initialCount: 1);

		/// <summary>
		/// Marked as processing for the body of DocumentView_CurrentChanged;
		/// DocumentView_CurrentChanging cancels any further move during that span.
		/// </summary>
		private readonly ProcessState _moveCurrentState = new ProcessState();

		/// <summary>
		/// The position being left, written by DocumentView_CurrentChanging just before a move and
		/// read by DocumentView_CurrentChanged to find the old card.
		/// </summary>
		private int _unloadingPosition;

		/// <summary>
		/// Shared by the edit, drawing-tool and page-move commands and exposed through
		/// ProcessState; the play-ended and toggle-control commands each receive their own separate
		/// instance instead.
		/// </summary>
		private readonly ProcessState _processState = new ProcessState();

		/// <summary>
		/// Created on the first ShowAsync and disposed by CloseAsync; while it is null,
		/// HandleAutoHideControlEvent does nothing.
		/// </summary>
		private DelayProcessTimer _delayProcessTimer;

		/// <summary>
		///  <see cref="FullscreenReceiverViewViewModel"/> を生成します。
		/// </summary>
		/// <param name="eventAggregator">
		///  サービス発行に使用する <see cref="IEventAggregator"/>。
		/// </param>
		/// <param name="safeCommandFactory">
		///  コマンド生成に使用する <see cref="ISafeCommandFactory"/>。
		/// </param>
		/// <param name="exceptionHandlingService">
		///  例外の扱いを司る <see cref="IExceptionHandlingService"/>
		/// </param>
		/// <param name="serverCapabilities">
		///  サーバーの提供する機能一式を規定する <see cref="IServerCapabilitiesViewModel"/>。
		/// </param>
		/// <param name="drawingSettingsViewModel">
		///  描画設定を司る <see cref="DrawingSettingsViewModel"/>。
		/// </param>
		/// <param name="courseSession">
		///  現在参加中のコースのデータにアクセスする手段を規定する <see cref="ICourseSession"/>。
		/// </param>
		/// <param name="documentCache">
		///  ドキュメントキャッシュを司る <see cref="ScreenSharingDocumentCache"/>。
		/// </param>
		/// <param name="viewSwitch">
		///  画面表示の制御を行うための <see cref="IViewSwitch"/>。
		/// </param>
		/// <param name="trajectoryPointerViewViewModel">
		///  教師用軌跡ポインタ表示状態を制御する <see cref="ITrajectoryPointerViewViewModel"/>。
		/// </param>
		/// <param name="screenSharingStatusViewViewModel">
		///  画面共有状態の View Model を司る <see cref="IScreenSharingStatusViewViewModel"/>。
		/// </param>
		public FullscreenReceiverViewViewModel(
			IEventAggregator eventAggregator,
			ISafeCommandFactory safeCommandFactory,
			IExceptionHandlingService exceptionHandlingService,
			IServerCapabilitiesViewModel serverCapabilities,
			DrawingSettingsViewModel drawingSettingsViewModel,
			ICourseSession courseSession,
			ScreenSharingDocumentCache documentCache,
			IViewSwitch viewSwitch,
			ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel,
			IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel)
		{
			_eventAggregator = eventAggregator;
			_exceptionHandlingService = exceptionHandlingService;
			ServerCapabilities = serverCapabilities;
			_courseSession = courseSession;
			_documentCache = documentCache;
			_viewSwitch = viewSwitch;
			_trajectoryPointerViewViewModel = trajectoryPointerViewViewModel;
			ScreenSharingStatusViewViewModel = screenSharingStatusViewViewModel;

			DrawingSettings = drawingSettingsViewModel;

			// These two commands get fresh ProcessState objects rather than _processState, so they
			// are not tied to the state shared by the edit, tool and move commands below.
			_playEndedCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), OnPlayEnded);
			ToggleVisibleControlCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), ToggleVisibleControl);
			BeginEditDrawnCommand = safeCommandFactory.FromSyncHandler(_processState, BeginEditDrawn);
			EndEditCommand = safeCommandFactory.FromAsyncHandler(_processState, EndEditAsync);

			DrawingSelectPenCommand = safeCommandFactory.FromSyncHandler(_processState, SelectPen);
			DrawingSelectEraserCommand = safeCommandFactory.FromSyncHandler(_processState, SelectEraser);
			DrawingSelectLaserPointerCommand = safeCommandFactory.FromSyncHandler(_processState, ToggleLaserPointer);

			MovePrevCommand = safeCommandFactory.FromSyncHandler(_processState, MoveToPrev);
			MoveNextCommand = safeCommandFactory.FromSyncHandler(_processState, MoveToNext);
		}

		/// <summary>
		///  サーバーの提供する機能一式を表す <see cref="IServerCapabilitiesViewModel"/> を取得します。
		/// </summary>
		public IServerCapabilitiesViewModel ServerCapabilities { get; }

		/// <summary>
		///  アニメーションが休止されているかを表す値を取得します。
		/// </summary>
		public bool IsAnimationSuspended
		{
			get { return _isAnimationSuspended; } private set { SetProperty(ref _isAnimationSuspended, value); }
		}

		/// <summary>
		///  画面共有画面が表示されているかを表す値を取得します。
		/// </summary>
		public bool IsShowing
		{
			get { return _isShowing; } private set { SetProperty(ref _isShowing, value); }
		}

		/// <summary>
		///  このユーザーが観覧者であるかどうかを表す値を取得します。
		/// </summary>
		public bool IsObserver
		{
			get { return _isObserver; } private set { SetProperty(ref _isObserver, value); }
		}

		/// <summary>
		///  送信画面ならば <c>true</c>、然もなくば <c>false</c>。
		/// </summary>
		public bool IsPresenter
		{
			get { return _isPresenter; } private set { SetProperty(ref _isPresenter, value); }
		}

		/// <summary>
		///  発表が終了したかを表す値を取得します。
		/// </summary>
		public bool IsPresenterFinished
		{
			get { return _isPresenterFinished; } private set { SetProperty(ref _isPresenterFinished, value); }
		}

		/// <summary>
		///  レイアウトを取得します。
		///  ※設定しないと表示不正
		/// </summary>
		public FlexViewboxLayout ViewboxLayout
		{
			get { return _viewboxLayout; } private set { SetProperty(ref _viewboxLayout, value); }
		}

		/// <summary>
		/// ドキュメントビューを取得します。
		/// </summary>
		public Windows.UI.Xaml.Data.ICollectionView DocumentView => _document?.DocumentView;

		/// <summary>
		/// ドキュメントのラベルソースを取得します。
		/// </summary>
		public IDynamicLabelSource LabelSource => _document;

		/// <summary>
		/// 選択されたカードを取得します。
		/// </summary>
		public CardViewModel SelectedCard
		{
			get { return _selectedCard; } private set { SetProperty(ref _selectedCard, value); }
		}

		/// <summary>
		///  軌跡ポインタのスイッチを取得します。
		/// </summary>
		public ITrajectoryPointerSwitch TrajectoryPointerSwitch => _trajectoryPointerViewViewModel;

		/// <summary>
		/// コントロールの表示
		/// </summary>
		public BooleanViewModel IsVisibleControl => _viewSwitch.IsVisibleControl;

		/// <summary>
		/// コントロールの表示を切り替えるコマンドを取得します。
		/// </summary>
		public ICommand ToggleVisibleControlCommand { get; }

		/// <summary>
		/// 現在ページの閲覧・編集可能な教材パーツをすべて読み込んでいるかどうかを取得します。
		/// </summary>
		public bool IsReadied
		{
			get
			{
				// For example, with a document and selected card present but the current preview
				// still loading, this getter returns false until
				// currentItem_PreviewSourceLoadingCompleted sets the flag.
				if (DocumentView == null || SelectedCard == null)
				{
					return false;
				}

				// カレントページのプレビュー画像の取得が完了していれば読み込み完了とみなす
				return _isCurrentPreviewLoaded;
			}
		}

		/// <summary>
		/// 現在ページの閲覧・編集可能な教材パーツをすべて読み込んでいるかどうかが変化したときに発生します。
		/// </summary>
		public event EventHandler IsReadiedChanged;

		/// <summary>
		/// <see cref="IsReadied"/> の変更を通知します。
		/// </summary>
		private void OnIsReadiedChanged()
		{
			IsReadiedChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		///  描画設定を司る <see cref="DrawingSettingsViewModel"/> を取得します。
		/// </summary>
		public DrawingSettingsViewModel DrawingSettings { get; }

		/// <summary>
		///  描画設定パレットを表示中かを表す値を取得します。
		/// </summary>
		public bool ShouldDrawPaletteShowing
		{
			get { return _shouldDrawPaletteShowing; } private set { SetProperty(ref _shouldDrawPaletteShowing, value); }
		}

		/// <summary>
		/// 描画編集開始を表すコマンドを取得します。
		/// </summary>
		public ICommand BeginEditDrawnCommand { get; }

		/// <summary>
		/// 描画編集終了を表すコマンドを取得します。
		/// </summary>
		public ICommand EndEditCommand { get; }

		/// <summary>
		/// 描画ツールとしてペンを選択するコマンドを取得します。
		/// </summary>
		public ICommand DrawingSelectPenCommand { get; }

		/// <summary>
		/// 描画ツールとして消しゴムを選択するコマンドを取得します。
		/// </summary>
		public ICommand DrawingSelectEraserCommand { get; }

		/// <summary>
		/// 描画ツールとしてレーザーポインタを選択するコマンドを取得します。
		/// </summary>
		public ICommand DrawingSelectLaserPointerCommand { get; }

		/// <summary>
		/// プロセス状態インターフェースを取得します。
		/// </summary>
		public ProcessState ProcessState => _processState;

		/// <summary>
		/// 画面共有同期状態を取得します。
		/// </summary>
		public ScreenSharingSyncState SyncState => ScreenSharingStatusViewViewModel?.SyncState;

		/// <summary>
		/// 画面共有でのステータスビューの表示の<see cref="IScreenSharingStatusViewViewModel"/>を取得します。
		/// </summary>
		public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

		/// <summary>
		/// 編集を終了します。
		/// </summary>
		/// <returns>
		///  目的の非同期処理を実行する <see cref="Task"/> オブジェクトと、このメソッドの実行状態。
		/// </returns>
		private async Task EndEditAsync()
		{
			// Saves the selected card's drawing and leaves edit mode first, then turns off the
			// trajectory pointer; EndEditCommand and the receiving branch of ShowAsync both reach
			// this.
			await EndEditAsync(SelectedCard, CancellationToken.None);
			_trajectoryPointerViewViewModel.EndTrajectoryPointer();
		}

		/// <summary>
		/// 編集を終了します。
		/// </summary>
		/// <param name="card">
		///  編集を終了するカードの View Model。
		/// </param>
		/// <param name="cancellationToken">
		///  キャンセル要求を監視する <see cref="CancellationToken"/>。
		/// </param>
		/// <returns>
		///  目的の非同期処理を実行する <see cref="Task"/> オブジェクト。
		/// </returns>
		private async Task EndEditAsync(CardViewModel card, CancellationToken cancellationToken)
		{
			// A null card is a no-op. EditMode returns to Nothing only after the save finishes, so
			// if the save throws the card keeps its current mode.
			if (card != null)
			{
				await SaveChangedAsync(card, cancellationToken);
				card.EditMode = CardEditMode.Nothing;
			}
		}

		/// <summary>
		/// 指定されたカードに加えた編集をサーバーに反映します。
		/// </summary>
		/// <param name="cardViewModel">
		///  編集を反映するカードの View Model。
		/// </param>
		/// <param name="cancellationToken">
		///  キャンセル要求を監視する <see cref="CancellationToken"/>。
		/// </param>
		/// <returns>
		///  目的の非同期処理を実行する <see cref="Task"/> オブジェクト。
		/// </returns>
		private async Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken)
		{
			if (cardViewModel == null)
			{
				return;
			}

			// Each guard below returns without saving: attachment writes unsupported for the
			// signed-in user, card not in content-drawing mode, presenter missing or not loaded,
			// or no dirty content drawing.
			if ( _courseSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported == false)
			{
				// 送信ドキュメントに対する書き込みがサーバーによって制限されている
				// 通常は同期する必要はないので処理を抜ける
				return;
			}

			if (cardViewModel.IsContentDrawing == false)
			{
				// 保存モードでない？
				return;
			}

			if (cardViewModel.Presenter == null || !cardViewModel.Presenter.IsLoaded)
			{
				// プレゼンターが存在しない、あるいはプレゼンターが未初期化
				return;
			}

			if (cardViewModel.Presenter.IsDrawnDirty(DXDrawTarget.Content) == false)
			{
				// 編集されていない
				return;
			}

			// 待機
			using (_viewSwitch.ShowProgressBarState.BeginProcessing())
			{
				// The drawing is flushed first; the thumbnail update is then reserved for the
				// card's document id and page, after which the dirty flag is cleared and the local
				// thumbnail invalidated.
				await cardViewModel.Presenter.FlushAsync(DXDrawTarget.Content);

				// サムネイル更新
				await _courseSession.ReserveUpdateDocumentThumbnailAsync(cardViewModel.DocumentPageTag.Id, cardViewModel.DocumentPageTag.Page, cancellationToken);
				cardViewModel.Presenter.ClearDrawnDirty(DXDrawTarget.Self);
				cardViewModel.InvalidateThumbnail();
			}
		}

		/// <summary>
		/// 描画編集を開始します。
		/// </summary>
		private void BeginEditDrawn()
		{
			// Needs a document, a selected card and a loaded preview; playback is paused before
			// content drawing is switched on and a tool is chosen.
			if (IsReadied == false)
			{
				return;
			}

			SelectedCard.Pause();
			SelectedCard.IsContentDrawing = true;
   
			RetrieveDrawingToolSelection();
		}

		/// <summary>
		///  描画ツールの選択を復元します。
		/// </summary>
		private void RetrieveDrawingToolSelection()
		{
			// This reads ServerCapabilities, while SaveChangedAsync reads the signed-in user's
			// capabilities; when writes are unsupported the laser pointer is chosen in place of
			// the pen.
			if (ServerCapabilities.IsDocumentAttachmentSupported == false)
			{
				// 送信ドキュメントに対する書き込みがサーバーによって制限されている
				SelectLaserPointer();
				return;
			}

			SelectPen();
		}

		/// <summary>
		/// 描画ツールとしてペンを選択します。
		/// </summary>
		private void SelectPen()
		{
			// Pen shows the drawing palette and ends the trajectory pointer; eraser hides the
			// palette and also ends it; the laser pointer hides the palette and starts it.
			DrawingSettings.IsPenSelected = true;
			ShouldDrawPaletteShowing = true;
			_trajectoryPointerViewViewModel.EndTrajectoryPointer();
		}

		/// <summary>
		/// 描画ツールとして消しゴムを選択します。
		/// </summary>
		private void SelectEraser()
		{
			DrawingSettings.IsEraserSelected = true;
			ShouldDrawPaletteShowing = false;
			_trajectoryPointerViewViewModel.EndTrajectoryPointer();
		}

		/// <summary>
		/// 描画ツールとしてレーザーポインタの選択を切り替えます。
		/// </summary>
		private void ToggleLaserPointer()
		{
			// IsPanningSelected is the flag SelectLaserPointer sets, so a second press while the
			// laser is active switches back to the pen, and otherwise the laser is selected.
			if (DrawingSettings.IsPanningSelected)
			{
				SelectPen();
				return;
			}

			SelectLaserPointer();
		}

		/// <summary>
		/// 描画ツールとしてレーザーポインタを選択します。
		/// </summary>
		private void SelectLaserPointer()
		{
			DrawingSettings.IsPanningSelected = true;
			ShouldDrawPaletteShowing = false;
			_trajectoryPointerViewViewModel.BeginTrajectoryPointer();
		}

		/// <summary>
		///  ドキュメントを解放します。
		/// </summary>
		/// <returns>
		///  目的の非同期処理を実行する <see cref="Task"/> オブジェクトと、このメソッドの実行状態。
		/// </returns>
		private async Task ReleaseDocumentAsync()
		{
			// Editing on the selected card is ended and saved before the document is detached,
			// while its presenter is still available.
			await EndEditAsync(SelectedCard, CancellationToken.None);

			if (_document != null)
			{
				// Handlers are removed before ReleaseAsync so events raised by the outgoing
				// document no longer reach this instance.
				_document.ReadyStateChanged -= document_ReadyStateChanged;
				_document.DocumentView.CurrentChanging -= DocumentView_CurrentChanging;
				_document.DocumentView.CurrentChanged -= DocumentView_CurrentChanged;

				await _document.ReleaseAsync();
				_document = null;

				OnDocumentChanged();
			}
		}

		/// <summary>
		///  <see cref="CanMovePrev"/> および <see cref="CanMoveNext"/> の通知イベントを発行します。
		/// </summary>
		private void UpdateCollectionProperties()
		{
			OnPropertyChanged("CanMovePrev");
			OnPropertyChanged("CanMoveNext");
		}

		/// <summary>
		/// ドキュメントに関連するプロパティの変更を通知します。
		/// </summary>
		private void OnDocumentChanged()
		{
			OnPropertyChanged("DocumentView");
			OnPropertyChanged("LabelSource");

			UpdateCollectionProperties();
		}

		/// <summary>
		/// 非同期処理を使用してドキュメントの調整を行います。
		/// </summary>
		/// <param name="documentId">
		///  教材 ID。
		/// </param>
		/// <param name="authorId">
		///  先生（発表者）ID。
		/// </param>
		/// <param name="anonymous">
		/// 匿名表示フラグ。
		/// </param>
		/// <param name="displayStates">
		///  ドキュメント表示状態。
		/// </param>
		/// <param name="ensureUpdateDisplayStates">
		///  強制的にドキュメント表示状態を更新するかを表す値。
		/// </param>
		/// <param name="cancellationToken">
		///  キャンセル要求を監視する <see cref="CancellationToken"/>。
		/// </param>
		/// <param name="progress">
		///  データ転送の実行状態を通知する <see cref="IProgress{T}"/>。
		/// </param>
		/// <returns>
		///  目的の非同期処理を実行する <see cref="Task"/> オブジェクトと、このメソッドの実行状態。
		/// </returns>
		private async Task<bool> PrepareDocumentAsync(long documentId, long authorId, bool anonymous,  ScreenSharingDocumentDisplayStates displayStates, bool ensureUpdateDisplayStates, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// A document id of 0 means nothing to show: the current document is released and false
			// is returned. True is returned only when a new document gets attached below.
			if (documentId == 0)
			{
				await ReleaseDocumentAsync();
				return false;
			}
			
			// The same document stays: only the anonymous flag is refreshed, display states are
			// pushed only when asked, and false tells the caller nothing new was attached.
			if (_document != null && _document.DocumentId == documentId)
			{
				_document.SetAnonymous(anonymous);
				if (ensureUpdateDisplayStates)
				{
					_document.SetDisplayStates(displayStates);
				}

				return false;
			}

			await ReleaseDocumentAsync();

			// 新しいドキュメントを取得
			var document = _documentCache.Get(documentId, authorId, anonymous);
			try
			{
				document.SetDisplayStates(displayStates);
				document.ReadyStateChanged += document_ReadyStateChanged;
				await document.PrepareDocumentDataAsync(cancellationToken, progress);
			}
			catch
			{
				document.ReadyStateChanged -= document_ReadyStateChanged;
				throw;
			}
			_document = document;

			// CurrentPosition is negative when the view has no current item, in which case no card
			// is selected here; for example, position 0 of a three-page document selects the first
			// card.
			var selectedIndex = _document.DocumentView.CurrentPosition;
			if (selectedIndex >= 0)
			{
				// ドキュメントにアイテムが存在した場合
				SelectedCard = _document.DocumentView[selectedIndex] as CardViewModel;
				if (SelectedCard != null)
				{
					_isCurrentPreviewLoaded = false;
					SelectedCard.PreviewSourceLoadingStarted += currentItem_PreviewSourceLoadingStarted;
					SelectedCard.PreviewSourceLoadingCompleted += currentItem_PreviewSourceLoadingCompleted;

					SelectedCard.PlayEndedCommand = _playEndedCommand;
					// Removing before adding keeps HandleAutoHideControlEvent from being attached
					// twice if this card instance was already subscribed.
					SelectedCard.IsPlayingChanged -= HandleAutoHideControlEvent;
					SelectedCard.IsPlayingChanged += HandleAutoHideControlEvent;
					SelectedCard.Activate();
				}
			}

			// The collection view handlers are attached only after the initial card has been wired
			// up directly above; later page moves go through DocumentView_CurrentChanging and
			// DocumentView_CurrentChanged.
			_document.DocumentView.CurrentChanging += DocumentView_CurrentChanging;
			_document.DocumentView.CurrentChanged += DocumentView_CurrentChanged;

			OnDocumentChanged();

			// Palette visibility follows the pen selection carried over in DrawingSettings.
			ShouldDrawPaletteShowing = DrawingSettings.IsPenSelected;

			return true;
		}

		/// <summary>
		/// 自動的にコントロール表示を隠す機構を実行する
		/// </summary>
		/// <param name="sender">イベント送信元と設計される <see cref="object"/> オブジェクト。</param>
		/// <param name="e"> イベントデータを含む<see cref="EventArgs"/>。</param>
		private void HandleAutoHideControlEvent(object sender, EventArgs e)
		{
			// The timer is null before the first ShowAsync and after CloseAsync, so events
			// arriving then are ignored.
			if (_delayProcessTimer == null)
			{
				return;
			}

			// The timer runs only while the selected card is playing and controls are visible, so
			// about five seconds of such playback leads to AutoHideControl; any other combination
			// stops it.
			if (SelectedCard != null && SelectedCard.IsPlaying == true && IsVisibleControl.Value == true)
			{
				_delayProcessTimer.Start();
			}
			else
			{
				_delayProcessTimer.Stop();
			}
		}

		/// <summary>
		/// アイテム再生を終了したとき、次のページに進む
		/// </summary>
		private void OnPlayEnded()
		{
			var view = DocumentView;
			if (view == null)
			{
				return;
			}

			var item = SelectedCard;
			if (item == null)
			{
				return;
			}

			// On the sending side a slideshow advances one page; for example, at position 4 of 5
			// the next position 5 equals Count, so playback pauses and controls are shown instead.
			if (IsPresenter)
			{
				if (item.IsPlaying && item.InSlideshow)
				{
					// Animation stays suspended while the move runs and is cleared in finally even
					// if the move throws.
					this.IsAnimationSuspended = true;
					try
					{
						// 再生終了
						int iNextPosition = view.CurrentPosition + 1;
						if (iNextPosition >= view.Count)
						{
							item.Pause();
							item.IsVisibleControl.Value = true;
						}
						else
						{
							// The move can be refused, for example when
							// DocumentView_CurrentChanging cancels it during an ongoing page
							// change; the card is then paused with controls shown.
							if (!view.MoveCurrentToPosition(iNextPosition))
							{
								item.Pause();
								item.IsVisibleControl.Value = true;
							}
						}
					}
					finally
					{
						IsAnimationSuspended = false;
					}

				}
				else
				{
					// 送信画面かつスライドショーでなければ必ず停止させる
					item.Pause();
					item.IsVisibleControl.Value = true;
				}
			}
			else
			{
				// The receiving side hands play-end to the document; _document is non-null here
				// because DocumentView was non-null above.
				_document.HandlePlayEnded();
			}
		}

		/// <summary>
		/// イベント: <see cref="ScreenSharingPreviewImageViewModel.PreviewSourceLoadingCompleted"/> を処理します。
		/// </summary>
		/// <param name="sender">
		/// イベント送信元と設計される <see cref="object"/> オブジェクト。
		/// </param>
		/// <param name="e">
		/// イベントデータを含む<see cref="EventArgs"/>。
		/// </param>
		private void currentItem_PreviewSourceLoadingCompleted(object sender, EventArgs e)
		{
			_isCurrentPreviewLoaded = true;
			OnIsReadiedChanged();
		}

		/// <summary>
		/// イベント: <see cref="ScreenSharingPreviewImageViewModel.PreviewSourceLoadingStarted"/> を処理します。
		/// </summary>
		/// <param name="sender">
		/// イベント送信元と設計される <see cref="object"/> オブジェクト。
		/// </param>
		/// <param name="e">
		/// イベントデータを含む<see cref="EventArgs"/>。
		/// </param>
		private void currentItem_PreviewSourceLoadingStarted(object sender, EventArgs e)
		{
			_isCurrentPreviewLoaded = false;
			OnIsReadiedChanged();
		}

		/// <summary>
		/// <see cref="ScreenSharingDocumentViewModel.ReadyStateChanged"/> イベントを処理します。
		/// </summary>
		/// <param name="sender">
		/// イベント送信元と設計される <see cref="object"/> オブジェクト。
		/// </param>
		/// <param name="e">
		/// イベントデータを含む<see cref="EventArgs"/>。
		/// </param>
		private void document_ReadyStateChanged(object sender, EventArgs e)
		{
			OnIsReadiedChanged();
		}

		/// <summary>
		/// <see cref="Windows.UI.Xaml.Data.ICollectionView.CurrentChanged"/> イベントを処理します。
		/// </summary>
		/// <param name="sender">
		/// イベント送信元と設計される <see cref="object"/> オブジェクト。
		/// </param>
		/// <param name="e">
		/// イベントデータを含む<see cref="EventArgs"/>。
		/// </param>
		private async void DocumentView_CurrentChanged(object sender, object e)
		{
			// Async void, so every exception is caught below: cancellation is ignored and anything
			// else goes to the exception handling service.
			if (DocumentView == null)
			{
				return;
			}

			var cancellationToken = CancellationToken.None;
			// Copied before waiting on the semaphore because DocumentView_CurrentChanging may
			// overwrite the field for a later move while this run waits.
			var unloadingPosition = _unloadingPosition;

			try
			{
				using (var token = _semaphoreContext.GetToken())
				using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
				{
					var view = DocumentView;
					if (view == null)
					{
						return;
					}

					using (_moveCurrentState.BeginProcessing())
					{
						var position = view.CurrentPosition;
						var oldItem = (CardViewModel)null;
						// The old card exists only when a leaving position was recorded and
						// differs from the new one; leaving 2 for 3 makes the card at 2 the old
						// item, while staying at 2 gives none.
						if (unloadingPosition >= 0 && position != unloadingPosition)
						{
							oldItem = view[unloadingPosition] as CardViewModel;
						}

						var currentItem = (CardViewModel)null;
						if (position >= 0)
						{
							currentItem = view[position] as CardViewModel;
						}

						// Read before the old card is paused further down; a slideshow continues
						// onto the new card only on the sending side and only if the old card was
						// playing in a slideshow.
						var shouldPlay = IsPresenter && oldItem != null && oldItem.IsPlaying && oldItem.InSlideshow;

						// EditMode を引き継ぐ
						if (oldItem != null && currentItem != null)
						{
							// Edit mode carries across so the new page opens in the same mode as
							// the page being left.
							currentItem.EditMode = oldItem.EditMode;
						}

						// 現在のアイテムを編集終了状態に移行 
						if (oldItem != null)
						{
							// The old card's preview and play events are detached so only the new
							// current card drives IsReadied, OnPlayEnded and the auto-hide timer.
							oldItem.PreviewSourceLoadingStarted -= currentItem_PreviewSourceLoadingStarted;
							oldItem.PreviewSourceLoadingCompleted -= currentItem_PreviewSourceLoadingCompleted;

							oldItem.PlayEndedCommand = null;
							oldItem.IsPlayingChanged -= HandleAutoHideControlEvent;

							oldItem.Pause();

							// ここで描画内容をクリアさせてはいけない
							// Presenterが非同期で描画消去を要求するが、非表示に移行する前に描画を消すと、非表示アニメーション実行中に描画が消えてしまう
							// 描画の削除は次の描画編集開始の直前に行う

							oldItem.KeepCurrentSeconds = true;
						}

						if (currentItem != null)
						{
							// Readiness resets for the new card; its handlers are removed and
							// re-added so a card that was current before does not end up
							// subscribed twice.
							this._isCurrentPreviewLoaded = false;
							currentItem.PreviewSourceLoadingStarted -= currentItem_PreviewSourceLoadingStarted;
							currentItem.PreviewSourceLoadingCompleted -= currentItem_PreviewSourceLoadingCompleted;
							currentItem.PreviewSourceLoadingStarted += currentItem_PreviewSourceLoadingStarted;
							currentItem.PreviewSourceLoadingCompleted += currentItem_PreviewSourceLoadingCompleted;

							if (IsPresenter)
							{
								// 発表者である場合は配付画面と時間をリンクさせる
								currentItem.CurrentSeconds = currentItem.InSeconds;
							}

							// 現在のアイテムを編集開始状態に移行
							// ※ここで CurrentItem をセットしないと初回表示時にデータが読み込まれない
							currentItem.KeepCurrentSeconds = true;
							try
							{
								SelectedCard = currentItem;
							}
							finally
							{
								// KeepCurrentSeconds is cleared in finally so the card does not
								// stay in that state if setting SelectedCard throws.
								currentItem.KeepCurrentSeconds = false;
							}

							currentItem.PlayEndedCommand = _playEndedCommand;
							currentItem.IsPlayingChanged -= HandleAutoHideControlEvent;
							currentItem.IsPlayingChanged += HandleAutoHideControlEvent;

							if (shouldPlay)
							{
								currentItem.Slideshow();
							}

							currentItem.Activate();
						}

						// Page-move availability is refreshed before the old card's save is
						// awaited, so the buttons reflect the new position right away.
						UpdateCollectionProperties();
						if (oldItem != null)
						{
							// 編集終了する
							await EndEditAsync(oldItem, cancellationToken);
							oldItem.Deactivate();
							oldItem.KeepCurrentSeconds = false;
						}

						// カードが空だったら選択状態を解除する
						if (currentItem == null && oldItem == null)
						{
							SelectedCard = null;
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				// 正常
			}
			catch (Exception ex)
			{
				_exceptionHandlingService.HandleException(ex);
			}
		}

		/// <summary>
		/// イベント: <see cref="Windows.UI.Xaml.Data.ICollectionView.CurrentChanging"/> を処理します。
		/// </summary>
		/// <param name="sender">
		/// イベント送信元と設計される <see cref="object"/> オブジェクト。
		/// </param>
		/// <param name="e">
		/// イベントデータを含む<see cref="EventArgs"/>。
		/// </param>
		private void DocumentView_CurrentChanging(object sender, Windows.UI.Xaml.Data.CurrentChangingEventArgs e)
		{
			// A move is cancelled when no document is attached or while
			// DocumentView_CurrentChanged is still processing an earlier move.
			if (DocumentView == null || _moveCurrentState.IsProcessing)
			{
				e.Cancel = true;
				return;
			}

			_unloadingPosition = DocumentView.CurrentPosition;
		}

		/// <summary>
		/// 画像共有画面を表示する
		/// </summary>
		/// <param name="parser"> 画面共有のコマンド<see cref="ScreenSharingCommandParser"/></param>
		/// <param name="isPresenter">発表者が表示中か</param>
		/// <param name="isObserver">観覧者か否か</param>
		/// <param name="cancellationToken">キャンセル処理のトークン<see cref="CancellationToken"/></param>
		/// <param name="progress">進捗</param>
		public async Task ShowAsync(ScreenSharingCommandParser parser, bool isPresenter, bool isObserver,CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// 画面サイズ
			this._screenWidth = parser.ParseScreenWidth(this._screenWidth);
			this._screenHeight = parser.ParseScreenHeight(this._screenHeight);

			bool anonymous = parser.ParseAnonymous();

			var command = parser.ParseFullscreenCommand();
			var documentId = command.ParseDocument(this._document?.DocumentId ?? 0);

			// プレゼンテーション終了→非表示にするタイマー
			if (this._delayProcessTimer == null)
			{
				// Created with a five-second delay; the ValueChanged subscription is added only
				// here, when the timer is null, and removed in CloseAsync before disposal.
				this._delayProcessTimer = new DelayProcessTimer(TimeSpan.FromSeconds(5), AutoHideControl);
				this.IsVisibleControl.ValueChanged += HandleAutoHideControlEvent;
			}

			if (isPresenter)
			{
				// Display states are forced on entering sending mode from another mode, or when
				// the monitor reports a different screen-sharing id, which also restarts the
				// monitor; the same flag shows the controls.
				bool shouldPrepare = !this.IsPresenter;

				var id = parser.ParseId();
				if (this._opMonitor != null && !this._opMonitor.IsCurrentScreenSharing(id))
				{
					// まず停止して、再起動させる
					shouldPrepare = true;
					this._opMonitor.Dispose();
					this._opMonitor = null;
				}

				// プレビューモードで開いた場合は送信画面でサイズ調整ができる
				this.ViewboxLayout = FlexViewboxLayout.Disabled;

				this.IsPresenter = true;
				this.IsObserver = false;
				this.IsPresenterFinished = false;

				// Without a document the defaults are page 0, scale 1.0, centre (0.5, 0.5), not
				// playing, time 0 and not ended; parsed values start from these.
				var oldDisplayStates = this._document?.GetDisplayStates() ?? new ScreenSharingDocumentDisplayStates(0, 1.0, new Windows.Foundation.Point(0.5, 0.5), false, 0.0, false);

				var page = command.ParsePage(oldDisplayStates.PageIndex);
				var currentSeconds = command.ParseCurrentSeconds(oldDisplayStates.CurrentTime);
				var authorId = command.ParseAuthor(0);
				// On the sending side only page and playback time come from the command; scale,
				// centre, playing and ended are fixed.
				var displayStates = new ScreenSharingDocumentDisplayStates(page, 1.0, new Windows.Foundation.Point(0.5, 0.5), false, currentSeconds, false);

				await PrepareDocumentAsync(documentId, authorId, anonymous, displayStates, ensureUpdateDisplayStates: shouldPrepare, cancellationToken: cancellationToken, progress: progress);
				// Cancellation is checked after preparation, so a cancelled call creates no
				// monitor and does not set IsShowing.
				cancellationToken.ThrowIfCancellationRequested();

				if (this._opMonitor == null)
				{
					// The monitor is given DocumentView as it stands after preparation, which is
					// null when the document id was 0.
					this._opMonitor = new AuthorPresentationOperationMonitor(this._eventAggregator, this._exceptionHandlingService, _courseSession, parser, DocumentView, this.ScreenSharingStatusViewViewModel?.SyncState);
				}

				this.IsShowing = true;

				if (shouldPrepare)
				{
					// ダイアログ表示
					this.IsVisibleControl.Value = true;
				}
			}
			else
			{
				// 終了処理
				if (this._opMonitor != null)
				{
					// Leaving sending mode disposes the monitor; if this instance was sending, it
					// is marked finished and the controls are shown.
					this._opMonitor.Dispose();
					this._opMonitor = null;
				}

				if (this.IsPresenter)
				{
					this.IsPresenterFinished = true; // 終了表示
					this.IsPresenter = false;

					this.IsVisibleControl.Value = true;
				}

				await EndEditAsync();
				_trajectoryPointerViewViewModel.EndTrajectoryPointer();

				// プレゼンテーションは観覧者でも止まるので
				this.IsObserver = isObserver;
				// The receiving layout stretches to the sender's screen size parsed at the top.
				this.ViewboxLayout = FlexViewboxLayout.Stretch(this._screenWidth, this._screenHeight); // プレゼンテーションは、送信側の配付画面サイズで表示する

				var oldDisplayStates = this._document?.GetDisplayStates() ?? new ScreenSharingDocumentDisplayStates(0, 1.0, new Windows.Foundation.Point(0.5, 0.5), false, 0.0, false);
				var page = command.ParsePage(oldDisplayStates.PageIndex);
				var scale = command.ParseScale(oldDisplayStates.Scale);
				var center = command.ParseCenter(oldDisplayStates.Center);
				var isPlaying = command.ParseIsPlaying(oldDisplayStates.IsPlaying);
				var currentSeconds = command.ParseCurrentSeconds(oldDisplayStates.CurrentTime);
				var isPlayEnded = command.ParseIsPlayEnded(oldDisplayStates.IsPlayEnded);
				var authorId = command.ParseAuthor(0);
				var displayStates = new ScreenSharingDocumentDisplayStates(page, scale, center, isPlaying, currentSeconds, isPlayEnded);

				// The receiving side always pushes display states; controls are shown only when
				// PrepareDocumentAsync attached a different document and returned true.
				var ensureUpdateDisplayStates = true;
				var cmd = await PrepareDocumentAsync(documentId, authorId, anonymous, displayStates, ensureUpdateDisplayStates, cancellationToken, progress);

				if (cmd)
				{
					this.IsVisibleControl.Value = true;
				}

				cancellationToken.ThrowIfCancellationRequested();
				
				this.IsShowing = true;
			}
		}


		#region コントロール

		/// <summary>
		///  次のページに移動できるかを表す値を取得します。
		/// </summary>
		public bool CanMoveNext
		{
			get
			{
				// Nullable comparison yields false with no document; at position 2 of 5 it
				// computes 3 < 5, which is true, and at position 4 it computes 5 < 5, which is
				// false.
				return this.DocumentView?.CurrentPosition + 1 < this.DocumentView?.Count;
			}
		}

		public ICommand MoveNextCommand { get; }

		public bool CanMovePrev
		{
			get
			{
				// With no document the null comparison is false; at position 0 it gives -1 >= 0,
				// which is false.
				return this.DocumentView?.CurrentPosition - 1 >= 0;
			}
		}

		public ICommand MovePrevCommand { get; }

		/// <summary>
		/// 自動的にコントロールを隠します
		/// </summary>
		private void AutoHideControl()
		{
			// Controls stay visible when there is no card, or while editing, seeking, recording
			// narration or using the trajectory pointer.
			if (SelectedCard == null || SelectedCard.IsEditing == true
			                         || SelectedCard.IsSeeking == true
			                         || SelectedCard.IsNarrationRecording == true
			                         || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled == true)
			{
				// 編集中/シーキング中/ナレーション記録中はコントロールを消さない
				return;
			}

			this.IsVisibleControl.Value = false;
		}

		/// <summary>
		/// コントロールの表示を切り替えます
		/// </summary>
		private void ToggleVisibleControl()
		{
			// The same conditions as AutoHideControl: toggling only happens with a selected card
			// that is not in any of those activities.
			if (SelectedCard != null && SelectedCard.IsEditing == false
			                         && SelectedCard.IsSeeking == false
			                         && SelectedCard.IsNarrationRecording == false
			                         && _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled == false)
			{
				this.IsVisibleControl.Value = !this.IsVisibleControl.Value;
			}
		}

		#endregion

		/// <summary>
		/// 次のページに移動する
		/// </summary>
		private void MoveToNext()
		{
			if (this.DocumentView == null)
			{
				return;
			}

			// At position 3 of 4 the next position 4 reaches Count, so nothing moves; a successful
			// move raises CurrentChanging and CurrentChanged on the view.
			int iNextPosition = this.DocumentView.CurrentPosition + 1;
			if (iNextPosition >= this.DocumentView.Count)
			{
				return;
			}

			this.DocumentView.MoveCurrentToPosition(iNextPosition);
		}

		/// <summary>
		/// 前のページに移動する
		/// </summary>
		private void MoveToPrev()
		{
			if (this.DocumentView == null)
			{
				return;
			}

			// At position 0 the target -1 is below zero, so nothing moves.
			int iNextPosition = this.DocumentView.CurrentPosition - 1;
			if (iNextPosition < 0)
			{
				return;
			}

			this.DocumentView.MoveCurrentToPosition(iNextPosition);
		}
		/// <summary>
		/// 画面共有を閉じる
		/// </summary>
		public async Task CloseAsync()
		{
			// The pointer is ended and controls are restored only when the screen was showing; the
			// flags are reset either way.
			if (this.IsShowing)
			{
				this._trajectoryPointerViewViewModel.EndTrajectoryPointer();
				this.IsVisibleControl.Value = true;
			}

			this.IsShowing = false;
			this.IsPresenterFinished = false;
			this.IsPresenter = false;

			// アセットの解放
			try
			{
				// A release failure is logged rather than rethrown, so the monitor and timer below
				// are still disposed.
				await ReleaseDocumentAsync();
			}
			catch (Exception ex)
			{
				DravoNia.Logging.Log.Error(ex);
			}

			// 受信モニター状態解除
			if (this._opMonitor != null)
			{
				this._opMonitor.Dispose();
				this._opMonitor = null;
			}

			if (this._delayProcessTimer != null)
			{
				// The handler is detached before the timer is disposed, so later visibility
				// changes cannot reach a disposed timer.
				this.IsVisibleControl.ValueChanged -= HandleAutoHideControlEvent;
				this._delayProcessTimer.Dispose();
				this._delayProcessTimer = null;
			}
		}

		/// <summary>
		/// 破棄する
		/// </summary>
		public async Task DisposeAsync()
		{
			if (this._isDisposed)
			{
				return;
			}
			// The flag is set before CloseAsync is awaited, so a second call made during the close
			// returns immediately.
			this._isDisposed = true;

			await CloseAsync();
		}
	}
}
