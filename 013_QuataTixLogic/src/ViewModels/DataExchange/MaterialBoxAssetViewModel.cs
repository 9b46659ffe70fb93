/*
 * Wraps one material-box file (a PDF, a picture, or a video or audio file) as a list item that can
 * show a thumbnail, open a preview and be renamed. Thumbnails always come from a mipmap of the
 * asset's first page, built in the constructor and shared by every thumbnail method. When a
 * preview needs the full document, PrepareDocumentDataAsync downloads the file once and turns it
 * into cards. PDFs give one card per page and the other kinds give a single card. The cards are
 * loaded into a card-clip view model and grouped into the collection view that the preview binds
 * to. A click either runs the rename callback or opens the preview, depending on the shared
 * selecting flag.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Assets.Imaging;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.ViewModels.Cards;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>
    /// Handles clicks, thumbnails and lazy document loading for one material-box asset, with the
    /// selection and check-mark flags supplied by the caller.
    /// </summary>
    public sealed class MaterialBoxAssetViewModel : BindableBase,
        IMaterialBoxFileViewModel,
        IDXThumbnailSource
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly IWindowInformationService _windowInformationService;
        private readonly INoteSession _noteSession;
        private readonly ICardClipViewModelFactory _cardClipViewModelFactory;
        private readonly MaterialBoxAsset _asset;
        private readonly Func<DocumentPreviewDialogArgs, Task> _previewFunc;
        private readonly Func<IMaterialBoxItemViewModel, Task> _renameFunc;
        /// <summary>
        /// Shared flag: when true, clicks run the rename callback instead of opening the preview.
        /// </summary>
        private readonly BooleanViewModel _isSelecting;
        private readonly BooleanViewModel _isCheckMarkVisible;
        private bool _isSelected;

        /// <summary>
        /// Its Source stays null until PrepareDocumentDataAsync succeeds, and that null check is
        /// how the class tells whether the document is loaded.
        /// </summary>
        private readonly CollectionViewSource _documentViewSource;
        private CardClipViewModel _documentData;

        /// <summary>
        /// Holds the screen rectangle of the clicked item only while the preview callback is
        /// running.
        /// </summary>
        private readonly KnownScreenRectProxy _originRectProxy;

        private DateTime _contentTimestamp;
        private DateTime _validationTimestamp;

        /// <summary>
        /// Accepts an asset only if its extension is in the PDF, picture or media set, which are
        /// the same three sets CreateCardClipFromAsset dispatches on. An accepted media file can
        /// still fail later if it has neither a video nor an audio stream.
        /// </summary>
        public static bool IsSupported(MaterialBoxAsset materialBoxAsset)
        {
            if (FileExtensions.PdfFileExtensions.Contains(materialBoxAsset.Asset.Extension)) return true;
            if (FileExtensions.PictureFileExtensions.Contains(materialBoxAsset.Asset.Extension)) return true;
            if (FileExtensions.MediaFileExtensions.Contains(materialBoxAsset.Asset.Extension)) return true;
            return false;
        }

        public MaterialBoxAssetViewModel(
            IResourceLoader resourceLoader,
            ISafeCommandFactory safeCommandFactory,
            IWindowInformationService windowInformationService,
            INoteSession noteSession,
            ICardClipViewModelFactory cardClipViewModelFactory,
            MaterialBoxAsset asset,
            Func<DocumentPreviewDialogArgs, Task> previewFunc,
            Func<IMaterialBoxItemViewModel, Task> renameFunc,
            BooleanViewModel isSelecting,
            BooleanViewModel isCheckMarkVisible)
        {
            _resourceLoader = resourceLoader;
            _windowInformationService = windowInformationService;
            _noteSession = noteSession;
            _cardClipViewModelFactory = cardClipViewModelFactory;
            _asset = asset;
            _previewFunc = previewFunc;
            _renameFunc = renameFunc;
            _isSelecting = isSelecting;
            _isCheckMarkVisible = isCheckMarkVisible;

            // Mipmap of page 0 of the asset. PrepareDocumentDataAsync later hands its cache to the
            // first card, so an image already rendered here is reused.
            _firstPageMipmap = new AssetMipmap(asset.Asset, 0, noteSession, DateTime.UtcNow);
            _originRectProxy = new KnownScreenRectProxy();
            _documentViewSource = new CollectionViewSource { IsSourceGrouped = true };

            // Set once here. Only ValidationTimestamp moves later, through Validate.
            ContentTimestamp = DateTime.UtcNow;
            ValidationTimestamp = DateTime.UtcNow;

            // The click handler receives the screen rectangle of the item that was clicked.
            ClickCommand = safeCommandFactory.FromAsyncHandler<IKnownScreenRect>(new ProcessState(), OnClickAsync);
        }

        public ICommand ClickCommand { get; }

        public KnownScreenRectProxy OriginRectProxy { get { return _originRectProxy; } }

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

        public INoteSession NoteSession { get { return _noteSession; } }

        public long DocumentId { get { return _asset.DocumentId; } }

        public DocumentAttachment Attachment { get { return DocumentAttachment.Nothing; } }

        public IBooleanViewModel IsSelecting { get { return _isSelecting; } }

        public string MaterialNameWithExtension { get { return string.Format("{0}{1}", MaterialName, FileExtension); } }

        public DateTimeOffset Timestamp { get { return _asset.Timestamp; } }
        public bool CanSelecting { get { return true; } }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public Models.Remote.RemoteUser Publisher { get { return null; } }

        public bool IsFolder { get { return false; } }

        public bool IsAsset { get { return true; } }

        public bool IsMaterial { get { return true; } }

        public string FileExtension { get { return _asset.Asset.Extension; } }

        /// <summary>
        /// Writes straight into the underlying asset. It also raises MaterialNameWithExtension,
        /// because that property is built from this name and would otherwise show a stale value.
        /// </summary>
        public string MaterialName
        {
            get { return _asset.Name; }
            set
            {
                _asset.Name = value;
                OnPropertyChanged();
                OnPropertyChanged("MaterialNameWithExtension");
            }
        }

        public string DefaultExportFileName { get { return MaterialName; } }

        public bool HasThumbnailImage { get { return true; } }

        public CardClipViewModel DocumentData { get { return _documentData; } }
        public ICollectionView DocumentView { get { return _documentViewSource.View; } }
        /// <summary>
        /// False while the view is null (nothing loaded), because the lifted comparison of null
        /// with 1 is false. Otherwise true when there is more than one card group.
        /// </summary>
        public bool HasMultipleFrames { get { return _documentViewSource.View?.Count > 1; } }

        /// <summary>
        /// Downloads the asset, opens it as a PDF and builds one PdfPageCard per page. A file with
        /// zero pages throws NotSupportedException.
        /// </summary>
        private static async Task<CardClip> CreatePdfCardClipAsync(ICourseSession courseSession, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var file = await courseSession.GetAssetFileAsync(materialBoxAsset.Asset, cancellationToken, downloadProgress);
            var doc = await Windows.Data.Pdf.PdfDocument.LoadFromFileAsync(file).AsTask(cancellationToken);
            var cl = doc.PageCount;
            if (cl == 0) throw new NotSupportedException();

            // カードを作成する。
            var clip = new CardClip();
            PdfPageCard prev = null;
            for (uint i = 0; i < cl; i++)
            {
                // Each page is disposed at the end of its iteration. Only its size is copied out.
                using (var page = doc.GetPage(i))
                {
                    // カードのサイズ
                    var canvasSize = page.Size;

                    // コンテンツの基となる情報
                    var assetFile = new AssetFile(materialBoxAsset.Asset, i, true);

                    // コンテンツ情報
                    var content = new PdfPageContent(canvasSize, i, assetFile);

                    // 描画要素
                    var gadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(canvasSize));

                    // タイトル描画要素
                    var titleGadget = new TitleGadget
                    {
                        Forecolor = Colors.White,
                        HorizontalAlignment = TextAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Bottom
                    };

                    var card = new PdfPageCard
                    {
                        Author = courseSession.SignedInUser.PersonalUser.ToTag(),
                        Content = content,
                        TitleGadget = titleGadget,
                        DrawnGadget = gadget
                    };

                    // Each card is added only after it has been connected to its successor. With 3
                    // pages: card0 waits; at i=1 card0 is connected to card1 and added; at i=2
                    // card1 is connected to card2 and added; card2 is added after the loop.
                    if (prev != null)
                    {
                        // native側を接続する。
                        prev.TryConnectTo(card);

                        // 前のページをクリップに追加する。
                        clip.Add(prev);
                    }
                    prev = card;
                }
            }

            // 最後のページをクリップに追加する。
            if (prev != null) clip.Add(prev);

            return clip;
        }

        /// <summary>
        /// Builds a single PictureCard whose canvas size is the pixel size read from the downloaded
        /// image's properties.
        /// </summary>
        private static async Task<CardClip> CreatePictureCardClipAsync(ICourseSession courseSession, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var file = await courseSession.GetAssetFileAsync(materialBoxAsset.Asset, cancellationToken, downloadProgress);

            // 要素サイズを取得する。
            var prop = await file.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            var canvasSize = new Size(prop.Width, prop.Height);

            // コンテンツの基となる情報
            var assetFile = new AssetFile(materialBoxAsset.Asset, 0u, true);

            // コンテンツ情報
            var content = new PictureContent(canvasSize, assetFile);

            // 描画要素
            var gadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(canvasSize));

            // タイトル描画要素
            var titleGadget = new TitleGadget
            {
                Forecolor = Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };

            var card = new PictureCard
            {
                Author = courseSession.SignedInUser.PersonalUser.ToTag(),
                Content = content,
                TitleGadget = titleGadget,
                DrawnGadget = gadget
            };

            return new CardClip { card };
        }

        /// <summary>
        /// Takes a file already fetched by the caller. Size and duration come from the first video
        /// stream, and the stream stays open only while the card is built.
        /// </summary>
        private static async Task<CardClip> CreateVideoCardClipAsync(ICourseSession courseSession, Windows.Storage.StorageFile file, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken)
        {
            using (var stream = await file.OpenReadAsync().AsTask(cancellationToken))
            {
                var reader = new DravoNiaDX.MediaReader(stream, DravoNiaDX.MediaStreamTypes.Video).OpenFirstVideoStream();
                var canvasSize = new Size(reader.Width, reader.Height);
                var duration = reader.DurationSeconds;

                // コンテンツの基となる情報
                var assetFile = new AssetFile(materialBoxAsset.Asset, 0u, true);

                // コンテンツ情報
                var content = new Models.Cards.Contents.VideoContent(canvasSize, 0.0, duration, 1.0, false, assetFile);

                // 描画要素
                var gadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(canvasSize));

                // タイトル描画要素
                var titleGadget = new TitleGadget
                {
                    Forecolor = Colors.White,
                    HorizontalAlignment = TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Bottom
                };

                var card = new VideoCard
                {
                    DurationSeconds = duration,
                    Author = courseSession.SignedInUser.PersonalUser.ToTag(),
                    Content = content,
                    TitleGadget = titleGadget,
                    DrawnGadget = gadget
                };

                return new CardClip { card };
            }
        }

        /// <summary>
        /// Instance method, unlike the other builders, because audio has no frame size. The canvas
        /// therefore takes the current window size.
        /// </summary>
        private async Task<CardClip> CreateAudioCardClipAsync(ICourseSession courseSession, Windows.Storage.StorageFile file, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken)
        {
            var canvasSize = _windowInformationService.GetCurrentWindowSize();

            using (var stream = await file.OpenReadAsync().AsTask(cancellationToken))
            {
                var reader = new DravoNiaDX.MediaReader(stream, DravoNiaDX.MediaStreamTypes.Audio);
                var duration = reader.DurationSeconds;

                // コンテンツの基となる情報
                var assetFile = new AssetFile(materialBoxAsset.Asset, 0u, false);

                // コンテンツ情報
                var content = new Models.Cards.Contents.AudioContent(canvasSize, Colors.White, 0.0, duration, 1.0, false, assetFile);

                // 描画要素
                var gadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(canvasSize));

                // カードに設置するタイトル描画要素の情報。
                var titleGadget = new TitleGadget
                {
                    Forecolor = Colors.Black,
                    HorizontalAlignment = TextAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };

                var card = new AudioCard
                {
                    DurationSeconds = duration,
                    Author = courseSession.SignedInUser.PersonalUser.ToTag(),
                    Content = content,
                    TitleGadget = titleGadget,
                    DrawnGadget = gadget
                };

                return new CardClip { card };
            }
        }

        /// <summary>
        /// Picks the card builder from the extension, checking PDF first, then picture, then media.
        /// Any other extension, or a media file with neither stream type, falls through to a
        /// localized exception.
        /// </summary>
        private async Task<CardClip> CreateCardClipFromAsset(ICourseSession courseSession, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            if (FileExtensions.PdfFileExtensions.Contains(materialBoxAsset.Asset.Extension))
            {
                // PDFの場合は、ページ毎に Pdfカード が作成され、それを結合したオブジェクトが得られる。
                return await CreatePdfCardClipAsync(courseSession, materialBoxAsset, cancellationToken, downloadProgress);
            }

            if (FileExtensions.PictureFileExtensions.Contains(materialBoxAsset.Asset.Extension))
            {
                // PictureCard をクリップ化する。
                return await CreatePictureCardClipAsync(courseSession, materialBoxAsset, cancellationToken, downloadProgress);
            }

            if (FileExtensions.MediaFileExtensions.Contains(materialBoxAsset.Asset.Extension))
            {
                // For media, the file is downloaded here so its stream types can be probed before
                // a builder is chosen.
                var file = await courseSession.GetAssetFileAsync(materialBoxAsset.Asset, cancellationToken, downloadProgress);
                var streamTypes = await DravoNiaDX.MediaReader.GetMediaStreamTypesAsync(file);
                // Video is checked first, so a file with both video and audio streams becomes a
                // single video card.
                if (streamTypes.HasFlag(DravoNiaDX.MediaStreamTypes.Video))
                    return await CreateVideoCardClipAsync(courseSession, file, materialBoxAsset, cancellationToken);
                if (streamTypes.HasFlag(DravoNiaDX.MediaStreamTypes.Audio))
                    return await CreateAudioCardClipAsync(courseSession, file, materialBoxAsset, cancellationToken);
            }

            throw new Exception(_resourceLoader.GetString("Code_NotSupportedFile"));
        }

        /// <summary>
        /// Loads the document at most once. After a successful load, later calls only move the view
        /// back to the first group. If loading throws, Source stays null and the next call tries
        /// again from the start.
        /// </summary>
        public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            if (_documentViewSource.Source != null)
            {
                _documentViewSource.View.MoveCurrentToFirst();
                return;
            }

            var clip = await CreateCardClipFromAsset(_noteSession, _asset, cancellationToken, downloadProgress);
            // Guards the [0] index used below. With the current builders this fires only if a
            // builder returns an empty clip.
            if (clip.Count <= 0) throw new System.IO.InvalidDataException();

            // Each load gets a fresh dirty state and a fresh flag, so changes made in the preview
            // are not tied to this item's own selection flags.
            _documentData = _cardClipViewModelFactory.Create(new DirtyState(), new BooleanViewModel());
            _documentData.LoadClip(clip);

            // Seeds the first card's thumbnail cache from the page-0 mipmap, so the preview can
            // show the list thumbnail without rendering it again.
            _documentData[0].FillThumbnailImageCache(_firstPageMipmap.Cache);

            var cardGroupVMs = CardGroupViewModel.CreateCardGroupViewModelList(_documentData[0]);
            // Setting Source marks the document as loaded, which changes the results of both the
            // early return above and TryGetPreparingImage.
            _documentViewSource.Source = cardGroupVMs;
            OnPropertyChanged("DocumentData");

            OnPropertyChanged("DocumentView");
            OnPropertyChanged("HasMultipleFrames");
        }

        private readonly AssetMipmap _firstPageMipmap;

        /// <summary>
        /// Supplies a placeholder image only while the document is still loading. It returns false
        /// once Source is set or when the L400 level is not cached, and the level actually found is
        /// discarded.
        /// </summary>
        public bool TryGetPreparingImage(out BitmapImage image)
        {
            if (_documentViewSource.Source != null)
            {
                image = null;
                return false;
            }

            MipmapLevel _;
            return _firstPageMipmap.TryGetCacheImage(MipmapLevel.L400, out _, out image);
        }

        /// <summary>
        /// The thumbnail members below all delegate to the page-0 mipmap, so the list and the
        /// preview placeholder share one cache.
        /// </summary>
        public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling) { return _firstPageMipmap.GetLevel(renderSize, isFilling); }

        public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage) { return _firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage); }
        public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage) { return _firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage); }

        /// <summary>
        /// Cancellation is rethrown as it is, so callers can tell it apart from a failure. Any
        /// other error is wrapped in a localized message with the original kept as the inner
        /// exception.
        /// </summary>
        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try { await _firstPageMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, cancellationToken, progress); }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex) { throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), ex); }
        }

        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try { await _firstPageMipmap.GetImageAsync(imageRendererHost, level, cancellationToken, progress); }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex) { throw new Exception(_resourceLoader.GetString("Code_FailedToGetThumbnail"), ex); }
        }

        /// <summary>
        /// Goes through the note session, which may download the file and report progress, so the
        /// result is a local file.
        /// </summary>
        public async Task<Windows.Storage.StorageFile> GetAssetFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return await _noteSession.GetAssetFileAsync(_asset.Asset, cancellationToken, downloadProgress);
        }

        /// <summary>
        /// In selecting mode a click renames the item. Otherwise it publishes the clicked rectangle
        /// and awaits the preview dialog.
        /// </summary>
        private async Task OnClickAsync(IKnownScreenRect knownScreenRect)
        {
            if (_isSelecting.Value)
            {
                await _renameFunc(this);
            }
            else
            {
                _originRectProxy.Value = knownScreenRect;
                try
                {
                    var vm = new DocumentPreviewDialogArgs(this, true);
                    await _previewFunc(vm);
                }
                finally { _originRectProxy.Value = null; }
            }
        }

        /// <summary>
        /// Only refreshes ValidationTimestamp, and that setter raises its own change notification.
        /// </summary>
        public void Validate()
        {
            ValidationTimestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// A standalone asset keeps no frame position and has no author presentation, so these
        /// interface members do nothing.
        /// </summary>
        public void SaveCurrentFrameIndex() { }
        public void ResetCurrentFrameIndex() { }
        public void HandleCurrentFrameChanged() { }
        public void DesignateAuthorToPresenter() { }
        public void EndAuthorPresentation() { }

        /// <summary>
        /// Returns a completed task without saving anything, so callers can await it like any other
        /// item.
        /// </summary>
        public Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            return Task.FromResult(0);
        }

        public IBooleanViewModel IsCheckMarkVisible { get { return _isCheckMarkVisible; } }
    }
}
