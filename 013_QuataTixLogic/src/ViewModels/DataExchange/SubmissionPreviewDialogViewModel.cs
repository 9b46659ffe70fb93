/*
 * Runs a dialog that lists the documents handed in for one numbered submission in a course
 * session. It returns a SubmittedDocumentData when the user takes a clip from a single-document
 * preview or from a comparison of several documents. ShowDialogAsync fills the state from its
 * arguments, from per-user saved preview settings and from server queries, then builds a
 * SubmitDocumentCollection. It subscribes to session notifications and aggregated events, which
 * keep the list, the submitted count, the deadline and the answer-reveal state current while the
 * dialog is open. Property setters push derived values into the collection and raise change
 * notifications for the computed properties bound to them. OnReleaseDialogAsync undoes the
 * subscriptions and clears the per-session state.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Events.Services;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using QuataTix.Logic.ViewModels.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml;
using QuataTix.Logic.Repositories;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	/// <summary>提出物のプレビューダイアログの ViewModel を定義します。</summary>
	public sealed class SubmissionPreviewDialogViewModel
		: DialogSource<SubmittedDocumentData>, ISubmissionPreviewDialogViewModel, IItemSelectionCallback
	{
		// 提出の終了期限の表示のスタイルのインデックス。
		private const int ExpiryDateSubmissionClosedStyleIndex = 0;
		/// <summary>
		/// These three values are the only results of SubmissionExpiryDateStyleIndex. The closed
		/// index wins over the user's own submitted state.
		/// </summary>
		private const int ExpiryDateNotSubmittedStyleIndex = 1;
		private const int ExpiryDateSubmittedStyleIndex = 2;
		// 要素
		private readonly IAsyncCommand _beginScreenSharingCommand;
		private readonly ICardClipViewModelFactory _clipViewModelFactory;
		private readonly IAsyncCommand _compareCommand;
		private readonly CompareDocumentDialogViewModel _compareDocumentDialogViewModel;
		/// <summary>
		/// Runs every 500 ms only while multi-submission is enabled and the deadline has not
		/// passed. Each tick copies _serverClock.ServerNow into ServerNow, so the time-left text
		/// and the reveal state stay current.
		/// </summary>
		private readonly DispatcherTimer _countDownTimer;
		private readonly IEventAggregator _eventAggregator;
		private readonly IExceptionHandlingService _exceptionHandlingService;
		private readonly ExpiryDateSettingDialogViewModel _expiryDateSettingDialogViewModel;
		/// <summary>
		/// True while the user is picking submissions to compare. OnItemSelected and
		/// OnItemDeselected ignore events unless it is set, and ShowPreviewDialogAsync refuses to
		/// open a preview while it is set.
		/// </summary>
		private readonly BooleanViewModel _isReadyComparing;
		private readonly BooleanViewModel _isScreenSharing;
		private readonly IScreenSharingStatusViewViewModel _screenSharingStatusViewViewModel;
		private readonly IMessageDialogService _messageDialogService;
		/// <summary>
		/// Serializes the sends of the suppress-name state to the server. Each new request cancels
		/// the pending ones first, and OnReleaseDialogAsync flushes it before the session is
		/// dropped.
		/// </summary>
		private readonly SerialExecutor _modeChangExecutor;
		private readonly NetworkStatusChangedEvent _networkStatusChangedEvent;
		private readonly INetworkStatusMonitor _networkStatusMonitor;
		private readonly DocumentPreviewDialogViewModel _previewDialogViewModel;
		private readonly IPrintService _printService;
		private readonly QueryTextDialogViewModel _querySubmissionMessageDialogViewModel;
		private readonly ISyncCommand _readyComparingCommand;
		private readonly RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;
		private readonly IResourceLoader _resourceLoader;
		private readonly ISafeCommandFactory _safeCommandFactory;
		/// <summary>
		/// The entries picked for comparison, in the order they were picked. OnItemSelected keeps
		/// it free of duplicates, so its Count is the number of distinct entries.
		/// </summary>
		private readonly List<ISubmitDocumentViewModel> _selection;
		private readonly ProcessState _showProgressState;
		private readonly BooleanViewModel _showSentBackNotification;
		/// <summary>
		/// The same holder object is passed into each SubmitDocumentCollection, and
		/// SubmissionMessage writes its value through this holder.
		/// </summary>
		private readonly Reference<string> _submissionMessage;
		private readonly ISubmissionSettingsRepository _submissionSettingsRepository;
		private readonly UserStatusChangedEvent _userStatusChangedEvent;
		/// <summary>
		/// Null until ShowDialogAsync has finished loading, and null again after release. Most
		/// handlers return early while it is null.
		/// </summary>
		private SubmitDocumentCollection _documents;
		private bool _isComparing;
		private bool _isLegacySubmissionClosed;
		private bool _isMasked;
		private bool _isMultiSubmissionEnabled;
		private bool _isPreviewing;
		private bool _isTeacher;
		private SubscriptionToken _networkStatusChangedEventToken;
		private INoteSession _noteSession;
		private SubscriptionToken _offlineErrorEventToken;
		private DocumentsOperationReporter _operationReporter;
		/// <summary>
		/// Author id of the entry open in the single preview, or 0 when none is open.
		/// OnSubmitNotified uses it to close the preview when that author submits again.
		/// </summary>
		private long _previewingItemPublisher;
		private SubmissionPreviewMode _previewMode;
		/// <summary>
		/// The value returned by PushCallback when the dialog opens. It is disposed and cleared in
		/// OnReleaseDialogAsync.
		/// </summary>
		private IDisposable _printScenePeriod;
		private RevealAnswer _revealAnswer;
		private ServerClock _serverClock;
		private DateTimeOffset _serverNow;
		private DateTimeOffset? _submissionExpiryDate;
		/// <summary>
		/// Zero means no submission is loaded, and the countdown tick and the reveal commands do
		/// nothing then. The number can change while the dialog is open, through a re-open or a
		/// replacing New notification.
		/// </summary>
		private long _submissionNumber;
		private int _submitCount;
		private SubscriptionToken _userStatusChangedEventToken;
		private bool _isCurrentUserSubmitted;

		/// <summary><see cref="SubmissionPreviewDialogViewModel"/> クラスの新しいインスタンスを初期化します。</summary>
		/// <param name="appPackageInformationService">アプリパッケージ情報のサービスを指定します。</param>
		/// <param name="eventAggregator">イベント集合体を指定します。</param>
		/// <param name="resourceLoader">リソースの読み込み機構を指定します。</param>
		/// <param name="exceptionHandlingService">例外のハンドル機構を指定します。</param>
		/// <param name="messageDialogService">メッセージダイアログのサービスを指定します。</param>
		/// <param name="printService">印刷のサービスを指定します。</param>
		/// <param name="safeCommandFactory">コマンドの安全発行機構を指定します。</param>
		/// <param name="networkStatusMonitor">ネットワークの接続状態の監視機構を指定します。</param>
		/// <param name="webBrowseInformationService">Webブラウザー情報のサービスを指定します。</param>
		/// <param name="submissionSettingsRepository">提出設定が保存されているリポジトリーを指定します。</param>
		/// <param name="clipViewModelFactory">クリップの ViewModel のファクトリーを指定します。</param>
		/// <param name="serverCapabilities">サーバー機能の ViewModel を指定します。</param>
		/// <param name="drawingSettingsViewModel">描画設定の ViewModel を指定します。</param>
		/// <param name="showProgressState">処理中の状態を指定します。</param>
		/// <param name="isScreenSharing">画面を共有しているかを指定します。</param>
		/// <param name="screenSharingStatusViewViewModel">画面共有状態の ViewModel を指定します。</param>
		/// <param name="trajectoryPointerViewViewModel">航跡ポインターの ViewViewModel を指定します。</param>
		public SubmissionPreviewDialogViewModel(
			IAppPackageInformationService appPackageInformationService,
			IEventAggregator eventAggregator,
			IResourceLoader resourceLoader,
			IExceptionHandlingService exceptionHandlingService,
			IMessageDialogService messageDialogService,
			IPrintService printService,
			ISafeCommandFactory safeCommandFactory,
			INetworkStatusMonitor networkStatusMonitor,
			IWebBrowseInformationService webBrowseInformationService,
			ISubmissionSettingsRepository submissionSettingsRepository,
			ICardClipViewModelFactory clipViewModelFactory,
			IServerCapabilitiesViewModel serverCapabilities,
			DrawingSettingsViewModel drawingSettingsViewModel,
			ProcessState showProgressState,
			BooleanViewModel isScreenSharing,
			IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel,
			ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel)
		{
			this._submissionMessage = new Reference<string>();

			this._eventAggregator = eventAggregator;
			this._resourceLoader = resourceLoader;
			this._exceptionHandlingService = exceptionHandlingService;
			this._messageDialogService = messageDialogService;
			this._printService = printService;
			this._safeCommandFactory = safeCommandFactory;
			this._networkStatusMonitor = networkStatusMonitor;
			this._submissionSettingsRepository = submissionSettingsRepository;
			this._clipViewModelFactory = clipViewModelFactory;
			this._showProgressState = showProgressState;
			this._isScreenSharing = isScreenSharing;
			this._screenSharingStatusViewViewModel = screenSharingStatusViewViewModel;
			this._realtimeCommunicationErrorEvent = eventAggregator.GetEvent<RealtimeCommunicationErrorEvent>();
			this._networkStatusChangedEvent = eventAggregator.GetEvent<NetworkStatusChangedEvent>();
			this._userStatusChangedEvent = eventAggregator.GetEvent<UserStatusChangedEvent>();
			this._modeChangExecutor = new SerialExecutor();
			this._selection = new List<ISubmitDocumentViewModel>();
			// A 500 ms interval gives at least one refresh per displayed second, which the
			// seconds-level countdown text needs.
			this._countDownTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
			this._countDownTimer.Tick += this._countDownTimer_Tick;
			this._isReadyComparing = new BooleanViewModel();
			this._showSentBackNotification = new BooleanViewModel();

			// One processing state is handed to every command built below. It is separate from
			// showProgressState, which the network operations use through BeginProcessing.
			var valueProcessingState = new ProcessState();

			this._expiryDateSettingDialogViewModel = new ExpiryDateSettingDialogViewModel(safeCommandFactory, showProgressState);
			this._querySubmissionMessageDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory, resourceLoader.GetString("Code_QuerySubmissionMessage"), null);
			// Built with isForSubmissionPreview set. It shares _showSentBackNotification with this
			// view model, and ShowDialogAsync resets that flag each time the dialog opens.
			this._previewDialogViewModel = new DocumentPreviewDialogViewModel(
				appPackageInformationService,
				resourceLoader,
				eventAggregator,
				safeCommandFactory,
				exceptionHandlingService,
				messageDialogService,
				printService,
				networkStatusMonitor,
				webBrowseInformationService,
				serverCapabilities,
				drawingSettingsViewModel,
				showProgressState,
				isScreenSharing,
				screenSharingStatusViewViewModel,
				trajectoryPointerViewViewModel,
				isForSubmissionPreview: true,
				showSentBackNotification: this._showSentBackNotification);
			this._compareDocumentDialogViewModel = new CompareDocumentDialogViewModel(
				appPackageInformationService,
				resourceLoader,
				eventAggregator,
				safeCommandFactory,
				exceptionHandlingService,
				messageDialogService,
				printService,
				networkStatusMonitor,
				webBrowseInformationService,
				serverCapabilities,
				drawingSettingsViewModel,
				showProgressState,
				isScreenSharing,
				screenSharingStatusViewViewModel,
				trajectoryPointerViewViewModel);
			this.HidePreviewCommand = safeCommandFactory.FromSyncHandler(valueProcessingState, this.CancelDialog);
			this.UpdateMessageCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.UpdateMessageAsync);
			this.LegacyReOpenSubmissionCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.ReOpenSubmissionAsync);
			// Enabled only when at least one entry has a document. The SubmitCount setter raises
			// CanExecuteChanged for this command and for the screen-sharing command.
			this._readyComparingCommand = safeCommandFactory.FromSyncHandler(valueProcessingState, this.ReadyComparing, () => this.SubmitCount > 0);
			this.CancelComparingCommand = safeCommandFactory.FromSyncHandler(valueProcessingState, this.CancelComparing);
			// Enabled only while something is selected. OnSelectionChanged raises
			// CanExecuteChanged for this command after each change to the selection.
			this._compareCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.CompareAsync, () => this.IsSelectedAny);
			this.ToggleMaskCommand = safeCommandFactory.FromSyncHandler(valueProcessingState, this.ToggleMask);
			this.SetOrderByTimestampAscendingCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.SetOrderByTimestampAscendingAsync);
			this.SetOrderByTimestampDescendingCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.SetOrderByTimestampDescendingAsync);
			this.SetOrderBySignInIdCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.SetOrderBySignInIdAsync);
			this.SuppressNameCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.SuppressNameAsync);
			this.ToggleSelectionCommand = safeCommandFactory.FromSyncHandler(valueProcessingState, this.ToggleSelection);
			this.UpdateExpiryDateCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.UpdateExpiryDateAsync);
			this.StartRevealAnswerCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.StartRevealAnswerAsync);
			this.EndRevealAnswerCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.EndRevealAnswerAsync);
			this._beginScreenSharingCommand = safeCommandFactory.FromAsyncHandler(valueProcessingState, this.BeginScreenSharingAsync, () => this.SubmitCount > 0);
		}

		/// <summary>自分が提出済みかを取得します。</summary>
		public bool IsCurrentUserSubmitted
		{
			get { return this._isCurrentUserSubmitted; }
			private set
			{
				// SubmissionExpiryDateStyleIndex is computed and raises nothing by itself, so a
				// real change here has to announce it.
				if (this.SetProperty(ref this._isCurrentUserSubmitted, value))
				{
					this.OnPropertyChanged("SubmissionExpiryDateStyleIndex");
				}
			}
		}

		/// <summary>提出の終了期限のスタイルのインデックスを取得します。</summary>
		public int SubmissionExpiryDateStyleIndex
		{
			get
			{
				// Closed is checked first. For example, a user who has submitted to a closed
				// submission gets index 0, not 2.
				if (this.IsSubmissionClosed)
				{
					return ExpiryDateSubmissionClosedStyleIndex;
				}
				if (this.IsCurrentUserSubmitted)
				{
					return ExpiryDateSubmittedStyleIndex;
				}
				else
				{
					return ExpiryDateNotSubmittedStyleIndex;
				}
			}
		}

		/// <summary>複数回提出が有効かを取得または設定します。</summary>
		private bool IsMultiSubmissionEnabled
		{
			get { return this._isMultiSubmissionEnabled; }
			set
			{
				// Each of the named computed properties reads this flag. They are raised only when
				// SetProperty reports an actual change.
				if (this.SetProperty(ref this._isMultiSubmissionEnabled, value))
				{
					this.OnPropertyChanged("CanEditSubmissionMessage");
					this.OnPropertyChanged("IsVisibleLegacyReOpenSubmissionButton");
					this.OnPropertyChanged("IsVisibleSubmissionTimeLeft");
					this.OnPropertyChanged("CanEditSubmissionExpiryDate");
					this.OnPropertyChanged("IsVisibleRevealButton");
				}
			}
		}

		/// <summary>先生であるかを取得または設定します。</summary>
		private bool IsTeacher
		{
			get { return this._isTeacher; }
			set
			{
				// Teacher role gates most buttons and edit permissions. Every computed property
				// that reads IsTeacher is listed here so the view re-reads it.
				if (this.SetProperty(ref this._isTeacher, value))
				{
					this.OnPropertyChanged("CanEditSubmissionMessage");
					this.OnPropertyChanged("IsVisibleLegacyReOpenSubmissionButton");
					this.OnPropertyChanged("CanEditSubmissionExpiryDate");
					this.OnPropertyChanged("IsVisibleScreenSharingButton");
					this.OnPropertyChanged("IsVisibleToggleMaskButton");
					this.OnPropertyChanged("IsVisibleRevealButton");
					this.OnPropertyChanged("IsVisiblePreviewModeButton");
					this.OnPropertyChanged("CanSelectSuppressName");
					this.OnPropertyChanged("IsVisibleCompareButton");
				}
			}
		}

		/// <summary>提出が締め切られているかを取得または設定します。（旧仕様）</summary>
		private bool IsLegacySubmissionClosed
		{
			get { return this._isLegacySubmissionClosed; }
			set
			{
				if (this.SetProperty(ref this._isLegacySubmissionClosed, value))
				{
					this.OnPropertyChanged("CanEditSubmissionMessage");
					this.OnPropertyChanged("IsVisibleLegacyReOpenSubmissionButton");
				}
			}
		}

		/// <summary>サーバーの現在日時を取得または設定します。</summary>
		private DateTimeOffset ServerNow
		{
			get { return this._serverNow; }
			set
			{
				if (this.SetProperty(ref this._serverNow, value))
				{
					// IsReveal can depend on the time when RevealAnswer is YesIfClosed. So each
					// time update pushes the recomputed value into the loaded collection before
					// the notifications are raised.
					if (this._documents != null)
					{
						this._documents.IsReveal = this.IsReveal;
					}
					this.OnPropertyChanged("IsSubmissionClosed");
					this.OnPropertyChanged("SubmissionExpiryDateStyleIndex");
					this.OnPropertyChanged("SubmissionTimeLeftText");
					this.OnPropertyChanged("IsReveal");
					this.OnPropertyChanged("IsVisibleCompareButton");
				}
			}
		}

		/// <summary>提出の終了期限を取得または設定します。</summary>
		private DateTimeOffset? SubmissionExpiryDate
		{
			get { return this._submissionExpiryDate; }
			set
			{
				if (this.SetProperty(ref this._submissionExpiryDate, value))
				{
					if (this._documents != null)
					{
						// The collection gets the new deadline and a recomputed IsReveal, because
						// YesIfClosed reveals answers only once the deadline has passed.
						this._documents.ExpiryDate = value;
						this._documents.IsReveal = this.IsReveal;
					}
					this.OnPropertyChanged("IsSubmissionClosed");
					this.OnPropertyChanged("SubmissionExpiryDateStyleIndex");
					this.OnPropertyChanged("SubmissionExpiryDateText");
					this.OnPropertyChanged("SubmissionTimeLeftText");
					this.OnPropertyChanged("IsReveal");
					this.OnPropertyChanged("IsVisibleCompareButton");
				}
			}
		}

		/// <summary>回答の公開設定を取得または設定します。</summary>
		private RevealAnswer RevealAnswer
		{
			get { return this._revealAnswer; }
			set
			{
				// Changing the reveal setting recomputes IsReveal for the collection. The compare
				// button also depends on it, because students may compare once answers are
				// revealed.
				if (this.SetProperty(ref this._revealAnswer, value))
				{
					if (this._documents != null)
					{
						this._documents.IsReveal = this.IsReveal;
					}
					this.OnPropertyChanged("IsReveal");
					this.OnPropertyChanged("IsVisibleCompareButton");
				}
			}
		}

		/// <summary>ロック中かを取得します。</summary>
		private bool IsLocking
		{
			// True while a single preview or a comparison dialog is open. It keeps a second dialog
			// from being opened on top of the first.
			get { return this._isPreviewing || this._isComparing; }
		}

		/// <summary>資料を提出した人数を取得または設定します。</summary>
		private int SubmitCount
		{
			get { return this._submitCount; }
			set
			{
				// IsSelectedAll compares against this count, so the selection notifications are
				// raised again along with the can-execute state of the two commands that need
				// documents.
				if (this.SetProperty(ref this._submitCount, value))
				{
					this._readyComparingCommand.RaiseCanExecuteChanged();
					this._beginScreenSharingCommand.RaiseCanExecuteChanged();
					this.OnSelectionChanged();
				}
			}
		}

		/// <summary>項目が選択されたときに使われます。</summary>
		/// <param name="item">イベントが発生した項目を指定します。</param>
		public void OnItemSelected(object item)
		{
			// Selection events are ignored until the documents are loaded and compare-ready mode
			// is on. An entry that is already in _selection is not added twice.
			if (this._documents == null) { return; }
			if (!this._isReadyComparing.Value) { return; }
			var entry = item as ISubmitDocumentViewModel;
			if (entry == null) { return; }
			if (this._selection.Contains(entry)) { return; }
			this._selection.Add(entry);
			this.OnSelectionChanged();
		}

		/// <summary>項目の選択が解除されたときに使われます。</summary>
		/// <param name="item">イベントが発生した項目を指定します。</param>
		public void OnItemDeselected(object item)
		{
			if (this._documents == null) { return; }
			if (!this._isReadyComparing.Value) { return; }
			var entry = item as ISubmitDocumentViewModel;
			if (entry == null) { return; }
			// Removing an entry that is not in the list changes nothing, but the notifications are
			// still raised.
			this._selection.Remove(entry);
			this.OnSelectionChanged();
		}

		#region プレビューの表示の周辺

		/// <summary>プレビューを終了するコマンドを取得します。</summary>
		public ICommand HidePreviewCommand { get; private set; }

		#endregion

		#region メッセージの周辺

		/// <summary>メッセージを編集できるかを取得します。</summary>
		public bool CanEditSubmissionMessage
		{
			// Teachers only. In multi-submission mode the legacy closed flag does not matter. For
			// example, a teacher in legacy mode with the submission closed gets false, and can use
			// the re-open button instead.
			get { return this.IsTeacher && (this.IsMultiSubmissionEnabled || !this.IsLegacySubmissionClosed); }
		}

		/// <summary>提出のメッセージを取得または設定します。</summary>
		public string SubmissionMessage
		{
			get { return this._submissionMessage.Value; }
			private set { this.SetProperty(this._submissionMessage, value); }
		}

		/// <summary>提出のメッセージを更新するためのコマンドを取得します。</summary>
		public ICommand UpdateMessageCommand { get; private set; }

		/// <summary>提出のメッセージの入力に使われるダイアログの ViewModel を取得します。</summary>
		public IQueryTextDialogViewModel QuerySubmissionMessageDialogViewModel
		{
			get { return this._querySubmissionMessageDialogViewModel; }
		}

		/// <summary>提出を再開するボタンを表示するかを取得します。</summary>
		public bool IsVisibleLegacyReOpenSubmissionButton
		{
			// Shown only to a teacher in legacy mode whose submission is closed. This is the case
			// where CanEditSubmissionMessage is false for a teacher.
			get { return this.IsTeacher && !this.IsMultiSubmissionEnabled && this.IsLegacySubmissionClosed; }
		}

		/// <summary>提出を受け付けるコマンドを取得します。</summary>
		public ICommand LegacyReOpenSubmissionCommand { get; private set; }

		#endregion

		#region 提出の枠組みの周辺の設定

		/// <summary>提出の残り時間を表示するかを取得します。</summary>
		public bool IsVisibleSubmissionTimeLeft
		{
			get { return this.IsMultiSubmissionEnabled; }
		}

		/// <summary>提出の終了期限を変更できるかを取得します。</summary>
		public bool CanEditSubmissionExpiryDate
		{
			get { return this.IsTeacher && this.IsMultiSubmissionEnabled; }
		}

		/// <summary>提出が締め切られているかを取得します。</summary>
		public bool IsSubmissionClosed
		{
			get
			{
				// A submission with no deadline counts as closed. The comparison is strict, so at
				// exactly the deadline the submission is still open.
				if (this.SubmissionExpiryDate == null) { return true; }
				return this.ServerNow > this.SubmissionExpiryDate.Value;
			}
		}

		/// <summary>提出の終了期限を取得します。</summary>
		public string SubmissionExpiryDateText
		{
			get
			{
				if (this.SubmissionExpiryDate == null)
				{
					return this._resourceLoader.GetString("Code_NoSubmissionExpiry");
				}
				else
				{
					return DateTimeFormatHelper.ToDateTimeString(this.SubmissionExpiryDate.Value);
				}
			}
		}

		/// <summary>提出の残り時間を取得します。</summary>
		public string SubmissionTimeLeftText
		{
			get
			{
				// A missing deadline reads as no deadline, and a passed deadline reads as closed,
				// before any time-left arithmetic runs.
				if (this.SubmissionExpiryDate == null)
				{
					return this._resourceLoader.GetString("Code_NoSubmissionExpiry");
				}
				if (this.ServerNow > this.SubmissionExpiryDate.Value)
				{
					return this._resourceLoader.GetString("Code_SubmissionClosed");
				}

				// Worked examples: 2 days 5 hours left gives Code_DaysLeft with 2; exactly 24
				// hours gives Code_DayLeft with 1; 3 hours 20 minutes gives Code_HoursLeft with 3;
				// 5 minutes 7 seconds gives Code_MinutesSecondsLeft with "05" and "07"; 42 seconds
				// gives Code_SecondsLeft with 42.
				TimeSpan time = this.SubmissionExpiryDate.Value - this.ServerNow;
				if (time.TotalDays > 1)
				{
					return string.Format(CultureInfo.CurrentUICulture, this._resourceLoader.GetString("Code_DaysLeft"), time.Days);
				}
				if (time.TotalDays >= 1)
				{
					return string.Format(CultureInfo.CurrentUICulture, this._resourceLoader.GetString("Code_DayLeft"), time.Days);
				}
				if (time.TotalHours > 1)
				{
					return string.Format(CultureInfo.CurrentUICulture, this._resourceLoader.GetString("Code_HoursLeft"), time.Hours);
				}
				if (time.TotalHours >= 1)
				{
					return string.Format(CultureInfo.CurrentUICulture, this._resourceLoader.GetString("Code_HourLeft"), time.Hours);
				}
				if (time.TotalMinutes >= 1)
				{
					return string.Format(CultureInfo.CurrentUICulture, this._resourceLoader.GetString("Code_MinutesSecondsLeft"),
						time.Minutes.ToString("D2", CultureInfo.CurrentUICulture),
						time.Seconds.ToString("D2", CultureInfo.CurrentUICulture));
				}
				return string.Format(CultureInfo.CurrentUICulture, this._resourceLoader.GetString("Code_SecondsLeft"), time.Seconds);
			}
		}

		/// <summary>提出の終了期限を設定するためのコマンドを取得します。</summary>
		public ICommand UpdateExpiryDateCommand { get; private set; }

		/// <summary>提出の終了期限の設定に使われるダイアログの ViewModel を取得します。</summary>
		public IExpiryDateSettingDialogViewModel ExpiryDateSettingDialogViewModel
		{
			get { return this._expiryDateSettingDialogViewModel; }
		}

		#endregion

		#region 画面共有

		/// <summary>画面共有のボタンを表示するかを取得します。</summary>
		public bool IsVisibleScreenSharingButton
		{
			get { return this.IsTeacher; }
		}

		/// <summary>画面を共有するコマンドを取得します。</summary>
		public ICommand BeginScreenSharingCommand
		{
			get { return this._beginScreenSharingCommand; }
		}

		#endregion

		#region マスクの周辺

		/// <summary>資料の中央のマスクのボタンを表示するかを取得します。</summary>
		public bool IsVisibleToggleMaskButton
		{
			get { return this.IsTeacher; }
		}

		/// <summary>資料の中央のマスク表示にしているかを取得または設定します。</summary>
		public bool IsMasked
		{
			get { return this._isMasked; }
			private set
			{
				// The mask state lives here and is mirrored into the loaded collection.
				// SaveSubmissionSettings persists it together with PreviewMode.
				if (this.SetProperty(ref this._isMasked, value))
				{
					if (this._documents != null)
					{
						this._documents.IsMasked = value;
					}
				}
			}
		}

		/// <summary>資料の中央のマスクを切り替えるコマンドを取得します。</summary>
		public ICommand ToggleMaskCommand { get; private set; }

		#endregion

		#region プレビューの方法

		/// <summary>プレビューの方法のボタンを表示するかを取得します。</summary>
		public bool IsVisiblePreviewModeButton
		{
			// Hidden only for a non-teacher while the mode is SuppressName, so a student cannot
			// leave the anonymous view chosen by the teacher.
			get { return this.IsTeacher || this.PreviewMode != SubmissionPreviewMode.SuppressName; }
		}

		/// <summary>提出者を表示しないが選択できるかを取得します。</summary>
		public bool CanSelectSuppressName
		{
			get { return this.IsTeacher; }
		}

		/// <summary>プレビューの方法を取得または設定します。</summary>
		public SubmissionPreviewMode PreviewMode
		{
			get { return this._previewMode; }
			private set
			{
				// ApplyPreviewMode pushes the new mode into the collection and sets the reporter's
				// anonymous flag. Setting the same mode again does neither.
				if (this.SetProperty(ref this._previewMode, value))
				{
					this.OnPropertyChanged("IsVisiblePreviewModeButton");
					this.ApplyPreviewMode();
				}
			}
		}

		/// <summary>提出の日付の昇順というプレビューの方法に切り替えるコマンドを取得します。</summary>
		public ICommand SetOrderByTimestampAscendingCommand { get; private set; }

		/// <summary>提出の日付の降順というプレビューの方法に切り替えるコマンドを取得します。</summary>
		public ICommand SetOrderByTimestampDescendingCommand { get; private set; }

		/// <summary>提出のサインイン ID の順というプレビューの方法に切り替えるコマンドを取得します。</summary>
		public ICommand SetOrderBySignInIdCommand { get; private set; }

		/// <summary>提出者を表示しないというプレビューの方法に切り替えるコマンドを取得します。</summary>
		public ICommand SuppressNameCommand { get; private set; }

		#endregion

		#region 模範解答の表示の周辺

		/// <summary>模範解答の表示のためのボタンを表示するかを取得します。</summary>
		public bool IsVisibleRevealButton
		{
			get { return this.IsTeacher && this.IsMultiSubmissionEnabled; }
		}

		/// <summary>模範解答を公開しているかを取得します。</summary>
		public bool IsReveal
		{
			get
			{
				// YesIfClosed follows IsSubmissionClosed. Any value other than Yes or YesIfClosed
				// counts as not revealed.
				switch (this.RevealAnswer)
				{
					case RevealAnswer.Yes:
						return true;
					case RevealAnswer.YesIfClosed:
						return this.IsSubmissionClosed;
					case RevealAnswer.No:
					default:
						return false;
				}
			}
		}

		/// <summary>模範解答を公開するコマンドを取得します。</summary>
		public ICommand StartRevealAnswerCommand { get; private set; }

		/// <summary>模範解答の公開を終了するコマンドを取得します。</summary>
		public ICommand EndRevealAnswerCommand { get; private set; }

		#endregion

		#region 比較

		/// <summary>比較を表示するボタンを表示するかを取得します。</summary>
		public bool IsVisibleCompareButton
		{
			// Teachers can always compare. Students can compare only while answers are revealed.
			get { return this.IsTeacher || this.IsReveal; }
		}

		/// <summary>比較のために提出物を選択する状態にしているかを取得します。</summary>
		public IBooleanViewModel IsReadyComparing
		{
			get { return this._isReadyComparing; }
		}

		/// <summary>すべてを選択しているかを取得します。</summary>
		public bool IsSelectedAll
		{
			// Uses >= so an empty list counts as all selected. For example, 0 selected with 0
			// submitted gives true, so ToggleSelection then calls DeselectAll.
			get { return this.SelectedCount >= this.SubmitCount; }
		}

		/// <summary>選択しているかを取得します。</summary>
		public bool IsSelectedAny
		{
			get { return this.SelectedCount > 0; }
		}

		/// <summary>選択している数を取得します。</summary>
		public int SelectedCount
		{
			get { return this._selection.Count; }
		}

		/// <summary>比較の状態にしてから提出物を選択するためのコマンドを取得します。</summary>
		public ICommand ReadyComparingCommand
		{
			get { return this._readyComparingCommand; }
		}

		/// <summary>提出物の選択を変更するコマンドを取得します。</summary>
		public ICommand ToggleSelectionCommand { get; private set; }

		/// <summary>比較を中断するコマンドを取得します。</summary>
		public ICommand CancelComparingCommand { get; private set; }

		/// <summary>比較を表示するコマンドを取得します。</summary>
		public ICommand CompareCommand
		{
			get { return this._compareCommand; }
		}

		#endregion

		#region 比較の周辺の登場人物

		/// <summary>比較のダイアログの ViewModel を取得します。</summary>
		public ICompareDocumentDialogViewModel CompareDocumentDialogViewModel
		{
			get { return this._compareDocumentDialogViewModel; }
		}

		#endregion

		#region プレビューの周辺の登場人物

		/// <summary>提出物の一覧を取得します。</summary>
		public IEnumerable<ISubmitDocumentViewModel> Documents
		{
			get { return this._documents; }
		}

		/// <summary>文書のプレビューのダイアログの ViewModel を取得します。</summary>
		public IDocumentPreviewDialogViewModel DocumentPreviewDialogViewModel
		{
			get { return this._previewDialogViewModel; }
		}

		/// <summary>送り直しの通知を表示するかを取得します。</summary>
		public IBooleanViewModel ShowSentBackNotification
		{
			get { return this._showSentBackNotification; }
		}

		#endregion

		#region 要素の処理

		/// <summary>残り時間のカウンタのイベント処理。</summary>
		/// <param name="sender">イベントの発生元を指定します。</param>
		/// <param name="e">イベントのデータを指定します。</param>
		private void _countDownTimer_Tick(object sender, object e)
		{
			// Skips ticks that arrive after the timer was stopped, and ticks with no submission or
			// clock loaded. Once the deadline passes the timer stops itself, and
			// UpdateCountDownTimer can start it again if the deadline is extended.
			if (!this._countDownTimer.IsEnabled) { return; }

			if (this._submissionNumber == 0) { return; }
			if (this._serverClock == null) { return; }
			this.ServerNow = this._serverClock.ServerNow;
			if (this.IsSubmissionClosed)
			{
				this._countDownTimer.Stop();
			}
		}

		/// <summary>文書のプレビューのダイアログを表示します。</summary>
		/// <param name="sourceViewModel">プレビューの元となる ViewModel を指定します。</param>
		/// <returns>ダイアログを表示する非同期処理を返します。</returns>
		private async Task ShowPreviewDialogAsync(IDocumentPreviewSourceViewModel sourceViewModel)
		{
			// ロック中や比較の準備中は、プレビューを表示しない
			if (this.IsLocking || this._isReadyComparing.Value) { return; }

			// マスク表示中は、回答の表示を確認する
			if (this.IsMasked && !await this.ConfirmDisplayAnswerAsync())
			{
				// 回答を見せられない場合は、本処理を取りやめる（終了）。
				return;
			}

			// The author id is recorded before the dialog opens, so a submit notification that
			// arrives during the preview can close it.
			this._previewingItemPublisher = sourceViewModel.Publisher.Id;
			this._isPreviewing = true;
			try
			{
				// The frame index is saved before the preview opens. The finally block calls
				// HandleCurrentFrameChanged on the same source once the dialog closes.
				sourceViewModel.SaveCurrentFrameIndex();
				// The page tag uses position 0 when the source has no DocumentView.
				this._operationReporter.ReportBeginPreview(new DocumentPageTag(
					sourceViewModel.DocumentId, sourceViewModel.DocumentView?.CurrentPosition ?? 0, sourceViewModel.Publisher.Id, sourceViewModel.Attachment));
				var args = new DocumentPreviewDialogArgs(sourceViewModel: sourceViewModel,
					isProjectorReady: false, isRemotePointerReady: false, nameSuppressed: IsNameSuppressed(this.PreviewMode));
				DialogResult<CardClip> cmd;
				try
				{
					// These callbacks let the preview step to the previous or next submitted
					// entry, and report each switch through OnReplacePreview.
					args.TryGetPrevDocument = this.TryGetPrevDocument;
					args.TryGetNextDocument = this.TryGetNextDocument;
					args.OnReplacePreview = this.OnReplacePreview;
					cmd = await this._previewDialogViewModel.ShowDialogAsync(args);
				}
				finally
				{
					// Runs even if the dialog throws: it ends the preview report, turns off the
					// shared screen-sharing flag and updates the frame of the source that was last
					// shown.
					this._operationReporter.ReportEndPreview();
					this._isScreenSharing.Value = false;
					args.SourceViewModel?.HandleCurrentFrameChanged();
				}
				// A cancelled preview submits nothing. Otherwise the settings are saved and the
				// chosen clip is passed to Submit, tagged with whether names were hidden.
				if (cmd.IsCancelled) { return; }
				this.SaveSubmissionSettings();
				this.Submit(new SubmittedDocumentData(cmd.Data, IsNameSuppressed(this.PreviewMode)));
			}
			finally
			{
				// Clears the lock and the previewed author even when confirmation, reporting or
				// the dialog fails.
				this._isPreviewing = false;
				this._previewingItemPublisher = 0;
			}
		}

		/// <summary>プレビューを置き換えたときに行う作業。</summary>
		/// <param name="prev">置き換える前のプレビューを指定します。</param>
		/// <param name="next">置き換えたあとのプレビューを指定します。</param>
		private void OnReplacePreview(IDocumentPreviewSourceViewModel prev, IDocumentPreviewSourceViewModel next)
		{
			// The outgoing entry updates its frame, and the incoming entry's frame index is reset.
			// The publisher id moves to the new author before the new begin-preview report is
			// sent.
			prev.HandleCurrentFrameChanged();
			next.ResetCurrentFrameIndex();
			this._previewingItemPublisher = next.Publisher.Id;
			this._operationReporter.ReportBeginPreview(new DocumentPageTag(
				next.DocumentId, next.DocumentView?.CurrentPosition ?? 0, next.Publisher.Id, next.Attachment));
		}

		/// <summary>指定の提出物の前に並んでいる提出済みの資料を返します。</summary>
		/// <param name="viewModel">提出物を提出した人の ViewModel を指定します。</param>
		/// <returns>前に並んでいる資料の ViewModel を返します。</returns>
		private IDocumentPreviewSourceViewModel TryGetPrevDocument(IDocumentPreviewSourceViewModel viewModel)
		{
			// Stepping between entries is allowed only for teachers or once answers are revealed.
			// A null result means there is no neighbour.
			if (!this.IsTeacher && !this.IsReveal) { return null; }

			if (this._documents == null) { return null; }

			// 表示順で提出済みの一覧を生成してから、検索します。
			var entry = viewModel as ISubmitDocumentViewModel;
			if (entry == null) { return null; }
			// The list holds only entries with documents, in display order. For example, with the
			// order [A without a document, B, C] the list is [B, C], so B has no previous entry.
			var documents = this._documents.GetOrder().Where(_ => _.HasDocument).ToList();
			int index = documents.IndexOf(entry);
			if (index <= 0) { return null; }
			return documents[index - 1];
		}

		/// <summary>指定の提出物の後に並んでいる提出済みの資料を返します。</summary>
		/// <param name="viewModel">提出物を提出した人の ViewModel を指定します。</param>
		/// <returns>後に並んでいる資料の ViewModel を返します。</returns>
		private IDocumentPreviewSourceViewModel TryGetNextDocument(IDocumentPreviewSourceViewModel viewModel)
		{
			if (!this.IsTeacher && !this.IsReveal) { return null; }

			if (this._documents == null) { return null; }

			// 表示順で提出済みの一覧を生成してから、検索します。
			var entry = viewModel as ISubmitDocumentViewModel;
			if (entry == null) { return null; }
			var documents = this._documents.GetOrder().Where(_ => _.HasDocument).ToList();
			int index = documents.IndexOf(entry);
			// At the last index there is no next entry. For example, in [B, C] the next of B is C
			// and the next of C is null.
			if (index >= documents.Count - 1) { return null; }
			return documents[index + 1];
		}

		/// <summary>選択した提出物の比較を表示します。</summary>
		/// <returns>ダイアログの表示を表す非同期処理を返します。</returns>
		private async Task CompareAsync()
		{
			// Compares the current selection, without starting screen sharing.
			await this.CompareAsync(this._selection, false);
		}

		/// <summary>指定した提出物の比較を表示します。</summary>
		/// <param name="documents">比較する提出物を指定します。</param>
		/// <param name="beScreenSharing">画面共有を開始するかを指定します。</param>
		/// <returns>ダイアログの表示を表す非同期処理を返します。</returns>
		private async Task CompareAsync(IList<ISubmitDocumentViewModel> documents, bool beScreenSharing)
		{
			// An empty list does nothing, and neither does a call while another dialog is open.
			// Masked answers need confirmation first.
			if (documents.Count <= 0) { return; }

			if (this.IsLocking) { return; }

			if (this.IsMasked)
			{
				// 回答を見せられない場合は、本処理を取りやめる（終了）。
				if (!await this.ConfirmDisplayAnswerAsync()) { return; }
			}

			try
			{
				// The flag is set inside the try so the outer finally clears it whatever happens
				// next.
				this._isComparing = true;
				foreach (var entry in documents)
				{
					entry.SaveCurrentFrameIndex();
				}
				// The begin and end comparison reports are paired by the inner finally.
				this._operationReporter.ReportBeginComparison();
				try
				{
					var cmd = await this._compareDocumentDialogViewModel.ShowDialogAsync(
						documents, this._operationReporter, this.IsTeacher, IsNameSuppressed(this.PreviewMode), beScreenSharing);
					// Cancel returns at once, but the inner finally still ends the report, clears
					// screen sharing and updates the frames.
					if (cmd.IsCancelled) { return; }
					this.SaveSubmissionSettings();
					this.Submit(new SubmittedDocumentData(cmd.Data, IsNameSuppressed(this.PreviewMode)));
				}
				finally
				{
					this._operationReporter.ReportEndComparison();
					this._isScreenSharing.Value = false;
					foreach (var entry in this._selection)
					{
						entry.HandleCurrentFrameChanged();
					}
				}
			}
			finally
			{
				this._isComparing = false;
			}
		}

		/// <summary>提出設定を保存します。</summary>
		private void SaveSubmissionSettings()
		{
			// Nothing is saved without a session, or when the course has no remote id of its own.
			// Settings are stored per user, per course and per submission number.
			if (this._noteSession == null || this._noteSession.Course.RemoteCourseId == 0) { return; }
			this._submissionSettingsRepository.SaveSubmissionPreviewSettings(
				this._noteSession.SignedInUser, this._noteSession.Course.RemoteCourseId, this._submissionNumber,
				new SubmissionPreviewSettings(this.IsMasked, this.PreviewMode));
		}

		/// <summary>提出を再開するコマンドの処理。</summary>
		/// <returns>コマンドの処理を表す非同期処理を返します。</returns>
		private async Task ReOpenSubmissionAsync()
		{
			// Shows progress and uses the dialog's token; if no token can be had, nothing is sent.
			// The server answers with the number that replaces _submissionNumber, and the
			// suppress-name state is then sent again under that number.
			using (var progress = this._showProgressState.BeginProcessing())
			using (var cts = this.TryGetDialogCancellationToken())
			{
				if (cts != null)
				{
					this._submissionNumber = await this._noteSession.LegacyReOpenSubmissionAsync(this._submissionNumber, cts.Token);
					this.IsLegacySubmissionClosed = false;
					await this.SetSubmissionSuppressNameStateAsync();
				}
			}
		}

		/// <summary>提出のメッセージを変更するコマンドの処理。</summary>
		/// <returns>コマンドの処理を表す非同期処理を返します。</returns>
		private async Task UpdateMessageAsync()
		{
			// A message dialog is shown first, prefilled with the current message. Returning false
			// from it leaves everything unchanged.
			if (!this.CanEditSubmissionMessage) { return; }

			using (var cts = this.TryGetDialogCancellationToken())
			{
				if (cts != null)
				{
					if (!await this._querySubmissionMessageDialogViewModel.ShowDialogAsync(
						this.SubmissionMessage, true, false, 110)) { return; }
					using (var progress = this._showProgressState.BeginProcessing())
					{
						// Multi-submission mode updates by submission number and needs a nonzero
						// number. Legacy mode updates the current legacy submission and skips the
						// update when it is closed.
						if (this.IsMultiSubmissionEnabled)
						{
							if (this._submissionNumber == 0) { return; }
							await this._noteSession.UpdateSubmissionMessageAsync(
								this._submissionNumber, this._querySubmissionMessageDialogViewModel.Text, cts.Token);
						}
						else
						{
							if (this.IsLegacySubmissionClosed) { return; }
							await this._noteSession.LegacyUpdateSubmissionMessageAsync(
								this._querySubmissionMessageDialogViewModel.Text, cts.Token);
						}
						// The local message changes only after the server call returns without
						// throwing.
						this.SubmissionMessage = this._querySubmissionMessageDialogViewModel.Text;
					}
				}
			}
		}

		/// <summary>指定した提出物のプレビューを表示します。</summary>
		/// <param name="args">ダイアログの指定を指定します。</param>
		/// <returns>処理内容を表す非同期操作。</returns>
		public async Task<DialogResult<SubmittedDocumentData>> ShowDialogAsync(ShowSubmissionPreviewArgs args)
		{
			// The body runs inside DialogSource's ShowDialogAsync with its cancellation token. It
			// sets up all per-session state before the view gets the document list.
			return await this.ShowDialogAsync(async cancellationToken =>
			{
				this._showSentBackNotification.Value = false;
				// Pushes an empty print callback for as long as the dialog is open.
				// OnReleaseDialogAsync disposes it.
				this._printScenePeriod = this._printService.PushCallback(new PrintEmptyCallback());
				this._noteSession = args.NoteSession;
				// A new reporter is made each time the dialog opens, from the session, the
				// screen-sharing flag in the arguments and the sync state when a status view model
				// exists.
				this._operationReporter = new DocumentsOperationReporter(this._eventAggregator, args.NoteSession, args.IsScreenSharing, this._screenSharingStatusViewViewModel?.SyncState);
				this._noteSession.SubmitNotified += this.OnSubmitNotified;
				this._noteSession.SubmissionNotified += this._noteSession_SubmissionNotified;
				// The event handlers are subscribed on the UI thread. The tokens are kept so
				// OnReleaseDialogAsync can unsubscribe them.
				this._offlineErrorEventToken = this._realtimeCommunicationErrorEvent.Subscribe(
					this.OnRealtimeCommunicationError, ThreadOption.UIThread);
				this._networkStatusChangedEventToken = this._networkStatusChangedEvent.Subscribe(
					this.OnNetworkStatusChanged, ThreadOption.UIThread);
				this._userStatusChangedEventToken =
					this._userStatusChangedEvent.Subscribe(this.OnUserStatusChanged, ThreadOption.UIThread);
				this.IsMultiSubmissionEnabled = args.IsMultiSubmissionEnabled;
				// Only the Teacher role counts as teacher. Every other role gets the student view.
				this.IsTeacher = args.NoteSession.SignedInUser.PersonalUser.Role == Role.Teacher;
				this._serverClock = args.ServerClock;
				this._submissionNumber = args.SubmissionNumber;
				this.SubmissionMessage = args.SubmissionMessage;
				var settings = this._submissionSettingsRepository.RestoreSubmissionPreviewSettings(
					args.NoteSession.SignedInUser, args.NoteSession.Course.RemoteCourseId, args.SubmissionNumber);
				this.IsMasked = settings.IsMasked;
				// HideAuthor in the arguments forces SuppressName. Otherwise the mode saved for
				// this user, course and submission is restored.
				this.PreviewMode = args.HideAuthor ? SubmissionPreviewMode.SuppressName : settings.Mode;
				this.RevealAnswer = args.RevealAnswer;
				this.SubmissionExpiryDate = args.ExpiryDate;
				// ServerNow is set after the deadline, so the closed and reveal values are
				// computed from both before the collection copies them.
				this.ServerNow = this._serverClock.ServerNow;
				this.IsCurrentUserSubmitted = args.HasSubmitted;
				// In multi-submission mode the legacy flag is simply set. In legacy mode the
				// submission is open only while the server's current legacy submission has this
				// number; with no current submission it counts as closed.
				if (this.IsMultiSubmissionEnabled)
				{
					this.IsLegacySubmissionClosed = true;
				}
				else
				{
					var tag = await args.NoteSession.GetLegacyCurrentSubmissionAsync(cancellationToken);
					if (tag != null)
					{
						this.IsLegacySubmissionClosed = (tag.Number != args.SubmissionNumber);
					}
					else
					{
						this.IsLegacySubmissionClosed = true;
					}
				}
				// Starts the countdown only in multi-submission mode with an open deadline.
				this.UpdateCountDownTimer();
				// The collection receives snapshot values of the deadline, mode, reveal state and
				// mask. The setters then keep it in sync once _documents is assigned below.
				var documents = new SubmitDocumentCollection(
					this._eventAggregator, this._resourceLoader, this._safeCommandFactory, args.NoteSession,
					this._clipViewModelFactory, this._operationReporter,
					this.ShowPreviewDialogAsync, this._compareDocumentDialogViewModel.ShowPreviewDialogAsync,
					this.IsReadyComparing, this._isScreenSharing, this._screenSharingStatusViewViewModel?.SyncState,
					this._submissionMessage, this.SubmissionExpiryDate, this.PreviewMode, this.IsReveal, this.IsMasked);
				// User statuses are merged before the submitted documents, so the collection has
				// an entry per user before the documents are attached.
				var userList = await args.NoteSession.ListUserStatusAsync(false, cancellationToken);
				documents.MergeUserStatusInfoList(userList);
				long currentUserId = this._noteSession.SignedInUser.PersonalUser.Id;
				if (this.IsMultiSubmissionEnabled)
				{
					var commandResult = await args.NoteSession.GetSubmissionDetailsAsync(args.SubmissionNumber, cancellationToken);
					this.SubmissionMessage = commandResult.SubmissionMessage;
					this.RevealAnswer = commandResult.RevealAnswer;
					// The server's details override the mode: hidden authors force SuppressName,
					// and a cleared hide flag drops SuppressName back to ascending timestamp
					// order.
					if (commandResult.HideAuthor)
					{
						this.PreviewMode = SubmissionPreviewMode.SuppressName;
					}
					else if (this.PreviewMode == SubmissionPreviewMode.SuppressName)
					{
						this.PreviewMode = SubmissionPreviewMode.OrderByTimestampAscending;
					}
					documents.MergeSubmittedDocumentInfoList(commandResult.Documents);
					// The flag is only ever raised here, never cleared. Arguments that already say
					// submitted keep it true.
					if (commandResult.Documents.Any(it => it.AuthorId == currentUserId))
					{
						this.IsCurrentUserSubmitted = true;
					}
				}
				else
				{
					var submissionDocuments = await args.NoteSession.ListSubmitDocumentsAsync(args.SubmissionNumber, cancellationToken);
					documents.MergeSubmittedDocumentInfoList(submissionDocuments);
					if (submissionDocuments.Any(it => it.AuthorId == currentUserId))
					{
						this.IsCurrentUserSubmitted = true;
					}
				}
				// The submitted count is set before _documents is assigned. After that,
				// ApplyPreviewMode pushes the mode into the new collection and the view is told to
				// re-read Documents.
				this.SubmitCount = documents.Count(entry => entry.HasDocument);
				this._documents = documents;
				this.ApplyPreviewMode();
				this.OnPropertyChanged("Documents");
				this.OnPropertyChanged("SubmissionExpiryDateStyleIndex");
				this.OnSelectionChanged();
			});
		}

		/// <summary>提出に関する通知を処理します。</summary>
		/// <param name="sender">通知の送信元を指定します。</param>
		/// <param name="e">通知の内容を指定します。</param>
		private void _noteSession_SubmissionNotified(object sender, SubmissionNotification e)
		{
			// Session notifications are marshalled to the UI thread, and any exception is handed
			// to the exception service.
			UIThreadDispatcher.Dispatch(() =>
			{
				try
				{
					// Notifications that arrive after the dialog is disabled or released are
					// dropped.
					if (!this.IsEnabled || this._noteSession == null)
					{ return; }

					switch (e.SubmissionAction)
					{
						case SubmissionNotificationAction.New:
							// A new submission that replaces this one takes over its number. For
							// example, with current 5, replaced 5 and new 6, the number becomes 6,
							// and in legacy mode the submission reads as open.
							if (e.ReplaceSubmissionNumber != null)
							{
								if (e.ReplaceSubmissionNumber.Value == _submissionNumber)
								{
									_submissionNumber = e.SubmissionNumber;
								}
							}
							if (!IsMultiSubmissionEnabled)
							{
								IsLegacySubmissionClosed = (e.SubmissionNumber != _submissionNumber);
							}
							break;
						case SubmissionNotificationAction.Update:
							// Only updates to this submission apply, and each null field leaves
							// its value unchanged.
							if (e.SubmissionNumber == _submissionNumber)
							{
								if (e.SubmissionMessage != null) { SubmissionMessage = e.SubmissionMessage; }
								if (e.Expiry != null)
								{
									// ServerNow is refreshed before the new deadline is set, so
									// closed and reveal are judged against the current time. Then
									// the timer is started or stopped.
									this.ServerNow = this._serverClock.ServerNow;
									this.SubmissionExpiryDate = e.Expiry;
									this.UpdateCountDownTimer();
								}
								if (e.HideAuthor != null)
								{
									if (e.HideAuthor.Value)
									{
										PreviewMode = SubmissionPreviewMode.SuppressName;
									}
									else if (PreviewMode == SubmissionPreviewMode.SuppressName)
									{
										PreviewMode = SubmissionPreviewMode.OrderByTimestampAscending;
									}
								}
								if (e.RevealAnswer != null)
								{
									RevealAnswer = e.RevealAnswer.Value;
								}
							}
							break;
						// Delete and Close only matter in legacy mode, and only for this
						// submission, which then counts as closed.
						case SubmissionNotificationAction.Delete:
							if (!this.IsMultiSubmissionEnabled)
							{
								if (e.SubmissionNumber == _submissionNumber)
								{
									IsLegacySubmissionClosed = true;
								}
							}
							break;
						case SubmissionNotificationAction.Close:
							if (!IsMultiSubmissionEnabled)
							{
								if (e.SubmissionNumber == _submissionNumber)
								{
									IsLegacySubmissionClosed = true;
								}
							}
							break;
					}
				}
				catch (Exception ex)
				{
					this._exceptionHandlingService.HandleException(ex);
				}
			});
		}

		/// <summary>提出の残り時間のカウンターを更新します。</summary>
		private void UpdateCountDownTimer()
		{
			// Runs only in multi-submission mode before the deadline, and stops in every other
			// case.
			if (this.IsMultiSubmissionEnabled && !this.IsSubmissionClosed)
			{
				this._countDownTimer.Start();
			}
			else
			{
				this._countDownTimer.Stop();
			}
		}

		/// <summary>提出物が提出されたときに使われます。</summary>
		/// <param name="sender">イベントの発生元を指定します。</param>
		/// <param name="e">イベントのデータを指定します。</param>
		private void OnSubmitNotified(object sender, SubmitNotifiedEventArgs e)
		{
			// Handles one submitted document on the UI thread, but only for this submission and
			// only while the dialog is open and loaded.
			UIThreadDispatcher.Dispatch(() =>
			{
				try
				{
					if (!this.IsEnabled) { return; }
					if (this._submissionNumber != e.SubmissionNumber) { return; }
					if (this._documents == null) { return; }
					if (this._noteSession == null) { return; }

					// If the author being previewed resubmits, the preview closes and the new
					// document is merged in.
					if (this._previewingItemPublisher == e.DocumentInfo.AuthorId)
					{
						this._previewDialogViewModel.CancelDialog();
					}

					// The comparison dialog is told before and after the merge, so it can react to
					// this author's document changing.
					this._compareDocumentDialogViewModel.NotifyDocumentsChanging(e.DocumentInfo.AuthorId);
					this._documents.MergeSubmittedDocumentInfo(e.DocumentInfo);
					this.SubmitCount = this._documents.Count(entry => entry.HasDocument);
					this._compareDocumentDialogViewModel.NotifyDocumentsChanged();
					if (e.DocumentInfo.AuthorId == this._noteSession.SignedInUser.PersonalUser.Id)
					{
						this.IsCurrentUserSubmitted = true;
					}
				}
				catch (Exception ex)
				{
					this._exceptionHandlingService.HandleException(ex);
				}
			});
		}

		/// <summary>ユーザーの状態が更新されたときに使われます。</summary>
		/// <param name="statusInfo">ユーザーの状態を指定します。</param>
		private void OnUserStatusChanged(UserStatusInfo statusInfo)
		{
			// Merges a user's status and recounts the entries with documents. The event is
			// subscribed on the UI thread.
			if (!this.IsEnabled) { return; }
			if (this._documents == null) { return; }
			this._documents.MergeUserStatusInfo(statusInfo);
			this.SubmitCount = this._documents.Count(entry => entry.HasDocument);
		}

		/// <summary>ネットワーク接続の状態が変化したときに使われます。</summary>
		/// <param name="isAvailable">ネットワーク接続が有効である場合は true。それ以外の場合は false。</param>
		private void OnNetworkStatusChanged(bool isAvailable)
		{
			// Only the transition to offline matters. Each child dialog that is open is told.
			if (isAvailable) { return; }
			if (this._compareDocumentDialogViewModel.IsEnabled)
			{
				this._compareDocumentDialogViewModel.OnOffline();
			}
			if (this._previewDialogViewModel.IsEnabled)
			{
				this._previewDialogViewModel.OnOffline();
			}
		}

		/// <summary>RealtimeCommunicationError の処理。</summary>
		/// <param name="ex">掴んだ例外を指定します。</param>
		private void OnRealtimeCommunicationError(Exception ex)
		{
			if (!this.IsEnabled) { return; }
			// An HTTP access error while the network is down is handled as going offline. Every
			// other error goes to the exception service.
			if (ex is HttpAccessException && !this._networkStatusMonitor.IsAvailable)
			{
				// オフライン時は、例外として扱わずにオフラインの処理を行う
				if (this._compareDocumentDialogViewModel.IsEnabled)
				{
					this._compareDocumentDialogViewModel.OnOffline();
				}
				if (this._previewDialogViewModel.IsEnabled)
				{
					this._previewDialogViewModel.OnOffline();
				}
				return;
			}
			this._exceptionHandlingService.HandleException(ex);
		}

		/// <summary>ダイアログを解放するときの処理。状態の破棄 は、操作後にも状態を見ているので、Cancel ではなくこちらに書きます。</summary>
		/// <returns>表示のタスク。</returns>
		protected override async Task OnReleaseDialogAsync()
		{
			// Pending suppress-name sends finish first, while _noteSession is still set, because
			// the queued work returns early once it is null.
			await this._modeChangExecutor.FlushAsync();

			// Each subscription and the print callback is disposed at most once, and its field is
			// cleared.
			if (this._printScenePeriod != null) { this._printScenePeriod.Dispose(); this._printScenePeriod = null; }
			if (this._userStatusChangedEventToken != null) { this._userStatusChangedEventToken.Dispose(); this._userStatusChangedEventToken = null; }
			if (this._networkStatusChangedEventToken != null) { this._networkStatusChangedEventToken.Dispose(); this._networkStatusChangedEventToken = null; }
			if (this._offlineErrorEventToken != null) { this._offlineErrorEventToken.Dispose(); this._offlineErrorEventToken = null; }
			if (this._noteSession != null)
			{
				// Detaching the session events stops further notifications from reaching this
				// instance after release.
				this._noteSession.SubmitNotified -= this.OnSubmitNotified;
				this._noteSession.SubmissionNotified -= this._noteSession_SubmissionNotified;
				this._noteSession = null;
			}
			this._countDownTimer.Stop();
			if (this._documents != null)
			{
				this._documents.Clear();
				this._documents = null;
			}
			this._selection.Clear();
			if (this._operationReporter != null)
			{
				await this._operationReporter.DisposeAsync();
				this._operationReporter = null;
			}
			// Resetting SubmitCount to 0 also disables the commands that need documents and raises
			// the selection notifications.
			this._submissionNumber = 0;
			this.SubmitCount = 0;
			this.OnPropertyChanged("Documents");
			this.OnPropertyChanged("SubmissionExpiryDateStyleIndex");
			// Leaves compare-ready mode. DeselectAll returns early here because _documents is
			// already null, and the selection was cleared above.
			this.CancelComparing();
			this._compareCommand.RaiseCanExecuteChanged();
		}

		/// <summary>表示を中断します。この中では状態の破棄をしないでください。</summary>
		private void CancelDialog()
		{
			// Closes any open child dialog and saves the settings before cancelling this dialog.
			// Teardown is left to OnReleaseDialogAsync, because state is still read after the
			// cancel.
			this._querySubmissionMessageDialogViewModel.Cancel();
			this._expiryDateSettingDialogViewModel.Cancel();
			this._previewDialogViewModel.CancelDialog();
			this._compareDocumentDialogViewModel.Cancel();
			this.SaveSubmissionSettings();
			this.Cancel();
		}

		/// <summary>ダイアログを異常終了するときの処理。</summary>
		/// <returns>処理の終了を表す非同期操作。</returns>
		protected override async Task OnAbortDialogAsync()
		{
			// The child dialogs are aborted one after another, in the same order CancelDialog
			// cancels them.
			await this._querySubmissionMessageDialogViewModel.AbortDialogAsync();
			await this._expiryDateSettingDialogViewModel.AbortDialogAsync();
			await this._previewDialogViewModel.AbortDialogAsync();
			await this._compareDocumentDialogViewModel.AbortDialogAsync();
		}

		/// <summary>指定したプレビューの方法が提出者を表示しないかを取得します。</summary>
		/// <param name="mode">プレビューの方法を指定します。</param>
		/// <returns>提出者を表示しない場合は true。それ以外の場合は false。</returns>
		private static bool IsNameSuppressed(SubmissionPreviewMode mode)
		{
			return mode == SubmissionPreviewMode.SuppressName;
		}

		/// <summary>プレビューの方法を反映します。</summary>
		private void ApplyPreviewMode()
		{
			// The mode is pushed into the collection when one is loaded. The reporter, when one
			// exists, is set to anonymous for SuppressName.
			if (this._documents != null)
			{
				this._documents.PreviewMode = this._previewMode;
			}
			var isAnonymous = IsNameSuppressed(this._previewMode);
			this._operationReporter?.SetAnonymous(isAnonymous); 
		}

		/// <summary>提出者を表示しない形式にプレビューの方法を切り替えるコマンドの処理。</summary>
		/// <returns>コマンドの処理を表す非同期処理を返します。</returns>
		private async Task SuppressNameAsync()
		{
			// Entering SuppressName needs no confirmation. Leaving it goes through
			// ConfirmExitNameSuppressionAsync.
			this.PreviewMode = SubmissionPreviewMode.SuppressName;
			await this.SetSubmissionSuppressNameStateAsync();
		}

		/// <summary>提出者を表示しないかの設定を切り替えます。</summary>
		/// <returns>切り替えを表す非同期操作。</returns>
		private async Task SetSubmissionSuppressNameStateAsync()
		{
			// Earlier queued sends are cancelled so only the latest mode is sent. Students and
			// calls without a session send nothing.
			this._modeChangExecutor.CancelAll();
			await this._modeChangExecutor.RunAsync(async ct =>
			{
				// 提出者を表示しない情報を送信する。
				if (this._noteSession == null || !this.IsTeacher) { return; }
				await this._noteSession.SetSubmissionSuppressNameStateAsync(
					this._submissionNumber, IsNameSuppressed(this._previewMode), ct);
			});
		}

		/// <summary>提出者を表示しない状態を解除する直前に確認を行います。</summary>
		/// <returns>解除が許可される場合は true。それ以外の場合は false。</returns>
		private async Task<bool> ConfirmExitNameSuppressionAsync()
		{
			// Two buttons: Cancel with id false and OK with id true. Any null result counts as
			// declined.
			var command = await this._messageDialogService.ShowResourceAsync(
				new ResourceStringResolver("Code_ConfirmExitSubmitterNameSuppression"), new IDialogCommand[]
				{
					new ResourceDialogCommand
					{
						Id = false,
						Label = new ResourceStringResolver("Code_Cancel"),
						CommandType = DialogCommandType.Cancel,
					},
					new ResourceDialogCommand
					{
						Id = true,
						Label = new ResourceStringResolver("Code_Ok"),
					},
				});
			return ((command != null) && (bool)command);
		}

		/// <summary>回答を表示する直前に確認を行います。</summary>
		/// <returns>表示が許可される場合は true。それ以外の場合は false。</returns>
		private async Task<bool> ConfirmDisplayAnswerAsync()
		{
			// The same two-button pattern, asked before masked answers are shown.
			var command = await this._messageDialogService.ShowResourceAsync(
				new ResourceStringResolver("Code_ConfirmDisplayAnswer"), new IDialogCommand[]
				{
					new ResourceDialogCommand
					{
						Id = false,
						Label = new ResourceStringResolver("Code_Cancel"),
						CommandType = DialogCommandType.Cancel,
					},
					new ResourceDialogCommand
					{
						Id = true,
						Label = new ResourceStringResolver("Code_Ok"),
					},
				});
			return ((command != null) && (bool)command);
		}

		/// <summary>模範解答を公開する直前に確認を行います。</summary>
		/// <returns>公開が許可される場合は true。それ以外の場合は false。</returns>
		private async Task<bool> ConfirmRevealAnswerAsync()
		{
			// The same two-button pattern, asked before answers are revealed to everyone.
			var command = await this._messageDialogService.ShowResourceAsync(
				new ResourceStringResolver("Code_ConfirmRevealAnswer"), new IDialogCommand[]
				{
					new ResourceDialogCommand
					{
						Id = false,
						Label = new ResourceStringResolver("Code_Cancel"),
						CommandType = DialogCommandType.Cancel,
					},
					new ResourceDialogCommand
					{
						Id = true,
						Label = new ResourceStringResolver("Code_Ok"),
					},
				});
			return ((command != null) && (bool)command);
		}

		/// <summary>提出のサインイン ID の順へプレビューの方法を切り替えるコマンドの処理。</summary>
		/// <returns>コマンドの処理を表す非同期処理を返します。</returns>
		private async Task SetOrderBySignInIdAsync()
		{
			// 提出者を表示しない形式から切り替える場合は、確認する
			if (IsNameSuppressed(this.PreviewMode) && !await this.ConfirmExitNameSuppressionAsync()) { return; }

			// Set locally first, then sent, with the suppress-name flag now false.
			this.PreviewMode = SubmissionPreviewMode.OrderBySignInId;
			await this.SetSubmissionSuppressNameStateAsync();
		}

		/// <summary>提出の日付の降順へプレビューの方法を切り替えるコマンドの処理。</summary>
		/// <returns>コマンドの処理を表す非同期処理を返します。</returns>
		private async Task SetOrderByTimestampDescendingAsync()
		{
			// 提出者を表示しない形式から切り替える場合は、確認する
			if (IsNameSuppressed(this.PreviewMode) && !await this.ConfirmExitNameSuppressionAsync()) { return; }

			this.PreviewMode = SubmissionPreviewMode.OrderByTimestampDescending;
			await this.SetSubmissionSuppressNameStateAsync();
		}

		/// <summary>提出の日付の昇順へプレビューの方法を切り替えるコマンドの処理。</summary>
		/// <returns>コマンドの処理を表す非同期処理を返します。</returns>
		private async Task SetOrderByTimestampAscendingAsync()
		{
			// 提出者を表示しない形式から切り替える場合は、確認する
			if (IsNameSuppressed(this.PreviewMode) && !await this.ConfirmExitNameSuppressionAsync()) { return; }

			this.PreviewMode = SubmissionPreviewMode.OrderByTimestampAscending;
			await this.SetSubmissionSuppressNameStateAsync();
		}

		/// <summary>資料の中央のマスク表示を切り替えます。</summary>
		private void ToggleMask()
		{
			// Only the local state and the collection change. The value is persisted by
			// SaveSubmissionSettings.
			this.IsMasked = !this.IsMasked;
		}

		/// <summary>比較のための選択状態を解除します。</summary>
		private void CancelComparing()
		{
			// Leaving compare mode drops every selection.
			this._isReadyComparing.Value = false;
			this.DeselectAll();
		}

		/// <summary>比較のための選択状態にします。</summary>
		private void ReadyComparing()
		{
			// Entering compare mode starts from an empty selection.
			this.DeselectAll();
			this._isReadyComparing.Value = true;
		}

		/// <summary>選択項目の変更の処理を行います。</summary>
		private void OnSelectionChanged()
		{
			// These computed properties all read _selection or SubmitCount, and the compare
			// command's can-execute state depends on them.
			this.OnPropertyChanged("SelectedCount");
			this.OnPropertyChanged("IsSelectedAny");
			this.OnPropertyChanged("IsSelectedAll");
			this._compareCommand.RaiseCanExecuteChanged();
		}

		/// <summary>画面共有を開始します。</summary>
		/// <returns>操作の表示を表す非同期処理を返します。</returns>
		private async Task BeginScreenSharingAsync()
		{
			if (this._documents == null) { return; }
			// Screen sharing compares every entry with a document, in display order, and ignores
			// the current selection.
			var documents = this._documents.GetOrder().Where(_ => _.HasDocument).ToList();
			if (documents.Count <= 0) { return; }
			await this.CompareAsync(documents, true);
		}

		/// <summary>提出物の選択を変更するコマンドの処理。</summary>
		private void ToggleSelection()
		{
			if (!this.IsReadyComparing.Value) { return; }

			// The toggle selects all unless all are already selected, and it does nothing outside
			// compare mode.
			if (this.IsSelectedAll)
			{
				this.DeselectAll();
			}
			else
			{
				this.SelectAll();
			}
		}

		/// <summary>現在の選択をすべて解除します。</summary>
		private void DeselectAll()
		{
			if (this._documents == null) { return; }
			this._selection.Clear();
			// Clears IsSelected on every entry, including those without documents.
			foreach (var entry in this._documents)
			{
				entry.IsSelected = false;
			}
			this.OnSelectionChanged();
		}

		/// <summary>表示されているすべての項目が選択された状態にします。</summary>
		private void SelectAll()
		{
			if (this._documents == null) { return; }
			this._selection.Clear();
			// Selects, in display order, only the entries with a document, and clears the others.
			var entries = this._documents.GetOrder();
			foreach (var entry in entries)
			{
				if (!entry.HasDocument)
				{
					// 文書が提出されていない場合は選択しない
					entry.IsSelected = false;
				}
				else
				{
					this._selection.Add(entry);
					entry.IsSelected = true;
				}
			}
			this.OnSelectionChanged();
		}

		/// <summary>模範解答の公開を終了するコマンドの処理。</summary>
		/// <returns>コマンドの処理を表す非同期処理を返します。</returns>
		private async Task EndRevealAnswerAsync()
		{
			// セッションがない場合や提出がない場合は、終了する
			if (this._noteSession == null || this._submissionNumber == 0) { return; }

			using (var progress = this._showProgressState.BeginProcessing())
			using (var cts = this.TryGetDialogCancellationToken())
			{
				if (cts != null)
				{
					// The server is updated first, and the local RevealAnswer changes only if that
					// call does not throw.
					await this._noteSession.UpdateRevealAnswerInSubmissionAsync(
						this._submissionNumber, RevealAnswer.No, cts.Token);
					this.RevealAnswer = RevealAnswer.No;
				}
			}
		}

		/// <summary>模範解答を公開するコマンドの処理。</summary>
		/// <returns>コマンドの処理を表す非同期処理を返します。</returns>
		private async Task StartRevealAnswerAsync()
		{
			// セッションがない場合や提出がない場合は、終了する
			if (this._noteSession == null || this._submissionNumber == 0) { return; }

			// The session and the number are checked again after the confirmation, because release
			// can clear them while the dialog waits.
			if (!await this.ConfirmRevealAnswerAsync()) { return; }

			// 確認中にセッションや提出がなくなった場合は、終了する
			if (this._noteSession == null || this._submissionNumber == 0) { return; }

			using (this._showProgressState.BeginProcessing())
			using (var cts = this.TryGetDialogCancellationToken())
			{
				if (cts != null)
				{
					await this._noteSession.UpdateRevealAnswerInSubmissionAsync(
						this._submissionNumber, RevealAnswer.Yes, cts.Token);
					this.RevealAnswer = RevealAnswer.Yes;
				}
			}
		}

		/// <summary>提出の終了期限を変更するコマンドの処理。</summary>
		/// <returns>コマンドの処理を表す非同期処理を返します。</returns>
		private async Task UpdateExpiryDateAsync()
		{
			if (!this.CanEditSubmissionExpiryDate) { return; }

			// The setting dialog gets the session, the number, the clock and the current deadline.
			// Cancel leaves everything as it was.
			var cmd = await this._expiryDateSettingDialogViewModel.ShowDialogAsync(
				this._noteSession, this._submissionNumber, this._serverClock, this.SubmissionExpiryDate);
			if (cmd.IsCancelled) { return; }
			// The time is refreshed before the new deadline is applied, then the countdown is
			// started or stopped to match.
			this.ServerNow = this._serverClock.ServerNow;
			this.SubmissionExpiryDate = cmd.Data;
			this.UpdateCountDownTimer();
		}
		#endregion
	}
}
