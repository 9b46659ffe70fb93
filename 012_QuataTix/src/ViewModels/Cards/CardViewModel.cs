/*
 * Abstract view model that wraps one card model and its container and presents them to views and
 * to the DX rendering layer. It tracks edit mode, play, seek and slideshow state, the active or
 * standby view-source state, zoom and screen size, and the card's socket and connector links to
 * other cards. Setters that change the card write through to the ICard, mark the container dirty
 * via SetDirty and raise change notifications; image-affecting changes also mark a thumbnail dirty
 * state that ApplyChanged later turns into a thumbnail invalidation. Rendering and thumbnail
 * methods fetch layer factories from the card and hand them to DXCardRenderer or a CardMipmap
 * cache. Narration recording runs through BeginNarrationRecording, optional
 * SetNarrationPreviewFile calls, then SubmitNarrationRecording or EndNarrationRecording.
 */
namespace QuataTix.ViewModels.Cards
{
    #region Using Directives

    using DravoNia.Compat;
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using DravoNia.Series;
    using DravoNia.UI;
    using DravoNiaDX;
    using QuataTix.Models.Assets;
    using QuataTix.Models.Cards;
    using QuataTix.Models.Cards.Gadgets;
    using QuataTix.Models.Cards.Imaging;
    using QuataTix.Models.Documents;
    using QuataTix.Models.Thumbnails;
    using QuataTix.Services;
    using QuataTix.Services.Remote;
    using QuataTix.Services.Sessions.Dispensers;
    using QuataTix.UI;
    using DravoNia.UI.Lite;
    using QuataTix.ViewModels.Cards.Gadgets;
    using Prism.Mvvm;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Windows.Foundation;
    using Windows.Storage;
    using Windows.Storage.Streams;
    using Windows.UI;
    using Windows.UI.Xaml.Media.Imaging;
    using DravoNia.UI.DX;
    using Windows.Graphics.Imaging;
    using DravoNia.UI.Desktop;

    #endregion

    /// <summary>
    /// Subclasses supply the background, name, content validity, re-identification and layer
    /// preparation; the remaining state is either held here or forwarded to the card and container
    /// given to the constructor.
    /// </summary>
    public abstract class CardViewModel : Prism.Mvvm.BindableBase, ICardViewModel, INode<ICardViewModel>, INode<CardViewModel>, IDXViewSource, IDXViewLayerSource, IDXThumbnailSource2, IDXThumbnailSource, IUpdateTrackable, ISupportPreloading, IDXMovieSceneWithSlaveAudioFile, IDXMovieScene
    {
        #region Constants

        /// <summary>
        /// Upper bound, in characters, on a name returned by GetCardNameFromTitle; longer escaped
        /// titles are cut to their first 20 characters.
        /// </summary>
        protected const int OptimizeCardNameMaxLength = 20;

        #endregion

        #region Fields

        /// <summary>
        /// Taken from the container once in the constructor and returned unchanged by
        /// IsVisibleControl.
        /// </summary>
        private readonly BooleanViewModel _isVisibleControl;
        private readonly ICard _card;
        private readonly ICardContainer _cardContainer;
        /// <summary>
        /// Marked by SetDirty(true) and handed to the title gadget view model; ApplyChanged checks
        /// it and InvalidateThumbnail clears it.
        /// </summary>
        private readonly IDirtyState _thumbnailDirtyState;
        /// <summary>
        /// Source of the value returned by the Socket getter.
        /// </summary>
        private readonly CardViewModelPlugProvider _plugProvider;
        /// <summary>
        /// Source of the value returned by the Connector getter.
        /// </summary>
        private readonly CardViewModelSocketProvider _socketProvider;
        private readonly TitleGadgetViewModel _titleGadget;
        /// <summary>
        /// Backing field for CurrentSeconds; only the view model's notion of position, not the
        /// playback position itself.
        /// </summary>
        private double _currentSeconds;
        private CardEditMode _editMode;
        private Windows.Foundation.Point _entrancePoint;
        private string _entranceSpot;
        private CardEntranceTransition _entranceTransition;
        private bool _hasTitleInputBoxFocus;
        private bool _isActive;
        /// <summary>
        /// Set by NotifyViewSourceLoadingCompleted and cleared by Deactivate; CanPlaying needs this
        /// and IsActive both true.
        /// </summary>
        private bool _isPreviewLoaded;
        private bool _isFocusRequested;
        private bool _isNarrationRecording;
        /// <summary>
        /// IsPlaying as it stood when BeginSeeking ran; EndSeeking restores IsPlaying from it.
        /// </summary>
        private bool _isPlaySuspending;
        private bool _isSeeking;
        private ICommand _playEndedCommand;
        private IDXPresenter _presenter;
        private DateTime _contentTimestamp;
        private DXZoom _currentZoom;
        private bool _isPlayEnded;
        private bool _isStandby;
        /// <summary>
        /// Audio recorded so far during narration recording; HasNarrationFile and
        /// GetNarrationFileAsync read it instead of the card's gadget while recording is on.
        /// </summary>
        private IStorageFile _narrationPreviewFile;
        private float _narrationVolume;
        private bool _isNarrationMuted;
        private DXZoom _requestedZoom;
        private Size _screenSize;
        private DateTime _validationTimestamp;
        private bool _inSlideshow;
        private bool _isPlaying;
        private bool _isVisibleAnnotation;
        /// <summary>
        /// Replaced with a new Guid each time IsPlaying turns true, so each playback run has its
        /// own identifier.
        /// </summary>
        private Guid _playSession;
        /// <summary>
        /// Thumbnail cache per mipmap level; cleared with a new timestamp by InvalidateThumbnail.
        /// </summary>
        private readonly CardMipmap _cardMipmap;
        /// <summary>
        /// Updated by NotifyDrawnChanged for the content target; starts at construction time.
        /// </summary>
        private DateTime _lastContentDrawnModifiedAt;
        /// <summary>
        /// Updated by NotifyDrawnChanged for the annotation target; starts at construction time.
        /// </summary>
        private DateTime _lastAnnotationDrawnModifiedAt;
        /// <summary>
        /// The same wrapper instance is passed to DrawnLayerDataProvider whenever the card has no
        /// page tag of its own, while AttachTemporaryDocument and DetachTemporaryDocument change
        /// only its Value.
        /// </summary>
        private readonly Mutable<DocumentPageTag> _temporaryDocumentPageTag;
        /// <summary>
        /// Content gadget captured by AttachTemporaryDocument; null after DetachTemporaryDocument.
        /// </summary>
        private DrawnGadget _temporaryDrawnGadget;
        /// <summary>
        /// Annotation gadget captured by AttachTemporaryDocument; null after
        /// DetachTemporaryDocument.
        /// </summary>
        private DrawnGadget _temporaryAnnotationGadget;
        private Size _viewSize;

        #endregion

        #region Abstract members

        public abstract bool HasBackground { get; }

        public abstract Color Backcolor { get; }

        public abstract Windows.UI.Xaml.Media.SolidColorBrush Background { get; }

        public abstract string CardName { get; }

        public abstract bool IsValidContent { get; }

        public abstract CardViewModel ReId();

        public abstract Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        #endregion

        /// <summary>
        /// Timestamps start at the current UTC time and both zooms at centre (0.5, 0.5) with scale
        /// 1, so they hold usable values before any view reports in.
        /// </summary>
        protected CardViewModel(ICard card, ICardContainer cardContainer)
        {
            // 適当に現在のUTCを代入しておく
            ContentTimestamp = DateTime.UtcNow;
            ValidationTimestamp = DateTime.UtcNow;
            _lastContentDrawnModifiedAt = DateTime.UtcNow;
            _lastAnnotationDrawnModifiedAt = DateTime.UtcNow;
            _isVisibleAnnotation = true;
            // Stays empty until a view calls NotifyScreenSize.
            _screenSize = Size.Empty;
            _requestedZoom = new DXZoom() { Center = new Point(0.5, 0.5), Scale = 1.0 };
            _currentZoom = new DXZoom() { Center = new Point(0.5, 0.5), Scale = 1.0 };

            // The card and container must be stored before the providers, mipmap and title gadget
            // below are built from them.
            _card = card;
            _cardContainer = cardContainer;
            _isVisibleControl = cardContainer.IsVisibleControl;
            _plugProvider = new CardViewModelPlugProvider(card, cardContainer);
            _socketProvider = new CardViewModelSocketProvider(card, cardContainer);
            _thumbnailDirtyState = new DirtyState();
            // Receives ContentTimestamp, which is why that timestamp is set at the top of the
            // constructor.
            _cardMipmap = new CardMipmap(card, cardContainer.ResourceLoader, cardContainer.ResourceResolver, ContentTimestamp);
            _titleGadget = new TitleGadgetViewModel(card.TitleGadget, _thumbnailDirtyState, cardContainer.DirtyState);
            // One ProcessState instance is shared by the four commands created here.
            var ps = new ProcessState();
            TogglePlayCommand = UnsafeCommandFactory.FromSyncHandler(ps, this.TogglePlay);
            BeginSeekingCommand = UnsafeCommandFactory.FromSyncHandler<double>(ps, this.BeginSeeking);
            EndSeekingCommand = UnsafeCommandFactory.FromSyncHandler(ps, this.EndSeeking);
            _temporaryDocumentPageTag = new Mutable<DocumentPageTag>(null);
            ToggleVisibleAnnotationCommand = UnsafeCommandFactory.FromSyncHandler(ps, this.ToggleVisibleAnnotation);

            // Without a narration gadget the volume falls back to 1 and the mute flag to false.
            _narrationVolume = card.NarrationGadget?.SourceVolume ?? 1;
            _isNarrationMuted = card.NarrationGadget?.IsMuted ?? false;
        }

        /// <summary>
        /// Goes through the IsVisibleAnnotation setter, so each toggle also invalidates the
        /// thumbnail.
        /// </summary>
        private void ToggleVisibleAnnotation()
        {
            this.IsVisibleAnnotation = !this.IsVisibleAnnotation;
        }

        protected ICardContainer CardContainer
        {
            get { return _cardContainer; }
        }

        #region Card

        public Guid Id
        {
            get { return this.Card.Id; }
        }

        public DocumentPageTag DocumentPageTag
        {
            get { return this.Card.DocumentPageTag; }
        }

        public ICard Card
        {
            get { return _card; }
        }

        #endregion

        #region Presenter

        /// <summary>
        /// Null while no presenter is set; SetPresenter and ResetPresenter raise change
        /// notifications for these three commands so bindings read them again.
        /// </summary>
        public ICommand DrawnUndoCommand
        {
            get { return this._presenter?.UndoStrokesCommand; }
        }

        public ICommand DrawnRedoCommand
        {
            get { return this._presenter?.RedoStrokesCommand; }
        }

        public ICommand DrawnEraseAllCommand
        {
            get { return this._presenter?.EraseStrokesCommand; }
        }

        public IDXPresenter Presenter
        {
            get { return _presenter; }
        }

        #endregion

        #region EditMode

        /// <summary>
        /// テキストボックスにフォーカスがあるかどうかの状態を取得設定する。
        /// </summary>
        public bool HasTitleInputBoxFocus
        {
            get { return _hasTitleInputBoxFocus; }
            set { this.SetProperty(ref _hasTitleInputBoxFocus, value); }
        }

        public bool IsFocusRequested
        {
            get { return _isFocusRequested; }
            set { this.SetProperty(ref _isFocusRequested, value); }
        }

        public event EventHandler EditModeChanged;

        /// <summary>
        /// カードのフォーカス状態を取得または設定する。
        /// </summary>
        public CardEditMode EditMode
        {
            get { return _editMode; }
            set
            {
                // SetProperty returns false for an equal value, so the derived flags, DrawTarget
                // and EditModeChanged are raised only on a real mode change.
                if (this.SetProperty(ref _editMode, value))
                {
                    this.OnPropertyChanged(nameof(IsTitleEditing));
                    this.OnPropertyChanged(nameof(IsContentDrawing));
                    this.OnPropertyChanged(nameof(IsContentEditing));
                    this.OnPropertyChanged(nameof(IsAnnotationEditing));
                    this.OnPropertyChanged(nameof(IsAudioCapturing));
                    this.OnPropertyChanged(nameof(IsDrawing));
                    this.OnPropertyChanged(nameof(IsEditing));
                    this.OnPropertyChanged(nameof(DrawTarget));
                    this.EditModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsEditing
        {
            // True for every mode other than Nothing.
            get { return _editMode != CardEditMode.Nothing; }
        }

        public bool IsContentEditing
        {
            // Drawing and title editing count as content editing; annotation editing and audio
            // capture do not.
            get { return EditMode == CardEditMode.Drawing || EditMode == CardEditMode.TitleEditing; }
        }

        public bool IsTitleEditing
        {
            get { return EditMode == CardEditMode.TitleEditing; }
            set
            {
                // Setting true switches from any other mode; setting false clears only when title
                // editing is the current mode. Example: with EditMode Drawing, IsTitleEditing =
                // false leaves Drawing in place.
                if (value == true)
                {
                    EditMode = CardEditMode.TitleEditing;
                }
                else
                {
                    if (EditMode == CardEditMode.TitleEditing)
                    {
                        EditMode = CardEditMode.Nothing;
                    }
                }
            }
        }

        public bool IsDrawing
        {
            // Both drawing modes count, so ink input is active for either content or annotation.
            get { return EditMode == CardEditMode.Drawing || EditMode == CardEditMode.AnnotationEditing; }
        }

        public DXDrawTarget DrawTarget
        {
            get
            {
                // Annotation editing selects the annotation layer; every other mode, including
                // Nothing, maps to the content layer.
                if (this.IsAnnotationEditing)
                {
                    return DXDrawTarget.Annotation;
                }
                else
                {
                    return DXDrawTarget.Content;
                }
            }
        }

        public bool IsContentDrawing
        {
            get { return EditMode == CardEditMode.Drawing; }
            set
            {
                // Same rule as IsTitleEditing: false only clears when drawing is the current mode.
                if (value == true)
                {
                    EditMode = CardEditMode.Drawing;
                }
                else
                {
                    if (EditMode == CardEditMode.Drawing)
                    {
                        EditMode = CardEditMode.Nothing;
                    }
                }
            }
        }

        public bool IsAudioCapturing
        {
            get { return EditMode == CardEditMode.AudioCapturing; }
            set
            {
                // Same rule as IsTitleEditing: false only clears when audio capture is the current
                // mode.
                if (value == true)
                {
                    EditMode = CardEditMode.AudioCapturing;
                }
                else
                {
                    if (EditMode == CardEditMode.AudioCapturing)
                    {
                        EditMode = CardEditMode.Nothing;
                    }
                }
            }
        }

        public bool IsAnnotationEditing
        {
            get { return EditMode == CardEditMode.AnnotationEditing; }
            set
            {
                // Same rule as IsTitleEditing: false only clears when annotation editing is the
                // current mode.
                if (value == true)
                {
                    this.EditMode = CardEditMode.AnnotationEditing;
                }
                else
                {
                    if (this.EditMode == CardEditMode.AnnotationEditing)
                    {
                        this.EditMode = CardEditMode.Nothing;
                    }
                }
            }
        }
        #endregion

        #region Guide

        public virtual bool ShowDrawnToolGuide
        {
            get { return false; }
        }

        public virtual bool ShowTitleToolGuide
        {
            get { return false; }
        }

        public virtual bool ShowWebToolGuide
        {
            get { return false; }
        }

        public virtual bool ShowMapToolGuide
        {
            get { return false; }
        }

        #endregion

        #region Playing

        public virtual bool HasWebContent
        {
            get { return false; }
        }

        public virtual bool HasMapContent
        {
            get { return false; }
        }

        public BooleanViewModel IsVisibleControl
        {
            get { return _isVisibleControl; }
        }

        public bool IsDurationFixed
        {
            get { return Card.IsDurationFixed; }
        }

        public virtual double DurationSeconds
        {
            get { return Card.DurationSeconds; }
            set
            {
                // A fixed duration ignores every write, with no dirty mark and no notification.
                if (IsDurationFixed)
                {
                    return;
                }
                // Values within double.Epsilon of the stored one count as equal and are ignored.
                if (Math.Abs(Card.DurationSeconds - value) < double.Epsilon)
                {
                    return;
                }
                Card.DurationSeconds = value;
                // Marks the container dirty without marking the thumbnail, because the duration
                // does not change the image.
                this.SetDirty(false);
                this.OnPropertyChanged();
                // OutSeconds returns DurationSeconds in this class, so it changes with it.
                this.OnPropertyChanged(nameof(OutSeconds));
            }
        }

        public virtual bool CanEditInOutSeconds
        {
            get { return false; }
        }

        public virtual double InSeconds
        {
            get { return 0; }
        }

        public virtual double OutSeconds
        {
            // The base scene runs from 0 to the full duration; subclasses may override both ends.
            get { return DurationSeconds; }
        }

        public ICommand SetCurrentToInSecondsCommand { get; protected set; }
        public ICommand SetCurrentToOutSecondsCommand { get; protected set; }

        /// <summary>
        /// While true, every write to CurrentSeconds is dropped.
        /// </summary>
        public bool KeepCurrentSeconds { get; set; }

        /// <summary>
        /// アプリケーション上の再生位置の内部情報(このプロパティに値を設定しても再生位置は変化しない。Seek メソッドを使う。)を取得する。
        /// </summary>
        public double CurrentSeconds
        {
            get { return _currentSeconds; }
            set
            {
                if (KeepCurrentSeconds)
                {
                    return;
                }
                // The previous value is kept to detect a backward jump after SetProperty stores
                // the new one.
                var beforeSeconds = _currentSeconds;
                if (this.SetProperty(ref _currentSeconds, value))
                {
                    // Seeked fires on any change while seeking, or while playing when the position
                    // moves backwards. Example: playing, 5.0 to 2.0 fires it; 5.0 to 5.1 does not.
                    if (IsSeeking || IsPlaying && beforeSeconds > _currentSeconds)
                    {
                        this.Seeked?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        public Guid PlaySession
        {
            get { return _playSession; }
        }

        /// <summary>
        /// 再生中かどうかの情報を取得設定する。
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                if (this.SetProperty(ref _isPlaying, value))
                {
                    // Only the transition into playing creates a new session; pausing keeps the
                    // last one.
                    if (_isPlaying)
                    {
                        // 次に再生されたタイミングについて区別されるようにランダムな値をつくる
                        _playSession = Guid.NewGuid();
                    }
                    this.IsPlayingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool CanPlaying
        {
            // Requires the card to be active and its preview to have finished loading.
            get { return IsActive && _isPreviewLoaded; }
        }

        public event EventHandler IsPlayingChanged;

        public ICommand PlayEndedCommand
        {
            get { return _playEndedCommand; }
            set { this.SetProperty(ref _playEndedCommand, value); }
        }

        public bool IsPlayEnded
        {
            get { return _isPlayEnded; }

            set { this.SetProperty(ref _isPlayEnded, value); }
        }

        /// <summary>
        /// By default only a narration file gives the card a duration to play through.
        /// </summary>
        public virtual bool HasDurationContents => HasNarrationFile;

        public virtual bool CanControlVolume => false;

        public virtual double Volume { get; set; }

        public virtual bool IsMuted { get; set; }

        public bool IsSeeking
        {
            get { return _isSeeking; }
            private set
            {
                // Changed only by BeginSeeking, EndSeeking and Pause.
                if (SetProperty(ref _isSeeking, value))
                {
                    this.IsSeekingChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool InSlideshow
        {
            get { return _inSlideshow; }
            private set
            {
                // Set false by Play and true by Slideshow.
                SetProperty(ref _inSlideshow, value);
            }
        }

        public ICommand TogglePlayCommand { get; private set; }
        public ICommand BeginSeekingCommand { get; private set; }
        public ICommand EndSeekingCommand { get; private set; }

        #endregion

        #region Presentation

        public DXZoom CurrentZoom
        {
            get { return _currentZoom; }
        }

        public Size ScreenSize
        {
            get { return _screenSize; }
        }

        public CardEntranceTransition EntranceTransition
        {
            get { return _entranceTransition; }
            set { this.SetProperty(ref _entranceTransition, value); }
        }

        public string EntranceSpot
        {
            get { return _entranceSpot; }
            set { this.SetProperty(ref _entranceSpot, value); }
        }

        #endregion

        public bool DisplayLabel
        {
            get
            {
                // Without a container there is no author to compare against, so no label.
                if (this._cardContainer == null)
                {
                    return false;
                }

                if (this._card.Author == null || this.IsAuthorHidden)
                {
                    return false;
                }

                // The label shows only when the card's author differs by Id from the container's
                // author.
                return this._cardContainer.Author.Id != this._card.Author.Id;
            }
        }

        /// <summary>
        /// Empty when the author is unknown or hidden, matching DisplayLabel.
        /// </summary>
        public string Label => this._card.Author == null || this.IsAuthorHidden ? string.Empty : this._card.Author.Name;

        /// <summary>
        /// Set for a card appended with its author hidden: the view shows no author, and the card
        /// keeps it in the saved data.
        /// </summary>
        public bool IsAuthorHidden { get; set; }

        public bool SuspendViewportAdjusting { get; set; }

        #region View size

        public Size ViewSize
        {
            get { return _viewSize; }
            set { this.SetProperty(ref _viewSize, value); }
        }

        public Size ContentSize
        {
            // Reports 0 by 0 when the card has no content.
            get { return _card.Content != null ? _card.Content.Size : new Size(0, 0); }
        }

        public double DesktopArea => 7500;

        #endregion


        #region ResourceUpdateTracking

        public DateTime ContentTimestamp
        {
            get { return _contentTimestamp; }
            private set
            {
                this.SetProperty(ref _contentTimestamp, value);
            }
        }

        public DateTime ValidationTimestamp
        {
            get { return _validationTimestamp; }
            private set { this.SetProperty(ref _validationTimestamp, value); }
        }

        /// <summary>
        /// Renders the card's image layers into the given stream in the requested container format
        /// and returns the pixel size reported by the renderer.
        /// </summary>
        public async Task<PixelSize> RenderToStreamAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool rotatable,
            Guid containerFormat, IRandomAccessStream stream, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            try
            {
                var contentSize = _card.Content.Size;
                var drawSize = renderSize;
                // With rotatable set, width and height of the draw size are swapped when content
                // and target disagree in orientation. Example: content 1600x900 with render size
                // 600x800 gives a draw size of 800x600; square content or a square target never
                // swaps.
                if (rotatable)
                {
                    if ((contentSize.Width > contentSize.Height && renderSize.Width < renderSize.Height) ||
                        (contentSize.Width < contentSize.Height && renderSize.Width > renderSize.Height))
                    {
                        drawSize = new Size { Width = renderSize.Height, Height = renderSize.Width };
                    }
                }

                // Annotation layers are included only when the signed-in user's capabilities allow
                // annotation and it is currently visible.
                var layers = await this._card.GetImageLayerFactoriesAsync(this._cardContainer.ResourceLoader, this._cardContainer.ResourceResolver,
                                                                          this.IsAnnotationSupported && this.IsVisibleAnnotation, true,
                                                                          cancellationToken, downloadProgress);

                return await DXCardRenderer.RenderToStreamAsync(imageRendererHost, layers, contentSize, drawSize,
                                                                containerFormat, stream, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation passes through unchanged so callers can tell it from failure; any
                // other exception is wrapped with a localized message and kept as the inner
                // exception.
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(this._cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }

        /// <summary>
        /// Same orientation swap, layer selection and error wrapping as RenderToStreamAsync, but
        /// returns a BitmapImage instead of writing to a stream.
        /// </summary>
        public async Task<BitmapImage> CreateImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool rotatable,
             CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            try
            {
                var contentSize = _card.Content.Size;
                var drawSize = renderSize;
                if (rotatable)
                {
                    if ((contentSize.Width > contentSize.Height && renderSize.Width < renderSize.Height) ||
                        (contentSize.Width < contentSize.Height && renderSize.Width > renderSize.Height))
                    {
                        drawSize = new Size { Width = renderSize.Height, Height = renderSize.Width };
                    }
                }

                var layers = await this._card.GetImageLayerFactoriesAsync(this._cardContainer.ResourceLoader, this._cardContainer.ResourceResolver,
                                                                          this.IsAnnotationSupported && this.IsVisibleAnnotation, true,
                                                                          cancellationToken, downloadProgress);
                return await DXCardRenderer.CreateImageAsync(imageRendererHost, layers, contentSize, drawSize, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(this._cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }

        public async Task<BitmapImage> CreateThumbnailImageForPrintingAsync(DXImageRendererHost imageRendererHost, Size renderSize,
             CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            try
            {
                // No rotation here; the target size comes from ThumbnailSpecifications for the
                // content and render sizes, and that same size is given to both the layer
                // factories and the renderer.
                var size = ThumbnailSpecifications.GetOptimumThumbnailSize(this.ContentSize, renderSize, false);
                var layers =
                    await this._card.GetThumbnailLayerFactoriesAsync(this._cardContainer.ResourceLoader, this._cardContainer.ResourceResolver, size,
                                                                     this.IsAnnotationSupported && this.IsVisibleAnnotation, true,
                                                                     cancellationToken, downloadProgress);

                return await DXCardRenderer.CreateThumbnailImageAsync(imageRendererHost, layers, this._card.Content.Size, size,
                                                                            cancellationToken);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(this._cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }

        public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling,
                                              out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            // Delegates to the mipmap cache; nothing is rendered by this call.
            return this._cardMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
        }

        public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
        {
            // Same lookup, starting from an already known level instead of a render size.
            return this._cardMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
        }

        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling,
                                                 CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                // Rendering and per-level progress come from the mipmap cache; this method adds
                // the annotation choice and the error wrapping.
                await this._cardMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, this.IsAnnotationSupported && this.IsVisibleAnnotation, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(this._cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }

        public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level,
                                                 CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
        {
            try
            {
                // Level-based variant of the method above, with the same annotation choice and
                // error wrapping.
                await this._cardMipmap.GetImageAsync(imageRendererHost, level, this.IsAnnotationSupported && this.IsVisibleAnnotation, cancellationToken, progress);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new Exception(this._cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), e);
            }
        }

        public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
        {
            // Only maps a size to a level; no cache access or rendering.
            return this._cardMipmap.GetLevel(renderSize, isFilling);
        }

        public void FillThumbnailImageCache(IEnumerable<KeyValuePair<MipmapLevel, BitmapImage>> cache)
        {
            // Seeds the mipmap cache with images rendered elsewhere.
            this._cardMipmap.Fill(cache);
        }

        public bool HasThumbnailImage => true;

        public bool IsActive
        {
            get { return this._isActive; }
            private set
            {
                if (this.SetProperty(ref _isActive, value))
                {
                    // Deactivation also ends any drawing, title editing, annotation editing or
                    // audio capture by resetting EditMode to Nothing.
                    if (!this._isActive)
                    {
                        this.EditMode = CardEditMode.Nothing;
                    }
                    // Raised on both activation and deactivation, since ViewSourceState is derived
                    // from this flag.
                    this.ViewSourceStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsStandby
        {
            get { return this._isStandby; }
            private set
            {
                if (this.SetProperty(ref _isStandby, value))
                {
                    this.ViewSourceStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public DXViewSourceState ViewSourceState
        {
            get
            {
                // Active takes priority over Standby: with both flags true the state is Active,
                // and with neither it is Idle.
                if (this.IsActive)
                {
                    return DXViewSourceState.Active;
                }

                if (this.IsStandby)
                {
                    return DXViewSourceState.Standby;
                }

                return DXViewSourceState.Idle;
            }
        }

        public event EventHandler ViewSourceStateChanged;

        public void SetPresenter(IDXPresenter presenter)
        {
            // The undo, redo and erase commands come from the presenter, so they are announced
            // again whenever it changes.
            if (this.SetProperty(ref _presenter, presenter))
            {
                this.OnPropertyChanged(nameof(DrawnUndoCommand));
                this.OnPropertyChanged(nameof(DrawnRedoCommand));
                this.OnPropertyChanged(nameof(DrawnEraseAllCommand));
            }
        }

        public void ResetPresenter()
        {
            // Clears the presenter; the three drawn commands then read as null.
            if (this.SetProperty(ref _presenter, null))
            {
                this.OnPropertyChanged(nameof(DrawnUndoCommand));
                this.OnPropertyChanged(nameof(DrawnRedoCommand));
                this.OnPropertyChanged(nameof(DrawnEraseAllCommand));
            }
        }

        public bool IsNarrationRecording
        {
            get { return this._isNarrationRecording; }
            private set { this.SetProperty(ref _isNarrationRecording, value); }
        }


        public ProcessState ShowProgressState => this._cardContainer.ShowProgressState;

        public DXZoom RequestedZoom => this._requestedZoom;

        public event EventHandler ZoomRequested;

        public void NotifyZoom(DXZoom zoom)
        {
            // Records a zoom that the view has applied; RequestZoom is the opposite direction,
            // asking the view to apply one.
            _currentZoom = zoom;
            this.ZoomChanged?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyScreenSize(Size size)
        {
            // Replaces the Size.Empty set in the constructor with the view's actual size.
            this._screenSize = size;
            this.ScreenSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyViewSourceLoadingStarted()
        {
            this.PreviewSourceLoadingStarted?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyViewSourceLoadingCompleted()
        {
            // CanPlaying reads this flag, so playback becomes possible only after this call and
            // while active.
            this._isPreviewLoaded = true;
            this.PreviewSourceLoadingCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyDrawnChanged(DXDrawTarget target)
        {
            // Only the content and annotation targets update a timestamp; the event is raised for
            // every target.
            switch (target)
            {
                case DXDrawTarget.Content:
                    this._lastContentDrawnModifiedAt = DateTime.UtcNow;
                    break;
                case DXDrawTarget.Annotation:
                    this._lastAnnotationDrawnModifiedAt = DateTime.UtcNow;
                    break;
            }
            this.DrawnChanged?.Invoke(this, new DrawnChangedEventArgs(target));
        }

        public event EventHandler<DrawnChangedEventArgs> DrawnChanged;

        public void CancelPrepareLoading()
        {
            // Leaves standby; ViewSourceState drops to Idle unless the card is active.
            this.IsStandby = false;
        }

        public void PrepareLoading()
        {
            // Moves to standby; ViewSourceState reports Standby unless the card is already active.
            this.IsStandby = true;
        }

        Size IDXMovieScene.ContentSize => this.ContentSize;

        double IDXMovieScene.DurationSeconds => this.DurationSeconds;

        double IDXMovieScene.InSeconds => this.InSeconds;

        double IDXMovieScene.OutSeconds => this.OutSeconds;

        DXMovieSceneMediaType IDXMovieScene.MediaType => DXMovieSceneMediaType.Image;

        /// <summary>
        /// Runs as a WinRT async operation: factories are fetched with byte progress mapped to
        /// DXProgress, then each factory creates its layer in turn, awaited one at a time, for the
        /// content size and the requested render size.
        /// </summary>
        IAsyncOperationWithProgress<IEnumerable<IDXLayer>, DXProgress> IDXMovieScene.GetVideoLayersAsync(DXResourceTransit transit, Size renderSize)
        {
            return AsyncInfo.Run<IEnumerable<IDXLayer>, DXProgress>(async (ct, pr) =>
            {
                var factories = await this._card.GetVideoLayerFactoriesAsync(this.CardContainer.ResourceLoader, this.CardContainer.ResourceResolver, this.IsAnnotationSupported && this.IsVisibleAnnotation, ct,
                    new Progress<AmountOfDataTransferred>(entry => pr.Report(new DXProgress { Proceeded = entry.TransferredBytes, Total = entry.TotalBytes })));
                var list = new List<IDXLayer>();
                foreach (var factory in factories)
                {
                    var layer = await factory.CreateLayerAsync(transit, this.ContentSize, renderSize);
                    list.Add(layer);
                }
                return list;
            });
        }

        bool IDXMovieScene.HasSlaveAudioFile => this.HasNarrationFile;

        double IDXMovieSceneWithSlaveAudioFile.SlaveAudioStartSeconds
        {
            get
            {
                // Without a narration file the slave audio starts at 0.
                if (!this.HasNarrationFile)
                {
                    return 0;
                }

                return this.Card.NarrationGadget.StartSeconds;
            }
        }

        IAsyncOperationWithProgress<StorageFile, DXProgress> IDXMovieSceneWithSlaveAudioFile.GetSlaveAudioFileAsync()
        {
            return AsyncInfo.Run<StorageFile, DXProgress>(async (ct, pr) =>
            {
                // ResolveAssetFileAsync throws FileNotFoundException when the narration gadget
                // holds no file.
                return await this.ResolveAssetFileAsync(this.Card.NarrationGadget.NarrationFile, ct, new Progress<AmountOfDataTransferred>(p => pr.Report(new DXProgress { Proceeded = p.TransferredBytes, Total = p.TotalBytes })));
            });
        }

        #endregion

        #region Movie Scene

        public event EventHandler StartFadeOut;
        public event EventHandler StopFadeOut;

        public void OnPreviewHiding()
        {
            // Lets the view begin fading out before the preview is hidden.
            this.StartFadeOut?.Invoke(this, EventArgs.Empty);
        }

        public void OnPreviewShowing()
        {
            // Cancels the fade started by OnPreviewHiding.
            this.StopFadeOut?.Invoke(this, EventArgs.Empty);
        }

        #endregion


        public Windows.Foundation.Point EntrancePoint
        {
            get { return _entrancePoint; }
            set { this.SetProperty(ref _entrancePoint, value); }
        }

        public NodeState State => this.Card.GetNodeState();

        public bool IsFolded
        {
            get { return Card.IsFolded; }
            set
            {
                // An unchanged value causes no dirty mark or notification; a change also notifies
                // State, which depends on folding.
                if (Card.IsFolded == value)
                {
                    return;
                }
                Card.IsFolded = value;
                SetDirty(false);
                OnPropertyChanged();
                OnPropertyChanged(nameof(State));
            }
        }

        public Windows.Foundation.Point Position
        {
            // The card stores its position in its own coordinate space, so the getter converts out
            // of it and the setter converts into it before comparing.
            get { return CompatibleIPadDpiConverter.IPadToWindows(Card.Position); }
            set
            {
                // iPad では 96 DPI 基準なので、区別できるようにしておく。
                Windows.Foundation.Point iPadPosition = CompatibleIPadDpiConverter.WindowsToIPad(value);
                // The comparison is done on the converted value, so only a change that survives
                // conversion marks the container dirty.
                if (Card.Position == iPadPosition)
                {
                    return;
                }

                Card.Position = iPadPosition;
                SetDirty(false);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same conversion and dirty marking as the Position setter, but raises no PropertyChanged.
        /// </summary>
        public void SetPositionWithoutNotification(Windows.Foundation.Point position)
        {
            // iPad では 96 DPI 基準なので、区別できるようにしておく。
            Windows.Foundation.Point iPadPosition = CompatibleIPadDpiConverter.WindowsToIPad(position);
            if (Card.Position == iPadPosition)
            {
                return;
            }

            Card.Position = iPadPosition;
            SetDirty(false);
        }

        ISocket<ICardViewModel> INode<ICardViewModel>.Socket
        {
            get { return this.Socket; }
            set
            {
                // A null socket clears the link; otherwise the interface value is rewrapped as a
                // CardViewModel-typed socket.
                if (value == null)
                {
                    this.Socket = null;
                }
                else {
                    // The cast throws InvalidCastException unless the socket's source is a
                    // CardViewModel.
                    var source = (CardViewModel) value.Source;
                    this.Socket = new Socket<CardViewModel>(source, value.AsDifferentGroup);
                }
            }
        }

        IConnector<ICardViewModel> INode<ICardViewModel>.Connector
        {
            get { return this.Connector; }
            set
            {
                if (value == null)
                {
                    this.Connector = null;
                }
                else
                {
                    // Same cast rule as the socket: the destination must be a CardViewModel.
                    var source = (CardViewModel) value.Destination;
                    this.Connector = new Connector<CardViewModel>(source, value.AsDifferentGroup);
                }
            }
        }

        public void NotifyGroupConnectionChanged()
        {
            // Group links may change State without a change to this card's own socket or
            // connector.
            OnPropertyChanged(nameof(State));
        }

        public ISocket<CardViewModel> Socket
        {
            // The getter reads the plug provider, while the setter writes the card model directly.
            get { return _plugProvider.GetPlug(); }
            set
            {
                if (value == null)
                {
                    // Clearing an already empty socket does nothing: no dirty mark and no
                    // notification.
                    if (Card.Socket == null)
                    {
                        return;
                    }
                    Card.Socket = null;
                }
                else
                {
                    CardViewModel sourceCard = value.Source;
                    // Equality is checked on the underlying cards and the group flag; only a real
                    // change writes a new model-level socket, marks the container dirty and
                    // notifies Socket, State and IsConnected.
                    if (this.Card.Socket != null &&
                        Equals(Card.Socket.Source, sourceCard.Card) &&
                        Card.Socket.AsDifferentGroup == value.AsDifferentGroup)
                    {
                        return;
                    }

                    Card.Socket = new Socket<ICard>(sourceCard.Card, value.AsDifferentGroup);
                }
                SetDirty(false);
                OnPropertyChanged();
                OnPropertyChanged(nameof(State));
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        public IConnector<CardViewModel> Connector
        {
            // The getter reads the socket provider, while the setter writes the card model
            // directly.
            get { return _socketProvider.GetSocket(); }
            set
            {
                if (value == null)
                {
                    // Clearing an already empty connector does nothing.
                    if (Card.Connector == null)
                    {
                        return;
                    }
                    Card.Connector = null;
                }
                else
                {
                    CardViewModel outlet = value.Destination;
                    // Same equality rule as the socket setter, applied to the destination card and
                    // group flag.
                    if (Card.Connector != null &&
                        Equals(Card.Connector.Destination, outlet.Card) &&
                        Card.Connector.AsDifferentGroup == value.AsDifferentGroup)
                    {
                        return;
                    }

                    Card.Connector = new Connector<ICard>(outlet.Card, value.AsDifferentGroup);
                }
                SetDirty(false);
                OnPropertyChanged();
                OnPropertyChanged(nameof(State));
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        public bool IsConnected
        {
            // True when the card is linked in either direction.
            get { return Card.Connector != null || Card.Socket != null; }
        }

        public TitleGadgetViewModel TitleGadget
        {
            get
            {
                return _titleGadget;
            }
        }

        /// <summary>
        /// Derived from the content size on every read.
        /// </summary>
        public Size TitleCanvasSize => QuataTix.Models.Cards.Gadgets.TitleGadget.CanvasSizeFromWindowSize(this.ContentSize);

        public IDXTextSource TextSource => this._titleGadget;

        public void AttachTemporaryDocument(DocumentPageTag documentPageTag)
        {
            // The current content and annotation gadgets are captured now; the drawn-data methods
            // use them only while the card has no page tag of its own.
            _temporaryDocumentPageTag.Value = documentPageTag;
            _temporaryDrawnGadget = this.ContentDrawnGadget;
            _temporaryAnnotationGadget = this.AnnotationDrawnGadget;
        }

        public void DetachTemporaryDocument()
        {
            // Clears the tag and both captured gadgets, so later reads fall back to the card's own
            // gadgets.
            _temporaryDocumentPageTag.Value = null;
            _temporaryDrawnGadget = null;
            _temporaryAnnotationGadget = null;
        }

        public bool HasContentDrawnGadget
        {
            get
            {
                // Null when there is no drawn gadget or it has no drawn file.
                return this._card.DrawnGadget?.DrawnFile != null;
            }
        }

        public DrawnGadget ContentDrawnGadget
        {
            get
            {
                return Card.DrawnGadget;
            }

            set
            {
                // An equal gadget is ignored; a change marks both the container and the thumbnail
                // dirty.
                if (Equals(Card.DrawnGadget, value))
                {
                    return;
                }
                Card.DrawnGadget = value;
                this.SetDirty(true);
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(HasContentDrawnGadget));
                // The drawn tool guide may depend on whether drawing exists, so it is announced
                // again.
                this.OnPropertyChanged(nameof(ShowDrawnToolGuide));
            }
        }

        public async Task<IScopedInkObjectDataProvider> GetContentDrawnDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // A card with its own page tag gets a fresh wrapper around that tag and its current
            // gadget; a card without one uses the shared temporary wrapper and, if one was
            // attached, the captured gadget.
            var temporaryDocumentPageTag = this.Card.DocumentPageTag == null ? this._temporaryDocumentPageTag : new Mutable<DocumentPageTag>(this.Card.DocumentPageTag);
            var contentDrawnGadget = (this.Card.DocumentPageTag == null) && this._temporaryDrawnGadget != null ?
                this._temporaryDrawnGadget : this.ContentDrawnGadget;
            // The provider is opened inside a using scope and handed back through Detach, so the
            // caller receives it only after OpenAsync completes.
            using (var provider = Detachable.Attach(new DrawnLayerDataProvider(this._cardContainer.EventAggregator,
                                                                               this._cardContainer.ResourceResolver,
                                                                               this.ContentSize, contentDrawnGadget,
                                                                               temporaryDocumentPageTag,
                                                                               DocumentAttachmentLayerType.ExtensionLayer)))
            {
                await provider.Ref.OpenAsync(cancellationToken, downloadProgress);
                return provider.Detach();
            }
        }

        public DateTime LastContentDrawnModifiedAt
        {
            get { return _lastContentDrawnModifiedAt; }
        }

        public bool IsAnnotationSupported
        {
            get
            {
                if (this._cardContainer == null)
                {
                    return false;
                }
                // Decided by the signed-in user's capabilities; without a container annotation is
                // off.
                return this._cardContainer.ResourceResolver.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported;
            }
        }

        public bool HasAnnotationDrawnGadget
        {
            get
            {
                // Reports no annotation drawing at all when annotation is not supported, even if
                // the card holds one.
                if (this.IsAnnotationSupported)
                {
                    return this._card.AnnotationGadget?.DrawnFile != null;
                }

                return false;
            }
        }

        public DrawnGadget AnnotationDrawnGadget
        {
            get { return this.Card.AnnotationGadget; }
            set
            {
                // An equal gadget is ignored; a change marks both the container and the thumbnail
                // dirty.
                if (Equals(this.Card.AnnotationGadget, value))
                {
                    return;
                }
                this.Card.AnnotationGadget = value;
                SetDirty(true);
                OnPropertyChanged();
                OnPropertyChanged(nameof(this.HasAnnotationDrawnGadget));
            }
        }

        public DateTime LastAnnotationDrawnModifiedAt
        {
            get { return _lastAnnotationDrawnModifiedAt; }
        }

        public bool IsVisibleAnnotation
        {
            get { return this._isVisibleAnnotation; }
            set
            {
                // The thumbnail is invalidated at once, because rendered images include annotation
                // only when it is visible.
                if (this.SetProperty(ref _isVisibleAnnotation, value))
                {
                    InvalidateThumbnail();
                }
            }
        }

        public ICommand ToggleVisibleAnnotationCommand { get; private set; }

        public async Task<IScopedInkObjectDataProvider> GetAnnotationDrawnDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Same tag and gadget selection as GetContentDrawnDataAsync, applied to the annotation
            // layer.
            var temporaryDocumentPageTag = this.Card.DocumentPageTag == null ? this._temporaryDocumentPageTag : new Mutable<DocumentPageTag>(this.Card.DocumentPageTag);
            var annotationDrawnGadget = (this.Card.DocumentPageTag == null) && this._temporaryAnnotationGadget != null ?
                this._temporaryAnnotationGadget : this.AnnotationDrawnGadget;
            using (var provider = Detachable.Attach(new DrawnLayerDataProvider(this._cardContainer.EventAggregator,
                                                                               this._cardContainer.ResourceResolver,
                                                                               this.ContentSize, annotationDrawnGadget,
                                                                               temporaryDocumentPageTag,
                                                                               DocumentAttachmentLayerType.AnnotationLayer)))
            {
                await provider.Ref.OpenAsync(cancellationToken, downloadProgress);
                return provider.Detach();
            }
        }

        public bool HasNarrationFile
        {
            get
            {
                // While recording, only the preview file counts, even if the card already holds a
                // narration file.
                if (this.IsNarrationRecording)
                {
                    return this._narrationPreviewFile != null;
                }
                return this.Card.NarrationGadget?.NarrationFile != null;
            }
        }

        public float NarrationVolume
        {
            get { return this._narrationVolume; }
            set
            {
                // Writes through to the narration gadget when one exists; with no gadget the value
                // is kept only in this view model.
                if (SetProperty(ref _narrationVolume, value))
                {
                    this._narrationVolume = value;
                    this.OnPropertyChanged(nameof(this.NarrationVolume));
                    if (this.Card.NarrationGadget?.SourceVolume != null)
                    {
                        this.Card.NarrationGadget.SourceVolume = this._narrationVolume;
                    }
                }
            }
        }

        public bool IsNarrationMuted
        {
            get { return this._isNarrationMuted; }
            set
            {
                // Writes through to the narration gadget when one exists; with no gadget the flag
                // is kept only here.
                if (SetProperty(ref _isNarrationMuted, value))
                {
                    this._isNarrationMuted = value;
                    this.OnPropertyChanged(nameof(this.IsNarrationMuted));
                    if (this.Card?.NarrationGadget?.IsMuted != null)
                    {
                        this.Card.NarrationGadget.IsMuted = this._isNarrationMuted;
                    }
                }
            }
        }

        public async Task<NarrationFile> GetNarrationFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // While recording, the preview file is returned with InSeconds as its start; otherwise
            // the card's narration asset is resolved with the gadget's start seconds.
            if (this.IsNarrationRecording)
            {
                if (this._narrationPreviewFile == null)
                {
                    return null;
                }
                return new NarrationFile(this._narrationPreviewFile, this.InSeconds);
            }

            if (!this.HasNarrationFile)
            {
                return null;
            }
            var startSeconds = this.Card.NarrationGadget.StartSeconds;
            var inter = await this.ResolveAssetFileAsync(this.Card.NarrationGadget.NarrationFile, cancellationToken, downloadProgress);

            // A resolver result of null is passed on as no narration rather than as an error.
            if (inter == null)
            {
                return null;
            }
            return new NarrationFile(inter, startSeconds);
        }

        public event EventHandler NarrationFileChanged;

        public async Task<bool> ConfirmEraseAllStrokesAsync()
        {
            var closeCommands = new List<ResourceDialogCommand>();
            // The cancel command carries Id false and the OK command Id true, which is the value
            // returned.
            closeCommands.Add(new ResourceDialogCommand
            {
                Id = false,
                Label = new ResourceStringResolver("Code_Cancel"),
                CommandType = DialogCommandType.Cancel
            });
            closeCommands.Add(new ResourceDialogCommand
            {
                Id = true,
                Label = new ResourceStringResolver("Code_Ok"),
            });
            var result = await this._cardContainer.MessageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmEraseAllDrawn"), closeCommands);
            // A null dialog result counts as cancel, so only the OK command yields true.
            return (bool)(result ?? false);
        }

        public void BeginNarrationRecording()
        {
            // Calling this again while recording has no effect.
            if (this.IsNarrationRecording)
            {
                return;
            }

            this.IsNarrationRecording = true;
            // HasNarrationFile now reads the preview file, which is null at the start, so both
            // flags and listeners are refreshed.
            this.OnPropertyChanged(nameof(HasNarrationFile));
            this.OnPropertyChanged(nameof(HasDurationContents));
            NarrationFileChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetNarrationPreviewFile(IStorageFile storageFile)
        {
            // Ignored unless recording has begun.
            if (!this.IsNarrationRecording)
            {
                return;
            }

            this._narrationPreviewFile = storageFile;
            this.OnPropertyChanged(nameof(HasNarrationFile));
            this.OnPropertyChanged(nameof(HasDurationContents));
            NarrationFileChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SubmitNarrationRecording(NarrationGadget narrationGadget)
        {
            // Ignored unless recording; otherwise the preview is dropped before recording ends, so
            // HasNarrationFile then reads the card's gadget.
            if (!this.IsNarrationRecording)
            {
                return;
            }
            this._narrationPreviewFile = null;

            // The card is written and the container marked dirty only when the submitted gadget
            // differs from the current one.
            if (!Equals(this.Card.NarrationGadget, narrationGadget))
            {
                this.Card.NarrationGadget = narrationGadget;
                this.SetDirty(false);
            }

            this.IsNarrationRecording = false;
            this.OnPropertyChanged(nameof(HasNarrationFile));
            this.OnPropertyChanged(nameof(HasDurationContents));
            NarrationFileChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveNarrationGadget()
        {
            // Notifications below are raised even when there was no gadget to remove.
            if (!Equals(this.Card.NarrationGadget, null))
            {
                this.Card.NarrationGadget = null;
                this.SetDirty(false);
            }

            this.OnPropertyChanged(nameof(HasNarrationFile));
            this.OnPropertyChanged(nameof(HasDurationContents));
            NarrationFileChanged?.Invoke(this, EventArgs.Empty);
        }

        public void EndNarrationRecording()
        {
            // Discards the preview and ends recording without touching the card's narration
            // gadget.
            if (!this.IsNarrationRecording)
            {
                return;
            }
            this._narrationPreviewFile = null;
            this.IsNarrationRecording = false;
            this.OnPropertyChanged(nameof(HasNarrationFile));
            this.OnPropertyChanged(nameof(HasDurationContents));
            NarrationFileChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Activate()
        {
            this.IsActive = true;
        }

        public void Deactivate()
        {
            this.IsActive = false;
            // The preview must load again after reactivation before CanPlaying turns true.
            this._isPreviewLoaded = false;
        }

        public void Refresh()
        {
            // An idle card has no view to reload.
            if (this.ViewSourceState == DXViewSourceState.Idle)
            {
                return;
            }

            var standby = IsStandby;
            var active = IsActive;

            // Fields are written directly to bypass the setters, so listeners see Idle and then
            // the previous state without PropertyChanged and without the edit-mode reset done by
            // the IsActive setter.
            _isStandby = false;
            _isActive = false;
            this.ViewSourceStateChanged?.Invoke(this, EventArgs.Empty);
            _isStandby = standby;
            _isActive = active;
            this.ViewSourceStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Seeked;
        public event EventHandler IsSeekingChanged;

        public void SetDirty(bool isImageChanged)
        {
            // The container is marked dirty on every call; the thumbnail only when the image
            // changed.
            this._cardContainer?.DirtyState.SetDirty();
            if (isImageChanged)
            {
                this._thumbnailDirtyState.SetDirty();
            }
        }

        protected async Task<StorageFile> ResolveAssetFileAsync(AssetFile assetFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // A missing asset file is reported as FileNotFoundException before the resolver is
            // called.
            if (assetFile == null)
            {
                throw new FileNotFoundException();
            }
            return await this._cardContainer.ResourceResolver.GetAssetFileAsync(assetFile.Asset, cancellationToken, downloadProgress);
        }

        protected string GetCardNameFromTitle(string defaultName)
        {
            // A missing title falls back to the escaped default name, which is not shortened.
            if (this._card.TitleGadget?.Text == null)
            {
                return RemoteDataHelper.EscapeInvalidFileNameChars(defaultName);
            }

            // The text is trimmed before escaping, and the length limit is applied after escaping.
            // Example: a title of 30 characters such as "Trip to the lake and mountains" is cut to
            // "Trip to the lake and".
            var escapedName = RemoteDataHelper.EscapeInvalidFileNameChars(this._card.TitleGadget.Text.Trim());
            if (string.IsNullOrWhiteSpace(escapedName))
            {
                return RemoteDataHelper.EscapeInvalidFileNameChars(defaultName);
            }
            if (escapedName.Length > OptimizeCardNameMaxLength)
            {
                return escapedName.Substring(0, OptimizeCardNameMaxLength);
            }
            return escapedName;
        }

        public void Pause()
        {
            // Pausing also ends seeking, which leaves _isPlaySuspending unused.
            this.IsSeeking = false;
            this.IsPlaying = false;
        }

        public void Play()
        {
            // Playing is refused while seeking; EndSeeking decides whether playback resumes.
            if (this.IsSeeking)
            {
                return;
            }

            this.InSlideshow = false;
            this.IsPlaying = true;
        }

        public void Slideshow()
        {
            // Unlike Play, this also runs while seeking.
            this.InSlideshow = true;
            this.IsPlaying = true;
        }

        private void TogglePlay()
        {
            if (this.IsSeeking)
            {
                return;
            }

            // Toggling from paused starts a slideshow rather than plain Play.
            if (IsPlaying)
            {
                this.Pause();
            }
            else
            {
                this.Slideshow();
            }
        }

        public void EndSeeking()
        {
            // Playback resumes only if it was running when BeginSeeking was called.
            if (this.IsSeeking)
            {
                this.IsSeeking = false;
                this.IsPlaying = this._isPlaySuspending;
            }
        }

        public void BeginSeeking(double startSeconds)
        {
            // IsPlaying is cleared before the position is set and IsSeeking is set last, so
            // setting the start position raises no Seeked unless seeking was already on;
            // KeepCurrentSeconds can still drop the position.
            this._isPlaySuspending = this.IsPlaying;
            this.IsPlaying = false;
            this.CurrentSeconds = startSeconds;
            this.IsSeeking = true;
        }

        public void ResetAuthor()
        {
            // Without a container the author is cleared; otherwise it becomes the container's
            // author.
            if (this._cardContainer == null)
            {
                this._card.Author = null;
                return;
            }

            this._card.Author = this._cardContainer.Author.ToTag();
        }

        public override string ToString()
        {
            return this.Id.ToString();
        }

        public void ApplyChanged()
        {
            // Nothing happens unless something marked the thumbnail dirty since the last
            // invalidation.
            if (!_thumbnailDirtyState.IsDirty)
                return;
            this.OnPropertyChanged(nameof(ShowTitleToolGuide));
            InvalidateThumbnail();
        }

        public void InvalidateThumbnail()
        {
            // One timestamp is used both to clear the mipmap cache and as the new
            // ContentTimestamp, so they stay in step.
            var update = DateTime.UtcNow;
            this._cardMipmap.Clear(update);
            ContentTimestamp = update;
            _thumbnailDirtyState.ClearDirty();
        }

        public void RequestZoom(DXZoom zoom)
        {
            // Stores the zoom for the view to read through RequestedZoom; CurrentZoom changes only
            // when the view calls NotifyZoom.
            this._requestedZoom = zoom;
            this.ZoomRequested?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ZoomChanged;
        public event EventHandler ScreenSizeChanged;
        public event EventHandler PreviewSourceLoadingStarted;
        public event EventHandler PreviewSourceLoadingCompleted;
    }

}
