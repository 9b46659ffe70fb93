/*
 * Serves one timeline document both as a thumbnail source and as the data for a full preview.
 * Thumbnails come from a first-page mipmap created in the constructor. PrepareDocumentDataAsync
 * downloads the full card data lazily through the note session, rewrites or hides the author if
 * configured, loads the cards into a card clip view model and groups them into the collection view
 * source. Once that source is set, TryGetPreparingImage stops offering the cached image, and later
 * preparations only rewind the view. Editing and presentation members do nothing, SaveChangedAsync
 * completes at once, and Validate only stamps ValidationTimestamp.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Documents;
using QuataTix.Models.Documents.Imaging;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// タイムラインに配置される文書情報を参照するためのビューモデルです。
    /// </summary>
    public sealed class TimelineDocumentPreviewSourceViewModel : BindableBase, IDocumentPreviewSourceViewModel
    {
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly Document _document;
        /// <summary>
        /// When non-null, this replaces the author of every downloaded card and takes precedence
        /// over _hideAuthor.
        /// </summary>
        private readonly UserTag _overriteAuthor;
        /// <summary>
        /// Clears card authors when no overriding author is given. It also replaces the publisher
        /// name in DefaultExportFileName with a localized no-name text.
        /// </summary>
        private readonly bool _hideAuthor;
        private readonly CollectionViewSource _documentViewSource;
        private readonly DocumentPageMipmap _firstPageMipmap;
        private readonly IResourceLoader _resourceLoader;

        /// <summary>
        /// Changed only by Validate. The setter raises a change notification only when the value
        /// actually differs.
        /// </summary>
        private DateTime _validationTimestamp;

        public TimelineDocumentPreviewSourceViewModel(Document document, DocumentAttachment attachment, RemoteUser author, UserTag overriteAuthor, bool hideAuthor, IResourceLoader resourceLoader, ICardClipViewModelFactory clipViewModelFactory, INoteSession noteSession)
        {
            _document = document;
            _overriteAuthor = overriteAuthor;
            _hideAuthor = hideAuthor;
            _resourceLoader = resourceLoader;
            _clipViewModelFactory = clipViewModelFactory;
            this.Attachment = attachment;
            this.NoteSession = noteSession;
            this.Publisher = author;
            this.ContentTimestamp = DateTime.UtcNow;

            // The mipmap for page index 0 drives all thumbnail calls. It also seeds the first
            // card's thumbnail cache after the download.
            _firstPageMipmap = new DocumentPageMipmap(document, 0, attachment, noteSession, DateTime.UtcNow);
            // Source stays null until PrepareDocumentDataAsync succeeds, and the other members use
            // that null as their not-yet-loaded check.
            _documentViewSource = new CollectionViewSource { IsSourceGrouped = true };
            this.OriginRectProxy = new KnownScreenRectProxy();
        }

        public long DocumentId => _document.RemoteId;

        public DocumentAttachment Attachment { get; }

        public ICollectionView DocumentView => _documentViewSource.View;

        public bool TryGetPreparingImage(out BitmapImage image)
        {
            if (_documentViewSource.Source != null)
            {
                image = null;
                return false;
            }

            // Always asks for Level400. The level actually found is discarded.
            return _firstPageMipmap.TryGetCacheImage(MipmapLevel.Level400, out var dstLevel, out image);
        }

        public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            if (_documentViewSource.Source != null)
            {
                // 再進入時はデータ取得不要
                _documentViewSource.View.MoveCurrentToFirst();
                return;
            }

            // 新規にデータを取得
            var cardClip = await this.NoteSession.GetDocumentDataAsync(_document, this.Publisher.Id, this.Attachment, cancellationToken, downloadProgress);
            // An empty result throws before any state changes, so Source stays null and a later
            // call retries the download.
            if (cardClip.Count <= 0) throw new InvalidDataException();

            // Authors are rewritten before LoadClip, so the card view models only ever see the
            // replaced or cleared author.
            if (_overriteAuthor != null)
            {
                foreach (var c in cardClip) c.Author = _overriteAuthor;
            }
            else if (_hideAuthor)
            {
                foreach (var c in cardClip) c.Author = null;
            }

            // 文書データを閲覧ビューモデルに設定して生成
            this.DocumentData = _clipViewModelFactory.Create(new DirtyState(), new BooleanViewModel());
            this.DocumentData.LoadClip(cardClip);
            // Reuses the already-rendered first-page images for the first card. This relies on the
            // clip having been checked as non-empty above.
            this.DocumentData[0].FillThumbnailImageCache(_firstPageMipmap.Cache);
            // Setting Source marks the data as prepared for TryGetPreparingImage and for later
            // calls of this method.
            _documentViewSource.Source = CardGroupViewModel.CreateCardGroupViewModelList(this.DocumentData[0]);
            this.OnPropertyChanged(nameof(DocumentData));
            // DocumentView is raised as well because the view returned by the source changes once
            // Source is set.
            this.OnPropertyChanged(nameof(DocumentView));
        }

        #region IUpdateTrackableDocumentSourceViewModel

        public DateTime ContentTimestamp { get; }

        public DateTime ValidationTimestamp
        {
            get => _validationTimestamp;
            private set => SetProperty(ref _validationTimestamp, value);
        }

        #endregion

        #region IDXThumbnailSource

        public bool HasThumbnailImage => true;

        /// <summary>
        /// The level is chosen entirely by the first-page mipmap from the render size and fill
        /// mode.
        /// </summary>
        public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling) => _firstPageMipmap.GetLevel(renderSize, isFilling);

        public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
            => _firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);

        public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
            => _firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);

        /// <summary>
        /// Cancellation passes through unchanged. Any other failure is wrapped in an exception with
        /// a localized message and the original as its inner exception. The attachment-support
        /// capability of the signed-in user is read on every call.
        /// </summary>
        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                await _firstPageMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, this.NoteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }

        /// <summary>
        /// Same handling as the size-based overload, but for an explicitly requested mipmap level.
        /// </summary>
        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                await _firstPageMipmap.GetImageAsync(imageRendererHost, level, this.NoteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }

        #endregion

        public INoteSession NoteSession { get; }

        public KnownScreenRectProxy OriginRectProxy { get; }

        public RemoteUser Publisher { get; }

        #region IDocumentSourceViewModel

        public bool IsMaterial => false;

        /// <summary>
        /// ドキュメント名の取得と設定は公開対象として未実装です。
        /// </summary>
        public string MaterialName
        {
            get => string.Empty;
            // Assigned values are ignored.
            set { }
        }

        public bool IsAsset => false;

        public string FileExtension => _document.Extension;

        public string DefaultExportFileName
        {
            get
            {
                // For example, subject "Science", group "Class1" and publisher text "UserX" give
                // "Science_Class1_UserX". When _hideAuthor is set, the last part is the localized
                // no-name text instead.
                var courseName = this.NoteSession.Course.SubjectName;
                var groupName = this.NoteSession.Course.UserGroupName;
                var shareToName = _hideAuthor ? _resourceLoader.GetString("Code_NoName") : Formatting.UserNameFormatter.Format(this.Publisher);
                return string.Format(CultureInfo.CurrentUICulture, "{0}_{1}_{2}", courseName, groupName, shareToName);
            }
        }

        public bool HasMultipleFrames => _document.FrameCount > 1;

        /// <summary>
        /// プレビュー表示する文書情報を取得します。
        /// </summary>
        public CardClipViewModel DocumentData { get; private set; }

        /// <summary>
        /// Frame tracking and presenter designation have no effect for timeline documents.
        /// </summary>
        public void SaveCurrentFrameIndex() { }

        public void ResetCurrentFrameIndex() { }

        public void HandleCurrentFrameChanged() { }

        public void DesignateAuthorToPresenter() { }

        public void EndAuthorPresentation() { }
        #endregion

        #region IUpdateTrackable
        /// <summary>
        /// There is nothing to save, so a completed task is returned immediately.
        /// </summary>
        public Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
            => Task.FromResult(0);

        public void Validate() => this.ValidationTimestamp = DateTime.UtcNow;
        #endregion
    }
}
