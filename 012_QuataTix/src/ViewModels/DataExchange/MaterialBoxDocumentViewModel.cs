/*
 * Wraps one material-box document for list binding and preview. It reports fixed flags for a
 * material item and passes the name, id and extension through to the wrapped MaterialBoxDocument.
 * Every thumbnail request goes through one first-page mipmap that the constructor builds.
 * PrepareDocumentDataAsync downloads the clip from the note session once, builds a card clip view
 * model, seeds its first card's thumbnail cache from that mipmap, and sets the grouped cards as
 * the collection view source. After the source is set, later calls only rewind the view, and
 * TryGetPreparingImage stops offering a placeholder.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using DravoNia.Compat;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.CompilerServices;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using Prism.Mvvm;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Documents.Imaging;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using QuataTix.UI;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using Prism.Windows.AppModel;
using Windows.UI.Xaml.Media.Imaging;
using Prism.Windows.Mvvm;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.DataExchange
{
	public sealed class MaterialBoxDocumentViewModel :
		BindableBase,
		IMaterialBoxFileViewModel,
		IDocumentPreviewSourceViewModel
	{
		private readonly IResourceLoader _resourceLoader;
		private readonly ICardClipViewModelFactory _cardClipViewModelFactory;
		private readonly MaterialBoxDocument _document;

		private bool _isSelected;

		/// <summary>
		/// A non-null Source means the document data is prepared; PrepareDocumentDataAsync and
		/// TryGetPreparingImage both check it.
		/// </summary>
		private readonly CollectionViewSource _documentViewSource;

		public MaterialBoxDocumentViewModel(
			IResourceLoader resourceLoader,
			INoteSession noteSession,
			ICardClipViewModelFactory cardClipViewModelFactory,
			MaterialBoxDocument document)
		{
			this._resourceLoader = resourceLoader;
			this.NoteSession = noteSession;
			this._cardClipViewModelFactory = cardClipViewModelFactory;
			this._document = document;

			// The mipmap covers page index 0 with the static attachment, which matches what the
			// Attachment property reports.
			this._firstPageMipmap = new DocumentPageMipmap(
				this._document.Document,
				0,
				DocumentAttachment.Static,
				noteSession,
				DateTime.UtcNow);

			this.OriginRectProxy = new KnownScreenRectProxy();

			this._documentViewSource = new CollectionViewSource { IsSourceGrouped = true, };

			// Both stamps start at construction time. Only Validate moves ValidationTimestamp
			// later, and ContentTimestamp is not set again anywhere in this class.
			this.ContentTimestamp = DateTime.UtcNow;
			this.ValidationTimestamp = DateTime.UtcNow;
		}


		public KnownScreenRectProxy OriginRectProxy { get; }

		private DateTime _contentTimestamp;
		public DateTime ContentTimestamp
		{
			get { return this._contentTimestamp; }
			private set { this.SetProperty(ref this._contentTimestamp, value); }
		}

		private DateTime _validationTimestamp;
		public DateTime ValidationTimestamp
		{
			get { return this._validationTimestamp; }
			private set { this.SetProperty(ref this._validationTimestamp, value); }
		}

		public INoteSession NoteSession { get; }

		public long DocumentId
		{
			get { return this._document.Document.RemoteId; }
		}

		public DocumentAttachment Attachment
		{
			get { return DocumentAttachment.Static; }
		}

		public DateTimeOffset Timestamp
		{
			get { return this._document.Timestamp; }
		}

		#region Common

		public bool IsEnabled(CompatListViewMode mode)
		{
			return true;
		}

		public bool IsSelected
		{
			get { return this._isSelected; }
			set { this.SetProperty(ref this._isSelected, value); }
		}

		#endregion

		#region Assets

		public bool HasThumbnailImage
		{
			get { return true; }
		}

		public RemoteUser Publisher
		{
			get { return null; }
		}

		public bool IsFolder
		{
			get { return false; }
		}

		public bool IsAsset
		{
			get { return false; }
		}

		public string FileExtension
		{
			get { return this._document.Document.Extension; }
		}

		#endregion

		#region Materials

		public bool IsMaterial
		{
			get { return true; }
		}

		public string MaterialName
		{
			get { return this._document.Name; }
			// Change notification is raised on every assignment, even when the name is unchanged,
			// because SetProperty is not used here.
			set
			{
				this._document.Name = value;
				OnPropertyChanged("MaterialName");
			}
		}

		public string DefaultExportFileName
		{
			get { return this.MaterialName; }
		}

		public CardClipViewModel DocumentData { get; private set; }
		public ICollectionView DocumentView
		{
			get { return this._documentViewSource.View; }
		}
		/// <summary>
		/// Before preparation View is null, so the lifted comparison null &gt; 1 yields false. A
		/// view holding 3 items yields true.
		/// </summary>
		public bool HasMultipleFrames
		{
			get { return this._documentViewSource.View?.Count > 1; }
		}


		public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// A repeat call skips the download and only moves the view back to its first item.
			if (this._documentViewSource.Source != null)
			{
				this._documentViewSource.View.MoveCurrentToFirst();
				return;
			}

			var clip = await this.NoteSession.GetDocumentDataAsync(this._document.Document, this._document.Publisher, this.Attachment, cancellationToken, downloadProgress);
			// An empty clip throws before any state is touched, so DocumentData and Source stay
			// unset and a later call downloads again.
			if (clip.Count <= 0)
				throw new InvalidDataException();
			this.DocumentData = this._cardClipViewModelFactory.Create(new DirtyState(), new BooleanViewModel());
			this.DocumentData.LoadClip(clip);
			// This reuses images the first-page mipmap has already cached for previews and puts
			// them in the first card's thumbnail cache.
			this.DocumentData[0].FillThumbnailImageCache(this._firstPageMipmap.Cache);
			// Source is assigned last because it reads DocumentData[0] after LoadClip. Assigning
			// it also marks preparation as complete.
			this._documentViewSource.Source = CardGroupViewModel.CreateCardGroupViewModelList(this.DocumentData[0]);

			// These notifications come after Source is set, so bindings read the new view and the
			// recomputed frame count.
			this.OnPropertyChanged("DocumentData");
			this.OnPropertyChanged("DocumentView");
			this.OnPropertyChanged("HasMultipleFrames");
		}

		#endregion

		#region Thumbnails

		private readonly DocumentPageMipmap _firstPageMipmap;
		/// <summary>
		/// The cached Level400 first-page image serves as a placeholder only while data is
		/// unprepared. The level actually found is discarded.
		/// </summary>
		public bool TryGetPreparingImage(out BitmapImage image)
		{
			if (this._documentViewSource.Source != null)
			{
				image = null;
				return false;
			}

			MipmapLevel level;
			return this._firstPageMipmap.TryGetCacheImage(MipmapLevel.Level400, out level, out image);
		}
		public async Task GetThumbnailImageAsync(
			DXImageRendererHost imageRendererHost,
			Size renderSize,
			bool isFilling,
			CancellationToken cancellationToken,
			IProgress<MipmapProgress> progress)
		{
			// Cancellation is rethrown unchanged so callers can tell it apart from failure. Other
			// errors are wrapped with a localized message and keep the original as the inner
			// exception.
			try
			{
				await this._firstPageMipmap.GetImageAsync(
					imageRendererHost,
					renderSize,
					isFilling,
					this.NoteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported,
					cancellationToken,
					progress);
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception x)
			{
				throw new Exception(this._resourceLoader?.GetString("Code_FailedToGetThumbnail"), x);
			}
		}
		public async Task GetThumbnailImageAsync(
			DXImageRendererHost imageRendererHost,
			MipmapLevel level,
			CancellationToken cancellationToken,
			IProgress<MipmapProgress> progress)
		{
			// Same as the size-based overload, except that the caller names the mipmap level
			// directly instead of it being derived from the render size.
			try
			{
				await this._firstPageMipmap.GetImageAsync(
					imageRendererHost,
					level,
					this.NoteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported,
					cancellationToken,
					progress);
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception x)
			{
				throw new Exception(this._resourceLoader?.GetString("Code_FailedToGetThumbnail"), x);
			}
		}
		public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return this._firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
		}
		public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return this._firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
		}

		/// <summary>
		/// The mipmap maps the render size and fill mode to a level, so callers can check the cache
		/// before rendering.
		/// </summary>
		public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
		{
			return this._firstPageMipmap.GetLevel(renderSize, isFilling);
		}

		#endregion

		/// <summary>
		/// Validation only refreshes the stamp, and SetProperty notifies any bindings that observe
		/// it.
		/// </summary>
		public void Validate()
		{
			this.ValidationTimestamp = DateTime.UtcNow;
		}

		/// <summary>
		/// Frame and presenter hooks do nothing for a document item.
		/// </summary>
		public void SaveCurrentFrameIndex() { }
		public void ResetCurrentFrameIndex() { }
		public void HandleCurrentFrameChanged() { }

		public void DesignateAuthorToPresenter() { }
		public void EndAuthorPresentation() { }

		#region Documents

		/// <summary>
		/// Nothing is uploaded; an already completed task is returned, so awaiting callers continue
		/// at once.
		/// </summary>
		public Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
		{
			return Task.FromResult(0);
		}

		#endregion

		#region IMaterialBoxItemViewModel members

		/// <summary>
		/// Document items report false here, while folder items report true.
		/// </summary>
		public bool HasNext
		{
			get { return false; }
		}

		#endregion
	}
}
