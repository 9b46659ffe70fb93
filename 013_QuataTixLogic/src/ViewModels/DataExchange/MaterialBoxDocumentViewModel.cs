/*
 * Represents one document in a material box list, handling its selection state, clicks, first-page
 * thumbnail and full preview data. Every thumbnail request goes to one page-0 mipmap that is
 * created in the constructor. PrepareDocumentDataAsync downloads the full card clip through the
 * note session once, gives the first card that same mipmap cache, and builds a grouped view for
 * the preview. A click calls the rename callback while selecting mode is on; otherwise it opens
 * the preview dialog and exposes the clicked screen rect through OriginRectProxy until the dialog
 * finishes.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Documents.Imaging;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Microsoft.Practices.Prism.Mvvm;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.DataExchange
{
	public sealed class MaterialBoxDocumentViewModel
		: Microsoft.Practices.Prism.Mvvm.BindableBase, IMaterialBoxFileViewModel, IMaterialBoxItemViewModel, ISelectableViewModel, IClickableViewModel,
		IDocumentPreviewSourceViewModel, IUpdateTrackableDocumentSourceViewModel, IDocumentSourceViewModel, IUpdateTrackable, IDXThumbnailSource
	{
		readonly IResourceLoader _resourceLoader;
		readonly INoteSession _noteSession;
		readonly ICardClipViewModelFactory _cardClipViewModelFactory;
		readonly MaterialBoxDocument _document;
		readonly Func<DocumentPreviewDialogArgs, Task> _previewFunc;
		readonly Func<IMaterialBoxItemViewModel, Task> _renameFunc;
		/// <summary>
		/// This flag is supplied by the caller; OnClickAsync reads it on each click to choose
		/// between rename and preview.
		/// </summary>
		readonly BooleanViewModel _isSelecting;
		readonly BooleanViewModel _isCheckMarkVisible;
		bool _isSelected;
		/// <summary>
		/// Source stays null until PrepareDocumentDataAsync succeeds, and both TryGetPreparingImage
		/// and repeat preparation test that null.
		/// </summary>
		readonly CollectionViewSource _documentViewSource;
		CardClipViewModel _documentData;
		readonly KnownScreenRectProxy _originRectProxy;
		/// <summary>
		/// This mipmap covers page index 0 with the static attachment; all thumbnail members
		/// forward to it, and its cache is reused by the first loaded card.
		/// </summary>
		readonly DocumentPageMipmap _firstPageMipmap;

		public MaterialBoxDocumentViewModel(
			IResourceLoader resourceLoader,
			ISafeCommandFactory safeCommandFactory,
			INoteSession noteSession,
			ICardClipViewModelFactory cardClipViewModelFactory,
			MaterialBoxDocument document,
			Func<DocumentPreviewDialogArgs, Task> previewFunc,
			Func<IMaterialBoxItemViewModel, Task> renameFunc,
			BooleanViewModel isSelecting,
			BooleanViewModel isCheckMarkVisible)
		{
			_resourceLoader = resourceLoader;
			_noteSession = noteSession;
			_cardClipViewModelFactory = cardClipViewModelFactory;
			_document = document;
			_previewFunc = previewFunc;
			_renameFunc = renameFunc;

			_isSelecting = isSelecting;
			_isCheckMarkVisible = isCheckMarkVisible;

			_firstPageMipmap = new DocumentPageMipmap(_document.Document, 0, DocumentAttachment.Static, noteSession, DateTime.UtcNow);
			_originRectProxy = new KnownScreenRectProxy();
			_documentViewSource = new CollectionViewSource { IsSourceGrouped = true };

			// Both timestamps start at construction time; inside this class only Validate moves
			// ValidationTimestamp, and ContentTimestamp is not set again.
			ContentTimestamp = DateTime.UtcNow;
			ValidationTimestamp = DateTime.UtcNow;

			// The handler receives the clicked element's IKnownScreenRect as the command
			// parameter.
			ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(new ProcessState(), OnClickAsync);
		}

		public ICommand ClickCommand { get; private set; }

		public KnownScreenRectProxy OriginRectProxy { get { return _originRectProxy; } }

		public DateTime ContentTimestamp
		{
			get { return _contentTimestamp; }
			private set { SetProperty(ref _contentTimestamp, value); }
		}
		DateTime _contentTimestamp;

		public DateTime ValidationTimestamp
		{
			get { return _validationTimestamp; }
			private set { SetProperty(ref _validationTimestamp, value); }
		}
		DateTime _validationTimestamp;

		public IBooleanViewModel IsSelecting { get { return _isSelecting; } }

		public INoteSession NoteSession { get { return _noteSession; } }

		public long DocumentId { get { return _document.Document.RemoteId; } }

		public DocumentAttachment Attachment { get { return DocumentAttachment.Static; } }

		public DateTimeOffset Timestamp { get { return _document.Timestamp; } }

		public bool CanSelecting { get { return true; } }

		public bool IsSelected { get { return _isSelected; } set { SetProperty(ref _isSelected, value); } }

		public bool HasThumbnailImage { get { return true; } }

		public RemoteUser Publisher { get { return null; } }

		public bool IsFolder { get { return false; } }

		public bool IsAsset { get { return false; } }

		public string FileExtension { get { return _document.Document.Extension; } }

		public bool IsMaterial { get { return true; } }

		public string MaterialName
		{
			get { return _document.Name; }
			set
			{
				_document.Name = value;
				OnPropertyChanged("MaterialName");
			}
		}

		public string DefaultExportFileName { get { return MaterialName; } }

		public CardClipViewModel DocumentData { get { return _documentData; } }

		public Windows.UI.Xaml.Data.ICollectionView DocumentView
		{
			get { return _documentViewSource.View; }
		}

		public bool HasMultipleFrames
		{
			get
			{
				// This is false before preparation, when the view is null, and also when the
				// prepared view holds a single item.
				return _documentViewSource.View != null && _documentViewSource.View.Count > 1;
			}
		}

		/// <summary>
		/// Once Source is set, later calls only rewind the view to its first item and skip the
		/// download. An empty clip throws InvalidDataException before any state changes, so the
		/// next call tries again.
		/// </summary>
		public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			if (_documentViewSource.Source != null)
			{
				_documentViewSource.View.MoveCurrentToFirst();
				return;
			}

			// 明示された通信を伴うので例外は全て呼び出し元に返す
			var cardClip = await _noteSession.GetDocumentDataAsync(_document.Document, _document.Publisher, Attachment, cancellationToken, downloadProgress);
			// A clip with a count of zero or less is rejected, because the code below indexes
			// element 0.
			if (cardClip.Count <= 0)
			{
				throw new InvalidDataException();
			}

			_documentData = _cardClipViewModelFactory.Create(new DirtyState(), new BooleanViewModel());
			_documentData.LoadClip(cardClip);

			// ドキュメント側が持っているキャッシュをそのまま共用する
			_documentData[0].FillThumbnailImageCache(_firstPageMipmap.Cache);

			// Source is assigned only after loading and cache sharing. If either of those throws,
			// Source stays null and the next call downloads again, even though _documentData may
			// already have been replaced.
			_documentViewSource.Source = CardGroupViewModel.CreateCardGroupViewModelList(_documentData[0]);
			// These notifications are raised after Source is set, so bindings read the new clip
			// and view.
			OnPropertyChanged("DocumentData");
			OnPropertyChanged("DocumentView");
			OnPropertyChanged("HasMultipleFrames");
		}

		/// <summary>
		/// Returns the cached Middle-level first-page image only while the preview view is not yet
		/// built; the level reported by the mipmap is discarded.
		/// </summary>
		public bool TryGetPreparingImage(out BitmapImage image)
		{
			// プレビュー用ビューが構築済みならはnullを返す
			if (_documentViewSource.Source != null)
			{
				image = null;
				return false;
			}

			MipmapLevel level;
			return _firstPageMipmap.TryGetCacheImage(MipmapLevel.Middle, out level, out image);
		}

		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			try
			{
				// The signed-in user's capabilities decide the attachment-support flag passed to
				// the mipmap.
				await _firstPageMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, _noteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown unchanged so callers can tell it apart from failure;
				// any other exception is wrapped with the localized "Code_FailedToGetThumbnail"
				// message and kept as the inner exception.
				throw;
			}
			catch (Exception exception)
			{
				throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), exception);
			}
		}

		/// <summary>
		/// This overload asks for an explicit mipmap level instead of a render size, with the same
		/// error handling.
		/// </summary>
		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			try
			{
				await _firstPageMipmap.GetImageAsync(imageRendererHost, level, _noteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception exception)
			{
				throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), exception);
			}
		}

		/// <summary>
		/// These cache lookups only forward to the mipmap and return false when no suitable cached
		/// image exists.
		/// </summary>
		public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return _firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
		}

		public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return _firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
		}

		public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
		{
			return _firstPageMipmap.GetLevel(renderSize, isFilling);
		}

		/// <summary>
		/// Validation only stamps the current UTC time so trackers can compare it with
		/// ContentTimestamp.
		/// </summary>
		public void Validate()
		{
			ValidationTimestamp = DateTime.UtcNow;
		}

		private async Task OnClickAsync(IKnownScreenRect knownScreenRect)
		{
			if (_isSelecting.Value)
			{
				await _renameFunc.Invoke(this);
			}
			else
			{
				// The rect is published before the dialog opens and cleared in finally, so it does
				// not persist after the dialog ends or throws.
				_originRectProxy.Value = knownScreenRect;
				try
				{
					var args = new DocumentPreviewDialogArgs(this, true, false, false);
					await _previewFunc.Invoke(args);
				}
				finally
				{
					_originRectProxy.Value = null;
				}
			}
		}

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

		public Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
		{
			return Task.FromResult(0);
		}

		public IBooleanViewModel IsCheckMarkVisible { get { return _isCheckMarkVisible; } }
	}
}
