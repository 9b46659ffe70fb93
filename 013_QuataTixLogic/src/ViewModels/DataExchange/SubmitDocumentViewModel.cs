/*
 * Presents one publisher's submitted document by holding a replaceable document source and
 * forwarding thumbnail, frame and content queries to whichever source is current. The source
 * starts as a NullSubmitDocumentSource. UpdateDocument swaps in a first-page source, and
 * PrepareDocumentDataAsync upgrades that to a full set. Whether the document may be shown depends
 * on the signed-in user's role, on ownership, and on the reveal and mask flags. Thumbnail update
 * events arrive on the UI thread and are filtered to this document's current frame. Each surviving
 * change, like each frame or source change, bumps ContentTimestamp. Dispose unsubscribes and
 * closes the source.
 */
using Faye;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	public sealed class SubmitDocumentViewModel : BindableBase, ISubmitDocumentViewModel
	{
		/// <summary>
		/// Values returned by ItemStyleIndex: 0 is the plain style, 1 marks the signed-in user's
		/// own document and 2 a teacher's.
		/// </summary>
		private const int NotmalStyleIndex = 0;
		private const int MyItemStyleIndex = 1;
		private const int TeacherItemStyleIndex = 2;
		/// <summary>
		/// Values returned by ElapsedStyleIndex; note that time-over shares index 0 with the plain
		/// item style, and only the not-over case uses 1.
		/// </summary>
		private const int TimeOverStyleIndex = 0;
		private const int NoTimeOverStyleIndex = 1;
		private readonly ICardClipViewModelFactory _clipViewModelFactory;
		private readonly Func<IDocumentPreviewSourceViewModel, Task> _comparePreviewFunc;
		private readonly Func<IDocumentPreviewSourceViewModel, Task> _documentPreviewFunc;
		private readonly BooleanViewModel _isScreenSharing;
		private readonly IFullscreenDocumentOperationReporter _operationReporter;
		private readonly IResourceLoader _resourceLoader;
		/// <summary>
		/// Read each time DefaultExportFileName is built, so a later change to the referenced value
		/// shows up in the next file name.
		/// </summary>
		private readonly IReference<string> _submissionMessage;
		private readonly ScreenSharingSyncState _syncState;
		/// <summary>
		/// Set to UtcNow on every content, frame or thumbnail change, so binders can detect that
		/// the rendered content may differ.
		/// </summary>
		private DateTime _contentTimestamp;
		private SubscriptionToken _documentAnnotationLayerThumbnailSubscriptionToken;
		private ISubmitDocumentSouce _documentSource;
		private SubscriptionToken _documentThumbnailSubscriptionToken;
		private DateTimeOffset? _expiryDate;
		private bool _isCaptionSuppressed;
		private bool _isDisposed;
		private bool _isMasked;
		private bool _isNewItem;
		private bool _isReveal;
		private bool _isSelected;
		/// <summary>
		/// Last frame index for which a frame change was announced; HandleCurrentFrameChanged
		/// compares against it to avoid duplicate notifications.
		/// </summary>
		private int _savedPageIndex;
		/// <summary>
		/// Set by SetStatus; InSubmission is true when this is set or when the source already holds
		/// a document.
		/// </summary>
		private bool _userStatusIsGood;
		private DateTime _validationTimestamp;

		/// <summary>
		/// Both preview commands share one ProcessState instance. Both thumbnail subscriptions are
		/// dispatched on the UI thread. Their tokens are kept so that Dispose can unsubscribe them
		/// and the handlers can ignore late calls.
		/// </summary>
		public SubmitDocumentViewModel(IEventAggregator eventAggregator, IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INoteSession noteSession, ICardClipViewModelFactory clipViewModelFactory, IFullscreenDocumentOperationReporter operationReporter, Func<IDocumentPreviewSourceViewModel, Task> documentPreviewFunc, Func<IDocumentPreviewSourceViewModel, Task> comparePreviewFunc, IBooleanViewModel isPrepareing, long publisherId, RemoteUser publisher, BooleanViewModel isScreenSharing, ScreenSharingSyncState syncState, IReference<string> submissionMessage, DateTimeOffset? expiryDate, bool isCaptionSuppressed, bool isReveal, bool isMasked)
		{
			PublisherId = publisherId;
			_resourceLoader = resourceLoader;
			NoteSession = noteSession;
			_clipViewModelFactory = clipViewModelFactory;
			_operationReporter = operationReporter;
			_documentPreviewFunc = documentPreviewFunc;
			_comparePreviewFunc = comparePreviewFunc;
			IsPrepareing = isPrepareing;
			Publisher = publisher;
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
			var processState = new ProcessState();
			ContentTimestamp = DateTime.UtcNow;
			ValidationTimestamp = DateTime.UtcNow;
			ShowDocumentPreviewCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(processState, ShowDocumentPreviewAsync);
			ShowComparePreviewCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(processState, ShowComparePreviewAsync);
			_documentThumbnailSubscriptionToken = eventAggregator.GetEvent<DocumentThumbnailUpdateEvent>().Subscribe(OnDocumentThumbnailUpdate, ThreadOption.UIThread);
			_documentAnnotationLayerThumbnailSubscriptionToken = eventAggregator.GetEvent<DocumentAnnotationLayerThumbnailUpdateEvent>().Subscribe(OnDocumentAnnotationLayerThumbnailUpdate, ThreadOption.UIThread);
		}

		private bool CanVisibleDocument
		{
			get
			{
				var signedInUser = NoteSession.SignedInUser.PersonalUser;
				// 教員ならいつでも模範解答を閲覧できる。
				if (signedInUser.Role == Role.Teacher) return true;
				// 自分の提出物は自分が編集中なので、常に自分のを見る。
				if (PublisherId == signedInUser.Id) return true;
				// 他人の提出物は公開している場合のみ閲覧可能とする。
				return IsReveal;
			}
		}

		public long PublisherId { get; }

		public bool IsMyDocument
		{
			get
			{
				var signedInUser = NoteSession.SignedInUser.PersonalUser;
				return PublisherId == signedInUser.Id;
			}
		}

		/// <summary>
		/// Suppressed captions always yield the plain style. Otherwise an own document yields 1
		/// even when the signed-in user is a teacher, because that check comes first. A null
		/// Publisher falls through to 0.
		/// </summary>
		public int ItemStyleIndex
		{
			get
			{
				if (!IsCaptionSuppressed)
				{
					var signedInUser = NoteSession.SignedInUser.PersonalUser;
					if (PublisherId == signedInUser.Id) return MyItemStyleIndex;
					if (Publisher != null)
					{
						if (Publisher.Role == Role.Teacher) return TeacherItemStyleIndex;
					}
				}
				return NotmalStyleIndex;
			}
		}

		public bool IsVisibleEllapsedText => DocumentTimestamp.HasValue && ExpiryDate.HasValue;

		/// <summary>
		/// Returns 1 only when both timestamps exist and the document is not later than the expiry;
		/// an equal timestamp counts as on time. Missing values give 0, but IsVisibleEllapsedText
		/// then hides the text anyway.
		/// </summary>
		public int ElapsedStyleIndex
		{
			get
			{
				if (DocumentTimestamp.HasValue)
				{
					if (ExpiryDate.HasValue)
					{
						if (DocumentTimestamp.Value <= ExpiryDate.Value) return NoTimeOverStyleIndex;
					}
				}
				return TimeOverStyleIndex;
			}
		}

		/// <summary>
		/// Picks the largest whole unit that is at least 1 and formats it with the after or before
		/// resource string. For example, a document 2 h 30 min past expiry has TotalDays 0.10 (0)
		/// and TotalHours 2.5 (2), so it gives the hours-after format with 2. A zero span takes the
		/// before branch with 0 seconds.
		/// </summary>
		public string ElapsedText
		{
			get
			{
				if (DocumentTimestamp.HasValue)
				{
					if (ExpiryDate.HasValue)
					{
						// Positive means the document was submitted after the expiry;
						// DateTimeOffset subtraction compares instants, so differing offsets do
						// not skew the result.
						var span = DocumentTimestamp.Value - ExpiryDate.Value;
						if (span.Ticks > 0)
						{
							var afterDays = (int)Math.Abs(span.TotalDays);
							if (afterDays >= 1) return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedDaysAfterFormat"), afterDays);
							var afterHours = (int)Math.Abs(span.TotalHours);
							if (afterHours >= 1) return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedHoursAfterFormat"), afterHours);
							var afterMinutes = (int)Math.Abs(span.TotalMinutes);
							if (afterMinutes >= 1) return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedMinutesAfterFormat"), afterMinutes);
							var afterSeconds = (int)Math.Abs(span.TotalSeconds);
							return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedSecondsAfterFormat"), afterSeconds);
						}
						else
						{
							var beforeDays = (int)Math.Abs(span.TotalDays);
							if (beforeDays >= 1) return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedDaysBeforeFormat"), beforeDays);
							var beforeHours = (int)Math.Abs(span.TotalHours);
							if (beforeHours >= 1) return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedHoursBeforeFormat"), beforeHours);
							var beforeMinutes = (int)Math.Abs(span.TotalMinutes);
							if (beforeMinutes >= 1) return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedMinutesBeforeFormat"), beforeMinutes);
							var beforeSeconds = (int)Math.Abs(span.TotalSeconds);
							return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_ElapsedSecondsBeforeFormat"), beforeSeconds);
						}
					}
				}
				// Returned when either timestamp is missing, matching IsVisibleEllapsedText being
				// false.
				return string.Empty;
			}
		}

		public DateTimeOffset? ExpiryDate
		{
			get { return _expiryDate; }
			// The three elapsed-text properties all read ExpiryDate, so they are re-announced only
			// when the value actually changes.
			set
			{
				if (SetProperty(ref _expiryDate, value))
				{
					OnPropertyChanged(nameof(IsVisibleEllapsedText));
					OnPropertyChanged(nameof(ElapsedStyleIndex));
					OnPropertyChanged(nameof(ElapsedText));
				}
			}
		}

		/// <summary>
		/// Repeat calls return at once. Nulling the tokens also makes the two thumbnail handlers
		/// ignore notifications that are already queued. The closed source is replaced with the
		/// same placeholder type the constructor uses, so forwarding members still have a source
		/// object.
		/// </summary>
		public void Dispose()
		{
			if (_isDisposed) return;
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
			_documentSource.Close();
			_documentSource = new NullSubmitDocumentSource();
		}

		public INoteSession NoteSession { get; }

		public IBooleanViewModel IsPrepareing { get; }

		public IBooleanViewModel IsSelecting { get; }

		public DocumentAttachment Attachment => DocumentAttachment.Latest;

		public RemoteUser Publisher { get; }

		public string Caption => UserNameFormatter.Format(Publisher);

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

		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}

		public KnownScreenRectProxy OriginRectProxy { get; }

		/// <summary>
		/// Joins subject, group and publisher name with underscores, appending the submission
		/// message as a fourth part only when it is non-empty, e.g. subject_group_user or
		/// subject_group_user_message.
		/// </summary>
		public string DefaultExportFileName
		{
			get
			{
				var subjectName = NoteSession.Course.SubjectName;
				var groupName = NoteSession.Course.UserGroupName;
				var userName = UserNameFormatter.Format(Publisher);
				if (string.IsNullOrEmpty(_submissionMessage.Value)) return string.Format(CultureInfo.CurrentUICulture, "{0}_{1}_{2}", subjectName, groupName, userName);
				return string.Format(CultureInfo.CurrentUICulture, "{0}_{1}_{2}_{3}", subjectName, groupName, userName, _submissionMessage.Value);
			}
		}

		public int Order { get; set; }

		public event EventHandler OrderPropertyChanged;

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

		/// <summary>
		/// Clears the new-item flag only when the current source allows it; the placeholder and
		/// other sources may refuse.
		/// </summary>
		public void MakeAsRead()
		{
			if (_documentSource.CanMakeAsRead)
			{
				IsNewItem = false;
			}
		}

		public long DocumentId => _documentSource.DocumentId;

		public bool HasDocument => _documentSource.HasDocument;

		public bool HasThumbnailImage => _documentSource.HasThumbnailImage;

		public string FileExtension => _documentSource.FileExtension;

		public bool CanSelecting => _documentSource.HasDocument && CanVisibleDocument;

		/// <summary>
		/// Once the source holds a document, InSubmission stays true whatever status SetStatus
		/// receives.
		/// </summary>
		public bool InSubmission => _documentSource.HasDocument || _userStatusIsGood;

		public bool HasMultipleFrames => _documentSource.FrameCount > 1;

		public int FrameCount => _documentSource.FrameCount;

		public int CurrentFrameIndex => _documentSource.CurrentFrameIndex;

		public int CurrentFrameNumber => _documentSource.CurrentFrameNumber;

		public Size ContentSize => _documentSource.ContentSize;

		public CardClipViewModel DocumentData => _documentSource.DocumentViewModel;

		public ICollectionView DocumentView => _documentSource.DocumentView;

		/// <summary>
		/// InSubmission is captured before the field changes so that OrderPropertyChanged fires
		/// only when the value actually flips. With a document present it cannot flip, so no order
		/// event is raised.
		/// </summary>
		public void SetStatus(bool userStatusIsGood)
		{
			var inSubmission = InSubmission;
			_userStatusIsGood = userStatusIsGood;
			OnPropertyChanged(nameof(InSubmission));
			if (inSubmission != InSubmission) OrderPropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The new source is built before the old one is closed. DocumentTimestamp is assigned
		/// before OnDocumentSourceChanged so that the re-announced timestamp and elapsed properties
		/// see the new value. OrderPropertyChanged is raised on every update.
		/// </summary>
		public void UpdateDocument(SubmittedDocumentInfo documentInfo)
		{
			var nextDocumentSource = new FirstPageSubmitDocumentSource(_resourceLoader, NoteSession, documentInfo);
			_documentSource.Close();
			_documentSource = nextDocumentSource;
			DocumentTimestamp = documentInfo.Timestamp;
			OnDocumentSourceChanged();
			IsNewItem = documentInfo.IsNewItem;
			ContentTimestamp = DateTime.UtcNow;
			OrderPropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Only a first-page source is asked for a cached preview, at Dpi400; the level actually
		/// found is discarded, and any other source type yields null and false.
		/// </summary>
		public bool TryGetPreparingImage(out BitmapImage image)
		{
			if (_documentSource.SouceType != SubmitDocumentSouceType.FirstPage)
			{
				image = null;
				return false;
			}
			MipmapLevel mipmapLevel;
			return _documentSource.TryGetThumbnailCacheImage(MipmapLevel.Dpi400, out mipmapLevel, out image);
		}

		/// <summary>
		/// A source that is not first-page only realigns its current page, announcing a frame
		/// change if it moved. A first-page source is upgraded to the full set. If loading throws,
		/// the first-page source stays in place untouched.
		/// </summary>
		public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			if (_documentSource.SouceType != SubmitDocumentSouceType.FirstPage)
			{
				if (_documentSource.AdjustCurrentPage()) OnCurrentFrameChanged();
				return;
			}
			var firstPageSource = (FirstPageSubmitDocumentSource)_documentSource;
			var nextDocumentSource = await firstPageSource.LoadFullsetAsync(_clipViewModelFactory, _isScreenSharing, _operationReporter, _syncState, cancellationToken, downloadProgress);
			// A newer document that replaced the source meanwhile stays; the stale full set is closed.
			if (!ReferenceEquals(_documentSource, firstPageSource))
			{
				nextDocumentSource.Close();
				return;
			}
			// Reached only when no other update happened during the load, so closing here closes
			// the first-page source that the full set replaces.
			_documentSource.Close();
			_documentSource = nextDocumentSource;
			OnDocumentSourceChanged();
		}

		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			await _documentSource.GetThumbnailImageAsync(imageRendererHost, renderSize, isFilling, cancellationToken, progress);
		}

		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			await _documentSource.GetThumbnailImageAsync(imageRendererHost, level, cancellationToken, progress);
		}

		public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return _documentSource.TryGetThumbnailCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
		}

		public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return _documentSource.TryGetThumbnailCacheImage(requiredLevel, out dstLevel, out dstImage);
		}

		public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
		{
			return _documentSource.EstimateThumbnailMipmapLevel(renderSize, isFilling);
		}

		/// <summary>
		/// Both ownership calls are skipped when no reporter was supplied.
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
		/// Saves only when all of these hold: a card is given, the user's capabilities support
		/// document attachments, annotation editing is active, and a loaded presenter reports a
		/// dirty annotation layer. Otherwise it returns without work or progress.
		/// </summary>
		public async Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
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
		                        if (cardViewModel.Presenter.IsDrawnDirty(DXDrawTarget.AnnotationLayer))
		                        {
		                            // The flush runs before the thumbnail update is reserved. The
		                            // dirty flag is cleared only after both awaits succeed, so a
		                            // failure leaves the layer dirty for a later save. The using
		                            // block ends the processing state even on exceptions.
		                            using (showProgressState.BeginProcessing())
		                            {
		                                await cardViewModel.Presenter.FlushAsync(DXDrawTarget.AnnotationLayer);
		                                await NoteSession.ReserveUpdateDocumentAnnotationThumbnailAsync(cardViewModel.DocumentPageTag.Id, cardViewModel.DocumentPageTag.Page, cancellationToken);
		                                cardViewModel.Presenter.ClearDrawnDirty(DXDrawTarget.AnnotationLayer);
		                                cardViewModel.InvalidateThumbnail();
		                                ContentTimestamp = DateTime.UtcNow;
		                            }
		                        }
		                    }
		                }
		            }
		        }
		    }
        }

		public void SaveCurrentFrameIndex()
		{
			_savedPageIndex = CurrentFrameIndex;
		}

		/// <summary>
		/// Recording the pre-reset index first means HandleCurrentFrameChanged sees the reset as a
		/// change and announces it only if the index really moved.
		/// </summary>
		public void ResetCurrentFrameIndex()
		{
			_savedPageIndex = CurrentFrameIndex;
			_documentSource.ResetCurrentFrameIndex();
			HandleCurrentFrameChanged();
		}

		/// <summary>
		/// Announces ContentSize, frame index and frame number plus a new ContentTimestamp once per
		/// distinct index; repeated calls with an unchanged frame do nothing.
		/// </summary>
		public void HandleCurrentFrameChanged()
		{
			var currentPageIndex = CurrentFrameIndex;
			if (_savedPageIndex != currentPageIndex)
			{
				OnCurrentFrameChanged();
				_savedPageIndex = currentPageIndex;
			}
		}

		public ICommand ShowComparePreviewCommand { get; }

		public ICommand ShowDocumentPreviewCommand { get; }

		public DateTimeOffset? DocumentTimestamp { get; private set; }

		public bool IsCaptionSuppressed => _isCaptionSuppressed;

		/// <summary>
		/// ItemStyleIndex depends on this flag, so it is re-announced only on a real change.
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
				// Reveal feeds CanVisibleDocument, which in turn feeds CanSelecting and
				// IsVisibleDocument, so all three are re-announced.
				if (SetProperty(ref _isReveal, value))
				{
					OnPropertyChanged(nameof(CanVisibleDocument));
					OnPropertyChanged(nameof(CanSelecting));
					OnPropertyChanged(nameof(IsVisibleDocument));
				}
			}
		}

		/// <summary>
		/// Masking hides the document even from teachers and its owner, for whom CanVisibleDocument
		/// is always true.
		/// </summary>
		public bool IsVisibleDocument => !IsMasked && CanVisibleDocument;

		/// <summary>
		/// Re-announces every property that forwards to or depends on the source, because the whole
		/// source object was replaced.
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

		private void OnCurrentFrameChanged()
		{
			OnPropertyChanged(nameof(ContentSize));
			OnPropertyChanged(nameof(CurrentFrameIndex));
			OnPropertyChanged(nameof(CurrentFrameNumber));
			ContentTimestamp = DateTime.UtcNow;
		}

		/// <summary>
		/// The origin rectangle is published only while the preview function runs and is reset to
		/// null in finally, even if the function throws. Unlike ShowDocumentPreviewAsync, this path
		/// checks only for a document, not CanVisibleDocument.
		/// </summary>
		private async Task ShowComparePreviewAsync(IKnownScreenRect knownScreenRect)
		{
			if (_documentSource.HasDocument)
			{
				if (_comparePreviewFunc != null)
				{
					try
					{
						OriginRectProxy.Value = knownScreenRect;
						await _comparePreviewFunc(this);
					}
					finally
					{
						OriginRectProxy.Value = null;
					}
				}
			}
		}

		/// <summary>
		/// Does nothing unless a document exists, the signed-in user may see it and a preview
		/// function was supplied.
		/// </summary>
		private async Task ShowDocumentPreviewAsync(IKnownScreenRect knownScreenRect)
		{
			if (_documentSource.HasDocument)
			{
				if (CanVisibleDocument)
				{
					if (_documentPreviewFunc != null)
					{
						try
						{
							OriginRectProxy.Value = knownScreenRect;
							await _documentPreviewFunc(this);
						}
						finally
						{
							OriginRectProxy.Value = null;
						}
					}
				}
			}
		}

		private void OnDocumentAnnotationLayerThumbnailUpdate(DocumentAnnotationLayerThumbnailUpdateNotification notification)
		{
			// UIスレッドからキャンセルされたりするとエラーで落ちるので念のため
			if (_documentAnnotationLayerThumbnailSubscriptionToken == null) return;

			HandleThumbnailUpdate(notification.Document, notification.Index);
		}

		private void OnDocumentThumbnailUpdate(DocumentThumbnailUpdateNotificatoin notificatoin)
		{
			// UIスレッドからキャンセルされたりするとエラーで落ちるので念のため
			if (_documentThumbnailSubscriptionToken == null) return;

			HandleThumbnailUpdate(notificatoin.Document, notificatoin.Index);
		}

		/// <summary>
		/// Ignores notifications for other documents or when no document is loaded. The source gets
		/// to handle every page index it accepts, but only its current frame bumps
		/// ContentTimestamp. Any exception is logged as a warning and not rethrown, so event
		/// dispatch continues.
		/// </summary>
		private void HandleThumbnailUpdate(long document, int index)
		{
			try
			{
				if (!_documentSource.HasDocument) return;
				if (_documentSource.DocumentId != document) return;
				if (!_documentSource.HandleThumbnailUpdate(index)) return;
				if (_documentSource.CurrentFrameIndex != index) return;
                // 変更が行われた。
				ContentTimestamp = DateTime.UtcNow;
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
			}
		}
	}
}
