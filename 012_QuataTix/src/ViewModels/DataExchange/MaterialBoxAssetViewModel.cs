/*
 * Wraps one material-box asset, a PDF, picture or audio/video file chosen by its extension, so it
 * can appear in a file list and be opened in preview. Thumbnails and the placeholder image come
 * from one AssetMipmap built in the constructor. The full preview is built only when
 * PrepareDocumentDataAsync runs: it downloads the file through the note session and picks a
 * builder by extension and, for media, by stream type. It then loads the resulting cards into a
 * CardClipViewModel and hands a grouped list to the CollectionViewSource. Whether that source is
 * set is the shared state that makes later preparation calls skip rebuilding and makes
 * TryGetPreparingImage stop offering a placeholder. Presentation and saving members are empty or
 * finish at once, and Validate only refreshes ValidationTimestamp.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using QuataTix.Models.Assets;
using QuataTix.Models.Assets.Imaging;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Documents;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using Prism.Windows.AppModel;
using Prism.Mvvm;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.UI;
using DravoNia.Compat;
using DravoNia.Series;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.DataExchange {
    /// <summary>
    /// Materialボックスの内容アイテム用のViewModelです。
    /// </summary>
    public sealed class MaterialBoxAssetViewModel : BindableBase, IMaterialBoxFileViewModel, IDocumentPreviewSourceViewModel, IUpdateTrackableDocumentSourceViewModel {

        /// <summary>
        /// 編集で取り扱ういファイルかどうかを返します。
        /// </summary>
        public static bool IsSupported(MaterialBoxAsset materialBoxAsset) {
            // The checks run in the same order as CreateCardClipFromAsset, so an extension listed
            // in more than one set is treated as its first match. Passing here does not guarantee
            // a preview: a media file with neither a video nor an audio stream still fails later
            // in CreateCardClipFromAsset.
            if (FileExtensions.PdfFileExtensions.Contains(materialBoxAsset.Asset.Extension)) return true;
            if (FileExtensions.PictureFileExtensions.Contains(materialBoxAsset.Asset.Extension)) return true;
            if (FileExtensions.MediaFileExtensions.Contains(materialBoxAsset.Asset.Extension)) return true;
            return false;
        }

        /// <summary>
        /// Materialボックスの内容アイテム用のViewModelを初期化します。
        /// </summary>
        public MaterialBoxAssetViewModel(IResourceLoader resourceLoader, IWindowInformationService windowInformationService, INoteSession noteSession, ICardClipViewModelFactory cardClipViewModelFactory, MaterialBoxAsset asset) {
            _resourceLoader = resourceLoader;
            _windowInformationService = windowInformationService;
            _noteSession = noteSession;
            _cardClipViewModelFactory = cardClipViewModelFactory;
            _asset = asset;
            // The mipmap is built once for the asset, with index 0 (the same index AssetFile gets
            // for the first page below) and the current UTC time. Every thumbnail method uses this
            // one cache, and the preview's first card is filled from it.
            _firstPageMipmap = new AssetMipmap(asset.Asset, 0, noteSession, DateTime.UtcNow);

            // Created here and never replaced, since the property has no setter, so bindings can
            // keep this proxy for the item's whole lifetime.
            OriginRectProxy = new KnownScreenRectProxy();

            var documentViewSource = new CollectionViewSource();
            // Grouping is switched on before any Source is given, so the list assigned in
            // PrepareDocumentDataAsync is read as a set of groups. Until then Source stays null,
            // which the rest of the class treats as "preview not prepared".
            documentViewSource.IsSourceGrouped = true;
            _documentViewSource = documentViewSource;

            // Both timestamps start at construction time. ContentTimestamp is never set again in
            // this class, and ValidationTimestamp changes only in Validate.
            ContentTimestamp = DateTime.UtcNow;
            ValidationTimestamp = DateTime.UtcNow;
        }

        #region KnownScreenRectProxy

        /// <summary>
        /// アイテムの画面上の矩形データの受け渡し先情報を取得します。
        /// </summary>
        public KnownScreenRectProxy OriginRectProxy { get; }

        #endregion

        #region ContentTimestamp

        /// <summary>
        /// 文書のコンテンツ情報が更新された日時(UTC)を取得します。
        /// </summary>
        public DateTime ContentTimestamp {
            get { return _contentTimestamp; }
            private set { SetProperty(ref _contentTimestamp, value); }
        }

        #endregion

        #region ValidationTimestamp

        /// <summary>
        /// 文書のコンテンツのサニタイズが行われた日時(UTC)を返します。
        /// </summary>
        public DateTime ValidationTimestamp {
            get { return _validationTimestamp; }
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            private set { SetProperty(ref _validationTimestamp, value); }
        }

        #endregion

        #region NoteSession

        /// <summary>
        /// 操作対象とするノートセッション情報を取得します。
        /// </summary>
        public INoteSession NoteSession => _noteSession;

        #endregion

        #region レッスンID

        /// <summary>
        /// この文書が属するレッスンのレッスンIDを取得します。
        /// </summary>
        public long DocumentId {
            // Read straight from the wrapped asset on each access, so no change notification is
            // raised for it.
            get { return _asset.DocumentId; }
        }

        #endregion

        #region 添付情報

        /// <summary>
        /// この文書の添付情報を取得します。
        /// </summary>
        public DocumentAttachment Attachment => DocumentAttachment.Nothing;

        #endregion

        #region 名称(拡張子付き)

        /// <summary>
        /// 拡張子込みでのMaterial名称を取得します。
        /// </summary>
        public string MaterialNameWithExtension => $"{MaterialName}{FileExtension}";

        #endregion

        #region 更新日時

        /// <summary>
        /// アイテム編集情報が更新された最終日時(DateTimeOffset)を取得します。
        /// </summary>
        public DateTimeOffset Timestamp {
            // Passed through from the wrapped asset as well, so a change there is seen only when a
            // binding reads the property again.
            get { return _asset.Timestamp; }
        }
        #endregion

        #region IsEnabled

        /// <summary>
        /// 選択できる状態かどうかを返します。
        /// </summary>
        public bool IsEnabled(CompatListViewMode mode) {
            // The mode argument is not consulted.
            return (true); // 常に選択可能
        }

        #endregion

        #region IsSelected

        /// <summary>
        /// 選択済みかどうかを取得/設定します。
        /// </summary>
        public bool IsSelected { get { return _isSelected; } set { SetProperty(ref _isSelected, value); } }

        #endregion

        #region 発行者情報

        /// <summary>
        /// 発行者情報を取得します。
        /// </summary>
        public RemoteUser Publisher => null;

        #endregion

        #region IsFolder
        /// <summary>
        /// フォルダかどうかを返します。
        /// </summary>
        public bool IsFolder => false;

        #endregion

        #region IsAsset

        /// <summary>
        /// アセットかどうかを返します。
        /// </summary>
        public bool IsAsset => true;

        #endregion

        #region IsMaterial

        /// <summary>
        /// マテリアルかどうかを返します。
        /// </summary>
        public bool IsMaterial => true;

        #endregion

        #region 拡張子

        /// <summary>
        /// 拡張子を取得します。
        /// </summary>
        public string FileExtension => _asset.Asset.Extension;

        #endregion

        #region 名称

        /// <summary>
        /// Materialの名称を取得/設定します。
        /// </summary>
        public string MaterialName {
            get {
                return _asset.Name;
            }
            set {
                // The name is written directly into the shared MaterialBoxAsset with no equality
                // check, so both notifications fire even when the value is unchanged.
                _asset.Name = value;
                OnPropertyChanged(nameof(MaterialName));
                // MaterialNameWithExtension is derived from MaterialName, so it must be raised
                // too, or bound labels would keep the old combined name. For example, "notes" with
                // FileExtension ".pdf" reads "notes.pdf", because the two parts are joined with no
                // separator.
                OnPropertyChanged(nameof(MaterialNameWithExtension));
            }
        }

        #endregion

        #region デフォルトのエクスポートファイル名

        /// <summary>
        /// デフォルトのエクスポートファイル名を取得します。
        /// </summary>
        public string DefaultExportFileName => MaterialName;

        #endregion

        #region サムネイルの代替画像の提供機能

        /// <summary>
        /// サムネイルの代替画像を提供できるかどうかを取得します。
        /// </summary>
        public bool HasThumbnailImage => true;

        /// <summary>
        /// 文書のコンテンツ情報を取得します。
        /// </summary>
        public CardClipViewModel DocumentData => _documentData;

        /// <summary>
        /// 文書のコンテンツのビュー情報を取得します。
        /// </summary>
        public ICollectionView DocumentView => _documentViewSource.View;

        /// <summary>
        /// 複数のフレームを持つかどうかを取得します。
        /// </summary>
        public bool HasMultipleFrames => _documentViewSource.View?.Count > 1;

        /// <summary>
        /// プレビュー表示を開始する前に必要になる文書の中間コンテンツ一式を用意します。
        /// </summary>
        public async Task PrepareDocumentDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
            // A non-null Source means the preview was already built. Instead of rebuilding, the
            // view only moves back to its first item, so a reopened preview starts at the
            // beginning.
            if (_documentViewSource.Source != null) {
                _documentViewSource.View.MoveCurrentToFirst();
                return;
            }

            // The note session is passed as the ICourseSession the builders expect. Any builder
            // failure, cancellation included, propagates to the caller and leaves Source null, so
            // a later call tries again.
            var cardClip = await CreateCardClipFromAsset(_noteSession, _asset, cancellationToken, downloadProgress);
            // The PDF builder already rejects zero pages and the other builders return exactly one
            // card. This check guards the indexing of the first card below.
            if (cardClip.Count <= 0) {
                throw new InvalidDataException();
            }

            // The preview clip gets a fresh DirtyState and BooleanViewModel that are never read
            // back here, so edits made during preview are not saved through this view model.
            // SaveChangedAsync does nothing.
            _documentData = _cardClipViewModelFactory.Create(new DirtyState(), new BooleanViewModel());
            _documentData.LoadClip(cardClip);
            // The first card's thumbnail cache is filled from the mipmap already used for the list
            // thumbnail, so both share the images fetched so far.
            _documentData[0].FillThumbnailImageCache(_firstPageMipmap.Cache);


            // Source is assigned only after the clip is loaded. A non-null Source is what makes
            // later calls return early and makes TryGetPreparingImage stop returning a
            // placeholder. Only the first card is used to build the group list.
            _documentViewSource.Source = CardGroupViewModel.CreateCardGroupViewModelList(_documentData[0]);

            // Raised after Source is set, so bindings read the filled DocumentData and the new
            // view. HasMultipleFrames is false while View is null, because a lifted comparison
            // with null yields false.
            OnPropertyChanged(nameof(DocumentData));
            OnPropertyChanged(nameof(DocumentView));
            OnPropertyChanged(nameof(HasMultipleFrames));
        }

        #region content構築

        /// <summary>
        /// アセットからCardClipを作成します。
        /// </summary>
        private static async Task<CardClip> CreatePdfCardClipAsync(ICourseSession courseSession, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
            // The asset file is fetched through the session, reporting to downloadProgress, before
            // the PDF is parsed; cancellation applies to both steps.
            var storageFile = await courseSession.GetAssetFileAsync(materialBoxAsset.Asset, cancellationToken, downloadProgress);
            var doc = await PdfDocument.LoadFromFileAsync(storageFile).AsTask(cancellationToken);
            var pageCount = doc.PageCount;
            // A PDF with no pages is rejected here, so the loop below always makes at least one
            // card.
            if (pageCount == 0) throw new NotSupportedException();

            var cardClip = new CardClip();
            PdfPageCard prevCard = null;
            // Cards are added one step behind: each new card is linked from the previous one, and
            // only then is the previous one added. For three pages, pass 0 keeps card 0, pass 1
            // links 0 to 1 and adds 0, pass 2 links 1 to 2 and adds 1, and the step after the loop
            // adds card 2. The clip therefore holds pages in order, each connected to the next.
            for (uint i = 0; i < pageCount; i++) {
                var page = doc.GetPage(i);
                // Each page is disposed at the end of its pass; only its size and index are kept.
                using (page) {
                    var logicalPageSize = page.Size;

                    // The page index goes into both AssetFile and PdfPageContent, tying each card
                    // to that page of the same asset.
                    var asset = new AssetFile(materialBoxAsset.Asset, i, true);
                    var pagecontent = new PdfPageContent(logicalPageSize, i, asset);
                    var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(logicalPageSize));
                    var titlegadget = new TitleGadget {
                        Forecolor = Windows.UI.Colors.White,
                        HorizontalAlignment = TextAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Bottom,
                    };

                    // The author is the signed-in user's tag, looked up again for each page.
                    var newCard = new PdfPageCard {
                        Author = courseSession.SignedInUser.PersonalUser.ToTag(),
                        Content = pagecontent,
                        TitleGadget = titlegadget,
                        DrawnGadget = drawnGadget,
                    };
                    if (prevCard != null) {
                        prevCard.TryConnectTo<ICard>(newCard);
                        cardClip.Add(prevCard);
                    }
                    prevCard = newCard;
                }
            }
            // Adds the last card, which the loop leaves pending. prevCard is null only when there
            // are no pages, and that case was already rejected above.
            if (prevCard != null) cardClip.Add(prevCard);

            return cardClip;
        }

        /// <summary>
        /// Pictureファイルから、CardClip を作成します。
        /// </summary>
        private static async Task<CardClip> CreatePictureCardClipAsync(ICourseSession courseSession, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
            // No decoding is done here. The picture's size comes from the width and height in the
            // file's image properties, and a single card covers the whole picture.
            var storageFile = await courseSession.GetAssetFileAsync(materialBoxAsset.Asset, cancellationToken, downloadProgress);
            var imageProperties = await storageFile.Properties.GetImagePropertiesAsync().AsTask(cancellationToken);
            var logicalPageSize = new Size(imageProperties.Width, imageProperties.Height);

            var asset = new AssetFile(materialBoxAsset.Asset, 0, true);
            var content = new PictureContent(logicalPageSize, asset);
            var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(logicalPageSize));
            var titlegadget = new TitleGadget {
                Forecolor = Windows.UI.Colors.White,
                HorizontalAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
            };

            var pictureCard = new PictureCard {
                Author = courseSession.SignedInUser.PersonalUser.ToTag(),
                Content = content,
                TitleGadget = titlegadget,
                DrawnGadget = drawnGadget,
            };
            return new CardClip { pictureCard };
        }

        /// <summary>
        /// VideoContent から、CardClip を作成します。
        /// </summary>
        private static async Task<CardClip> CreateVideoCardClipAsync(ICourseSession courseSession, StorageFile file, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken) {
            // The stream is needed only to read the media properties and is disposed before the
            // method returns. The card refers to the asset through AssetFile, not through this
            // stream.
            using (var stream = await file.OpenReadAsync().AsTask(cancellationToken)) {
                var reader = new MediaReader(stream, MediaStreamTypes.Video);
                // Only the first video stream is read, so its width, height and duration describe
                // the whole card. The duration is stored on both the content and the card.
                var props = reader.OpenFirstVideoStream();
                var logicalSize = new Size(props.Width, props.Height);
                var durationSeconds = props.DurationSeconds;

                var asset = new AssetFile(materialBoxAsset.Asset, 0, true);
                var content = new VideoContent(logicalSize, 0, durationSeconds, 1.0, isMuted: false, videoFile: asset);
                var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(logicalSize));
                var titlegadget = new TitleGadget {
                    Forecolor = Windows.UI.Colors.White,
                    HorizontalAlignment = TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Bottom,
                };

                var videoCard = new VideoCard {
                    DurationSeconds = durationSeconds,
                    Author = courseSession.SignedInUser.PersonalUser.ToTag(),
                    Content = content,
                    TitleGadget = titlegadget,
                    DrawnGadget = drawnGadget,
                };
                return new CardClip { videoCard };
            }
        }

        /// <summary>
        /// AudioContent から、CardClip を作成します。
        /// </summary>
        private async Task<CardClip> CreateAudioCardClipAsync(ICourseSession courseSession, StorageFile file, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken) {
            // Audio has no frame size, so the card takes the current window size as its logical
            // size. Relying on _windowInformationService is why this builder is an instance method
            // while the others are static.
            var logicalSize = _windowInformationService.GetCurrentWindowSize();
            using (var stream = await file.OpenReadAsync().AsTask(cancellationToken)) {
                var reader = new MediaReader(stream, MediaStreamTypes.Audio);
                var durationSeconds = reader.DurationSeconds;

                var asset = new AssetFile(materialBoxAsset.Asset, 0, false);
                var content = new AudioContent(logicalSize, Windows.UI.Colors.White, 0, durationSeconds, 1.0, isMuted: false, audioFile: asset);
                var drawnGadget = new DrawnGadget(DrawnGadget.CanvasSizeFromWindowSize(logicalSize));
                // Its title is black, left-aligned and at the top, unlike the white, centered,
                // bottom titles of the other card kinds.
                var titlegadget = new TitleGadget {
                    Forecolor = Windows.UI.Colors.Black,
                    HorizontalAlignment = TextAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                };

                var audioCard = new AudioCard {
                    DurationSeconds = durationSeconds,
                    Author = courseSession.SignedInUser.PersonalUser.ToTag(),
                    Content = content,
                    TitleGadget = titlegadget,
                    DrawnGadget = drawnGadget,
                };
                return new CardClip { audioCard };
            }
        }

        /// <summary>
        /// デフォルトクラスを作成または適切なCardクラスを作成します。
        /// </summary>
        private async Task<CardClip> CreateCardClipFromAsset(ICourseSession courseSession, MaterialBoxAsset materialBoxAsset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
            // The order matches IsSupported. The PDF and picture builders download the file
            // themselves. The media branch downloads it once here, because it must inspect the
            // stream types before it can choose a builder.
            if (FileExtensions.PdfFileExtensions.Contains(materialBoxAsset.Asset.Extension)) {
                return await CreatePdfCardClipAsync(courseSession, materialBoxAsset, cancellationToken, downloadProgress);
            }
            if (FileExtensions.PictureFileExtensions.Contains(materialBoxAsset.Asset.Extension)) {
                return await CreatePictureCardClipAsync(courseSession, materialBoxAsset, cancellationToken, downloadProgress);
            }
            if (FileExtensions.MediaFileExtensions.Contains(materialBoxAsset.Asset.Extension)) {
                var file = await courseSession.GetAssetFileAsync(materialBoxAsset.Asset, cancellationToken, downloadProgress);
                MediaStreamTypes streamTypes = await MediaReader.GetMediaStreamTypesAsync(file);
                // Video is checked first, so a file with both video and audio streams becomes a
                // video card.
                if (streamTypes.HasFlag(MediaStreamTypes.Video)) {
                    return await CreateVideoCardClipAsync(courseSession, file, materialBoxAsset, cancellationToken);
                }
                else if (streamTypes.HasFlag(MediaStreamTypes.Audio)) {
                    return await CreateAudioCardClipAsync(courseSession, file, materialBoxAsset, cancellationToken);
                }
            }
            // Reached for an extension in none of the lists, or for a media file with neither
            // stream type. If _resourceLoader is null the message is null, and Exception falls
            // back to its default text.
            throw new Exception(_resourceLoader?.GetString("Code_NotSupportedFile"));
        }
        #endregion

        #endregion

        #region プレビュー機能

        /// <summary>
        /// プレビュー機能の代替用の画像を取得します。
        /// </summary>
        public bool TryGetPreparingImage(out BitmapImage image) {
            // Once the preview source exists, no placeholder is offered: image is null and the
            // result is false.
            if (_documentViewSource.Source != null) {
                image = null;
                return (false);
            }

            MipmapLevel cachedLevel;
            // The placeholder is looked up at MipmapLevel.Level400 only. cachedLevel receives the
            // level that was actually found but is not used here.
            return _firstPageMipmap.TryGetCacheImage(MipmapLevel.Level400, out cachedLevel, out image);
        }

        /// <summary>
        /// サムネイル画像の解像度を取得します。
        /// </summary>
        public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling) {
            // Delegates to the mipmap, which maps the render size and fill mode to a level.
            return (_firstPageMipmap.GetLevel(renderSize, isFilling));
        }

        /// <summary>
        /// サムネイル画像の読み込みをします。
        /// </summary>
        public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage) {
            // Both levels are passed out, the one the render size calls for and the one actually
            // found, so the caller can compare them.
            return _firstPageMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
        }

        /// <summary>
        /// サムネイル画像の読み込みをします。
        /// </summary>
        public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage) {
            // The same lookup, but starting from a level the caller has already chosen.
            return _firstPageMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
        }

        /// <summary>
        /// アイテムのサムネイル画像を取得します。
        /// </summary>
        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress) {
            try {
                // Nothing is returned here; the method only drives _firstPageMipmap and reports
                // through progress.
                await _firstPageMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, cancellationToken, progress);
            }
            catch (OperationCanceledException) {
                // Cancellation is rethrown unchanged, so callers can tell it apart from failure.
                // Any other exception is wrapped with a localized message and kept as the inner
                // exception.
                throw;
            }
            catch (Exception ex) {
                throw new Exception(_resourceLoader?.GetString("Code_FailedToGetThumbnail"), ex);
            }
        }

        /// <summary>
        /// 指定の解像度のサムネイル画像を取得します。
        /// </summary>
        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress) {
            try {
                // Same handling as the size-based overload. A null _resourceLoader leaves the
                // wrapper's message null, so the default text is used.
                await _firstPageMipmap.GetImageAsync(imageRendererHost, level, cancellationToken, progress);
            }
            catch (OperationCanceledException) {
                throw;
            }
            catch (Exception ex) {
                throw new Exception(_resourceLoader?.GetString("Code_FailedToGetThumbnail"), ex);
            }
        }

        #endregion

        /// <summary>
        /// アセットのファイルを取得します。
        /// </summary>
        public async Task<StorageFile> GetAssetFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
            // Uses the same session download as the card builders, so progress is reported the
            // same way.
            var file = await _noteSession.GetAssetFileAsync(_asset.Asset, cancellationToken, downloadProgress);
            return (file);
        }

        /// <summary>
        /// 状態を見て、保存内容を検証し、最終更新日時を更新します
        /// </summary>
        /// <remarks>
        /// Materialでは上記機能は不要のため
        /// </remarks>
        public void Validate() {
            // The only work is refreshing ValidationTimestamp; no content is checked.
            ValidationTimestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// プレゼンテーションの同期状態を保存します。
        /// </summary>
        public void SaveCurrentFrameIndex() { }

        /// <summary>
        /// プレゼンテーションの同期状態を待機状態にします。
        /// </summary>
        public void ResetCurrentFrameIndex() { }

        /// <summary>
        /// 現在のページの変更を処理します。
        /// </summary>
        /// <remarks>
        /// Materialでは処理なし
        /// </remarks>
        public void HandleCurrentFrameChanged() { }

        /// <summary>
        /// 現在の作成者への制御権を移行します。
        /// </summary>
        /// <remarks>
        /// Materialでは処理なし
        /// </remarks>
        public void DesignateAuthorToPresenter() { }

        /// <summary>
        /// 作成者の動作確認を終了し、最新のコンテンツに合わせた状態に戻すように手配します。
        /// </summary>
        /// <remarks>
        /// Materialでは処理なし
        /// </remarks>
        public void EndAuthorPresentation() { }

        /// <summary>
        /// カードの編集状態を更新します。
        /// </summary>
        public Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken, ProcessState showProgressState, IProgress<AmountOfDataTransferred> uploadProgress) {
            // Task.FromResult(0) gives an already completed Task, so awaiting callers continue at
            // once. The card view model and progress arguments are not used.
            return Task.FromResult(0);
        }

        #region 見開きカードの分割

        /// <summary>
        /// ビューモデルを左右に分割できるかどうかを取得します。
        /// </summary>
        public bool HasNext => false;

        #endregion

        #region プライベートフィールド

        /// <summary>
        /// リソースローダーハンドル
        /// </summary>
        private readonly IResourceLoader _resourceLoader;

        /// <summary>
        /// システムの出力専用の表示領域情報の取得機能ハンドル
        /// </summary>
        private readonly IWindowInformationService _windowInformationService;

        /// <summary>
        /// ノートセッションハンドル
        /// </summary>
        private readonly INoteSession _noteSession;

        /// <summary>
        /// カードクリップ作成機能ハンドル
        /// </summary>
        private readonly ICardClipViewModelFactory _cardClipViewModelFactory;

        /// <summary>
        /// サムネイル内容(マテリアルボックス)
        /// </summary>
        private readonly MaterialBoxAsset _asset;

        /// <summary>
        /// 選択されているかどうかを返す
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// 文書のコンテンツのビューソース情報
        /// </summary>
        private readonly CollectionViewSource _documentViewSource;

        /// <summary>
        /// 文書のコンテンツ情報
        /// </summary>
        private CardClipViewModel _documentData;

        /// <summary>
        /// 文書が最後に更新した日時
        /// </summary>
        private DateTime _contentTimestamp;

        /// <summary>
        /// 文書が最後にサニタイズ処理した日時
        /// </summary>
        private DateTime _validationTimestamp;

        /// <summary>
        /// 1ページ目の指定サイズの画像を管理している情報
        /// </summary>
        private readonly AssetMipmap _firstPageMipmap;

        #endregion
    }
}
