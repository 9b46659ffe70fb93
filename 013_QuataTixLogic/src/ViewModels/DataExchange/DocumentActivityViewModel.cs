/*
 * Represents one shared document in an activity timeline, with its sender, recipients, time and
 * whether it has been read. A click runs the injected preview function with this object as the
 * dialog's source. PrepareDocumentDataAsync downloads the document's card clip, builds a grouped
 * view source over its first card and marks the item as read on the server. Thumbnails come from a
 * mipmap of the document's first page, and the same cache is handed to the loaded clip's first
 * card. The frame-tracking, presenter and saving members satisfy the interfaces but do nothing.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Extensions;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Documents.Imaging;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Properties;
using QuataTix.Logic.Services.Capabilities;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using W = Windows.Foundation;
using U = Windows.UI;
using X = Windows.UI.Xaml;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class DocumentActivityViewModel : BindableBase, IActivityViewModel, IClickableViewModel, ISelectableViewModel, IDocumentPreviewSourceViewModel, IUpdateTrackableDocumentSourceViewModel, IDXThumbnailSource
    {
        private readonly ActivityType _activityType;
        private readonly RemoteUser _from;
        private readonly IEnumerable<RemoteUser> _to;
        private readonly DateTimeOffset _timestamp;
        private readonly Document _document;
        private readonly DocumentAttachment _attachment;
        /// <summary>
        /// Starts as the inverse of the isRead argument and is only ever cleared, by
        /// PrepareDocumentDataAsync.
        /// </summary>
        private bool _isNewItem;
        private readonly IResourceLoader _resourceLoader;
        private readonly ChangedEventSource _changedEventSource;
        private readonly INoteSession _noteSession;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly BooleanViewModel _isSelecting;
        private bool _isSelected;
        private readonly Func<DocumentPreviewDialogArgs, Task> _documentPreviewFunc;
        /// <summary>
        /// Its Source stays null until PrepareDocumentDataAsync has loaded the clip, and that null
        /// check is how the class tells whether the document is loaded.
        /// </summary>
        private readonly X::Data.CollectionViewSource _documentViewSource;
        /// <summary>
        /// Null until PrepareDocumentDataAsync runs, so DocumentData can be read as null before
        /// loading.
        /// </summary>
        private CardClipViewModel _documentData;
        private readonly KnownScreenRectProxy _originRectProxy;
        private DateTime _contentTimestamp;
        private DateTime _validationTimestamp;
        /// <summary>
        /// Mipmap of page 0 that serves every thumbnail method here and also seeds the loaded
        /// clip's first card.
        /// </summary>
        private readonly DocumentPageMipmap _firstPageMipmap;

        public DocumentActivityViewModel(IResourceLoader resourceLoader, ISafeCommandFactory safeCommandFactory, ChangedEventSource changedEventSource, BooleanViewModel isSelecting, INoteSession noteSession, ICardClipViewModelFactory clipViewModelFactory, Func<DocumentPreviewDialogArgs, Task> documentPreviewFunc, ActivityType activityType, RemoteUser from, IEnumerable<RemoteUser> to, DateTimeOffset timestamp, Document document, DocumentAttachment attachment, bool isRead)
        {
            _resourceLoader = resourceLoader;
            _changedEventSource = changedEventSource;
            _noteSession = noteSession;
            _clipViewModelFactory = clipViewModelFactory;
            _isSelecting = isSelecting;
            _documentPreviewFunc = documentPreviewFunc;
            _documentViewSource = new X::Data.CollectionViewSource() {IsSourceGrouped=true};
            _activityType = activityType;
            _from = from;
            _to = to;
            _timestamp = timestamp;
            _document = document;
            _attachment = attachment;
            _isNewItem = !isRead;
            _firstPageMipmap = new DocumentPageMipmap(document, 0, attachment, noteSession, DateTime.UtcNow);
            // Each click passes the clicked element's screen rectangle to ShowPreviewAsync; the
            // command gets its own new ProcessState.
            this.ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(new ProcessState(), this.ShowPreviewAsync);
            this._originRectProxy = new KnownScreenRectProxy();
            this.ContentTimestamp = DateTime.UtcNow;
            this.ValidationTimestamp = DateTime.UtcNow;
        }

        public ICommand ClickCommand { get; private set; }
        public INoteSession NoteSession { get { return this._noteSession; } }
        public IBooleanViewModel IsSelecting { get { return this._isSelecting; } }
        public bool CanSelecting { get { return true; } }
        /// <summary>
        /// The shared change source is notified only when SetProperty reports a real change, so
        /// assigning the same value again raises nothing.
        /// </summary>
        public bool IsSelected { get { return this._isSelected; } set { if (this.SetProperty(ref this._isSelected, value) && this._changedEventSource != null) this._changedEventSource.NotifyChanged(); } }
        public ActivityType ActivityType { get { return _activityType; } }
        public RemoteUser From { get { return this._from; } }
        public IEnumerable<RemoteUser> To { get { return this._to; } }
        public DateTimeOffset Timestamp { get { return this._timestamp; } }
        public RemoteUser Publisher { get { return this.From; } }
        public bool IsAsset { get { return false; } }
        public bool IsMaterial { get { return false; } }
        public string MaterialName { get { return string.Empty; } set { } }
        public long DocumentId { get { return this._document.RemoteId; } }

        public string FileExtension { get { return this._document.Extension; } }
        public DocumentAttachment Attachment { get { return this._attachment; } }
        /// <summary>
        /// False for a single frame and also for a FrameCount of zero.
        /// </summary>
        public bool HasMultipleFrames { get { return this._document.FrameCount > 1; } }
        public bool HasThumbnailImage { get { return true; } }
        public string DefaultExportFileName
        {
            get
            {
                var subjectName = this._noteSession.Course.SubjectName;
                var courseName = this._noteSession.Course.UserGroupName;
                var userName = UserNameFormatter.Format(this._from);
                // Joins subject, group and formatted sender with underscores, so subject Sub,
                // group G1 and sender U give Sub_G1_U; no characters are filtered here.
                return string.Format(System.Globalization.CultureInfo.CurrentUICulture, "{0}_{1}_{2}", subjectName, courseName, userName);
            }
        }

        private bool _withHeader;
        public bool WithHeader
        {
            get { return this._withHeader; }
            set { this.SetProperty(ref this._withHeader, value); }
        }

        public bool IsNewItem { get { return this._isNewItem; } private set { this.SetProperty(ref this._isNewItem, value); } }
        public DateTime ContentTimestamp { get { return this._contentTimestamp; } private set { this.SetProperty(ref this._contentTimestamp, value); } }
        public DateTime ValidationTimestamp { get { return this._validationTimestamp; } private set { this.SetProperty(ref this._validationTimestamp, value); } }
        public KnownScreenRectProxy OriginRectProxy { get { return this._originRectProxy; } }

        public CardClipViewModel DocumentData { get { return this._documentData; } }
        public X::Data.ICollectionView DocumentView { get { return this._documentViewSource.View; } }

        private void OnDocumentSourceChanged()
        {
            // Both names are raised together because loading sets the clip and the view source in
            // the same pass.
            this.OnPropertyChanged("DocumentData");
            this.OnPropertyChanged("DocumentView");
        }

        public void Validate()
        {
            // Only ValidationTimestamp moves; ContentTimestamp keeps its construction time because
            // nothing else sets it.
            this.ValidationTimestamp = DateTime.UtcNow;
        }

        private async Task ShowPreviewAsync(IKnownScreenRect knownScreenRect)
        {
            // With no preview function, a click does nothing and OriginRectProxy is left
            // untouched.
            if (this._documentPreviewFunc != null)
            {
                // The clicked rectangle is visible through OriginRectProxy only while the preview
                // task runs; the finally block clears it even when the preview throws or is
                // cancelled.
                this._originRectProxy.Value = knownScreenRect;
                try
                {
                    var args = new DocumentPreviewDialogArgs(this, true, false, false);
                    await this._documentPreviewFunc(args);
                }
                finally
                {
                    this._originRectProxy.Value = null;
                }
            }
        }

        public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // A non-null Source means an earlier call already loaded the clip, so later calls only
            // rewind the view to its first item and neither download again nor mark the item as
            // read.
            if (this._documentViewSource.Source != null)
            {
                this._documentViewSource.View.MoveCurrentToFirst();
                return;
            }

            // Fetches by the sender's id and this attachment; the cancellation token and download
            // progress are passed straight through.
            var clip = await this._noteSession.GetDocumentDataAsync(this._document, this._from.Id, this._attachment, cancellationToken, downloadProgress);
            if (clip.Count <= 0) // 最低限、ファイル情報バッチを持ちだせなかったので失敗扱い
                throw new InvalidDataException();

            // CardClipから読み出す
            this._documentData = this._clipViewModelFactory.Create(new DirtyState(), new BooleanViewModel());
            this._documentData.LoadClip(clip);
            // Hands the first-page mipmap's cache to the first card, so images already fetched for
            // the list thumbnail fill that card's thumbnail cache.
            this._documentData[0].FillThumbnailImageCache(this._firstPageMipmap.Cache);

            // まだファイル情報バッチしか読み込んでいない状態でも、ビューソースにはできる。
            this._documentViewSource.Source = CardGroupViewModel.CreateCardGroupViewModelList(this._documentData[0]);
            // The flag is cleared before the server call. If MarkDocumentAsReadAsync fails or is
            // cancelled, the item already shows as read locally, and OnDocumentSourceChanged still
            // runs.
            try
            {
                if (this.IsNewItem)
                {
                    this.IsNewItem = false;
                    await this._noteSession.MarkDocumentAsReadAsync(this._document.RemoteId, cancellationToken);
                }
            }
            finally
            {
                this.OnDocumentSourceChanged();
            }
        }

        /// <summary>
        /// Frame, presenter and author methods are empty: this item keeps no frame position or
        /// presentation state.
        /// </summary>
        public void SaveCurrentFrameIndex() { }

        public void ResetCurrentFrameIndex() { }

        public void HandleCurrentFrameChanged() { }

        public void DesignateAuthorToPresenter() { }

        public void EndAuthorPresentation() { }

        public Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            // Completes at once with nothing sent; the card, token, progress state and upload
            // progress are all ignored.
            return Task.FromResult<int>(0);
        }

        public bool TryGetPreparingImage(out U::Xaml.Media.Imaging.BitmapImage image)
        {
            if (this._documentViewSource.Source != null)
            {
                // 本データが読み込まれた場合には、バッチのサムネイル画像を利用しないので、
                // プレビューイメージは必要であっても利用されないことになっている。
                // ここではすべてを読み込まず、ファイル情報バッチのみを読み込む状態なためにこの処理が呼ばれる可能性がある。
                image = null;
                return false;
            }
            MipmapLevel resolvedLevel;
            // Before loading, the preview comes only from the page-0 cache at level x400; the
            // level actually found is discarded, and false means no image is cached.
            return this._firstPageMipmap.TryGetCacheImage(MipmapLevel.x400, out resolvedLevel, out image);
        }

        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, W::Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                // The signed-in user's attachment capability is read on every call and passed to
                // the mipmap.
                await this._firstPageMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, this._noteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so callers can tell it apart; any other
                // failure is wrapped below with a localized message and the original as the inner
                // exception.
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception(this._resourceLoader.GetString("Code_FailedToGetThumbnail"), ex);
            }
        }

        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                // Same flow as the size-based overload, except that the caller picks the mipmap
                // level directly.
                await this._firstPageMipmap.GetImageAsync(imageRendererHost, level, this._noteSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Exception(this._resourceLoader.GetString("Code_FailedToGetThumbnail"), ex);
            }
        }

        public bool TryGetThumbnailCacheImage(W::Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out U::Xaml.Media.Imaging.BitmapImage dstImage)
        {
            // Delegates to the page-0 mipmap without awaiting anything, so the answer is
            // synchronous.
            return this._firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
        }

        public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out U::Xaml.Media.Imaging.BitmapImage dstImage)
        {
            return this._firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
        }

        public MipmapLevel EstimateThumbnailMipmapLevel(W::Size renderSize, bool isFilling)
        {
            // Returns the mipmap's level choice for this size and fill mode, so a caller can
            // choose a level before calling the level-based overloads.
            return this._firstPageMipmap.GetLevel(renderSize, isFilling);
        }
    }
}
