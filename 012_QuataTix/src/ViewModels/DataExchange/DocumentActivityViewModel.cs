/*
 * Represents one received document activity as a clickable item whose document can be previewed.
 * The constructor stores the sender, recipients, timestamp, document and attachment, and builds a
 * mipmap of page 0 that serves thumbnails before the full data is loaded. A click runs
 * ShowPreviewAsync, which exposes the clicked screen rect through the proxy while the injected
 * preview function is awaited. PrepareDocumentDataAsync downloads the card clip through the note
 * session, fills the grouped view source, seeds the first card's thumbnail cache from the mipmap
 * and marks the document read. Whether the view source has a Source decides whether later calls
 * reload data and whether TryGetPreparingImage still answers from the mipmap cache.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Formatting;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Documents.Imaging;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.DataExchange
{
	/// <summary>
	/// Acts as activity, clickable item and preview source at once; WithHeader, IsNewItem and the
	/// two timestamps notify through BindableBase.SetProperty, but DocumentData and DocumentView
	/// only notify through OnDocumentSourceChanged.
	/// </summary>
	public sealed class DocumentActivityViewModel : BindableBase, IActivityViewModel, IClickableItem, IDocumentPreviewSourceViewModel, IUpdateTrackableDocumentSourceViewModel
	{
		// --------
		// event - none.

		// ----
		// view (click).
		/// <summary>
		/// screen rect proxy (origin of dialog, activating by click).
		/// </summary>
		private readonly KnownScreenRectProxy _originRectProxy;

		/// <summary>
		/// generate when click.
		/// </summary>
		public ICommand ClickCommand { get; private set; }

		// -----
		// models - none.

		// --------
		// field

		private readonly IResourceLoader _resourceLoader;

		// --------
		// property
		
		/// <summary>
		/// each note session. (NoteSession)
		/// </summary>
        private readonly INoteSession _noteSession;
        /// <summary>
        /// each note session. (NoteSession)
        /// </summary>
        public INoteSession NoteSession
        {
            get { return _noteSession; }
        }

		private readonly ICardClipViewModelFactory _clipViewModelFactory;

		/// <summary>
		/// May be null, and then ShowPreviewAsync returns at once, so clicking opens nothing.
		/// </summary>
		private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;


		/// <summary>
		/// constructor.
		/// </summary>
		public DocumentActivityViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, INoteSession noteSession, ICardClipViewModelFactory clipViewModelFactory, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc, ActivityType activityType, RemoteUser from, IEnumerable<RemoteUser> to, DateTimeOffset timestamp, Document document, DocumentAttachment attachment, bool isRead)
		{
			_resourceLoader = resourceLoader;
			_noteSession = noteSession;
			_clipViewModelFactory = clipViewModelFactory;
			_documentPreviewFunc = documentPreviewFunc;
			_activityType = activityType;
			_from = from;
			_to = to;
			_timestamp = timestamp;
			_document = document;
			_attachment = attachment;
			// Stored inverted: a read activity starts as not new, and only
			// PrepareDocumentDataAsync clears the flag afterwards.
			_isNewItem = !isRead;
			// Always page index 0, so every thumbnail and preparing image shows the first page,
			// whatever FrameCount is.
			_firstPageMipmap = new DocumentPageMipmap(document, 0, attachment, noteSession, DateTime.UtcNow);
			_originRectProxy = new KnownScreenRectProxy();
			// Source stays null until PrepareDocumentDataAsync succeeds; that null is the "not
			// loaded" test used both there and in TryGetPreparingImage.
			_documentViewSource = new CollectionViewSource { IsSourceGrouped = true };

			// Both start at construction time; ContentTimestamp is never changed again in this
			// class, and only Validate moves ValidationTimestamp.
			this.ContentTimestamp = DateTime.UtcNow;
			this.ValidationTimestamp = DateTime.UtcNow;

			// The command hands its IKnownScreenRect parameter to ShowPreviewAsync.
			this.ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(new ProcessState(), this.ShowPreviewAsync, null);
		}


		/// <summary>
		/// activity type.
		/// </summary>
		private readonly ActivityType _activityType;
		/// <summary>
		/// activity type.
		/// </summary>
		public ActivityType ActivityType
		{
			get { return _activityType; }
		}


		/// <summary>
		/// remote user sent document.
		/// </summary>
		private readonly RemoteUser _from;
		/// <summary>
		/// remote user sent document.
		/// </summary>
		public RemoteUser From
		{
			get { return _from; }
		}


		/// <summary>
		/// remote users received document.
		/// </summary>
		private readonly IEnumerable<RemoteUser> _to;
		/// <summary>
		/// remote users received document.
		/// </summary>
		public IEnumerable<RemoteUser> To
		{
			get { return _to; }
		}


		/// <summary>
		/// activity timestamp.
		/// </summary>
		private readonly DateTimeOffset _timestamp;
		/// <summary>
		/// activity timestamp.
		/// </summary>
		public DateTimeOffset Timestamp
		{
			get { return _timestamp; }
		}


		/// <summary>
		/// sent user.
		/// </summary>
		public RemoteUser Publisher
		{
			get { return this.From; }
		}


		private readonly Document _document;

		public long DocumentId
		{
			// The same remote id is passed to MarkDocumentAsReadAsync.
			get { return _document.RemoteId; }
		}


		/// <see cref="IDocumentSourceViewModel.IsAsset"/>
		public bool IsAsset
		{
			get { return false; }
		}

		/// <see cref="IDocumentSourceViewModel.IsMaterial"/>
		public bool IsMaterial
		{
			get { return false; }
		}

		/// <see cref="IDocumentSourceViewModel.MaterialName"/>
		public string MaterialName
		{
			get { return string.Empty; }
			set { /* 未使用. */ }
		}


		public string FileExtension
		{
			get { return _document.Extension; }
		}


		private readonly DocumentAttachment _attachment;
		public DocumentAttachment Attachment
		{
			get { return _attachment; }
		}


		public bool HasMultipleFrames
		{
			// A FrameCount of 0 or 1 gives false; 2 or more gives true.
			get { return _document.FrameCount > 1; }
		}


		public bool HasThumbnailImage
		{
			get { return true; }
		}


		public string DefaultExportFileName
		{
			get
			{
				var subjectName = _noteSession.Course.SubjectName;
				var userGroupName = _noteSession.Course.UserGroupName;
				var userName = UserNameFormatter.Format(_from);
				// Three values joined by underscores with no extension, e.g. subject "Math", group
				// "ClassA", formatted sender "Student1" give "Math_ClassA_Student1".
				return string.Format(CultureInfo.CurrentUICulture, "{0}_{1}_{2}", subjectName, userGroupName, userName);
			}
		}


		private bool _withHeader;
		public bool WithHeader
		{
			get { return _withHeader; }
			set { this.SetProperty(ref _withHeader, value); }
		}


		private bool _isNewItem;
		/// <summary>
		/// 未読アクティビティ.
		/// </summary>
		public bool IsNewItem
		{
			get { return _isNewItem; }
			private set { this.SetProperty(ref _isNewItem, value); }
		}


		/// <see cref="IUpdateTrackableDocumentSourceViewModel.ContentTimestamp"/>
		private DateTime _contentTimestamp;
		/// <see cref="IUpdateTrackableDocumentSourceViewModel.ContentTimestamp"/>
		public DateTime ContentTimestamp
		{
			get { return _contentTimestamp; }
			private set { this.SetProperty(ref _contentTimestamp, value); }
		}

		/// <see cref="IUpdateTrackableDocumentSourceViewModel.ValidationTimestamp"/>
		private DateTime _validationTimestamp;
		/// <see cref="IUpdateTrackableDocumentSourceViewModel.ValidationTimestamp"/>
		public DateTime ValidationTimestamp
		{
			get { return _validationTimestamp; }
			private set { this.SetProperty(ref _validationTimestamp, value); }
		}


		/// <see cref="IDocumentPreviewSourceViewModel.OriginRectProxy"/>
		public KnownScreenRectProxy OriginRectProxy
		{
			get { return _originRectProxy; }
		}


		private CardClipViewModel _documentData;
		public CardClipViewModel DocumentData
		{
			get { return _documentData; }
		}

		private readonly CollectionViewSource _documentViewSource;
		public ICollectionView DocumentView
		{
			get { return _documentViewSource.View; }
		}

		/// <summary>
		/// Needed because DocumentData and DocumentView have no notifying setters; without it,
		/// bindings would not see newly loaded data.
		/// </summary>
		private void OnDocumentSourceChanged()
		{
			this.OnPropertyChanged("DocumentData");
			this.OnPropertyChanged("DocumentView");
		}

		/// <summary>
		/// 検証.
		/// </summary>
		public void Validate()
		{
			ValidationTimestamp = DateTime.UtcNow;
		}


		/// <see cref="IClickableItem.ClickCommand"/>
		private async Task ShowPreviewAsync(IKnownScreenRect knownScreenRect)
		{
			if (_documentPreviewFunc == null)
				return;

			// The rect is set only while the dialog is awaited; the finally clears it even if the
			// preview function throws, so no stale rect stays behind.
			_originRectProxy.Value = knownScreenRect;
			try
			{
				// Folded is true, comparing and name suppression are false; the prev/next and
				// replace callbacks are left null, so no neighbour navigation is supplied.
				var args = new DocumentPreviewDialogArgs(this, true, false, false);
				await _documentPreviewFunc(args);
			}
			finally
			{
				_originRectProxy.Value = null;
			}
		}


		public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// Once loaded, later calls skip the download and only move the view back to its first
			// item, so reopening reuses the data.
			if (_documentViewSource.Source != null)
			{
				_documentViewSource.View.MoveCurrentToFirst();
				return;
			}

			var cardClip = await _noteSession.GetDocumentDataAsync(_document, _from.Id, _attachment, cancellationToken, downloadProgress);
			// An empty clip throws before any field is set, so the item stays unloaded and a later
			// call tries the download again.
			if (cardClip.Count <= 0)
				throw new InvalidDataException();

			_documentData = _clipViewModelFactory.Create(new DirtyState(), new BooleanViewModel());
			// After loading, the first card's thumbnail cache is filled from the page-0 mipmap
			// cache, so already rendered thumbnails carry over.
			_documentData.LoadClip(cardClip);

			// update.
			_documentData[0].FillThumbnailImageCache(_firstPageMipmap.Cache);

			// Only card 0 is grouped into the view. Setting Source here, before marking read,
			// means the data counts as loaded even if the read call fails.
			_documentViewSource.Source = CardGroupViewModel.CreateCardGroupViewModelList(_documentData[0]);


			// The finally raises the DocumentData and DocumentView notifications even when marking
			// read fails or is cancelled, while the exception still propagates; IsNewItem is
			// cleared before the await, so it stays false locally after such a failure.
			try
			{
				// mark as read.
				if (IsNewItem)
				{
					IsNewItem = false;
					await _noteSession.MarkDocumentAsReadAsync(_document.RemoteId, cancellationToken);
				}
			}
			finally
			{
				// callback.
				OnDocumentSourceChanged();
			}
		}


		// ----

		private readonly DocumentPageMipmap _firstPageMipmap;


		public void SaveCurrentFrameIndex()
		{
		}


		public void ResetCurrentFrameIndex()
		{
		}


		public void HandleCurrentFrameChanged()
		{
		}


		public void DesignateAuthorToPresenter()
		{
		}


		public void EndAuthorPresentation()
		{
		}


		/// <summary>
		/// Returns an already completed task; nothing is uploaded.
		/// </summary>
		public Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
		{
			// 変更なし (常に成功).
			return Task.FromResult(0);
		}


		/// <summary>
		/// プレビュー画像を取得する.
		/// </summary>
		/// <param name="image">取得された画像 (取得失敗時null).</param>
		/// <returns>取得成功時true.</returns>
		public bool TryGetPreparingImage(out Windows.UI.Xaml.Media.Imaging.BitmapImage image)
		{
			// After loading, this returns false with a null image, so callers go to the loaded
			// document data instead of the first-page cache.
			if (_documentViewSource.Source != null)
			{
				image = null;
				return false;
			}

			MipmapLevel dummy;
			// Only the Level400 cache entry is tried; the level actually found is discarded.
			return _firstPageMipmap.TryGetCacheImage(MipmapLevel.Level400, out dummy, out image);
		}


		/// <see cref="IDXThumbnailSource"/>
		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			try
			{
				// Whether attachments are supported is taken from the signed-in user's
				// capabilities on each call. Cancellation is rethrown unchanged; any other failure
				// is wrapped in an exception with the localized "Code_FailedToGetThumbnail"
				// message, keeping the cause as inner exception.
				await _firstPageMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, _noteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), ex);
			}
		}

		/// <see cref="IDXThumbnailSource"/>
		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			try
			{
				// Same as the size-based overload, but renders for an explicit mipmap level, with
				// the same rethrow and wrap handling.
				await _firstPageMipmap.GetImageAsync(imageRendererHost, level, _noteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), ex);
			}
		}

		/// <see cref="IDXThumbnailSource"/>
		public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out Windows.UI.Xaml.Media.Imaging.BitmapImage dstImage)
		{
			// Pure cache lookup on the page-0 mipmap; requiredLevel reports the level the size and
			// fill mode call for, dstLevel the level actually found.
			return _firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
		}

		/// <see cref="IDXThumbnailSource"/>
		public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out Windows.UI.Xaml.Media.Imaging.BitmapImage dstImage)
		{
			return _firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
		}

		/// <see cref="IDXThumbnailSource"/>
		public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
		{
			// Tells which level a render size would need without rendering or touching the cache.
			return _firstPageMipmap.GetLevel(renderSize, isFilling);
		}
	}


	/// <summary>
	/// Carries the preview source and three flags fixed at construction; the navigation and replace
	/// callbacks are optional and stay null unless a caller sets them.
	/// </summary>
	public sealed class DocumentPreviewDialogArgs
	{
		public DocumentPreviewDialogArgs(IDocumentPreviewSourceViewModel sourceViewModel, bool isFolded, bool isComparing, bool isNameSuppressed)
		{
			this.SourceViewModel = sourceViewModel;
			this.IsFolded = isFolded;
			this.IsComparing = isComparing;
			this.IsNameSuppressed = isNameSuppressed;
		}

		/// <summary>
		/// Settable, unlike the flags, so the same args object can point at a different document
		/// after construction.
		/// </summary>
		public IDocumentPreviewSourceViewModel SourceViewModel { get; set; }

		public bool IsFolded { get; }
		public bool IsComparing { get; }
		public bool IsNameSuppressed { get; }

		public Func<IDocumentPreviewSourceViewModel, IDocumentPreviewSourceViewModel> TryGetPrevDocument { get; set; }
		public Func<IDocumentPreviewSourceViewModel, IDocumentPreviewSourceViewModel> TryGetNextDocument { get; set; }

		public Action<IDocumentPreviewSourceViewModel, IDocumentPreviewSourceViewModel> OnReplacePreview { get; set; }
	}
}
