/*
 * Presents one submitted document as a bindable list item, deciding from the signed-in user's
 * role, the publisher and reveal/mask flags whether the document may be shown and how its caption
 * and deadline text are styled. The data members mostly forward to the current document source.
 * That source starts as a null source, is replaced by a first-page source in UpdateDocument, and
 * is upgraded to a full-set source by PrepareDocumentDataAsync. Prism event subscriptions and the
 * note session's reply event feed thumbnail, annotation and extension-layer changes back into the
 * reply-status flags and ContentTimestamp. Dispose must be called to drop those subscriptions and
 * close the source.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using QuataTix.Events.ScreenSharing;
using QuataTix.Formatting;
using QuataTix.Models.Documents;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using Prism.Events;
using Prism.Mvvm;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.Models.Submissions;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using Prism.Windows.AppModel;
using Windows.UI.Xaml.Media.Imaging;
using System.Windows.Input;
using Windows.UI.Xaml.Data;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.DataExchange
{
	public sealed class SubmitDocumentViewModel : BindableBase, ISubmitDocumentViewModel
	{
		/// <summary>
		/// Values returned by ItemStyleIndex. They are a separate set from the two elapsed-style
		/// values below, which reuse 0 and 1.
		/// </summary>
		private const int NotmalStyleIndex = 0;
		private const int MyItemStyleIndex = 1;
		private const int TeacherItemStyleIndex = 2;

		/// <summary>
		/// Values returned by ElapsedStyleIndex.
		/// </summary>
		private const int TimeOverStyleIndex = 0;
		private const int NoTimeOverStyleIndex = 1;

		private readonly ICardClipViewModelFactory _clipViewModelFactory;

		private readonly Func<IDocumentPreviewSourceViewModel, Task> _comparePreviewFunc;
		private readonly Func<IDocumentPreviewSourceViewModel, Task> _documentPreviewFunc;

		private readonly BooleanViewModel _isScreenSharing;
		private readonly IFullscreenDocumentOperationReporter _operationReporter;
		private readonly IResourceLoader _resourceLoader;
		private readonly IReference<string> _submissionMessage;
		private readonly ScreenSharingSyncState _syncState;

		private DateTime _contentTimestamp;
		private SubscriptionToken _documentThumbnailSubscriptionToken;
		private SubscriptionToken _documentAnnotationLayerThumbnailSubscriptionToken;
		private SubscriptionToken _documentAnnotationLayerUpdatedSubscriptionToken;
		private SubscriptionToken _documentExtensionLayerUpdatedSubscriptionToken;
		/// <summary>
		/// Never null: it starts as a NullSubmitDocumentSource, and Dispose puts one back after
		/// closing the real source.
		/// </summary>
		private ISubmitDocumentSouce _documentSource;
		private DateTimeOffset? _expiryDate;
		private bool _isCaptionSuppressed;
		private bool _isDisposed;
		private bool _isMasked;
		private bool _isNewItem;
		private bool _isReveal;
		private bool _isSelected;
		/// <summary>
		/// Frame index last seen by HandleCurrentFrameChanged; frame notifications are raised only
		/// when the source's current index differs from it.
		/// </summary>
		private int _savedPageIndex;

		/// <summary>
		/// Status reported through SetStatus; it makes InSubmission true even when no document has
		/// arrived yet.
		/// </summary>
		private bool _userStatusIsGood;
		private DateTime _validationTimestamp;
		private bool _wasHandledByTeacher;

		public SubmitDocumentViewModel(IEventAggregator eventAggregator,
			IResourceLoader resourceLoader,
			ISafeCommandFactory safeCommandFactory,
			INoteSession noteSession,
			ICardClipViewModelFactory clipViewModelFactory,
			IFullscreenDocumentOperationReporter operationReporter,
			Func<IDocumentPreviewSourceViewModel, Task> documentPreviewFunc,
			Func<IDocumentPreviewSourceViewModel, Task> comparePreviewFunc,
			IBooleanViewModel isPrepareing,
			long publisherId,
			RemoteUser publisher,
			BooleanViewModel isScreenSharing,
			ScreenSharingSyncState syncState,
			IReference<string> submissionMessage,
			DateTimeOffset? expiryDate,
			bool isCaptionSuppressed,
			bool isReveal,
			bool isMasked,
			ReplyStatus replyStatus)
		{
			PublisherId = publisherId;
			_resourceLoader = resourceLoader;
			_clipViewModelFactory = clipViewModelFactory;
			_operationReporter = operationReporter;
			NoteSession = noteSession;
			_documentPreviewFunc = documentPreviewFunc;
			_comparePreviewFunc = comparePreviewFunc;
			IsPrepareing = isPrepareing;
			Publisher = publisher;
			ReplyStatus = replyStatus;
			_isScreenSharing = isScreenSharing;
			_syncState = syncState;
			_submissionMessage = submissionMessage;
			_expiryDate = expiryDate;
			_isCaptionSuppressed = isCaptionSuppressed;
			_isReveal = isReveal;
			_isMasked = isMasked;
			OriginRectProxy = new KnownScreenRectProxy();
			IsSelecting = new BooleanViewModel();
			_documentSource = new NullSubmitDocumentSource();
			// The same processState instance is passed to both preview commands, so whatever
			// processing state the factory tracks is shared between them.
			var processState = new ProcessState();
			ContentTimestamp = DateTime.UtcNow;
			ValidationTimestamp = DateTime.UtcNow;
			_wasHandledByTeacher = false;


			NoteSession.ReplyNotified += OnReplyNotified;
			ShowDocumentPreviewCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(processState, ShowDocumentPreviewAsync);
			ShowComparePreviewCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(processState, ShowComparePreviewAsync);

			// ThreadOption.UIThread makes Prism deliver these handlers on the UI thread, so they
			// can raise property changes directly. The tokens are kept so Dispose can unsubscribe.
			_documentThumbnailSubscriptionToken = eventAggregator.GetEvent<DocumentThumbnailUpdateEvent>()
				.Subscribe(OnDocumentThumbnailUpdate, ThreadOption.UIThread);

			_documentAnnotationLayerThumbnailSubscriptionToken = eventAggregator.GetEvent<DocumentAnnotationLayerThumbnailUpdateEvent>()
				.Subscribe(OnDocumentAnnotationLayerThumbnailUpdate, ThreadOption.UIThread);

			_documentAnnotationLayerUpdatedSubscriptionToken = eventAggregator.GetEvent<DocumentAnnotationLayerUpdateEvent>()
				.Subscribe(OnDocumentAnnotationLayerUpdated, ThreadOption.UIThread);

			_documentExtensionLayerUpdatedSubscriptionToken = eventAggregator.GetEvent<DocumentExtensionLayerUpdateEvent>()
				.Subscribe(OnDocumentExtensionLayerUpdated, ThreadOption.UIThread);
		}

		/// <summary>
		/// True for any teacher, for the publisher viewing their own document, and otherwise only
		/// when IsReveal is set. IsVisibleDocument additionally applies the mask.
		/// </summary>
		private bool CanVisibleDocument
		{
			get
			{
				var signedInUser = NoteSession.SignedInUser.PersonalUser;
				if (signedInUser.Role == Role.Teacher)
				{
					return true;
				}

				if (PublisherId == signedInUser.Id)
				{
					return true;
				}

				return IsReveal;
			}
		}

		public long PublisherId { get; }

		public bool IsMyDocument
		{
			get
			{
				RemoteUser remoteUser = NoteSession.SignedInUser.PersonalUser;
				return PublisherId == remoteUser.Id;
			}
		}

		private bool IsTeacher
		{
			get { return NoteSession.SignedInUser.PersonalUser.Role == Role.Teacher; }
		}

		/// <summary>
		/// Checked in order: a suppressed caption always gives the normal style; then the signed-in
		/// user's own document; then a publisher whose role is Teacher. A null Publisher falls
		/// through to the normal style.
		/// </summary>
		public int ItemStyleIndex
		{
			get
			{
				if (IsCaptionSuppressed)
				{
					return NotmalStyleIndex;
				}

				RemoteUser remoteUser = NoteSession.SignedInUser.PersonalUser;
				if (PublisherId == remoteUser.Id)
				{
					return MyItemStyleIndex;
				}

				if (Publisher != null)
				{
					if (Publisher.Role == Role.Teacher)
					{
						return TeacherItemStyleIndex;
					}
				}

				return NotmalStyleIndex;
			}
		}

		/// <summary>
		/// The elapsed text is shown only when both the document timestamp and the deadline are
		/// known.
		/// </summary>
		public bool IsVisibleEllapsedText
		{
			get
			{
				if (DocumentTimestamp == null)
				{
					return false;
				}

				if (ExpiryDate == null)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Submitting exactly at the deadline counts as on time. A missing timestamp or missing
		/// deadline yields the time-over style, but IsVisibleEllapsedText hides the text in those
		/// cases.
		/// </summary>
		public int ElapsedStyleIndex
		{
			get
			{
				if (DocumentTimestamp != null)
				{
					if (ExpiryDate != null)
					{
						if (DocumentTimestamp.Value <= ExpiryDate.Value)
						{
							return NoTimeOverStyleIndex;
						}
					}
				}

				return TimeOverStyleIndex;
			}
		}

		public string ElapsedText
		{
			get
			{
				if (DocumentTimestamp != null)
				{
					if (ExpiryDate != null)
					{
						// Positive means submitted after the deadline. For example, submitted at
						// 10:30 with a 10:00 deadline gives +30 minutes, so days and hours are 0,
						// minutes is 30, and the "after" minutes format is used with 30.
						TimeSpan ts = DocumentTimestamp.Value - ExpiryDate.Value;
						if (ts.Ticks > 0)
						{
							// Each unit is truncated by the int cast, so 1 day 23 hours reports 1
							// day. The largest unit that reaches 1 wins.
							int days = (int) Math.Abs(ts.TotalDays);
							if (days >= 1)
							{
								return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedDaysAfterFormat"),
									days);
							}

							int hours = (int) Math.Abs(ts.TotalHours);
							if (hours >= 1)
							{
								return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedHoursAfterFormat"),
									hours);
							}

							int minutes = (int) Math.Abs(ts.TotalMinutes);
							if (minutes >= 1)
							{
								return string.Format(CultureInfo.CurrentUICulture,
									_resourceLoader.GetString("Code_ElapsedMinutesAfterFormat"), minutes);
							}

							int sec = (int) Math.Abs(ts.TotalSeconds);
							return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedSecondsAfterFormat"),
								sec);
						}
						else
						{
							// A zero or negative difference (on time) uses the "before" formats.
							// An exact match falls through to seconds with value 0.
							int days = (int) Math.Abs(ts.TotalDays);
							if (days >= 1)
							{
								return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedDaysBeforeFormat"),
									days);
							}

							int hours = (int) Math.Abs(ts.TotalHours);
							if (hours >= 1)
							{
								return string.Format(CultureInfo.CurrentUICulture,
									_resourceLoader.GetString("Code_ElapsedHoursBeforeFormat"), hours);
							}

							int minutes = (int) Math.Abs(ts.TotalMinutes);
							if (minutes >= 1)
							{
								return string.Format(CultureInfo.CurrentUICulture,
									_resourceLoader.GetString("Code_ElapsedMinutesBeforeFormat"), minutes);
							}

							int sec = (int) Math.Abs(ts.TotalSeconds);
							return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedSecondsBeforeFormat"),
								sec);
						}
					}
				}

				return string.Empty;
			}
		}

		public DateTimeOffset? ExpiryDate
		{
			get { return _expiryDate; }
			set
			{
				// The three elapsed properties are derived from ExpiryDate, so bindings are told
				// to re-read them only when the value actually changes.
				if (SetProperty(ref _expiryDate, value))
				{
					OnPropertyChanged(nameof(IsVisibleEllapsedText));
					OnPropertyChanged(nameof(ElapsedStyleIndex));
					OnPropertyChanged(nameof(ElapsedText));
				}
			}
		}

		/// <summary>
		/// Repeated calls return at once. Each token is nulled after disposal; the two thumbnail
		/// handlers check their token for null and ignore notifications that arrive after this
		/// point.
		/// </summary>
		public void Dispose()
		{
			if (_isDisposed)
			{
				return;
			}

			_isDisposed = true;
			if (_documentThumbnailSubscriptionToken != null)
			{
				_documentThumbnailSubscriptionToken.Dispose();
				_documentThumbnailSubscriptionToken = null;
			}

			if (_documentAnnotationLayerThumbnailSubscriptionToken != null)
			{
				_documentAnnotationLayerThumbnailSubscriptionToken.Dispose();
				_documentAnnotationLayerThumbnailSubscriptionToken = null;
			}

			if (_documentAnnotationLayerUpdatedSubscriptionToken != null)
			{
				_documentAnnotationLayerUpdatedSubscriptionToken.Dispose();
				_documentAnnotationLayerUpdatedSubscriptionToken = null;
			}

			if (_documentExtensionLayerUpdatedSubscriptionToken != null)
			{
				_documentExtensionLayerUpdatedSubscriptionToken.Dispose();
				_documentExtensionLayerUpdatedSubscriptionToken = null;
			}

			// The closed source is replaced with a null source so the forwarding properties still
			// have a non-null source to read.
			_documentSource.Close();
			_documentSource = new NullSubmitDocumentSource();
			NoteSession.ReplyNotified -= OnReplyNotified;
		}

		public INoteSession NoteSession { get; }

		public IBooleanViewModel IsPrepareing { get; }

		public IBooleanViewModel IsSelecting { get; }

		public DocumentAttachment Attachment => DocumentAttachment.Latest;

		public RemoteUser Publisher { get; }

		public ReplyStatus ReplyStatus { get; private set; }

		public string Caption
		{
			get { return UserNameFormatter.Format(Publisher); }
		}

		/// <summary>
		/// True only for a teacher looking at someone else's document, when reply status is
		/// supported, the reply is Done, and neither the annotation layer nor the extension layer
		/// has changed since. SetReplyStatusToDone clears both flags, and the layer-update handlers
		/// set them again.
		/// </summary>
		public bool HasBeenSentBack
		{
			get
			{
				if (!NoteSession.SignedInUser.GetCapabilities().IsReplyStatusSupported)
				{
					return false;
				}

				if (!IsTeacher)
				{
					return false;
				}

				if (IsMyDocument)
				{
					return false;
				}

				if (ReplyStatus == null)
				{
					return false;
				}

				if (!ReplyStatus.Done)
				{
					return false;
				}

				if (ReplyStatus.AnnotationLayerUpdated)
				{
					return false;
				}

				if (ReplyStatus.ExtensionLayerUpdated)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// True for a teacher on another user's document once the annotation layer has been updated
		/// and SetReplyStatusToDone has not yet cleared the flag.
		/// </summary>
		public bool HasUnsentAnnotation
		{
			get
			{
				if (!NoteSession.SignedInUser.GetCapabilities().IsReplyStatusSupported)
				{
					return false;
				}

				if (!IsTeacher)
				{
					return false;
				}

				if (IsMyDocument)
				{
					return false;
				}

				if (ReplyStatus == null)
				{
					return false;
				}

				if (!ReplyStatus.AnnotationLayerUpdated)
				{
					return false;
				}

				return true;
			}
		}

		public bool IsAsset => false;

		public bool IsMaterial => false;

		public string MaterialName
		{
			get { return string.Empty; }
			set { }
		}

		public bool IsNewItem
		{
			get { return _isNewItem; }
			private set { SetProperty(ref _isNewItem, value); }
		}

		public bool WasHandledByTeacher
		{
			// Without reply-status support this always reads false, whatever the stored field
			// holds.
			get { return NoteSession.SignedInUser.GetCapabilities().IsReplyStatusSupported ? _wasHandledByTeacher : false; }
			private set { SetProperty(ref _wasHandledByTeacher, value); }
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}

		public KnownScreenRectProxy OriginRectProxy { get; }

		/// <summary>
		/// For example, subject "Math", group "ClassA" and user "Student1" give
		/// "Math_ClassA_Student1"; a non-empty submission message "Lab" appends "_Lab".
		/// </summary>
		public string DefaultExportFileName
		{
			get
			{
				var subjectName = NoteSession.Course.SubjectName;
				var userGroupName = NoteSession.Course.UserGroupName;
				var userName = UserNameFormatter.Format(Publisher);

				if (string.IsNullOrEmpty(_submissionMessage.Value))
				{
					return string.Format(CultureInfo.CurrentUICulture, "{0}_{1}_{2}", subjectName, userGroupName, userName);
				}

				return string.Format(CultureInfo.CurrentUICulture, "{0}_{1}_{2}_{3}", subjectName, userGroupName, userName,
					_submissionMessage.Value);
			}
		}

		public int Order { get; set; }

		public DateTime ContentTimestamp
		{
			get { return _contentTimestamp; }
			private set { SetProperty(ref _contentTimestamp, value); }
		}

		public DateTime ValidationTimestamp
		{
			get { return _validationTimestamp; }
			private set { SetProperty(ref _validationTimestamp, value); }
		}

		public long DocumentId => _documentSource.DocumentId;

		public bool HasDocument => _documentSource.HasDocument;

		public bool HasThumbnailImage => _documentSource.HasThumbnailImage;

		public string FileExtension => _documentSource.FileExtension;

		/// <summary>
		/// Selection needs both a loaded document and permission to see it; IsReveal notifies this
		/// property because it depends on CanVisibleDocument.
		/// </summary>
		public bool CanSelecting => _documentSource.HasDocument && CanVisibleDocument;

		public bool InSubmission => _documentSource.HasDocument || _userStatusIsGood;

		public bool HasMultipleFrames => _documentSource.FrameCount > 1;

		public int FrameCount => _documentSource.FrameCount;

		public int CurrentFrameIndex => _documentSource.CurrentFrameIndex;

		public int CurrentFrameNumber => _documentSource.CurrentFrameNumber;

		public Size ContentSize => _documentSource.ContentSize;

		public CardClipViewModel DocumentData => _documentSource.DocumentViewModel;

		public ICollectionView DocumentView => _documentSource.DocumentView;

		public event EventHandler OrderPropertyChanged;

		/// <summary>
		/// Clears the new-item flag only when the current source allows it; for any other source
		/// the flag stays as UpdateDocument set it.
		/// </summary>
		public void MakeAsRead()
		{
			if (!_documentSource.CanMakeAsRead)
			{
				return;
			}

			IsNewItem = false;
		}

		/// <summary>
		/// OrderPropertyChanged fires only when InSubmission actually flips. If a document is
		/// already present, InSubmission stays true and changing the status raises no order event.
		/// </summary>
		public void SetStatus(bool userStatusIsGood)
		{
			var IsPrevInSubmission = InSubmission;
			_userStatusIsGood = userStatusIsGood;
			OnPropertyChanged(nameof(InSubmission));

			if (IsPrevInSubmission != InSubmission)
			{
				OrderPropertyChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The new first-page source is built before the old one is closed. Because _documentSource
		/// is swapped here, any PrepareDocumentDataAsync still awaiting the old source will discard
		/// its result.
		/// </summary>
		public void UpdateDocument(SubmittedDocumentInfo documentInfo)
		{
			var newDocumentSource = new FirstPageSubmitDocumentSource(_resourceLoader, NoteSession, documentInfo);
			_documentSource.Close();
			_documentSource = newDocumentSource;
			DocumentTimestamp = documentInfo.Timestamp;
			OnDocumentSourceChanged();

			// ReplyStatus has a private setter without notification, so the two derived flags are
			// refreshed explicitly when a status is present.
			ReplyStatus = documentInfo.ReplyStatus;
			if (ReplyStatus != null)
			{
				OnPropertyChanged(nameof(HasUnsentAnnotation));
				OnPropertyChanged(nameof(HasBeenSentBack));
			}

			// The new-item marker is taken only for teachers, and the teacher-handled marker only
			// for a student viewing their own document; other users keep their previous values.
			if (IsTeacher)
			{
				IsNewItem = documentInfo.IsNewItem;
			}

			if (!IsTeacher && IsMyDocument)
			{
				WasHandledByTeacher = documentInfo.WasHandledByTeacher;
			}

			ContentTimestamp = DateTime.UtcNow;
			OrderPropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Only a first-page source supplies a preparing image; it is read from the Level400
		/// thumbnail cache and the level actually found is discarded.
		/// </summary>
		public bool TryGetPreparingImage(out BitmapImage image)
		{
			if (_documentSource.SouceType != SubmitDocumentSouceType.FirstPage)
			{
				image = null;
				return false;
			}

			MipmapLevel cacheLevel;
			return _documentSource.TryGetThumbnailCacheImage(MipmapLevel.Level400, out cacheLevel, out image);
		}

		/// <summary>
		/// A source that is not first-page is already loaded, so only the current page is adjusted
		/// and frame notifications are raised if it moved.
		/// </summary>
		public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			if (_documentSource.SouceType != SubmitDocumentSouceType.FirstPage)
			{
				if (_documentSource.AdjustCurrentPage())
				{
					OnCurrentFrameChanged();
				}

				return;
			}

			var firstPageSource = (FirstPageSubmitDocumentSource) _documentSource;
			FullsetSubmitDocumentSource fullsetSource = await firstPageSource.LoadFullsetAsync(_clipViewModelFactory, _isScreenSharing,
				_operationReporter, _syncState, cancellationToken, downloadProgress);
			// While the full set was loading, UpdateDocument may have installed a newer source. In
			// that case the freshly loaded full set is closed and dropped instead of overwriting
			// the newer document.
			if (!ReferenceEquals(_documentSource, firstPageSource))
			{
				fullsetSource.Close();
				return;
			}

			_documentSource.Close();
			_documentSource = fullsetSource;
			OnDocumentSourceChanged();
		}

		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize,
			bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			await _documentSource.GetThumbnailImageAsync(imageRendererHost, renderSize, isFilling, cancellationToken, progress);
		}

		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level,
			CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			await _documentSource.GetThumbnailImageAsync(imageRendererHost, level, cancellationToken, progress);
		}

		public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling,
			out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return _documentSource.TryGetThumbnailCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
		}

		public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel,
			out BitmapImage dstImage)
		{
			return _documentSource.TryGetThumbnailCacheImage(requiredLevel, out dstLevel, out dstImage);
		}

		public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
		{
			return _documentSource.EstimateThumbnailMipmapLevel(renderSize, isFilling);
		}

		/// <summary>
		/// Both ownership calls are skipped when no operation reporter was supplied.
		/// </summary>
		public void DesignateAuthorToPresenter()
		{
			_operationReporter?.DelegateOwnershipToAuthor();
		}

		public void EndAuthorPresentation()
		{
			_operationReporter?.TakeBackOwnership();
		}

		/// <summary>
		/// Saves only when attachments are supported and the card is in annotation editing with a
		/// loaded presenter whose annotation target is dirty; otherwise nothing happens.
		/// </summary>
		public async Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken,
			ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
		{
			if (cardViewModel != null)
			{
				if (NoteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported)
				{
					if (cardViewModel.IsAnnotationEditing)
					{
						if (cardViewModel.Presenter != null)
						{
							if (cardViewModel.Presenter.IsLoaded)
							{
								if (cardViewModel.Presenter.IsDrawnDirty(DXDrawTarget.Annotation))
								{
									// The processing scope ends when the using block exits,
									// including on exceptions.
									using (showProgressState.BeginProcessing())
									{
										await cardViewModel.Presenter.FlushAsync(DXDrawTarget.Annotation);
										await NoteSession.ReserveUpdateDocumentAnnotationThumbnailAsync(cardViewModel.DocumentPageTag.Id,
											cardViewModel.DocumentPageTag.Page, cancellationToken);
										// The dirty flag is cleared only after the flush and the
										// thumbnail reservation both complete, so if either throws
										// the page stays dirty and a later save tries again.
										cardViewModel.Presenter.ClearDrawnDirty(DXDrawTarget.Annotation);
										cardViewModel.InvalidateThumbnail();
										// Bumping ContentTimestamp signals that the visible
										// content changed.
										ContentTimestamp = DateTime.UtcNow;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Records the current frame as the baseline for the next HandleCurrentFrameChanged
		/// comparison.
		/// </summary>
		public void SaveCurrentFrameIndex()
		{
			_savedPageIndex = _documentSource.CurrentFrameIndex;
		}

		public void ResetCurrentFrameIndex()
		{
			// The index from before the reset is stored first, so HandleCurrentFrameChanged sees
			// the difference and raises frame notifications when the reset moved the frame.
			_savedPageIndex = _documentSource.CurrentFrameIndex;
			_documentSource.ResetCurrentFrameIndex();
			HandleCurrentFrameChanged();
		}

		public void HandleCurrentFrameChanged()
		{
			var newFrameIndex = _documentSource.CurrentFrameIndex;
			if (_savedPageIndex != newFrameIndex)
			{
				OnCurrentFrameChanged();
				_savedPageIndex = newFrameIndex;
			}
		}

		public ICommand ShowComparePreviewCommand { get; }

		public ICommand ShowDocumentPreviewCommand { get; }

		public DateTimeOffset? DocumentTimestamp { get; private set; }

		public bool IsCaptionSuppressed
		{
			get { return _isCaptionSuppressed; }
		}

		/// <summary>
		/// The caption style depends on this flag, so ItemStyleIndex is re-notified when it
		/// changes.
		/// </summary>
		public void SetCaptionSuppressed(bool isSuppressed)
		{
			if (SetProperty(ref _isCaptionSuppressed, isSuppressed, nameof(IsCaptionSuppressed)))
			{
				OnPropertyChanged(nameof(ItemStyleIndex));
			}
		}

		public bool IsMasked
		{
			get { return _isMasked; }
			set
			{
				if (SetProperty(ref _isMasked, value))
				{
					OnPropertyChanged(nameof(IsVisibleDocument));
				}
			}
		}

		public bool IsReveal
		{
			get { return _isReveal; }
			set
			{
				if (SetProperty(ref _isReveal, value))
				{
					OnPropertyChanged(nameof(CanVisibleDocument));
					OnPropertyChanged(nameof(CanSelecting));
					OnPropertyChanged(nameof(IsVisibleDocument));
				}
			}
		}

		public bool IsVisibleDocument
		{
			// A mask hides the document even from teachers and the publisher.
			get { return IsMasked ? false : CanVisibleDocument; }
		}

		/// <summary>
		/// Every forwarding property reads from _documentSource, so all of them, along with the
		/// elapsed properties that depend on DocumentTimestamp, are re-notified after a source
		/// swap.
		/// </summary>
		private void OnDocumentSourceChanged()
		{
			OnPropertyChanged(nameof(DocumentId));
			OnPropertyChanged(nameof(HasDocument));
			OnPropertyChanged(nameof(HasThumbnailImage));
			OnPropertyChanged(nameof(FileExtension));
			OnPropertyChanged(nameof(CanSelecting));
			OnPropertyChanged(nameof(DocumentTimestamp));
			OnPropertyChanged(nameof(IsVisibleEllapsedText));
			OnPropertyChanged(nameof(ElapsedStyleIndex));
			OnPropertyChanged(nameof(ElapsedText));
			OnPropertyChanged(nameof(InSubmission));
			OnPropertyChanged(nameof(HasMultipleFrames));
			OnPropertyChanged(nameof(FrameCount));
			OnPropertyChanged(nameof(CurrentFrameIndex));
			OnPropertyChanged(nameof(CurrentFrameNumber));
			OnPropertyChanged(nameof(ContentSize));
			OnPropertyChanged(nameof(DocumentData));
			OnPropertyChanged(nameof(DocumentView));
		}

		/// <summary>
		/// Only frame-dependent properties change here; updating ContentTimestamp marks the content
		/// as refreshed.
		/// </summary>
		private void OnCurrentFrameChanged()
		{
			OnPropertyChanged(nameof(ContentSize));
			OnPropertyChanged(nameof(CurrentFrameIndex));
			OnPropertyChanged(nameof(CurrentFrameNumber));
			ContentTimestamp = DateTime.UtcNow;
		}

		/// <summary>
		/// Unlike the document preview, the compare preview does not check CanVisibleDocument. The
		/// origin rect is exposed only while the preview awaits and is cleared in finally even if
		/// the preview throws.
		/// </summary>
		private async Task ShowComparePreviewAsync(IKnownScreenRect knownScreenRect)
		{
			if (_documentSource.HasDocument)
			{
				if (_comparePreviewFunc != null)
				{
					OriginRectProxy.Value = knownScreenRect;
					try
					{
						await _comparePreviewFunc(this);
					}
					finally
					{
						OriginRectProxy.Value = null;
					}
				}
			}
		}

		private async Task ShowDocumentPreviewAsync(IKnownScreenRect knownScreenRect)
		{
			if (_documentSource.HasDocument && CanVisibleDocument)
			{
				if (_documentPreviewFunc != null)
				{
					OriginRectProxy.Value = knownScreenRect;
					try
					{
						await _documentPreviewFunc(this);
					}
					finally
					{
						OriginRectProxy.Value = null;
					}
				}
			}
		}

		/// <summary>
		/// Reacts only to annotation changes the signed-in user made on this document and only when
		/// a reply status exists. Such a change marks the reply as having unsent annotations and
		/// the item as read.
		/// </summary>
		private void OnDocumentAnnotationLayerUpdated(DocumentAttachmentLayerUpdateNotification notification)
		{
			if (ReplyStatus == null)
			{
				return;
			}

			if (notification.Document != DocumentId)
			{
				return;
			}

			var signedInUser = NoteSession.SignedInUser.PersonalUser;
			if (notification.Author != signedInUser.Id)
			{
				return;
			}

			ReplyStatus.AnnotationLayerUpdated = true;
			MakeAsRead();

			OnPropertyChanged(nameof(HasUnsentAnnotation));
			OnPropertyChanged(nameof(HasBeenSentBack));
		}

		/// <summary>
		/// Any author's extension-layer change on this document clears the Done-derived
		/// HasBeenSentBack state. For a student it also resets the teacher-handled marker.
		/// </summary>
		private void OnDocumentExtensionLayerUpdated(DocumentAttachmentLayerUpdateNotification notification)
		{
			if (ReplyStatus == null)
			{
				return;
			}

			if (notification.Document != DocumentId)
			{
				return;
			}

			if (!IsTeacher)
			{
				WasHandledByTeacher = false;
			}

			ReplyStatus.ExtensionLayerUpdated = true;
			OnPropertyChanged(nameof(HasBeenSentBack));
		}

		/// <summary>
		/// The thumbnail is refreshed for every user. For a student, an annotation thumbnail update
		/// on this document then sets the teacher-handled marker.
		/// </summary>
		private void OnDocumentAnnotationLayerThumbnailUpdate(DocumentAnnotationLayerThumbnailUpdateNotification notification)
		{
			if (_documentAnnotationLayerThumbnailSubscriptionToken == null)
			{
				return;
			}

			HandleThumbnailUpdate(notification.Document, notification.Index);

			if (IsTeacher)
			{
				return;
			}

			if (notification.Document == DocumentId)
			{
				WasHandledByTeacher = true;
			}
		}

		private void OnDocumentThumbnailUpdate(DocumentThumbnailUpdateNotificatoin notificatoin)
		{
			if (_documentThumbnailSubscriptionToken == null)
			{
				return;
			}

			HandleThumbnailUpdate(notificatoin.Document, notificatoin.Index);
		}

		/// <summary>
		/// ContentTimestamp is bumped only when the update targets this document, the source
		/// accepts it, and the updated index is the visible frame. Any exception is logged as a
		/// warning and not rethrown, because this runs inside event handlers.
		/// </summary>
		private void HandleThumbnailUpdate(long document, int index)
		{
			try
			{
				if (!_documentSource.HasDocument)
				{
					return;
				}

				if (_documentSource.DocumentId != document)
				{
					return;
				}

				if (!_documentSource.HandleThumbnailUpdate(index))
				{
					return;
				}

				if (_documentSource.CurrentFrameIndex != index)
				{
					return;
				}

				ContentTimestamp = DateTime.UtcNow;
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
			}
		}

		public event EventHandler OnReplyStatusSetToDone;

		/// <summary>
		/// Clearing both layer flags and setting Done makes HasBeenSentBack true and
		/// HasUnsentAnnotation false for a teacher on another user's document. Listeners are
		/// notified afterwards.
		/// </summary>
		public void SetReplyStatusToDone()
		{
			if (ReplyStatus == null)
			{
				return;
			}

			ReplyStatus.AnnotationLayerUpdated = false;
			ReplyStatus.ExtensionLayerUpdated = false;
			ReplyStatus.Done = true;

			OnPropertyChanged(nameof(HasUnsentAnnotation));
			OnPropertyChanged(nameof(HasBeenSentBack));

			OnReplyStatusSetToDone?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// For a student, a reply on this document marks it handled by the teacher. The setter is
		/// posted through UIThreadDispatcher so its property change is raised on the UI thread.
		/// </summary>
		private void OnReplyNotified(object sender, ReplyNotifiedEventArgs e)
		{
			if (!IsTeacher)
			{
				if (e.Document.RemoteId == DocumentId)
				{
					UIThreadDispatcher.Post((() =>
					{
						WasHandledByTeacher = true;
					}));
				}
			}
		}
	}
}
