/*
 * View model for a dialog that lists the documents handed in for one submission. From that list
 * the user can preview one document, compare several side by side or screen share them, and the
 * card clips picked there come back as the dialog's SubmittedDocumentData result. ShowDialogAsync
 * reads the args, restores saved preview settings, subscribes to session and aggregator events,
 * and builds a SubmitDocumentCollection from the user status and submitted document lists;
 * OnReleaseDialogAsync removes those subscriptions and resets state. Server time, refreshed every
 * 500 ms by a timer, works with the expiry date and the reveal setting to decide closed state,
 * countdown text and answer visibility. Property setters raise notifications for the computed
 * properties that depend on them, and teacher-only actions update the submission on the server
 * through the note session.
 */
#region Using Directives

using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Events.ScreenSharing;
using QuataTix.Events.Services;
using QuataTix.Exceptions;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using QuataTix.ViewModels.Trajectory;
using Prism.Events;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml;

#endregion

namespace QuataTix.ViewModels.DataExchange
{
	public sealed class SubmissionPreviewDialogViewModel
		: DialogSource<IEnumerable<SubmittedDocumentData>>
		, ISubmissionPreviewDialogViewModel
		, IItemSelectionCallback
	{
		/// <summary>
		/// Values returned by SubmissionExpiryDateStyleIndex: 0 when the submission is closed, 1
		/// while open and the current user has not submitted, 2 while open and the user has
		/// submitted.
		/// </summary>
		private const int ExpiryDateSubmissionClosedStyleIndex = 0;
		private const int ExpiryDateNotSubmittedStyleIndex = 1;
		private const int ExpiryDateSubmittedStyleIndex = 2;

		#region [Private] Member Attributes

		private readonly IAppPackageInformationService _appPackageInformationService;

		/// <summary>
		/// Aggregator events fetched once in the constructor. ShowDialogAsync subscribes to them on
		/// the UI thread, and the matching tokens below are disposed in OnReleaseDialogAsync.
		/// </summary>
		private readonly RealtimeCommunicationErrorEvent _realtimeCommunicationErrorEvent;
		private readonly NetworkStatusChangedEvent _networkStatusChangedEvent;
		private readonly UserStatusChangedEvent _userStatusChangedEvent;

		private readonly DocumentAnnotationLayerUpdateEvent _annotationLayerChangedEvent;
		private readonly DocumentExtensionLayerUpdateEvent _extensionLayerChangedEvent;

		/// <summary>
		/// Child dialogs built in the constructor with this instance's services. CancelDialog
		/// cancels all of them and OnAbortDialogAsync aborts all of them.
		/// </summary>
		private readonly DocumentPreviewDialogViewModel _previewDialogViewModel;
		private readonly CompareDocumentDialogViewModel _compareDocumentDialogViewModel;

		private readonly ExpiryDateSettingDialogViewModel _expiryDateSettingDialogViewModel;
		private readonly QueryTextDialogViewModel _querySubmissionMessageDialogViewModel;

		/// <summary>
		/// Runs the server call in SetSubmissionSuppressNameStateAsync. OnReleaseDialogAsync awaits
		/// an empty action on it before it tears anything down.
		/// </summary>
		private readonly TaskRunner _modeChangeExecutor;
		/// <summary>
		/// Each SetSubmissionSuppressNameStateAsync cancels the token it handed out last time
		/// before it takes a new one, so an earlier name-suppression request still in progress sees
		/// cancellation.
		/// </summary>
		private readonly CancellationTokenContext _cancellationTokenContext;

		/// <summary>
		/// Started by UpdateCountDownTimer only in multi-submission mode while the submission is
		/// open. Each tick copies the server clock into ServerNow and stops the timer once the
		/// submission closes.
		/// </summary>
		private readonly DispatcherTimer _countDownTimer;

		private readonly IEventAggregator _eventAggregator;
		private readonly IResourceLoader _resourceLoader;

		private readonly IExceptionHandlingService _exceptionHandlingService;
		private readonly IMessageDialogService _messageDialogService;

		private readonly ISafeCommandFactory _safeCommandFactory;
		private readonly INetworkStatusMonitor _networkStatusMonitor;

		private readonly IPrintService _printService;

		private readonly ICardClipViewModelFactory _clipViewModelFactory;

		/// <summary>
		/// Shared with the child dialogs. Server calls in this class run inside a BeginProcessing
		/// scope on it.
		/// </summary>
		private readonly ProcessState _showProgressState;

		/// <summary>
		/// Shared screen-sharing flag, set back to false whenever a preview or comparison dialog
		/// closes, whether or not it was cancelled.
		/// </summary>
		private readonly BooleanViewModel _isScreenSharing;

		private readonly IScreenSharingStatusViewViewModel _screenSharingStatusViewViewModel;

		private readonly IUserSettingsRepository _userSettingsRepository;

		/// <summary>
		/// Documents picked while IsReadyComparing is true, each held at most once. OnItemSelected
		/// and SelectAll fill it; DeselectAll and OnReleaseDialogAsync clear it. CompareAsync()
		/// passes this list itself to the comparison dialog.
		/// </summary>
		private readonly List<ISubmitDocumentViewModel> _selection;

		/// <summary>
		/// Reset to false when the dialog opens and before each send-back; set to true only after
		/// the last item of a send-back run completes.
		/// </summary>
		private readonly BooleanViewModel _showSentBackNotification;

		/// <summary>
		/// Null until ShowDialogAsync has merged every list into the collection, and null again
		/// after release. Event handlers and commands check it and return early while it is null.
		/// </summary>
		private SubmitDocumentCollection _documents;

		private INoteSession _noteSession;
		private ServerClock _serverClock;
		/// <summary>
		/// Zero means no submission, and the reveal commands return early on zero. The value can
		/// change while the dialog is open: reopening a legacy submission and New notifications
		/// that replace it both assign a new number.
		/// </summary>
		private long _submissionNumber;

		private DocumentsOperationReporter _operationReporter;

		/// <summary>
		/// Publisher id of the document open in the single preview, or 0 when none is open.
		/// OnSubmitNotified compares it with the author of an incoming document and closes the
		/// preview when they match.
		/// </summary>
		private long _previewingItemPublisher;
		/// <summary>
		/// Together with _isComparing this forms IsLocking, which stops a second preview or
		/// comparison from opening while one is already shown.
		/// </summary>
		private bool _isPreviewing;
		private bool _isComparing;

		/// <summary>
		/// Disposable returned when an empty print callback is pushed while the dialog is shown;
		/// disposing it in OnReleaseDialogAsync removes that callback.
		/// </summary>
		private IDisposable _printScenePeriod;

		private SubscriptionToken _userStatusChangedEventToken;
		private SubscriptionToken _networkStatusChangedEventToken;
		private SubscriptionToken _offlineErrorEventToken;
		private SubscriptionToken _annotationLayerChangedSubscriptionToken;
		private SubscriptionToken _extensionLayerChangedSubscriptionToken;

		#endregion


		#region Constructor, Destructor

		/// <summary>
		/// Stores the dependencies and builds the child dialogs and every command. All commands
		/// share one ProcessState instance as their locker. ReadyComparing and BeginScreenSharing
		/// can run only while SubmitCount &gt; 0, and Compare only while IsSelectedAny is true; the
		/// SubmitCount setter and OnSelectionChanged raise CanExecuteChanged so these conditions
		/// are checked again.
		/// </summary>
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
			ICardClipViewModelFactory clipViewModelFactory,
			IServerCapabilitiesViewModel serverCapabilities,
			DrawingSettingsViewModel drawingSettingsViewModel,
			ProcessState showProgressState,
			BooleanViewModel isScreenSharing,
			IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel,
			ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel,
			IUserSettingsRepository userSettingsRepository)
		{
			_appPackageInformationService = appPackageInformationService;

			// A Reference object instead of a plain string: the same instance is passed to
			// SubmitDocumentCollection in ShowDialogAsync, so a later value set through
			// SubmissionMessage is seen through that shared object.
			_submissionMessage = new Reference<string>();

			_eventAggregator = eventAggregator;

			_resourceLoader = resourceLoader;

			_exceptionHandlingService = exceptionHandlingService;
			_messageDialogService = messageDialogService;

			_printService = printService;

			_safeCommandFactory = safeCommandFactory;
			_networkStatusMonitor = networkStatusMonitor;

			_clipViewModelFactory = clipViewModelFactory;
			_showProgressState = showProgressState;

			_isScreenSharing = isScreenSharing;

			_screenSharingStatusViewViewModel = screenSharingStatusViewViewModel;
			_userSettingsRepository = userSettingsRepository;

			_realtimeCommunicationErrorEvent = eventAggregator.GetEvent<RealtimeCommunicationErrorEvent>();
			_networkStatusChangedEvent = eventAggregator.GetEvent<NetworkStatusChangedEvent>();
			_userStatusChangedEvent = eventAggregator.GetEvent<UserStatusChangedEvent>();

			_annotationLayerChangedEvent = eventAggregator.GetEvent<DocumentAnnotationLayerUpdateEvent>();
			_extensionLayerChangedEvent = eventAggregator.GetEvent<DocumentExtensionLayerUpdateEvent>();

			_modeChangeExecutor = new TaskRunner(1);
			_cancellationTokenContext = new CancellationTokenContext();

			_selection = new List<ISubmitDocumentViewModel>();

			// A 500 ms interval means the seconds shown in SubmissionTimeLeftText are refreshed at
			// least once per real second.
			_countDownTimer = new DispatcherTimer
			{
				Interval = TimeSpan.FromMilliseconds(500)
			};
			_countDownTimer.Tick += _countDownTimer_Tick;

			_isReadyComparing = new BooleanViewModel();
			_showSentBackNotification = new BooleanViewModel();
			_expiryDateSettingDialogViewModel = new ExpiryDateSettingDialogViewModel(safeCommandFactory, showProgressState);
			_querySubmissionMessageDialogViewModel = new QueryTextDialogViewModel(safeCommandFactory, resourceLoader.GetString("Code_QuerySubmissionMessage"));

			_previewDialogViewModel = new DocumentPreviewDialogViewModel(
				appPackageInformationService, resourceLoader,
				eventAggregator, safeCommandFactory, exceptionHandlingService, messageDialogService, printService, networkStatusMonitor, webBrowseInformationService,
				serverCapabilities, drawingSettingsViewModel, showProgressState,
				isScreenSharing,
				screenSharingStatusViewViewModel, trajectoryPointerViewViewModel, true, userSettingsRepository: userSettingsRepository);

			_compareDocumentDialogViewModel = new CompareDocumentDialogViewModel(
				appPackageInformationService, resourceLoader,
				eventAggregator, safeCommandFactory, exceptionHandlingService, messageDialogService, printService, networkStatusMonitor, webBrowseInformationService,
				serverCapabilities, drawingSettingsViewModel, showProgressState,
				isScreenSharing,
				screenSharingStatusViewViewModel, trajectoryPointerViewViewModel, userSettingsRepository);

			//--[通常コマンド]--//
			{
				// One locker for every command created in this block.
				var exclusiveLocker = new ProcessState();

				HidePreviewCommand = safeCommandFactory.FromSyncHandler(
					exclusiveLocker,
					CancelDialog);
				UpdateMessageCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					UpdateMessageAsync);
				LegacyReOpenSubmissionCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					ReOpenSubmissionAsync);
				// Kept in a typed field rather than an auto property because the SubmitCount
				// setter must call RaiseCanExecuteChanged on it.
				_readyComparingCommand = safeCommandFactory.FromSyncHandler(
					exclusiveLocker,
					ReadyComparing,
					() => SubmitCount > 0);
				CancelComparingCommand = safeCommandFactory.FromSyncHandler(
					exclusiveLocker,
					CancelComparing);
				_compareCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					CompareAsync,
					() => IsSelectedAny);
				ToggleMaskCommand = safeCommandFactory.FromSyncHandler(
					exclusiveLocker,
					ToggleMask);
				SetOrderByTimestampAscendingCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					SetOrderByTimestampAscendingAsync);
				SetOrderByTimestampDescendingCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					SetOrderByTimestampDescendingAsync);
				SetOrderBySignInIdCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					SetOrderBySignInIdAsync);
				SuppressNameCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					SuppressNameAsync);
				ToggleSelectionCommand = safeCommandFactory.FromSyncHandler(
					exclusiveLocker,
					ToggleSelection);
				UpdateExpiryDateCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					UpdateExpiryDateAsync);
				StartRevealAnswerCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					StartRevealAnswerAsync);
				EndRevealAnswerCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					EndRevealAnswerAsync);
				SendBackToAllCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					SendBackToAllAsync);
				_beginScreenSharingCommand = safeCommandFactory.FromAsyncHandler(
					exclusiveLocker,
					BeginScreenSharingAsync,
					() => SubmitCount > 0);
			}
		}

		#endregion


		#region [Private][Property] IsCurrentUserSubmitted

		/// <summary>
		/// The setter also raises SubmissionExpiryDateStyleIndex, since that index picks 2 or 1
		/// from this flag while the submission is open.
		/// </summary>
		private bool _isCurrentUserSubmitted;

		/// <summary>
		/// 自分が提出済みかの設定状態。
		/// </summary>
		public bool IsCurrentUserSubmitted
		{
			get
			{
				return _isCurrentUserSubmitted;
			}
			private set
			{
				if (SetProperty(ref _isCurrentUserSubmitted, value))
				{
					OnPropertyChanged("SubmissionExpiryDateStyleIndex");
				}
			}
		}

		#endregion


		#region [Private][Property] IsMultiSubmissionEnabled

		/// <summary>
		/// True for multi-submission mode, false for the legacy single-submission flow. The setter
		/// notifies every visibility and edit property whose result depends on the mode.
		/// </summary>
		private bool _isMultiSubmissionEnabled;

		/// <summary>
		/// 複数提出対応かの設定状態。
		/// </summary>
		private bool IsMultiSubmissionEnabled
		{
			get
			{
				return _isMultiSubmissionEnabled;
			}
			set
			{
				if (SetProperty(ref _isMultiSubmissionEnabled, value))
				{
					OnPropertyChanged("CanEditSubmissionMessage");
					OnPropertyChanged("IsVisibleLegacyReOpenSubmissionButton");
					OnPropertyChanged("IsVisibleSubmissionTimeLeft");
					OnPropertyChanged("CanEditSubmissionExpiryDate");
					OnPropertyChanged("IsVisibleRevealButton");
				}
			}
		}

		#endregion


		#region [Private][Property] IsTeacher

		private bool _isTeacher;

		/// <summary>
		/// 教員かの設定状態。
		/// </summary>
		private bool IsTeacher
		{
			get
			{
				return _isTeacher;
			}
			set
			{
				if (SetProperty(ref _isTeacher, value))
				{
					OnPropertyChanged("CanEditSubmissionMessage");
					OnPropertyChanged("IsVisibleLegacyReOpenSubmissionButton");
					OnPropertyChanged("CanEditSubmissionExpiryDate");
					OnPropertyChanged("IsVisibleScreenSharingButton");
					OnPropertyChanged("IsVisibleToggleMaskButton");
					OnPropertyChanged("IsVisibleRevealButton");
					OnPropertyChanged("IsVisiblePreviewModeButton");
					OnPropertyChanged("CanSelectSuppressName");
					OnPropertyChanged("IsVisibleCompareButton");
				}
			}
		}

		#endregion


		#region [Private][Property] IsLegacySubmissionClosed

		private bool _isLegacySubmissionClosed;

		/// <summary>
		/// 旧课题が締め切り済みかの設定状態。
		/// </summary>
		private bool IsLegacySubmissionClosed
		{
			get
			{
				return _isLegacySubmissionClosed;
			}
			set
			{
				if (SetProperty(ref _isLegacySubmissionClosed, value))
				{
					OnPropertyChanged("CanEditSubmissionMessage");
					OnPropertyChanged("IsVisibleLegacyReOpenSubmissionButton");
				}
			}
		}

		#endregion


		#region [Private][Property] ServerNow

		/// <summary>
		/// Copied from ServerClock on open, on each timer tick and before expiry changes. Whenever
		/// it changes, IsReveal is pushed to the collection again, because RevealAnswer.YesIfClosed
		/// depends on closed state and closed state depends on the time.
		/// </summary>
		private DateTimeOffset _serverNow;

		/// <summary>
		/// サーバーの時刻の設定状態。
		/// </summary>
		private DateTimeOffset ServerNow
		{
			get
			{
				return _serverNow;
			}
			set
			{
				if (SetProperty(ref _serverNow, value))
				{
					if (_documents != null)
					{
						_documents.IsReveal = IsReveal;
					}
					OnPropertyChanged("IsSubmissionClosed");
					OnPropertyChanged("SubmissionExpiryDateStyleIndex");
					OnPropertyChanged("SubmissionTimeLeftText");
					OnPropertyChanged("IsReveal");
					OnPropertyChanged("IsVisibleCompareButton");
				}
			}
		}

		#endregion


		#region [Private][Property] SubmissionExpiryDate

		/// <summary>
		/// Null means no expiry, which IsSubmissionClosed treats as closed. A new value is copied
		/// into the collection together with the recomputed IsReveal.
		/// </summary>
		private DateTimeOffset? _submissionExpiryDate;

		/// <summary>
		/// 課題の期限の設定状態。
		/// </summary>
		private DateTimeOffset? SubmissionExpiryDate
		{
			get
			{
				return _submissionExpiryDate;
			}
			set
			{
				if (SetProperty(ref _submissionExpiryDate, value))
				{
					if (_documents != null)
					{
						_documents.ExpiryDate = value;
						_documents.IsReveal = IsReveal;
					}
					OnPropertyChanged("IsSubmissionClosed");
					OnPropertyChanged("SubmissionExpiryDateStyleIndex");
					OnPropertyChanged("SubmissionExpiryDateText");
					OnPropertyChanged("SubmissionTimeLeftText");
					OnPropertyChanged("IsReveal");
					OnPropertyChanged("IsVisibleCompareButton");
				}
			}
		}

		#endregion


		#region [Private][Property] RevealAnswer

		/// <summary>
		/// IsReveal reads this: Yes always reveals, YesIfClosed reveals once the submission is
		/// closed, and any other value hides answers.
		/// </summary>
		private RevealAnswer _revealAnswer;

		private RevealAnswer RevealAnswer
		{
			get
			{
				return _revealAnswer;
			}
			set
			{
				if (SetProperty(ref _revealAnswer, value))
				{
					if (_documents != null)
					{
						_documents.IsReveal = IsReveal;
					}
					OnPropertyChanged("IsReveal");
					OnPropertyChanged("IsVisibleCompareButton");
				}
			}
		}

		#endregion


		#region [Private][Property] IsLocking

		/// <summary>
		/// True while the single preview or the comparison dialog is open.
		/// </summary>
		private bool IsLocking
		{
			get
			{
				return (_isPreviewing || _isComparing);
			}
		}

		#endregion


		#region [Private][Property] SubmitCount

		private int _submitCount;

		/// <summary>
		/// Number of collection entries that have a document. IsSelectedAll compares the selection
		/// against it, so the setter raises the selection notifications as well as the two command
		/// states.
		/// </summary>
		private int SubmitCount
		{
			get
			{
				return _submitCount;
			}
			set
			{
				if (SetProperty(ref _submitCount, value))
				{
					_readyComparingCommand.RaiseCanExecuteChanged();
					_beginScreenSharingCommand.RaiseCanExecuteChanged();

					OnSelectionChanged();
				}
			}
		}

		#endregion


		#region [Private][Property] CanSendBackAll

		/// <summary>
		/// Cached count written by the CanSendBackAll getter, so SendableCountString and the
		/// confirmation message in SendBackToAllAsync show the count computed at the latest
		/// CanSendBackAll read.
		/// </summary>
		private int _sendableCount;

		public bool CanSendBackAll
		{
			get
			{
				// Each read queries the documents again and raises SendableCountString; code that
				// wants the count refreshed raises CanSendBackAll rather than changing the field.
				_sendableCount = ListDocumentsReadyForSendBack()?.Count() ?? 0;
				OnPropertyChanged(nameof(SendableCountString));

				return _sendableCount > 0;
			}
		}

		public string SendableCountString
		{
			get
			{
				// For example, 3 sendable documents give "(3)" and 0 give an empty string.
				return (_sendableCount > 0) ? $"({_sendableCount})" : string.Empty;
			}
		}

		public bool IsVisibleSendBackToAll { get; private set; } = false;

		#endregion


		#region Operations

		#region [ItemsControls.IItemSelectionCallback] ハンドラ

		/// <summary>
		/// Ignored until the collection is loaded and compare-ready mode is on. Items that are not
		/// ISubmitDocumentViewModel and items already selected are skipped, so the selection holds
		/// each document once.
		/// </summary>
		public void OnItemSelected(object item)
		{
			if((_documents == null) ||
				(!IsReadyComparing.Value))
			{
				return;
			}
			var vm = item as ISubmitDocumentViewModel;
			if(vm == null)
			{
				return;
			}
			if(_selection.Contains(item))
			{
				return;
			}
			_selection.Add(vm);

			OnSelectionChanged();
		}
		/// <summary>
		/// Removing a document that is not in the selection leaves the list unchanged, but the
		/// selection notifications are still raised.
		/// </summary>
		public void OnItemDeselected(object item)
		{
			if((_documents == null) ||
				(!IsReadyComparing.Value))
			{
				return;
			}
			var vm = item as ISubmitDocumentViewModel;
			if(vm == null)
			{
				return;
			}
			_selection.Remove(vm);

			OnSelectionChanged();
		}

		#endregion


		#region Promise提出期限スタイルインデックス

		/// <summary>
		/// Closed state comes first: a closed submission gives 0 whether or not the user submitted;
		/// otherwise 2 if the current user submitted, else 1.
		/// </summary>
		public int SubmissionExpiryDateStyleIndex
		{
			get
			{
				if(IsSubmissionClosed)
				{
					return ExpiryDateSubmissionClosedStyleIndex;
				}
				else
				{
					return (IsCurrentUserSubmitted ? ExpiryDateSubmittedStyleIndex : ExpiryDateNotSubmittedStyleIndex);
				}
			}
		}

		#endregion


		#region プレビューを隠す

		public ICommand HidePreviewCommand { get; }

		#endregion


		#region 課題のメッセージ

		/// <summary>
		/// Teachers only. In multi-submission mode the message is always editable; in legacy mode
		/// only while the legacy submission is open, for example a teacher with a closed legacy
		/// submission gets false.
		/// </summary>
		public bool CanEditSubmissionMessage
		{
			get
			{
				return (IsTeacher && (IsMultiSubmissionEnabled || !IsLegacySubmissionClosed));
			}
		}


		private readonly Reference<string> _submissionMessage;

		public string SubmissionMessage
		{
			get
			{
				return _submissionMessage.Value;
			}
			private set
			{
				SetProperty(_submissionMessage, value);
			}
		}

		/// <summary>
		/// Shows the text query dialog with the current message. If the user accepts, the text is
		/// sent to the server: by submission number in multi-submission mode, through the legacy
		/// call otherwise. The local message is set only after the server call returns, so a failed
		/// call leaves the old text in place.
		/// </summary>
		private async Task UpdateMessageAsync()
		{
			if(!CanEditSubmissionMessage)
			{
				return;
			}

			// Returns without doing anything when no token provider is available; the provider is
			// disposed once the update finishes.
			var ct = TryGetDialogCancellationToken();
			if(ct == null)
			{
				return;
			}
			using(ct)
			{
				var update = await _querySubmissionMessageDialogViewModel.ShowDialogAsync(
					SubmissionMessage,
					true,
					false,
					110);
				if(update)
				{
					using(_showProgressState.BeginProcessing())
					{
						// The number and the legacy closed state are checked again after the
						// dialog closes, because submission notifications can change both while
						// the dialog is open.
						if(IsMultiSubmissionEnabled)
						{
							if(_submissionNumber == 0)
							{
								return;
							}
							await _noteSession.UpdateSubmissionMessageAsync(
								_submissionNumber,
								_querySubmissionMessageDialogViewModel.Text,
								ct.Token);
						}
						else
						{
							if(IsLegacySubmissionClosed)
							{
								return;
							}
							await _noteSession.LegacyUpdateSubmissionMessageAsync(
								_querySubmissionMessageDialogViewModel.Text,
								ct.Token);
						}
						SubmissionMessage = _querySubmissionMessageDialogViewModel.Text;
					}
				}
			}
		}

		public ICommand UpdateMessageCommand { get; }

		public IQueryTextDialogViewModel QuerySubmissionMessageDialogViewModel
		{
			get
			{
				return _querySubmissionMessageDialogViewModel;
			}
		}

		#endregion


		#region 提出の再開

		public bool IsVisibleLegacyReOpenSubmissionButton
		{
			get
			{
				return (IsTeacher && !IsMultiSubmissionEnabled && IsLegacySubmissionClosed);
			}
		}

		/// <summary>
		/// The server returns a submission number that replaces the stored one. The current
		/// name-suppression state is then sent for that number so the reopened submission follows
		/// the mode chosen in this dialog.
		/// </summary>
		private async Task ReOpenSubmissionAsync()
		{
			using(_showProgressState.BeginProcessing())
			{
				var ct = TryGetDialogCancellationToken();
				if(ct == null)
				{
					return;
				}
				using(ct)
				{
					var result = await _noteSession.LegacyReOpenSubmissionAsync(_submissionNumber, ct.Token);
					// The new number is stored before IsLegacySubmissionClosed changes, so the
					// call that follows uses the reopened submission.
					_submissionNumber = result;
					IsLegacySubmissionClosed = false;
					await SetSubmissionSuppressNameStateAsync();
				}
			}
		}

		public ICommand LegacyReOpenSubmissionCommand { get; }

		#endregion


		#region Promise受付時間

		public bool IsVisibleSubmissionTimeLeft
		{
			get
			{
				return IsMultiSubmissionEnabled;
			}
		}

		#endregion


		#region Promise提出期限

		public bool CanEditSubmissionExpiryDate
		{
			get
			{
				return (IsTeacher && IsMultiSubmissionEnabled);
			}
		}

		/// <summary>
		/// With no expiry the submission counts as closed. Otherwise it closes only when server
		/// time is strictly later than the expiry, so at the exact expiry instant it is still open.
		/// </summary>
		public bool IsSubmissionClosed
		{
			get
			{
				if(SubmissionExpiryDate.HasValue == false)
				{
					return true;
				}
				return (ServerNow > SubmissionExpiryDate.Value);
			}
		}

		public string SubmissionExpiryDateText
		{
			get
			{
				if(SubmissionExpiryDate.HasValue == false)
				{
					return _resourceLoader.GetString("Code_NoSubmissionExpiry");
				}
				return DateTimeFormatHelper.ToDateTimeString(SubmissionExpiryDate.Value);
			}
		}

		/// <summary>
		/// Chooses the coarsest unit that fits the remaining time. Closed or unlimited states use
		/// fixed resource strings. The unit values come from the TimeSpan components, which are
		/// truncated, not rounded.
		/// </summary>
		public string SubmissionTimeLeftText
		{
			get
			{
				if(SubmissionExpiryDate.HasValue == false)
				{
					return _resourceLoader.GetString("Code_NoSubmissionExpiry");
				}
				if(ServerNow > SubmissionExpiryDate.Value)
				{
					return _resourceLoader.GetString("Code_SubmissionClosed");
				}
				// From here on the expiry is still ahead of (or equal to) ServerNow, so timeLeft
				// is zero or positive.
				var timeLeft = (SubmissionExpiryDate.Value - ServerNow);
				// 数日あるならば、日単位で文字列を返す。
				if(timeLeft.TotalDays > 1.0)
				{
					// Strictly more than one day: 25 hours gives TotalDays of about 1.04 and uses
					// Code_DaysLeft with Days = 1.
					return string.Format(
						System.Globalization.CultureInfo.CurrentUICulture,
						_resourceLoader.GetString("Code_DaysLeft"),
						timeLeft.Days);
				}
				// Reached only at exactly one day, which formats Code_DayLeft with 1.
				if(timeLeft.TotalDays >= 1.0)
				{
					return string.Format(
						System.Globalization.CultureInfo.CurrentUICulture,
						_resourceLoader.GetString("Code_DayLeft"),
						timeLeft.Days);
				}
				// １日あるならば、時単位で文字列を返す。
				if(timeLeft.TotalHours > 1.0)
				{
					// Strictly more than one hour: 1 h 20 min gives Code_HoursLeft with Hours = 1,
					// and 5 h 30 min gives 5.
					return string.Format(
						System.Globalization.CultureInfo.CurrentUICulture,
						_resourceLoader.GetString("Code_HoursLeft"),
						timeLeft.Hours);
				}
				if(timeLeft.TotalHours >= 1.0)
				{
					return string.Format(
						System.Globalization.CultureInfo.CurrentUICulture,
						_resourceLoader.GetString("Code_HourLeft"),
						timeLeft.Hours);
				}
				// １時間あるならば、[分:秒]で文字列を返す。
				if(timeLeft.TotalMinutes >= 1.0)
				{
					// Two-digit minutes and seconds, for example 45 min 7 s becomes "45" and "07".
					return string.Format(
						System.Globalization.CultureInfo.CurrentUICulture,
						_resourceLoader.GetString("Code_MinutesSecondsLeft"),
						timeLeft.Minutes.ToString("D2", System.Globalization.CultureInfo.CurrentUICulture),
						timeLeft.Seconds.ToString("D2", System.Globalization.CultureInfo.CurrentUICulture));
				}
				// １分あるならば、[秒]で文字列を返す。
				return string.Format(
					System.Globalization.CultureInfo.CurrentUICulture,
					_resourceLoader.GetString("Code_SecondsLeft"),
					timeLeft.Seconds);
			}
		}

		public ICommand SendBackToAllCommand { get; }

		public ICommand UpdateExpiryDateCommand { get; }

		public IExpiryDateSettingDialogViewModel ExpiryDateSettingDialogViewModel
		{
			get
			{
				return _expiryDateSettingDialogViewModel;
			}
		}

		#endregion


		#region 画面共有を開始ボタン

		public bool IsVisibleScreenSharingButton
		{
			get
			{
				return IsTeacher;
			}
		}

		private readonly IAsyncCommand _beginScreenSharingCommand;

		public ICommand BeginScreenSharingCommand
		{
			get
			{
				return _beginScreenSharingCommand;
			}
		}

		/// <summary>
		/// Screen sharing uses every document that has a submission, in the display order, instead
		/// of the selection. Passing true lets CompareAsync open even with one document and outside
		/// compare-ready mode.
		/// </summary>
		private async Task BeginScreenSharingAsync()
		{
			if(_documents == null)
			{
				return;
			}

			// 先頭から１件も提出物がない物を除外する。
			IList<ISubmitDocumentViewModel> documents = _documents.GetOrder().Where((entry) => entry.HasDocument).ToList();
			if(documents.Count <= 0)
			{
				return;
			}

			await CompareAsync(documents, true);
		}

		#endregion


		#region 隠すボタン

		public bool IsVisibleToggleMaskButton
		{
			get
			{
				return IsTeacher;
			}
		}

		private bool _isMasked;

		/// <summary>
		/// Restored from saved settings when the dialog opens and copied into the collection on
		/// change. While masked, opening a preview or screen sharing asks for confirmation first.
		/// </summary>
		public bool IsMasked
		{
			get
			{
				return _isMasked;
			}
			private set
			{
				if(SetProperty(ref _isMasked, value))
				{
					if(_documents != null)
					{
						_documents.IsMasked = value;
					}
				}
			}
		}

		public ICommand ToggleMaskCommand { get; }

		#endregion


		#region 表示切替

		/// <summary>
		/// The button is hidden only for a non-teacher whose mode is SuppressName, so students
		/// cannot leave anonymous mode.
		/// </summary>
		public bool IsVisiblePreviewModeButton
		{
			get
			{
				return (IsTeacher || (PreviewMode != SubmissionPreviewMode.SuppressName));
			}
		}

		#endregion


		#region 一覧モードの匿名化

		public bool CanSelectSuppressName
		{
			get
			{
				return IsTeacher;
			}
		}

		private SubmissionPreviewMode _previewMode;

		/// <summary>
		/// Every change goes through ApplyPreviewMode, which updates the collection and the
		/// operation reporter's anonymity together.
		/// </summary>
		public SubmissionPreviewMode PreviewMode
		{
			get
			{
				return _previewMode;
			}
			private set
			{
				if(SetProperty(ref _previewMode, value))
				{
					OnPropertyChanged("IsVisiblePreviewModeButton");
					ApplyPreviewMode();
				}
			}
		}

		public ICommand SetOrderByTimestampAscendingCommand { get; }

		public ICommand SetOrderByTimestampDescendingCommand { get; }

		public ICommand SetOrderBySignInIdCommand { get; }

		public ICommand SuppressNameCommand { get; }

		#endregion


		#region [Authorisation] 確認ボタン

		public bool IsVisibleRevealButton
		{
			get
			{
				return (IsTeacher && IsMultiSubmissionEnabled);
			}
		}

		#endregion


		#region [Property] IsReveal

		/// <summary>
		/// Answers are revealed when RevealAnswer is Yes, or when it is YesIfClosed and
		/// IsSubmissionClosed is true; any other value hides them.
		/// </summary>
		public bool IsReveal
		{
			get
			{
				switch(RevealAnswer)
				{
				case RevealAnswer.Yes:
					{
						return true;
					}
				case RevealAnswer.YesIfClosed:
					{
						return IsSubmissionClosed;
					}
				default:
					{
						return false;
					}
				}
			}
		}

		#endregion


		#region [Private][Command] 回答表示を開始

		/// <summary>
		/// Asks for confirmation, then stores Yes on the server and sets it locally only after the
		/// server call returns.
		/// </summary>
		private async Task StartRevealAnswerAsync()
		{
			if(_noteSession == null)
			{
				return;
			}
			if(_submissionNumber == 0)
			{
				return;
			}

			if(!await ConfirmRevealAnswerAsync())
			{
				return;
			}

			// Checked again after the confirmation dialog, because release can clear the session
			// and number while the prompt is open, and notifications can change the number.
			if(_noteSession == null || _submissionNumber == 0)
			{
				return;
			}

			using(_showProgressState.BeginProcessing())
			{
				var ct = TryGetDialogCancellationToken();
				if(ct == null)
				{
					return;
				}
				using(ct)
				{
					await _noteSession.UpdateRevealAnswerInSubmissionAsync(_submissionNumber, RevealAnswer.Yes, ct.Token);
					RevealAnswer = RevealAnswer.Yes;
				}
			}
		}

		public ICommand StartRevealAnswerCommand { get; }

		#endregion


		#region [Private][Command] 回答表示を終了

		/// <summary>
		/// Unlike starting, ending the reveal needs no confirmation; the local value changes to No
		/// only after the server accepts it.
		/// </summary>
		private async Task EndRevealAnswerAsync()
		{
			if(_noteSession == null || _submissionNumber == 0)
			{
				return;
			}

			using (_showProgressState.BeginProcessing())
			{
				var ct = TryGetDialogCancellationToken();
				if(ct == null)
				{
					return;
				}
				using(ct)
				{
					await _noteSession.UpdateRevealAnswerInSubmissionAsync(_submissionNumber, RevealAnswer.No, ct.Token);
					RevealAnswer = RevealAnswer.No;
				}
			}
		}

		public ICommand EndRevealAnswerCommand { get; }

		#endregion


		#region [Property] IsVisibleCompareButton

		public bool IsVisibleCompareButton
		{
			get
			{
				return (IsTeacher || IsReveal);
			}
		}

		#endregion


		#region 並べて閲覧

		public IBooleanViewModel IsReadyComparing
		{
			get
			{
				return _isReadyComparing;
			}
		}
		private readonly BooleanViewModel _isReadyComparing;

		/// <summary>
		/// With 3 submitted documents and 3 selected this is true. With SubmitCount 0 it is also
		/// true even though nothing is selected.
		/// </summary>
		public bool IsSelectedAll
		{
			get
			{
				return (SelectedCount >= SubmitCount);
			}
		}
		public bool IsSelectedAny
		{
			get
			{
				return (SelectedCount > 0);
			}
		}
		public int SelectedCount
		{
			get
			{
				return _selection.Count;
			}
		}

		private readonly ISyncCommand _readyComparingCommand;

		public ICommand ReadyComparingCommand
		{
			get
			{
				return _readyComparingCommand;
			}
		}

		public ICommand ToggleSelectionCommand { get; }

		public ICommand CancelComparingCommand { get; }

		private readonly IAsyncCommand _compareCommand;

		public ICommand CompareCommand
		{
			get
			{
				return _compareCommand;
			}
		}

		public ICompareDocumentDialogViewModel CompareDocumentDialogViewModel
		{
			get
			{
				return _compareDocumentDialogViewModel;
			}
		}

		#endregion


		#region バインド用プロパティーの取得

		#region ISubmissionPreviewDialogViewModel メンバ

		/// <summary>
		/// プレビュー対象一覧。
		/// </summary>
		public IEnumerable<ISubmitDocumentViewModel> Documents
		{
			get
			{
				return _documents;
			}
		}

		/// <summary>
		/// プレビューダイアログのビュー モデル。
		/// </summary>
		public IDocumentPreviewDialogViewModel DocumentPreviewDialogViewModel
		{
			get
			{
				return _previewDialogViewModel;
			}
		}

		public IBooleanViewModel ShowSentBackNotification
		{
			get { return _showSentBackNotification; }
		}

		#endregion


		#region [Property] ExportProgressDialog

		private IWaitingDialogViewModel _exportProgressDialog;

		public IWaitingDialogViewModel ExportProgressDialog
		{
			get { return _exportProgressDialog; }
			private set { SetProperty(ref _exportProgressDialog, value); }
		}

		#endregion


		#endregion


		#region Event Handler

		/// <summary>
		/// The IsEnabled check drops a tick that arrives after Stop. Once the refreshed time makes
		/// the submission closed, the timer stops itself, so the countdown freezes on the closed
		/// text.
		/// </summary>
		void _countDownTimer_Tick(object sender, object e)
		{
			if(_countDownTimer.IsEnabled == false)
			{
				return;
			}
			if(_submissionNumber == 0 || _serverClock == null)
			{
				return;
			}
			ServerNow = _serverClock.ServerNow;
			if(IsSubmissionClosed)
			{
				_countDownTimer.Stop();
			}
		}

		/// <summary>
		/// Passed to SubmitDocumentCollection as the handler for opening one document. It does
		/// nothing while another preview or comparison is open or while documents are being picked
		/// for comparison. If the user picks content, the dialog completes with that single item.
		/// </summary>
		private async Task ShowPreviewDialogAsync(IDocumentPreviewSourceViewModel sourceViewModel)
		{
			if(IsLocking || _isReadyComparing.Value)
			{
				return;
			}

			if(IsMasked)
			{
				if(!await ConfirmDisplayAnswerAsync())
				{
					return;
				}
			}

			// Recorded before the dialog opens so OnSubmitNotified can close the preview when this
			// author submits again.
			_previewingItemPublisher = sourceViewModel.Publisher.Id;
			_isPreviewing = true;
			try
			{
				sourceViewModel.SaveCurrentFrameIndex();

				_operationReporter.ReportBeginPreview(new DocumentPageTag(
					sourceViewModel.DocumentId,
					sourceViewModel.DocumentView?.CurrentPosition ?? 0,
					sourceViewModel.Publisher.Id,
					sourceViewModel.Attachment));

				var args = new DocumentPreviewDialogArgs(
					sourceViewModel,
					isFolded: false,
					isComparing: false,
					isNameSuppressed: IsNameSuppressed(PreviewMode))
				{
					TryGetPrevDocument = TryGetPrevDocument,
					TryGetNextDocument = TryGetNextDocument,
					OnReplacePreview = OnReplacePreview,
				};

				// The inner finally reports the end of the preview, clears screen sharing and
				// refreshes the frame state even when the dialog throws.
				DialogResult<CardClip> result;
				try
				{
					result = await _previewDialogViewModel.ShowDialogAsync(args);
				}
				finally
				{
					_operationReporter.ReportEndPreview();
					_isScreenSharing.Value = false;

					args.SourceViewModel?.HandleCurrentFrameChanged();
			}

				// A cancelled preview returns no data; the outer finally still clears the preview
				// tracking.
				if(result.IsCancelled)
				{
					return;
				}

				SaveSubmissionSettings();

				// The anonymity flag in force when the preview closed travels with the returned
				// data.
				var data = new SubmittedDocumentData(result.Data, IsNameSuppressed(PreviewMode));
				this.Submit(new List<SubmittedDocumentData>
				{
					data
				});
			}
			finally
			{
				_isPreviewing = false;
				_previewingItemPublisher = 0;
			}
		}

		/// <summary>
		/// Called by the preview dialog when it moves to another document. The tracked publisher
		/// and the reported preview change so they follow the new document.
		/// </summary>
		void OnReplacePreview(IDocumentPreviewSourceViewModel prev, IDocumentPreviewSourceViewModel next)
		{
			prev.HandleCurrentFrameChanged();

			next.ResetCurrentFrameIndex();

			_previewingItemPublisher = next.Publisher.Id;

			_operationReporter.ReportBeginPreview(new DocumentPageTag(
				next.DocumentId,
				next.DocumentView?.CurrentPosition ?? 0,
				next.Publisher.Id,
				next.Attachment));
		}

		/// <summary>
		/// Navigation is allowed for teachers, and for others only once answers are revealed. The
		/// list matches the screen-sharing order: display order with documentless entries removed.
		/// Index 0 or a document not in the list (-1) gives null.
		/// </summary>
		IDocumentPreviewSourceViewModel TryGetPrevDocument(IDocumentPreviewSourceViewModel viewModel)
		{
			if (IsTeacher == false && IsReveal == false)
				return null;

			if (_documents == null)
				return null;

			var documentViewModel = viewModel as ISubmitDocumentViewModel;
			if (documentViewModel == null)
				return null;

			var list = _documents.GetOrder().Where((entry) => entry.HasDocument).ToList();
			var index = list.IndexOf(documentViewModel);
			if (index <= 0)
				return null;

			return list[index - 1];
		}

		/// <summary>
		/// Same filtering as TryGetPrevDocument. A document not in the list gives index -1, so the
		/// first entry comes back whenever the list is non-empty; at the last index, null comes
		/// back.
		/// </summary>
		IDocumentPreviewSourceViewModel TryGetNextDocument(IDocumentPreviewSourceViewModel viewModel)
		{
			if (IsTeacher == false && IsReveal == false)
				return null;

			if (_documents == null)
				return null;

			var documentViewModel = viewModel as ISubmitDocumentViewModel;
			if (documentViewModel == null)
				return null;

			var list = _documents.GetOrder().Where((entry) => entry.HasDocument).ToList();
			var index = list.IndexOf(documentViewModel);
			if (index >= list.Count - 1)
				return null;

			return list[index + 1];
		}


		#region ダイアログ カスタム比較閲覧

		private async Task CompareAsync()
		{
			await CompareAsync(_selection, false);
		}

		/// <summary>
		/// Shared by the Compare command (the current selection) and screen sharing (all submitted
		/// documents). It saves each document's frame position before opening, reports the
		/// comparison span, and completes this dialog with every clip returned.
		/// </summary>
		private async Task CompareAsync(IList<ISubmitDocumentViewModel> documents, bool beScreenSharing)
		{
			var count = documents.Count;
			if(count <= 0)
			{
				return;
			}

			if(IsLocking)
			{
				return;
			}

			// Example: one document, not in compare-ready mode and not screen sharing, returns
			// here; screen sharing may show a single document.
			if((_isReadyComparing.Value == false) && (count == 1) && beScreenSharing == false)
			{
				return;
			}

			// Only screen sharing asks for confirmation when masked; a normal comparison opens
			// without the prompt.
			if(IsMasked && beScreenSharing)
			{
				if(!await ConfirmDisplayAnswerAsync())
				{
					return;
				}
			}

			_isComparing = true;
			try
			{
				foreach(ISubmitDocumentViewModel vm in documents)
				{
					vm.SaveCurrentFrameIndex();
				}

				_operationReporter.ReportBeginComparison();

				DialogResult<IEnumerable<CardClip>> result;
				try
				{
					result = await _compareDocumentDialogViewModel.ShowDialogAsync(
						documents,
						_operationReporter,
						IsTeacher,
						IsNameSuppressed(PreviewMode),
						beScreenSharing);
				}
				finally
				{
					_operationReporter.ReportEndComparison();
					_isScreenSharing.Value = false;

					foreach(var vm in _selection)
					{
						vm.HandleCurrentFrameChanged();
					}
				}
				if (result.IsCancelled)
				{
					return;
				}

				SaveSubmissionSettings();

				var submittedDocuments = result.Data
					.Select((it) => new SubmittedDocumentData(it, IsNameSuppressed(PreviewMode)))
					.ToList();

				this.Submit(submittedDocuments);
			}
			finally
			{
				_isComparing = false;
			}
		}

		/// <summary>
		/// Saves the mask state and preview mode keyed by user, course id and submission number, so
		/// the next open of the same submission restores them. Skipped when there is no session or
		/// the course id is 0.
		/// </summary>
		private void SaveSubmissionSettings()
		{
			if (_noteSession == null || _noteSession.Course.RemoteCourseId == 0)
			{
				return;
			}

			_userSettingsRepository.SaveSubmissionPreviewSettings(_noteSession.SignedInUser, _noteSession.Course.RemoteCourseId, _submissionNumber, new SubmissionPreviewSettings(IsMasked, PreviewMode));
		}

		#endregion


		#region ダイアログ 提出期限編集

		/// <summary>
		/// The setting dialog receives the session, number and clock and returns the chosen expiry.
		/// On success the local state is updated and the countdown timer is started or stopped to
		/// match.
		/// </summary>
		private async Task UpdateExpiryDateAsync()
		{
			if(CanEditSubmissionExpiryDate == false)
			{
				return;
			}

			var result = await _expiryDateSettingDialogViewModel.ShowDialogAsync(
				_noteSession,
				_submissionNumber,
				_serverClock,
				SubmissionExpiryDate);
			if(result.IsCancelled)
			{
				return;
			}
			// Server time is refreshed before the expiry is assigned, so closed state and
			// countdown text are computed against the current time.
			ServerNow = _serverClock.ServerNow;
			SubmissionExpiryDate = result.Data;
			UpdateCountDownTimer();
		}

		#endregion

		#endregion

		#endregion


		#region ダイアログ表示

		/// <summary>
		/// Loads all state inside the base dialog's async setup. Mode and role are set first
		/// because later property values depend on them. _documents is assigned only after every
		/// list has been merged, so handlers that check it for null ignore a half-built collection.
		/// </summary>
		public Task<DialogResult<IEnumerable<SubmittedDocumentData>>> ShowDialogAsync(ShowSubmissionPreviewArgs args)
		{
			return base.ShowDialogAsync(async (cancellationToken) =>
			{
				_showSentBackNotification.Value = false;
				// Pushes an empty print callback for as long as this dialog is shown; the returned
				// disposable removes it on release.
				_printScenePeriod = _printService.PushCallback(new PrintEmptyCallback());
				_noteSession = args.NoteSession;
				_operationReporter = new DocumentsOperationReporter(
					_eventAggregator,
					args.NoteSession,
					args.IsScreenSharing,
					_screenSharingStatusViewViewModel?.SyncState);

				// Session events arrive off the UI thread and are marshalled by their handlers;
				// aggregator events are subscribed with ThreadOption.UIThread so their handlers
				// already run there.
				_noteSession.SubmitNotified += OnSubmitNotified;
				_noteSession.SubmissionNotified += _noteSession_SubmissionNotified;
				_offlineErrorEventToken = _realtimeCommunicationErrorEvent.Subscribe(OnRealtimeCommunicationError, ThreadOption.UIThread);
				_networkStatusChangedEventToken = _networkStatusChangedEvent.Subscribe(OnNetworkStatusChanged, ThreadOption.UIThread);
				_userStatusChangedEventToken = _userStatusChangedEvent.Subscribe(OnUserStatusChanged, ThreadOption.UIThread);
				_annotationLayerChangedSubscriptionToken = _annotationLayerChangedEvent.Subscribe(OnAnnotationLayerUpdated, ThreadOption.UIThread);
				_extensionLayerChangedSubscriptionToken = _extensionLayerChangedEvent.Subscribe(OnExtensionLayerUpdated, ThreadOption.UIThread);

				IsMultiSubmissionEnabled = args.IsMultiSubmissionEnabled;
				IsTeacher = (args.NoteSession.SignedInUser.PersonalUser.Role == Role.Teacher);
				IsVisibleSendBackToAll = IsTeacher && args.NoteSession.SignedInUser.GetCapabilities().IsReplyStatusSupported;

				_serverClock = args.ServerClock;
				_submissionNumber = args.SubmissionNumber;
				SubmissionMessage = args.SubmissionMessage;

				// Settings are restored per user, course and submission. When args.HideAuthor is
				// set, it overrides the saved mode with SuppressName.
				var settings = _userSettingsRepository.RestoreSubmissionPreviewSettings(
					args.NoteSession.SignedInUser,
					args.NoteSession.Course.RemoteCourseId,
					args.SubmissionNumber);
				IsMasked = settings.IsMasked;
				// In multi-submission mode PreviewMode may be overridden again below from the
				// server's submission details.
				PreviewMode = args.HideAuthor ? SubmissionPreviewMode.SuppressName : settings.Mode;
				RevealAnswer = args.RevealAnswer;
				SubmissionExpiryDate = args.ExpiryDate;
				ServerNow = _serverClock.ServerNow;
				IsCurrentUserSubmitted = args.HasSubmitted;

				// A legacy submission counts as closed when the server has no current submission
				// or its current number differs from the one being shown.
				if(!IsMultiSubmissionEnabled)
				{
					var currentSubmission = await args.NoteSession.GetLegacyCurrentSubmissionAsync(cancellationToken);
					if(currentSubmission != null)
					{
						IsLegacySubmissionClosed = (currentSubmission.Number != args.SubmissionNumber);
					}
					else
					{
						IsLegacySubmissionClosed = true;
					}
				}
				else
				{
					// In multi-submission mode the flag is set to true, and every reader of it
					// also checks IsMultiSubmissionEnabled, so it has no effect in that mode.
					IsLegacySubmissionClosed = true;
				}
				// Called after expiry and server time are set so the timer decision uses both.
				UpdateCountDownTimer();

				// The collection receives a snapshot of the expiry, mode, reveal state and mask.
				// Later changes reach it through the property setters only once _documents is
				// assigned below.
				var documents = new SubmitDocumentCollection(
					_eventAggregator,
					_resourceLoader,
					_safeCommandFactory,
					args.NoteSession,
					_clipViewModelFactory,
					_operationReporter,
					ShowPreviewDialogAsync,
					_compareDocumentDialogViewModel.ShowPreviewDialogAsync,
					IsReadyComparing,
					_isScreenSharing,
					_screenSharingStatusViewViewModel?.SyncState,
					_submissionMessage,
					SubmissionExpiryDate,
					PreviewMode,
					IsReveal,
					IsMasked);

				// User statuses are merged before the submitted documents, and both go into the
				// collection before it becomes visible.
				var userStatusList = await args.NoteSession.ListUserStatusAsync(false, cancellationToken);
				documents.MergeUserStatusInfoList(userStatusList);

				var currentUserId = _noteSession.SignedInUser.PersonalUser.Id;
				if(IsMultiSubmissionEnabled)
				{
					// The server's details override the message and reveal state from the args.
					// HideAuthor forces SuppressName; if the server does not hide authors, a
					// SuppressName mode is changed to ascending timestamp order.
					var details = await args.NoteSession.GetSubmissionDetailsAsync(args.SubmissionNumber, cancellationToken);
					SubmissionMessage = details.SubmissionMessage;
					RevealAnswer = details.RevealAnswer;
					if(details.HideAuthor)
					{
						PreviewMode = SubmissionPreviewMode.SuppressName;
					}
					else if(PreviewMode == SubmissionPreviewMode.SuppressName)
					{
						PreviewMode = SubmissionPreviewMode.OrderByTimestampAscending;
					}
					documents.MergeSubmittedDocumentInfoList(details.Documents);
					if(details.Documents.Any((it) => it.AuthorId == currentUserId))
					{
						IsCurrentUserSubmitted = true;
					}
				}
				else
				{
					var submittedDocuments = await args.NoteSession.ListSubmitDocumentsAsync(args.SubmissionNumber, cancellationToken);
					documents.MergeSubmittedDocumentInfoList(submittedDocuments);
					if(submittedDocuments.Any((it) => it.AuthorId == currentUserId))
					{
						IsCurrentUserSubmitted = true;
					}
				}

				// Counted before _documents is assigned; the SubmitCount setter refreshes the
				// command states and selection notifications.
				SubmitCount = documents.Count((entry) => entry.HasDocument);
				_documents = documents;
				foreach(var doc in _documents)
				{
					// A document marked as sent back refreshes CanSendBackAll;
					// OnReleaseDialogAsync removes each handler again.
					doc.OnReplyStatusSetToDone += OnDocumentSentBack;
				}

				// PreviewMode may have changed while _documents was still null, when the setter
				// could not push it, so the final mode is applied here.
				ApplyPreviewMode();
				OnPropertyChanged(nameof(Documents));
				OnPropertyChanged(nameof(SubmissionExpiryDateStyleIndex));
				OnPropertyChanged(nameof(CanSendBackAll));
				OnSelectionChanged();
			});
		}

		#endregion


		#region Session処理

		/// <summary>
		/// Runs its body on the UI thread and does nothing after release or when there is no
		/// session. Exceptions go to the exception handling service, because the posted action has
		/// no caller to rethrow to.
		/// </summary>
		void _noteSession_SubmissionNotified(object sender, SubmissionNotification e)
		{
			UIThreadDispatcher.Post(() =>
			{
				try
				{
					if(!IsEnabled || _noteSession == null)
					{
						return;
					}
					switch(e.SubmissionAction)
					{
					case SubmissionNotificationAction.New:
						// A new submission that replaces the one being shown becomes the tracked
						// one, for example replacing 10 with 11 moves _submissionNumber to 11. In
						// legacy mode the submission counts as closed unless the new number is the
						// tracked one.
						if (e.ReplaceSubmissionNumber != null)
						{
							if (e.ReplaceSubmissionNumber == _submissionNumber)
							{
								_submissionNumber = e.SubmissionNumber;
							}
						}
						if(!IsMultiSubmissionEnabled)
						{
							IsLegacySubmissionClosed = (e.SubmissionNumber != _submissionNumber);
						}
						break;
					// Updates apply only to the tracked submission, and each null field means that
					// value is unchanged.
					case SubmissionNotificationAction.Update:
						if(e.SubmissionNumber == _submissionNumber)
						{
							if(e.SubmissionMessage != null)
							{
								SubmissionMessage = e.SubmissionMessage;
							}
							if (e.Expiry != null)
							{
								ServerNow = _serverClock.ServerNow;
								SubmissionExpiryDate = e.Expiry;
								UpdateCountDownTimer();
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
							if(e.RevealAnswer != null)
							{
								RevealAnswer = e.RevealAnswer.Value;
							}
						}
						break;
					// Delete and Close only affect legacy mode, where they mark the tracked
					// submission closed.
					case SubmissionNotificationAction.Delete:
						if(IsMultiSubmissionEnabled == false)
						{
							if(e.SubmissionNumber == _submissionNumber)
							{
								IsLegacySubmissionClosed = true;
							}
						}
						break;
					case SubmissionNotificationAction.Close:
						if(IsMultiSubmissionEnabled == false)
						{
							if(e.SubmissionNumber == _submissionNumber)
							{
								IsLegacySubmissionClosed = true;
							}
						}
						break;
					}
				}
				catch(Exception ex)
				{
					// Logged and swallowed so one bad notification does not stop later ones.
					_exceptionHandlingService.HandleException(ex);
				}
			}
			);
		}

		/// <summary>
		/// The countdown runs only in multi-submission mode while the submission is open; otherwise
		/// the timer is stopped.
		/// </summary>
		private void UpdateCountDownTimer()
		{
			if(IsMultiSubmissionEnabled && !IsSubmissionClosed)
			{
				_countDownTimer.Start();
				return;
			}
			_countDownTimer.Stop();
		}

		/// <summary>
		/// Handles one document being submitted to the tracked submission. If it comes from the
		/// author shown in the single preview, that preview is cancelled. The comparison dialog is
		/// told before and after the merge, and the count and send-back state are refreshed.
		/// </summary>
		private void OnSubmitNotified(object sender, SubmitNotifiedEventArgs e)
		{
			UIThreadDispatcher.Post(() =>
			{
				try
				{
					if(IsEnabled == false)
					{
						return;
					}
					if(_submissionNumber != e.SubmissionNumber)
					{
						return;
					}
					if(_documents == null || _noteSession == null)
					{
						return;
					}
					// The preview is cancelled so it does not keep showing a document that has
					// just been replaced.
					if(_previewingItemPublisher == e.DocumentInfo.AuthorId)
					{
						_previewDialogViewModel.CancelDialog();
					}
					// The author id lets the comparison dialog know which entry is about to change
					// before the collection is modified.
					_compareDocumentDialogViewModel.NotifyDocumentsChanging(e.DocumentInfo.AuthorId);

					_documents.MergeSubmittedDocumentInfo(e.DocumentInfo);
					SubmitCount = _documents.Count((entry) => entry.HasDocument);

					_compareDocumentDialogViewModel.NotifyDocumentsChanged();

					OnPropertyChanged(nameof(CanSendBackAll));

					if(e.DocumentInfo.AuthorId == _noteSession.SignedInUser.PersonalUser.Id)
					{
						IsCurrentUserSubmitted = true;
					}
				}
				catch(Exception ex)
				{
					_exceptionHandlingService.HandleException(ex);
				}
			}
			);
		}

		/// <summary>
		/// Subscribed with ThreadOption.UIThread, so no Post is needed. A status change can change
		/// which entries have documents, so the count is recomputed.
		/// </summary>
		private void OnUserStatusChanged(UserStatusInfo statusInfo)
		{
			if(IsEnabled == false)
			{
				return;
			}
			if(_documents == null)
			{
				return;
			}
			_documents.MergeUserStatusInfo(statusInfo);

			SubmitCount = _documents.Count((entry) => entry.HasDocument);
		}

		/// <summary>
		/// Only loss of network is handled, and only the child dialogs that are currently open are
		/// told.
		/// </summary>
		private void OnNetworkStatusChanged(bool isAvailable)
		{
			if(isAvailable)
			{
				return;
			}
			if(_compareDocumentDialogViewModel.IsEnabled)
			{
				_compareDocumentDialogViewModel.OnOffline();
			}
			if(_previewDialogViewModel.IsEnabled)
			{
				_previewDialogViewModel.OnOffline();
			}
		}

		/// <summary>
		/// An HttpAccessException while the monitor reports no network is treated as going offline;
		/// any other error goes to the exception handling service.
		/// </summary>
		private void OnRealtimeCommunicationError(Exception ex)
		{
			if(IsEnabled == false)
			{
				return;
			}
			if(ex is HttpAccessException && !_networkStatusMonitor.IsAvailable)
			{
				if(_compareDocumentDialogViewModel.IsEnabled)
				{
					_compareDocumentDialogViewModel.OnOffline();
				}
				if(_previewDialogViewModel.IsEnabled)
				{
					_previewDialogViewModel.OnOffline();
				}
			}
			else
			{
				_exceptionHandlingService.HandleException(ex);
			}
		}

		#endregion


		#region [Private][Procedures] 非同期リソースの解放処理

		/// <summary>
		/// Undoes ShowDialogAsync: removes the print callback, subscriptions and session handlers,
		/// stops the timer, and detaches and clears the collection. It then disposes the reporter
		/// and resets the number, count and compare state.
		/// </summary>
		protected override async Task OnReleaseDialogAsync()
		{
			// Awaits an empty action on the runner before any state is released.
			await _modeChangeExecutor.RunAsync(() =>
			{ 
				// 空処理
			});

			// プレビュー表示に使う情報の破棄
			if(_printScenePeriod != null)
			{
				_printScenePeriod.Dispose();
				_printScenePeriod = null;
			}

			// コールバックの削除
			if(_userStatusChangedEventToken != null)
			{
				_userStatusChangedEventToken.Dispose();
				_userStatusChangedEventToken = null;
			}
			if(_networkStatusChangedEventToken != null)
			{
				_networkStatusChangedEventToken.Dispose();
				_networkStatusChangedEventToken = null;
			}
			if(_offlineErrorEventToken != null)
			{
				_offlineErrorEventToken.Dispose();
				_offlineErrorEventToken = null;
			}
			if (_annotationLayerChangedSubscriptionToken != null)
			{
				_annotationLayerChangedSubscriptionToken.Dispose();
				_annotationLayerChangedSubscriptionToken = null;
			}
			if (_extensionLayerChangedSubscriptionToken != null)
			{
				_extensionLayerChangedSubscriptionToken.Dispose();
				_extensionLayerChangedSubscriptionToken = null;
			}
			if(_noteSession != null)
			{
				_noteSession.SubmitNotified -= OnSubmitNotified;
				_noteSession.SubmissionNotified -= _noteSession_SubmissionNotified;
				_noteSession = null;
			}
			_countDownTimer.Stop();
			// Each document's handler is removed before the collection is cleared so cleared
			// entries no longer call back here.
			if(_documents != null)
			{
				foreach (var doc in _documents)
					doc.OnReplyStatusSetToDone -= OnDocumentSentBack;

				_documents.Clear();
				_documents = null;
			}
			_selection.Clear();

			if(_operationReporter != null)
			{
				await _operationReporter.DisposeAsync();
				_operationReporter = null;
			}

			// The number is reset before SubmitCount so that any timer tick sees a zero number and
			// returns.
			_submissionNumber = 0;

			SubmitCount = 0;
			OnPropertyChanged(nameof(Documents));
			OnPropertyChanged(nameof(SubmissionExpiryDateStyleIndex));
			// _documents is already null, so DeselectAll returns at once; the selection was
			// cleared above and the compare command is refreshed explicitly.
			CancelComparing();
			_compareCommand.RaiseCanExecuteChanged();
		}

		#endregion


		#region キャンセル処理

		/// <summary>
		/// Cancels every child dialog first, saves the current mask and mode, and then cancels this
		/// dialog with no result.
		/// </summary>
		void CancelDialog()
		{
			_querySubmissionMessageDialogViewModel.Cancel();
			_expiryDateSettingDialogViewModel.Cancel();
			_previewDialogViewModel.CancelDialog();
			_compareDocumentDialogViewModel.Cancel();

			SaveSubmissionSettings();

			base.Cancel();
		}

		#endregion


		#region S-8327 例外処理を追加

		/// <summary>
		/// Aborts the child dialogs one after another, each awaited before the next.
		/// </summary>
		protected override async Task OnAbortDialogAsync()
		{
			await _querySubmissionMessageDialogViewModel.AbortDialogAsync();
			await _expiryDateSettingDialogViewModel.AbortDialogAsync();
			await _previewDialogViewModel.AbortDialogAsync();
			await _compareDocumentDialogViewModel.AbortDialogAsync();
		}

		#endregion


		#region 匿名化しているかどうか取得
		private static bool IsNameSuppressed(SubmissionPreviewMode mode)
		{
			return mode == SubmissionPreviewMode.SuppressName;
		}

		#endregion


		#region 表示切替

		/// <summary>
		/// Pushes the mode to the collection when it exists and tells the reporter whether names
		/// are hidden; both are skipped when null.
		/// </summary>
		private void ApplyPreviewMode()
		{
			if(_documents != null)
			{
				_documents.PreviewMode = _previewMode;
			}
			bool value = IsNameSuppressed(_previewMode);
			_operationReporter?.SetAnonymous(value);
		}

		#endregion


		#region 名前匿名化

		/// <summary>
		/// Entering anonymous mode needs no confirmation; only leaving it does, in the order
		/// commands below.
		/// </summary>
		private async Task SuppressNameAsync()
		{
			PreviewMode = SubmissionPreviewMode.SuppressName;

			await SetSubmissionSuppressNameStateAsync();
		}

		/// <summary>
		/// Cancels any earlier request, then sends the current anonymity to the server through the
		/// runner. PreviewMode is read when the action runs, not when it is queued. Only a teacher
		/// with a session sends anything.
		/// </summary>
		private async Task SetSubmissionSuppressNameStateAsync()
		{
			// Cancelling first gives the earlier request's token a cancellation before the new
			// token is taken.
			_cancellationTokenContext.Cancel();
			var ct = _cancellationTokenContext.GetTokenProvider();
			using(ct)
			{
				await _modeChangeExecutor.RunAsync(async () =>
				{
					if ((_noteSession != null) && IsTeacher)
					{
						await _noteSession.SetSubmissionSuppressNameStateAsync(_submissionNumber,
							IsNameSuppressed(PreviewMode),
							ct.Token);
					}
				}, ct.Token);
			}
		}

		/// <summary>
		/// Returns true only when OK is chosen; cancel or any result that is not a bool gives
		/// false.
		/// </summary>
		private async Task<bool> ConfirmExitNameSuppressionAsync()
		{
			var answer = await _messageDialogService.ShowResourceAsync(
					new ResourceStringResolver("Code_ConfirmExitSubmitterNameSuppression"), new IDialogCommand[] {
					new ResourceDialogCommand
					{
						Id = false,
						Label = new ResourceStringResolver("Code_Cancel"),
						CommandType = DialogCommandType.Cancel
					},
					new ResourceDialogCommand
					{
						Id = true,
						Label = new ResourceStringResolver("Code_Ok")
					}
					});
			return (answer as bool?) ?? false;
		}

		private async Task<bool> ConfirmDisplayAnswerAsync()
		{
			var answer = await _messageDialogService.ShowResourceAsync(
					new ResourceStringResolver("Code_ConfirmDisplayAnswer"), new IDialogCommand[] {
					new ResourceDialogCommand
					{
						Id = false,
						Label = new ResourceStringResolver("Code_Cancel"),
						CommandType = DialogCommandType.Cancel
					},
					new ResourceDialogCommand
					{
						Id = true,
						Label = new ResourceStringResolver("Code_Ok")
					}
					});
			return (answer as bool?) ?? false;
		}

		private async Task<bool> ConfirmRevealAnswerAsync()
		{
			var answer = await _messageDialogService.ShowResourceAsync(
					new ResourceStringResolver("Code_ConfirmRevealAnswer"), new IDialogCommand[] {
					new ResourceDialogCommand
					{
						Id = false,
						Label = new ResourceStringResolver("Code_Cancel"),
						CommandType = DialogCommandType.Cancel
					},
					new ResourceDialogCommand
					{
						Id = true,
						Label = new ResourceStringResolver("Code_Ok")
					}
					});
			return (answer as bool?) ?? false;
		}

		/// <summary>
		/// Leaving SuppressName requires confirmation; when declined, the mode stays unchanged and
		/// nothing is sent to the server.
		/// </summary>
		private async Task SetOrderBySignInIdAsync()
		{
			if (IsNameSuppressed(PreviewMode))
			{
				if (await ConfirmExitNameSuppressionAsync() == false)
					return;
			}

			PreviewMode = SubmissionPreviewMode.OrderBySignInId;
			await SetSubmissionSuppressNameStateAsync();
		}

		private async Task SetOrderByTimestampDescendingAsync()
		{
			if (IsNameSuppressed(PreviewMode))
			{
				if (await ConfirmExitNameSuppressionAsync() == false)
					return;
			}

			PreviewMode = SubmissionPreviewMode.OrderByTimestampDescending;
			await SetSubmissionSuppressNameStateAsync();
		}

		private async Task SetOrderByTimestampAscendingAsync()
		{
			if (IsNameSuppressed(PreviewMode))
			{
				if (await ConfirmExitNameSuppressionAsync() == false)
					return;
			}

			PreviewMode = SubmissionPreviewMode.OrderByTimestampAscending;
			await SetSubmissionSuppressNameStateAsync();
		}

		#endregion


		#region 隠す
		private void ToggleMask()
		{
			IsMasked = !IsMasked;
		}

		/// <summary>
		/// Leaves compare-ready mode and clears every selection mark.
		/// </summary>
		private void CancelComparing()
		{
			_isReadyComparing.Value = false;
			DeselectAll();
		}

		/// <summary>
		/// The selection is cleared before the mode turns on, so each comparison starts with
		/// nothing selected.
		/// </summary>
		private void ReadyComparing()
		{
			DeselectAll();
			_isReadyComparing.Value = true;
		}

		/// <summary>
		/// Raises the three selection properties and re-checks whether Compare can run.
		/// </summary>
		private void OnSelectionChanged()
		{
			OnPropertyChanged("SelectedCount");
			OnPropertyChanged("IsSelectedAny");
			OnPropertyChanged("IsSelectedAll");
			_compareCommand.RaiseCanExecuteChanged();
		}
		#endregion


		#region 選択／非選択

		/// <summary>
		/// Works only in compare-ready mode: if every submitted document is selected, everything is
		/// cleared; otherwise everything that has a document is selected.
		/// </summary>
		private void ToggleSelection()
		{
			if(IsReadyComparing.Value == false)
			{
				return;
			}
			if(IsSelectedAll)
			{
				DeselectAll();
			}
			else
			{
				SelectAll();
			}
		}

		private void DeselectAll()
		{
			if(_documents == null)
			{
				return;
			}
			_selection.Clear();
			foreach (ISubmitDocumentViewModel doc in _documents)
			{
				doc.IsSelected = false;
			}

			OnSelectionChanged();
		}

		/// <summary>
		/// Walks the display order, so the selection list follows it. Entries without a document
		/// are unmarked and skipped, so afterwards SelectedCount equals SubmitCount and
		/// IsSelectedAll is true.
		/// </summary>
		private void SelectAll()
		{
			if(_documents == null)
			{
				return;
			}
			_selection.Clear();
			foreach(ISubmitDocumentViewModel doc in _documents.GetOrder())
			{
				if(doc.HasDocument == false)
				{
					doc.IsSelected = false;
					continue;
				}
				_selection.Add(doc);
				doc.IsSelected = true;
			}

			OnSelectionChanged();
		}
		#endregion


		#region 未提出者への差し戻し

		/// <summary>
		/// Raised by a document after its reply status is set to done; rereading CanSendBackAll
		/// recomputes the sendable count.
		/// </summary>
		private void OnDocumentSentBack(object sender, EventArgs args)
		{
			OnPropertyChanged(nameof(CanSendBackAll));
		}

		/// <summary>
		/// Only annotation-layer updates written by the current user, and only for a teacher,
		/// change which documents can be sent back.
		/// </summary>
		private void OnAnnotationLayerUpdated(DocumentAttachmentLayerUpdateNotification notification)
		{
			if (notification.LayerType != DocumentAttachmentLayerType.AnnotationLayer)
				return;

			if (!_isTeacher || notification.Author != _noteSession.SignedInUser.PersonalUser.Id)
				return;

			OnPropertyChanged(nameof(CanSendBackAll));
		}

		/// <summary>
		/// Only extension-layer updates for a document in this list refresh the count.
		/// </summary>
		private void OnExtensionLayerUpdated(DocumentAttachmentLayerUpdateNotification notification)
		{
			if (notification.LayerType != DocumentAttachmentLayerType.ExtensionLayer)
				return;

			if (Documents == null)
				return;

			if (!Documents.Any((doc)=> doc.DocumentId == notification.Document))
				return;

			OnPropertyChanged(nameof(CanSendBackAll));
		}

		/// <summary>
		/// A document can be sent back when its reply status exists, its annotation layer was
		/// updated, and it was not published by the current user. The query is deferred, so every
		/// enumeration rechecks each document; it is null when no collection is loaded.
		/// </summary>
		private IEnumerable<ISubmitDocumentViewModel> ListDocumentsReadyForSendBack()
		{
			var currentUserId = _noteSession.SignedInUser.PersonalUser.Id;

			return Documents?.Where((doc) =>
				doc.ReplyStatus != null &&
				doc.ReplyStatus.AnnotationLayerUpdated == true &&
				doc.PublisherId != currentUserId
			);
		}

		/// <summary>
		/// After confirmation, the list is queried again and each document is sent back in turn,
		/// waiting for each. An exception from one item propagates out of the loop and the
		/// remaining items are not sent.
		/// </summary>
		private async Task SendBackToAllAsync()
		{
			var answer = await _messageDialogService.ShowAsync(
				message: string.Format(_resourceLoader.GetString("Code_ConfirmSendBackAll"), _sendableCount, _sendableCount > 1 ? "s" : string.Empty),
				commands: new List<ResourceDialogCommand>
				{
					new ResourceDialogCommand
					{
						Id = false,
						Label = new ResourceStringResolver("Code_Cancel"),
						CommandType = DialogCommandType.Default,
					},
					new ResourceDialogCommand
					{
						Id = true,
						Label = new ResourceStringResolver("Code_SendBack"),
						CommandType = DialogCommandType.Normal,
					}
				}
			);
			// Only an explicit true from the dialog continues; cancel or a non-bool result stops
			// here.
			if (!((answer as bool?) ?? false))
				return;

			var documents = ListDocumentsReadyForSendBack();
			if (documents == null)
				return;

			// The count is taken once and fixed for the run, so the progress text shows item
			// positions out of this total.
			var itemCount = documents.Count();
			var currentItemIndex = 0;
			foreach (var item in documents)
			{
				await SendBackAsync(item, currentItemIndex: currentItemIndex++, itemCount: itemCount);
			}
		}

		/// <summary>
		/// Sends one document back and updates the shared progress dialog. The dialog percentage
		/// covers the whole run: with 4 items, item index 1 at 50 % gives (100 + 50) / 4 = 37.5 %.
		/// </summary>
		async Task SendBackAsync(ISubmitDocumentViewModel submitDocumentViewModel, int currentItemIndex, int itemCount)
		{
			var isLastItem = (currentItemIndex == (itemCount - 1));

			var noteSession = submitDocumentViewModel.NoteSession;
			var capabilities = _noteSession.SignedInUser.GetCapabilities();
			// The server-side reply path is used only when the server supports it and the user
			// setting enables it; otherwise the cards are rebuilt locally and uploaded to the
			// publisher.
			var isQuickSendbackEnabled = (capabilities.IsQuickSendbackSupported && _userSettingsRepository.IsQuickSendbackEnabled());
			if (isQuickSendbackEnabled)
			{
				_showSentBackNotification.Value = false;

				using (var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, canCancel: true, hasProgressPercentage: true)
					{
						Message = string.Format(_resourceLoader.GetString("Code_SendingBackAll"), currentItemIndex + 1, itemCount),
						ProgressPercentage = currentItemIndex * 100.0 / itemCount,
					}
				)
				{
					// Maps this item's transfer progress onto the overall percentage of the run.
					void _reportProgress(AmountOfDataTransferred p)
					{
						waitingDialog.ProgressPercentage = ((currentItemIndex * 100.0) + p.Percentage) / itemCount;
					}

					try
					{
						ExportProgressDialog = waitingDialog;

						var remoteDocument = submitDocumentViewModel.DocumentId;

						await (submitDocumentViewModel.NoteSession.ReplyDocumentAsync(
							remoteDocument,
							waitingDialog.CancellationToken,
							new Progress<DravoNia.Foundation.AmountOfDataTransferred>(_reportProgress)));
						submitDocumentViewModel.SetReplyStatusToDone();
					}
					catch
					{
						// On failure the progress dialog is hidden at once, whichever item failed,
						// and the exception is rethrown.
						ExportProgressDialog = null;
						throw;
					}
					finally
					{
						// After earlier items the dialog stays set; the next item's dialog
						// replaces it, so the progress view does not flicker between items.
						if (isLastItem)
						{
							ExportProgressDialog = null;
						}
					}
				}

				// The sent-back notification appears only once the last item has finished.
				_showSentBackNotification.Value = isLastItem;
			}
			else
			{
				var publisher = submitDocumentViewModel.Publisher;
				// Without a publisher there is no recipient, so the item is skipped and its reply
				// status is not set to done.
				if (publisher == null)
					return;

				_showSentBackNotification.Value = false;

				using (var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, canCancel: true, hasProgressPercentage: true)
					{
						Message = string.Format(_resourceLoader.GetString("Code_SendingBackAll"), currentItemIndex + 1, itemCount),
						ProgressPercentage = currentItemIndex * 100.0 / itemCount,
					}
				)
				{
					void _reportProgress(UploadProgressInfo p)
					{
						waitingDialog.ProgressPercentage = ((currentItemIndex * 100.0) + p.TotalProgressPercentage) / itemCount;
					}
					try
					{
						ExportProgressDialog = waitingDialog;

						// A document whose view was never opened is loaded first, without
						// cancellation or progress reporting.
						if (submitDocumentViewModel.DocumentView == null)
						{
							await submitDocumentViewModel.PrepareDocumentDataAsync(CancellationToken.None, new Progress<DravoNia.Foundation.AmountOfDataTransferred>((p) => { }));
						}

						// The clip is built from every card in the document view and tagged with
						// the signed-in user of the document's own session.
						var cardClips = submitDocumentViewModel.DocumentView.Cast<CardViewModel>().Select((entry) => entry.Card);
						CardClip cardClip = CardClip.From(cardClips, noteSession.SignedInUser.PersonalUser.ToTag());

						// Each top-level card (one without a socket) and every card after it in
						// its series is prepared before the upload.
						var topLevelCards = cardClip.Where((entry) => entry.Socket == null);
						foreach (var card in topLevelCards)
						{
							foreach (var item in card.EnumerateUntilEndOfSeries())
							{
								await QuickSendBackUtils.PrepareCardFromDocumentAsync(noteSession, item, waitingDialog.CancellationToken);
							}
						}

						var remoteDocument = submitDocumentViewModel.DocumentId;
						// Sent to the single publisher with the waiting dialog's token, so
						// cancelling the dialog cancels the upload; the reply status is set to
						// done only after this returns.
						await noteSession.SendBackCardsAsync(
							remoteDocument,
							cardClip,
							new[] { publisher },
							waitingDialog.CancellationToken,
							new Progress<UploadProgressInfo>(_reportProgress)
						);

						submitDocumentViewModel.SetReplyStatusToDone();
					}
					catch
					{
						ExportProgressDialog = null;
						throw;
					}
					finally
					{
						if (isLastItem)
						{
							ExportProgressDialog = null;
						}
					}
				}
				_showSentBackNotification.Value = isLastItem;
			}

		}

		#endregion
	}
}
