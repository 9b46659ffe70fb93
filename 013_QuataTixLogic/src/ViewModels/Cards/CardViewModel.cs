/*
 * Abstract view model that wraps one ICard for preview, playback, drawing and thumbnail rendering;
 * subclasses supply background, name, validity, ReId and PrepareAsync. Most setters write straight
 * through to the card model and then call SetDirty. SetDirty marks the container's shared dirty
 * state and, for image changes, a private thumbnail dirty state, which ApplyChanged later turns
 * into a mipmap cache clear and a new ContentTimestamp. Edit mode, play and seek flags, and the
 * active/standby state live here and reach the view through property-change notifications and
 * plain events. Prev/Next links resolve neighbours by id through the container, and ink layers are
 * served through DrawnLayerDataProvider instances handed to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Desktop;
using DravoNia.UI.Lite;
using DravoNia.Logging;
using DravoNiaDX;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.ViewModels.Cards.Gadgets;
using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.ViewModels.Cards
{
	/// <summary>
	/// CardViewModel
	/// </summary>
	public abstract class CardViewModel : BindableBase, ICardViewModel, INode<ICardViewModel>, INode<CardViewModel>, IDXViewSource, IDXViewLayerSource, IDXThumbnailSource2, IDXThumbnailSource, IUpdateTrackable, ISupportPreloading, IDXMovieSceneWithSlaveAudioFile, IDXMovieScene
	{
		/// <summary>
		/// Upper bound used by GetCardNameFromTitle; a longer escaped title is cut to its first 20
		/// characters.
		/// </summary>
		protected const int OptimizeCardNameMaxLength = 20;

		#region private references
		private readonly ICard _card;
		private readonly ICardContainer _cardContainer;
		private readonly BooleanViewModel _isVisibleControl;
		private readonly CardViewModelSocketProvider _socketProvider;
		private readonly CardViewModelPlugProvider _plugProvider;
		private readonly TitleGadgetViewModel _titleGadget;
		#endregion

		#region private fields
		/// <summary>
		/// Set by SetDirty(true) and shared with the title gadget; ApplyChanged checks it to decide
		/// whether cached thumbnails must be dropped.
		/// </summary>
		private readonly IDirtyState _thumbnailDirtyState;
		private double _currentSeconds;
		private CardEditMode _editMode;
		private Point _entrancePoint;
		private string _entranceSpot;
		private CardEntranceTransition _entranceTransition;
		private bool _hasTitleInputBoxFocus;
		private bool _isActive;
		/// <summary>
		/// Set by NotifyViewSourceLoadingCompleted and cleared by Deactivate; together with
		/// IsActive it decides CanPlaying.
		/// </summary>
		private bool _isPreviewLoaded;
		private bool _isFocusRequested;
		private bool _isNarrationRecording;
		/// <summary>
		/// Remembers whether playback was running when BeginSeeking started, so EndSeeking can
		/// restore that state.
		/// </summary>
		private bool _isPlaySuspending;
		private bool _isSeeking;
		private ICommand _playEndedCommand;
		private IDXPresenter _presenter;
		private DateTime _contentTimestamp;
		private DXZoom _currentZoom;
		private bool _isPlayEnded;
		private bool _isStandby;
		private IStorageFile _narrationPreviewFile;
		private DXZoom _requestedZoom;
		private Size _screenSize;
		private DateTime _validationTimestamp;

		private bool _inSlideshow;
		private bool _isPlaying;
		private bool _isVisibleAnnotation = true;
		/// <summary>
		/// Replaced with a new Guid each time IsPlaying turns true; stopping keeps the last value,
		/// so listeners can tell one playback run from the next.
		/// </summary>
		private Guid _playSession;
		#endregion

		#region thumbnail image cache
		/// <summary>
		/// Holds thumbnail images at several mipmap levels; InvalidateThumbnail clears it with a
		/// fresh timestamp.
		/// </summary>
		private readonly CardMipmap _cardMipmap;
		#endregion

		#region periodic drawn update event

		/// <summary>
		/// Stamped by NotifyDrawnChanged for the matching draw target; both stamps start at
		/// construction time.
		/// </summary>
		private DateTime _lastContentDrawnModifiedAt = DateTime.UtcNow;
		private DateTime _lastAnnotationDrawnModifiedAt = DateTime.UtcNow;

		#endregion

		/// <summary>
		/// Set by AttachTemporaryDocument and used by drawn-layer providers while the card has no
		/// DocumentPageTag of its own. Because the same Mutable instance is passed to those
		/// providers, an open provider sees later attach and detach changes.
		/// </summary>
		private readonly Mutable<DocumentPageTag> _temporaryDocumentPageTag;
		/// <summary>
		/// Snapshots taken at attach time; they replace the card's own gadgets in
		/// GetContent/AnnotationDrawnDataAsync only while the card has no DocumentPageTag.
		/// </summary>
		private DrawnGadget _temporaryDrawnGadget = null;
		private DrawnGadget _temporaryAnnotationGadget = null;

		#region constructor
		protected CardViewModel(ICard card, ICardContainer cardContainer)
		{
			// ContentTimestamp must be set before _cardMipmap is created, because the mipmap
			// receives it as its initial stamp.
			ContentTimestamp = DateTime.UtcNow;
			ValidationTimestamp = DateTime.UtcNow;

			_card = card;
			_cardContainer = cardContainer;
			_isVisibleControl = cardContainer.IsVisibleControl;
			_plugProvider = new CardViewModelPlugProvider(card, cardContainer);
			_socketProvider = new CardViewModelSocketProvider(card, cardContainer);

			_thumbnailDirtyState = new DirtyState();

			_cardMipmap = new CardMipmap(card, cardContainer.ResourceLoader, cardContainer.ResourceResolver, ContentTimestamp);

			_screenSize = Size.Empty;
			_requestedZoom = new DXZoom { Scale = 1.0, Center = new Point(0.5, 0.5) };
			_currentZoom = new DXZoom { Scale = 1.0, Center = new Point(0.5, 0.5) };

			// The title gadget receives the thumbnail dirty state as well as the container's, so
			// changes it records there are picked up by ApplyChanged.
			_titleGadget = new TitleGadgetViewModel(card.TitleGadget, _thumbnailDirtyState, cardContainer.DirtyState);

			var processState = new ProcessState();

			TogglePlayCommand = UnsafeCommandFactory.FromSyncHandler(processState, TogglePlay);
			BeginSeekingCommand = UnsafeCommandFactory.FromSyncHandler<double>(processState, BeginSeeking);
			EndSeekingCommand = UnsafeCommandFactory.FromSyncHandler(processState, EndSeeking);
			_temporaryDocumentPageTag = new Mutable<DocumentPageTag>(null);
			ToggleVisibleAnnotationCommand = UnsafeCommandFactory.FromSyncHandler(processState, ToggleVisibleAnnotation);
		}

		void ToggleVisibleAnnotation()
		{
			IsVisibleAnnotation = !IsVisibleAnnotation;
		}
		#endregion

		#region public properties
		protected ICardContainer CardContainer { get { return _cardContainer; } }
		public Guid Id { get { return Card.Id; } }

		public DocumentPageTag DocumentPageTag { get { return Card.DocumentPageTag; } }

		public ICard Card { get { return _card; } }

		#region editmode
		/// <summary>
		/// 表示しているPreviewでUndoコマンドを必要とするか
		/// </summary>
		public ICommand DrawnUndoCommand { get { return _presenter != null ? _presenter.UndoStrokesCommand : null; } }
		/// <summary>
		/// 表示しているPreviewでRedoコマンドを必要とするか
		/// </summary>
		public ICommand DrawnRedoCommand { get { return _presenter != null ? _presenter.RedoStrokesCommand : null; } }
		/// <summary>
		/// 表示しているPreviewでEraseStrokesコマンドを必要とするか
		/// </summary>
		public ICommand DrawnEraseAllCommand { get { return _presenter != null ? _presenter.EraseStrokesCommand : null; } }
		/// <summary>
		/// 表示しているPresenterを参照できます
		/// </summary>
		public IDXPresenter Presenter
		{
			get
			{
				return _presenter;
			}
		}

		public bool HasTitleInputBoxFocus
		{
			get { return _hasTitleInputBoxFocus; }
			set { SetProperty(ref _hasTitleInputBoxFocus, value); }
		}
		/// <summary>
		/// The card has focus which is sended.
		/// </summary>
		public bool IsFocusRequested
		{
			get { return _isFocusRequested; }
			set { SetProperty(ref _isFocusRequested, value); }
		}
		public event EventHandler EditModeChanged;
		public CardEditMode EditMode
		{
			get { return _editMode; }
			set
			{
				// The dependent flags and EditModeChanged are raised only on a real change, since
				// SetProperty returns false when the value is equal.
				if (SetProperty(ref _editMode, value))
				{
					this.OnPropertyChanged("IsTitleEditing");
					this.OnPropertyChanged("IsContentDrawing");
					this.OnPropertyChanged("IsContentEditing");
					this.OnPropertyChanged("IsAnnotationEditing");
					this.OnPropertyChanged("IsAudioCapturing");
					this.OnPropertyChanged("IsDrawing");
					this.OnPropertyChanged("IsEditing");
					this.OnPropertyChanged(nameof(DrawTarget));

					if (EditModeChanged != null)
						EditModeChanged(this, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// On editing
		/// </summary>
		public bool IsEditing { get { return _editMode != CardEditMode.Nothing; } }

		/// <summary>
		/// On editing
		/// </summary>
		public bool IsContentEditing
		{
			// Content editing covers drawing and title editing; annotation editing and audio
			// capture are excluded.
			get { return _editMode == CardEditMode.Drawing || _editMode == CardEditMode.TitleEditing; }
		}

		public bool IsTitleEditing
		{
			get { return EditMode == CardEditMode.TitleEditing; }
			set
			{
				if (value)
				{
					EditMode = CardEditMode.TitleEditing;
				}
				else
				{
					// Setting the flag to false clears the mode only if title editing is current,
					// so turning one flag off never cancels another mode. For example,
					// IsTitleEditing = false while Drawing leaves Drawing in place.
					if (EditMode != CardEditMode.TitleEditing)
						return;

					EditMode = CardEditMode.Nothing;
				}
			}
		}

		/// <summary>
		/// On drawing
		/// </summary>
		public bool IsDrawing { get { return _editMode == CardEditMode.Drawing || _editMode == CardEditMode.AnnotationEditing; } }

		/// <summary>
		/// On drawing
		/// </summary>
		public DXDrawTarget DrawTarget
		{
			// Every mode other than annotation editing, including Nothing, reports Content.
			get { return IsAnnotationEditing ? DXDrawTarget.Annotation : DXDrawTarget.Content; }
		}

		/// <summary>
		/// On drawing
		/// </summary>
		public bool IsContentDrawing
		{
			get { return _editMode == CardEditMode.Drawing; }
			set
			{
				if (value)
				{
					EditMode = CardEditMode.Drawing;
				}
				else
				{
					if (EditMode != CardEditMode.Drawing)
						return;

					EditMode = CardEditMode.Nothing;
				}
			}
		}
		/// <summary>
		/// On audio capturing
		/// </summary>
		public bool IsAudioCapturing
		{
			get { return _editMode == CardEditMode.AudioCapturing; }
			set
			{
				if (value)
				{
					EditMode = CardEditMode.AudioCapturing;
				}
				else
				{
					if (EditMode != CardEditMode.AudioCapturing)
						return;
					EditMode = CardEditMode.Nothing;
				}
			}
		}

		/// <summary>
		/// On editing annotation
		/// </summary>
		public bool IsAnnotationEditing
		{
			get { return _editMode == CardEditMode.AnnotationEditing; }
			set
			{
				if (value)
				{
					EditMode = CardEditMode.AnnotationEditing;
				}
				else
				{
					if (EditMode != CardEditMode.AnnotationEditing)
						return;
					EditMode = CardEditMode.Nothing;
				}
			}
		}

		#endregion
		#endregion

		#region Show ToolGuide

		public virtual bool ShowDrawnToolGuide { get { return false; } }
		public virtual bool ShowTitleToolGuide { get { return false; } }
		public virtual bool ShowWebToolGuide { get { return false; } }
		public virtual bool ShowMapToolGuide { get { return false; } }
		public virtual bool HasWebContent { get { return false; } }
		public virtual bool HasMapContent { get { return false; } }

		#endregion

		#region IsVisibleControl
		/// <summary>
		/// The card has remote control.
		/// </summary>
		public BooleanViewModel IsVisibleControl
		{
			get { return _isVisibleControl; }
		}

		#endregion

		#region Duration time.

		/// <summary>
		/// セリフの時間を固定にする
		/// </summary>
		public bool IsDurationFixed { get { return Card.IsDurationFixed; } }

		/// <summary>
		/// 開始から全ての再生が終了する時間を秒で。
		/// </summary>
		public virtual double DurationSeconds
		{
			get { return Card.DurationSeconds; }
			set
			{
				// A fixed duration ignores writes, and an unchanged value is ignored too, so
				// SetDirty and the notifications follow only real changes.
				if (IsDurationFixed)
					return;
				if (Math.Abs(Card.DurationSeconds - value) < double.Epsilon)
					return;

				Card.DurationSeconds = value;
				SetDirty(false);
				OnPropertyChanged("DurationSeconds");
				// OutSeconds defaults to DurationSeconds, so it is raised as well.
				OnPropertyChanged("OutSeconds");
			}
		}

		public virtual bool CanEditInOutSeconds { get { return false; } }

		/// <summary>
		/// 任意の開始時間
		/// </summary>
		public virtual double InSeconds { get { return 0.0; } }
		/// <summary>
		/// 任意の終了時間
		/// </summary>
		public virtual double OutSeconds { get { return DurationSeconds; } }

		public ICommand SetCurrentToInSecondsCommand { get; protected set; }
		public ICommand SetCurrentToOutSecondsCommand { get; protected set; }

		public bool KeepCurrentSeconds { get; set; }

		/// <summary>
		/// 現在の秒数。
		/// </summary>
		public double CurrentSeconds
		{
			get { return _currentSeconds; }
			set
			{
				// While KeepCurrentSeconds is true, incoming positions are dropped entirely and no
				// notification is raised.
				if (KeepCurrentSeconds)
					return;

				var oldSeconds = _currentSeconds;

				if (SetProperty(ref _currentSeconds, value))
				{
					// Seeked fires for every change while seeking, but during playback only when
					// time moves backwards. For example, 12.0 to 3.0 while playing raises it,
					// while 3.0 to 3.1 does not.
					if (IsSeeking || (IsPlaying && oldSeconds > _currentSeconds))
					{
						if (Seeked != null)
							Seeked(this, EventArgs.Empty);
					}
				}
			}
		}

		public Guid PlaySession { get { return _playSession; } }

		/// <summary>
		/// 再生中か。
		/// </summary>
		public bool IsPlaying
		{
			get { return _isPlaying; }
			set
			{
				if (SetProperty(ref _isPlaying, value))
				{
					if (_isPlaying)
					{
						_playSession = Guid.NewGuid();
					}
					if (IsPlayingChanged != null)
						IsPlayingChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Playback is allowed only after the card is active and its preview has finished loading.
		/// </summary>
		public bool CanPlaying { get { return (IsActive && _isPreviewLoaded); } }

		public event EventHandler IsPlayingChanged;

		public ICommand PlayEndedCommand { get { return _playEndedCommand; } set { SetProperty(ref _playEndedCommand, value); } }

		public bool IsPlayEnded
		{
			get { return _isPlayEnded; }
			set { SetProperty(ref _isPlayEnded, value); }
		}

		public virtual bool HasDurationContents
		{
			get
			{
				// In this base class only narration gives a card timed content; subclasses may
				// widen this by overriding.
				if (HasNarrationFile)
				{
					return true;
				}
				return false;
			}
		}

		public virtual bool CanControlVolume { get { return false; } }
		public virtual double Volume { get; set; }
		public virtual bool IsMuted { get; set; }
		public bool IsSeeking
		{
			get { return _isSeeking; }
			private set
			{
				if (SetProperty(ref _isSeeking, value))
				{
					if (IsSeekingChanged != null)
						IsSeekingChanged(this, EventArgs.Empty);
				}
			}
		}
		public bool InSlideshow { get { return _inSlideshow; } private set { SetProperty(ref _inSlideshow, value); } }

		public ICommand TogglePlayCommand { get; private set; }
		public ICommand BeginSeekingCommand { get; private set; }
		public ICommand EndSeekingCommand { get; private set; }

		#endregion

		#region Zoom property.

		public DXZoom CurrentZoom { get { return _currentZoom; } }
		public Size ScreenSize { get { return _screenSize; } }

		#endregion

		#region EntranceTransion
		public CardEntranceTransition EntranceTransition
		{
			get { return _entranceTransition; }
			set { SetProperty(ref _entranceTransition, value); }
		}

		public string EntranceSpot
		{
			get { return _entranceSpot; }
			set { SetProperty(ref _entranceSpot, value); }
		}
		#endregion

		#region Author
		public bool DisplayLabel
		{
			get
			{
				if (_cardContainer == null) return false;
				if (_card.Author == null) return false;
				// A label is shown only when the card's author differs from the container's
				// author; a card with no author never shows one.
				return (_cardContainer.Author.Id != _card.Author.Id);
			}
		}
		public string Label
		{
			get { return _card.Author == null ? string.Empty : _card.Author.Name; }
		}
		#endregion

		#region viewport

		public bool SuspendViewportAdjusting { get; set; }

		public Size ViewSize
		{
			get { return _viewSize; }
			set { SetProperty(ref _viewSize, value); }
		}
		Size _viewSize;

		public Size ContentSize		//100%表示時の物理ピクセルのサイズ
		{
			// A card without content reports 0x0.
			get { return _card.Content != null ? _card.Content.Size : new Size(0.0, 0.0); }
		}
		public double DesktopArea { get { return 7500.0; } }

		#endregion

		#region timestamps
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
		#endregion

		#region public methods
		public async Task<PixelSize> RenderToStreamAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool rotatable, Guid containerFormat, IRandomAccessStream stream, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			try
			{
				var contentSize = _card.Content.Size;
				var hintedRenderSize = renderSize;
				// When rotation is allowed and the orientations of content and target differ,
				// width and height are swapped. For example, 1920x1080 content rendered into
				// 600x800 is rendered at 800x600. A square size on either side never triggers a
				// swap.
				if (rotatable)
				{
					//90°の倍数角度回転であれば、回転させてOK.
					if (((contentSize.Width > contentSize.Height && renderSize.Width < renderSize.Height) ||
						 (contentSize.Width < contentSize.Height && renderSize.Width > renderSize.Height)))
					{
						hintedRenderSize = new Size(renderSize.Height, renderSize.Width);
					}
				}

				// Annotation layers are included only when the signed-in user supports them and
				// they are currently visible.
				var map = await _card.GetImageLayerFactoriesAsync(_cardContainer.ResourceLoader, _cardContainer.ResourceResolver, IsAnnotationSupported && IsVisibleAnnotation, true, cancellationToken, downloadProgress);

				return await DXCardRenderer.RenderToStreamAsync(imageRendererHost, map, contentSize, hintedRenderSize, containerFormat, stream, cancellationToken);
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception exception)
			{
				// Cancellation passes through unchanged. Any other failure is rethrown as an
				// exception with the localized thumbnail-failure message, and the original becomes
				// the inner exception.
				throw new Exception(_cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), exception);
			}
		}
		public async Task<BitmapImage> CreateImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool rotatable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			try
			{
				// Applies the same orientation swap and layer selection as RenderToStreamAsync,
				// but returns a BitmapImage instead of writing encoded bytes to a stream.
				var contentSize = _card.Content.Size;
				var hintedRenderSize = renderSize;
				if (rotatable)
				{
					//90°の倍数角度回転であれば、回転させてOK.
					if (((contentSize.Width > contentSize.Height && renderSize.Width < renderSize.Height) ||
						 (contentSize.Width < contentSize.Height && renderSize.Width > renderSize.Height)))
					{
						hintedRenderSize = new Size(renderSize.Height, renderSize.Width);
					}
				}

				var map = await _card.GetImageLayerFactoriesAsync(_cardContainer.ResourceLoader, _cardContainer.ResourceResolver, IsAnnotationSupported && IsVisibleAnnotation, true, cancellationToken, downloadProgress);

				return await DXCardRenderer.CreateImageAsync(imageRendererHost, map, contentSize, hintedRenderSize, cancellationToken);
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception exception)
			{
				throw new Exception(_cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), exception);
			}
		}

		public async Task<BitmapImage> CreateThumbnailImageForPrintingAsync(
			DXImageRendererHost imageRendererHost,
			Size renderSize,
			CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			try
			{
				// No rotation is applied here; the size chosen from content and requested sizes
				// drives both layer loading and rendering.
				ThumbnailSize sz = ThumbnailSpecifications.GetOptimumThumbnailSize(ContentSize, renderSize, false);

				var map = await _card.GetThumbnailLayerFactoriesAsync(
					_cardContainer.ResourceLoader, _cardContainer.ResourceResolver, sz,
					IsAnnotationSupported && IsVisibleAnnotation, true,
					cancellationToken, downloadProgress
				);

				return await DXCardRenderer.CreateThumbnailImageAsync(imageRendererHost, map, _card.Content.Size, sz, cancellationToken);
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception exception)
			{
				throw new Exception(_cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), exception);
			}
		}

		/// <summary>
		/// キャッシュしている画像を返す
		/// </summary>
		/// <param name="renderSize">リクエストしているサイズ</param>
		/// <param name="isFilling">リクエストしているサイズがFill描画か</param>
		/// <param name="requiredLevel">リクエストしているサイズに対応しているレベル</param>
		/// <param name="dstLevel">キャッシュしているサイズ</param>
		/// <param name="dstImage">キャッシュしている画像</param>
		/// <returns>リクエストに応じて、キャッシュしている画像を返します</returns>
		public bool TryGetThumbnailCacheImage(Size renderSize, bool isFilling, out MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			// Only consults the mipmap cache without rendering anything; GetThumbnailImageAsync is
			// the path that fills it.
			return _cardMipmap.TryGetCacheImage(renderSize, isFilling, out requiredLevel, out dstLevel, out dstImage);
		}

		/// <summary>
		/// キャッシュしている画像を返す
		/// </summary>
		/// <param name="requiredLevel">リクエストしているレベル</param>
		/// <param name="dstLevel">キャッシュしているサイズ</param>
		/// <param name="dstImage">キャッシュしている画像</param>
		/// <returns>リクエストに応じて、キャッシュしている画像を返します</returns>
		public bool TryGetThumbnailCacheImage(MipmapLevel requiredLevel, out MipmapLevel dstLevel, out BitmapImage dstImage)
		{
			return _cardMipmap.TryGetCacheImage(requiredLevel, out dstLevel, out dstImage);
		}

		/// <summary>
		/// レンダリングするサイズに必要な詳細度で画像を取得する。キャッシュが無効の場合は、計算して取得する
		/// </summary>
		/// <param name="isFilling">True=Fillで表示する</param>
		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, Size renderSize, bool isFilling, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			try
			{
				// The awaited task yields no image. The result lands in the mipmap cache, and
				// callers read it back through TryGetThumbnailCacheImage.
				await _cardMipmap.GetImageAsync(imageRendererHost, renderSize, isFilling, IsAnnotationSupported && IsVisibleAnnotation, cancellationToken, progress);
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception exception)
			{
				throw new Exception(_cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), exception);
			}
		}

		/// <summary>
		/// レベルによって、カードのサムネイルを非同期に取得する。
		/// </summary>
		public async Task GetThumbnailImageAsync(DXImageRendererHost imageRendererHost, MipmapLevel level, CancellationToken cancellationToken, IProgress<MipmapProgress> progress)
		{
			try
			{
				await _cardMipmap.GetImageAsync(imageRendererHost, level, IsAnnotationSupported && IsVisibleAnnotation, cancellationToken, progress);
			}
			catch (OperationCanceledException) { throw; }
			catch (Exception exception)
			{
				throw new Exception(_cardContainer.ResourceLoader.GetString("Code_FailedToGetThumbnail"), exception);
			}
		}

		/// <summary>
		/// サムネイルの表示サイズを指定して、テクスチャを取得するのに最適なミップマップレベルを知ります。
		/// </summary>
		public MipmapLevel EstimateThumbnailMipmapLevel(Size renderSize, bool isFilling)
		{
			return _cardMipmap.GetLevel(renderSize, isFilling);
		}

		/// <summary>
		/// サムネイルキャッシュをミップマップのレベルに合わせて設定する
		/// </summary>
		public void FillThumbnailImageCache(IEnumerable<KeyValuePair<MipmapLevel, BitmapImage>> cache)
		{
			_cardMipmap.Fill(cache);
		}
		public bool HasThumbnailImage { get { return true; } }

		public bool IsActive
		{
			get { return _isActive; }
			private set
			{
				if (SetProperty(ref _isActive, value))
				{
					// Becoming inactive forces edit mode back to Nothing, so no drawing, title or
					// recording mode survives deactivation; both directions raise
					// ViewSourceStateChanged.
					if (!_isActive)
					{
						EditMode = CardEditMode.Nothing;
					}

					if (ViewSourceStateChanged != null)
						ViewSourceStateChanged(this, EventArgs.Empty);
				}
			}
		}
		public bool IsStandby
		{
			get { return _isStandby; }
			private set
			{
				if (SetProperty(ref _isStandby, value))
				{
					if (ViewSourceStateChanged != null)
						ViewSourceStateChanged(this, EventArgs.Empty);
				}
			}
		}
		public DXViewSourceState ViewSourceState
		{
			get
			{
				// Active takes precedence over Standby; a card that is neither reports Loaded.
				return IsActive ? DXViewSourceState.Active : (IsStandby ? DXViewSourceState.Standby : DXViewSourceState.Loaded);
			}
		}
		public event EventHandler ViewSourceStateChanged;
		public void SetPresenter(IDXPresenter presenter)
		{
			// The three drawing commands are read through _presenter, so they are re-announced
			// whenever the presenter instance changes.
			if (SetProperty(ref _presenter, presenter))
			{
				OnPropertyChanged(nameof(this.DrawnUndoCommand));
				OnPropertyChanged(nameof(this.DrawnRedoCommand));
				OnPropertyChanged(nameof(this.DrawnEraseAllCommand));
			}
		}

		public void ResetPresenter()
		{
			if (SetProperty(ref _presenter, null))
			{
				OnPropertyChanged(nameof(this.DrawnUndoCommand));
				OnPropertyChanged(nameof(this.DrawnRedoCommand));
				OnPropertyChanged(nameof(this.DrawnEraseAllCommand));
			}
		}

		public bool IsNarrationRecording
		{
			get { return _isNarrationRecording; }
			private set { SetProperty(ref _isNarrationRecording, value); }
		}

		public ProcessState ShowProgressState { get { return _cardContainer.ShowProgressState; } }

		public DXZoom RequestedZoom { get { return _requestedZoom; } }
		public event EventHandler ZoomRequested;

		public void NotifyZoom(DXZoom zoom)
		{
			// Records the zoom the view actually applied, as opposed to RequestZoom. No property
			// change is raised, only ZoomChanged.
			_currentZoom = zoom;
			if (ZoomChanged != null)
				ZoomChanged(this, EventArgs.Empty);
		}
		public void NotifyScreenSize(Size size)
		{
			_screenSize = size;
			if (ScreenSizeChanged != null)
				ScreenSizeChanged(this, EventArgs.Empty);
		}

		public void NotifyViewSourceLoadingStarted()
		{
			if (PreviewSourceLoadingStarted != null)
				PreviewSourceLoadingStarted(this, EventArgs.Empty);
		}

		public void NotifyViewSourceLoadingCompleted()
		{
			// Together with IsActive this enables CanPlaying, but the flag change itself raises no
			// property notification.
			_isPreviewLoaded = true;
			if (PreviewSourceLoadingCompleted != null)
				PreviewSourceLoadingCompleted(this, EventArgs.Empty);
		}

		public void NotifyDrawnChanged(DXDrawTarget target)
		{
			// Only Content and Annotation get a modification stamp; any other target just raises
			// DrawnChanged.
			switch (target)
			{
				case DXDrawTarget.Content:
					_lastContentDrawnModifiedAt = DateTime.UtcNow;
					break;
				case DXDrawTarget.Annotation:
					_lastAnnotationDrawnModifiedAt = DateTime.UtcNow;
					break;
				default:
					break;
			}
			if (DrawnChanged != null)
				DrawnChanged(this, new DrawnChangedEventArgs(target));
		}

		public event EventHandler<DrawnChangedEventArgs> DrawnChanged;
		public void CancelPrepareLoading()
		{
			IsStandby = false;
		}

		public void PrepareLoading()
		{
			IsStandby = true;

		}
		public Point EntrancePoint
		{
			get { return _entrancePoint; }
			set { SetProperty(ref _entrancePoint, value); }
		}
		#endregion

		#region positioning stuff

		public NodeState State { get { return Card.GetNodeState(); } }

		public abstract bool HasBackground { get; }
		public abstract Color Backcolor { get; }
		public abstract SolidColorBrush Background { get; }
		public abstract string CardName { get; }
		public abstract bool IsValidContent { get; }

		public bool IsFolded
		{
			get { return Card.IsFolded; }
			set
			{
				if (Card.IsFolded == value)
					return;
				Card.IsFolded = value;
				SetDirty(false);
				OnPropertyChanged("IsFolded");
				OnPropertyChanged("State");
			}
		}

		public Point Position
		{
			// Positions are stored on the card in the 163-DPI space and converted on read; for
			// example, a stored X of 163 is shown as 96.
			get { return CompatibleIPadDpiConverter.IPadToWindows(Card.Position); }
			set
			{
				// The comparison happens in stored units, so a write that converts to the same
				// stored point is ignored without marking dirty.
				var position = CompatibleIPadDpiConverter.WindowsToIPad(value);
				if (Card.Position == position)
					return;
				Card.Position = position;
				SetDirty(false);
				this.OnPropertyChanged("Position");
			}
		}
		/// <summary>
		/// Behaves like the Position setter, including the dirty mark, but raises no
		/// PropertyChanged.
		/// </summary>
		public void SetPositionWithoutNotification(Point position)
		{
			var rawPosition = CompatibleIPadDpiConverter.WindowsToIPad(position);
			if (Card.Position == rawPosition)
				return;
			Card.Position = rawPosition;
			SetDirty(false);
		}

		/// <summary>
		/// The interface setters cast the incoming neighbour to CardViewModel, so a
		/// non-CardViewModel source throws. They rebuild the link before delegating to the typed
		/// Prev/Next setters.
		/// </summary>
		IPlug<ICardViewModel> INode<ICardViewModel>.Prev
		{
			get { return Prev; }
			set
			{
				if (value == null)
				{
					Prev = null;
				}
				else
				{
					var source = (CardViewModel)value.Source;
					Prev = new Plug<CardViewModel>(source, value.AsDifferentGroup);
				}
			}
		}

		ISocket<ICardViewModel> INode<ICardViewModel>.Next
		{
			get { return Next; }
			set
			{
				if (value == null)
				{
					Next = null;
				}
				else
				{
					var outlet = (CardViewModel)value.Outlet;
					Next = new Socket<CardViewModel>(outlet, value.AsDifferentGroup);
				}
			}
		}

		public void NotifyGroupConnectionChanged()
		{
			OnPropertyChanged("State");
		}

		public IPlug<CardViewModel> Prev
		{
			// Returns null unless the card has a previous link whose source id is present in the
			// container.
			get { return _plugProvider.GetPlug(); }
			set
			{
				if (value == null)
				{
					if (Card.Prev == null)
						return;
					Card.Prev = null;
				}
				else
				{
					var source = value.Source;
					// A link with the same source card and the same group flag counts as
					// unchanged, so there is no dirty mark and no notifications.
					if (Card.Prev != null
						&& object.Equals(Card.Prev.Source, source.Card)
						&& Card.Prev.AsDifferentGroup == value.AsDifferentGroup)
						return;
					// The link stores only the model card; the getter resolves it back to a view
					// model by id through the container.
					Card.Prev = new Plug<ICard>(source.Card, value.AsDifferentGroup);
				}
				SetDirty(false);

				this.OnPropertyChanged("Prev");
				this.OnPropertyChanged("State");
				this.OnPropertyChanged("IsConnected");
			}
		}
		public ISocket<CardViewModel> Next
		{
			get { return _socketProvider.GetSocket(); }
			set
			{
				if (value == null)
				{
					if (Card.Next == null)
						return;
					Card.Next = null;
				}
				else
				{
					var outlet = value.Outlet;
					if (Card.Next != null
						&& object.Equals(Card.Next.Outlet, outlet.Card)
						&& Card.Next.AsDifferentGroup == value.AsDifferentGroup)
						return;
					Card.Next = new Socket<ICard>(outlet.Card, value.AsDifferentGroup);
				}
				SetDirty(false);

				this.OnPropertyChanged("Next");
				this.OnPropertyChanged("State");
				this.OnPropertyChanged("IsConnected");
			}
		}

		/// <summary>
		/// True as soon as either link exists on the card, even if the linked card is not in the
		/// container, whereas Prev/Next would then return null.
		/// </summary>
		public bool IsConnected { get { return Card.Next != null || Card.Prev != null; } }
		#endregion

		#region Content

		public TitleGadgetViewModel TitleGadget { get { return _titleGadget; } }

		public Size TitleCanvasSize { get { return QuataTix.Logic.Models.Cards.Gadgets.TitleGadget.CanvasSizeFromWindowSize(ContentSize); } }

		public IDXTextSource TextSource { get { return _titleGadget; } }

		#endregion
		
		#region Temporary States

		/// <summary>
		/// ドキュメントページにカードを関連づけます
		/// </summary>
		/// <param name="documentPageTag"></param>
		public void AttachTemporaryDocument(DocumentPageTag documentPageTag)
		{
			// The gadgets current at attach time are captured; later changes to the drawn gadgets
			// do not update these snapshots until the next attach.
			_temporaryDocumentPageTag.Value = documentPageTag;
			_temporaryDrawnGadget = ContentDrawnGadget;
			_temporaryAnnotationGadget = AnnotationDrawnGadget;
		}

		/// <summary>
		/// ドキュメントページからカードの関連づけを解除します
		/// </summary>
		public void DetachTemporaryDocument()
		{
			_temporaryDocumentPageTag.Value = null;
			_temporaryDrawnGadget = null;
			_temporaryAnnotationGadget = null;
		}

		#endregion
		#region Content Drawings

		/// <summary>
		/// スケッチを持っているか
		/// </summary>
		public bool HasContentDrawnGadget
		{
			// True only when a drawn gadget exists and has a file.
			get { return _card.DrawnGadget?.DrawnFile != null; }
		}

		public DrawnGadget ContentDrawnGadget
		{
			get { return Card.DrawnGadget; }
			set
			{
				if (Equals(Card.DrawnGadget, value))
					return;

				Card.DrawnGadget = value;
				// Drawing changes are image changes, so the thumbnail dirty state is marked as
				// well as the container's.
				this.SetDirty(true);
				this.OnPropertyChanged("ContentDrawnGadget");
				this.OnPropertyChanged("HasContentDrawnGadget");
				this.OnPropertyChanged("ShowDrawnToolGuide");
			}
		}

		public async Task<IScopedInkObjectDataProvider> GetContentDrawnDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// While the card has no page tag of its own, the temporary snapshot gadget (if any)
			// and the shared temporary tag are used; otherwise the card's gadget with a new
			// wrapper around its own tag. After OpenAsync succeeds, the opened provider is handed
			// out through Detach.
			using (var data = Detachable.Attach(new DrawnLayerDataProvider(_cardContainer.EventAggregator, _cardContainer.ResourceResolver, ContentSize, Card.DocumentPageTag == null && _temporaryDrawnGadget != null ? _temporaryDrawnGadget : ContentDrawnGadget, (Card.DocumentPageTag == null)? _temporaryDocumentPageTag: new Mutable<DocumentPageTag>(Card.DocumentPageTag), DocumentAttachmentLayerType.ExtensionLayer)))
			{
				await data.Ref.OpenAsync(cancellationToken, downloadProgress);

				return data.Detach();
			}
		}
		public DateTime LastContentDrawnModifiedAt { get { return _lastContentDrawnModifiedAt; } }

		#endregion

		#region Annotation Drawings

		public bool IsAnnotationSupported
		{
			get
			{
				if (_cardContainer == null)
					return false;
				// Annotation support follows the signed-in user's document-attachment capability;
				// without a container it is always off.
				return _cardContainer.ResourceResolver.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported;
			}
		}

		/// <summary>
		/// スケッチを持っているかどうか
		/// </summary>
		public bool HasAnnotationDrawnGadget
		{
			get { return IsAnnotationSupported ? _card.AnnotationGadget?.DrawnFile != null : false; }
		}

		public DrawnGadget AnnotationDrawnGadget
		{
			get { return Card.AnnotationGadget; }
			set
			{
				if (Equals(Card.AnnotationGadget, value))
					return;

				Card.AnnotationGadget = value;
				this.SetDirty(true);
				this.OnPropertyChanged("AnnotationDrawnGadget");
				this.OnPropertyChanged("HasAnnotationDrawnGadget");
			}
		}

		public DateTime LastAnnotationDrawnModifiedAt { get { return _lastAnnotationDrawnModifiedAt; } }

		/// <summary>
		/// アノテーションの表示有無
		/// </summary>
		public bool IsVisibleAnnotation
		{
			get { return _isVisibleAnnotation; }
			set
			{
				if (SetProperty(ref _isVisibleAnnotation, value))
				{
					// Visibility changes which layers thumbnails include, so cached mipmaps are
					// dropped and ContentTimestamp renews immediately.
					this.InvalidateThumbnail();
				}
			}
		}

		/// <summary>
		/// アノテーションの表示有無を反転するコマンド
		/// </summary>
		public ICommand ToggleVisibleAnnotationCommand { get; private set; }

		public async Task<IScopedInkObjectDataProvider> GetAnnotationDrawnDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			using (var data = Detachable.Attach(new DrawnLayerDataProvider(_cardContainer.EventAggregator, _cardContainer.ResourceResolver, ContentSize, Card.DocumentPageTag == null && _temporaryAnnotationGadget != null ? _temporaryAnnotationGadget : AnnotationDrawnGadget, (Card.DocumentPageTag == null) ? _temporaryDocumentPageTag : new Mutable<DocumentPageTag>(Card.DocumentPageTag), DocumentAttachmentLayerType.AnnotationLayer)))
			{
				await data.Ref.OpenAsync(cancellationToken, downloadProgress);

				return data.Detach();
			}
		}
		#endregion

		#region Narration Event
		public bool HasNarrationFile
		{
			get
			{
				// During recording only the preview file counts, so a card with a saved narration
				// reports none until a preview is set.
				if (IsNarrationRecording) return _narrationPreviewFile != null;
				if (Card.NarrationGadget?.NarrationFile == null)
					return false;

				return true;
			}
		}
		public async Task<NarrationFile> GetNarrationFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			if (IsNarrationRecording)
			{
				if (_narrationPreviewFile == null)
					return null;

				// A recording preview starts at InSeconds rather than at the saved gadget's start
				// time.
				return new NarrationFile(_narrationPreviewFile, InSeconds);
			}
			if (!HasNarrationFile)
				return null;

			var startSeconds = Card.NarrationGadget.StartSeconds;
			// ResolveAssetFileAsync throws for a null asset file, but HasNarrationFile has already
			// ruled that out here.
			var storageFile = await ResolveAssetFileAsync(Card.NarrationGadget.NarrationFile, cancellationToken, downloadProgress);
			if (storageFile == null)
				return null;

			return new NarrationFile(storageFile, startSeconds);
		}

		public event EventHandler NarrationFileChanged;

		public async Task<bool> ConfirmEraseAllStrokesAsync()
		{
			List<ResourceDialogCommand> commands = new List<ResourceDialogCommand>();
			commands.Add(new ResourceDialogCommand() { Id = false, Label = new ResourceStringResolver("Code_Cancel"), CommandType = DialogCommandType.Cancel });
			commands.Add(new ResourceDialogCommand() { Id = true, Label = new ResourceStringResolver("Code_Ok") });

			// Only the OK command carries true. Cancel, or a dialog result that is not a bool,
			// yields false.
			var cmd = await _cardContainer.MessageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_ConfirmEraseAllDrawn"), commands) as bool?;
			if (cmd == null)
				return false;
			return (bool)cmd;
		}

		public void BeginNarrationRecording()
		{
			// A repeated begin is ignored. Each narration transition raises the same two property
			// notifications and NarrationFileChanged, because HasNarrationFile depends on the
			// recording flag.
			if (IsNarrationRecording) return;

			IsNarrationRecording = true;
			this.OnPropertyChanged("HasNarrationFile");
			this.OnPropertyChanged("HasDurationContents");

			if (NarrationFileChanged != null)
				NarrationFileChanged(this, EventArgs.Empty);
		}

		public void SetNarrationPreviewFile(IStorageFile storageFile)
		{
			if (!IsNarrationRecording) return;

			_narrationPreviewFile = storageFile;
			this.OnPropertyChanged("HasNarrationFile");
			this.OnPropertyChanged("HasDurationContents");

			if (NarrationFileChanged != null)
				NarrationFileChanged(this, EventArgs.Empty);
		}

		public void SubmitNarrationRecording(NarrationGadget narrationGadget)
		{
			if (!IsNarrationRecording) return;

			// The preview file is dropped. The submitted gadget replaces the saved one only if it
			// differs, which marks the container dirty but not the thumbnail.
			_narrationPreviewFile = null;

			if (!Equals(Card.NarrationGadget, narrationGadget))
			{
				Card.NarrationGadget = narrationGadget;
				SetDirty(false);
			}

			IsNarrationRecording = false;
			this.OnPropertyChanged("HasNarrationFile");
			this.OnPropertyChanged("HasDurationContents");

			if (NarrationFileChanged != null)
				NarrationFileChanged(this, EventArgs.Empty);
		}

		public void RemoveNarrationGadget()
		{
			// The notifications and the event fire even when there was no narration to remove.
			if (!Equals(Card.NarrationGadget, null))
			{
				Card.NarrationGadget = null;
				SetDirty(false);
			}
			this.OnPropertyChanged("HasNarrationFile");
			this.OnPropertyChanged("HasDurationContents");

			if (NarrationFileChanged != null)
				NarrationFileChanged(this, EventArgs.Empty);
		}


		public void EndNarrationRecording()
		{
			if (!IsNarrationRecording) return;

			// Recording ends without saving: the preview is discarded, and HasNarrationFile again
			// reflects the saved gadget.
			_narrationPreviewFile = null;
			IsNarrationRecording = false;
			this.OnPropertyChanged("HasNarrationFile");
			this.OnPropertyChanged("HasDurationContents");

			if (NarrationFileChanged != null)
				NarrationFileChanged(this, EventArgs.Empty);
		}
		#endregion

		#region IActivatable

		public void Activate()
		{
			IsActive = true;
		}

		public void Deactivate()
		{
			IsActive = false;
			// Clearing the loaded flag means a reactivated card cannot play until loading
			// completes again.
			_isPreviewLoaded = false;
		}

		/// <summary>
		/// Delete all source of view, and load again.
		/// </summary>
		public void Refresh()
		{
			// A Loaded card has nothing to reload. Otherwise the backing fields are flipped to
			// Loaded and back, raising ViewSourceStateChanged twice so listeners drop and recreate
			// the view source. Writing the fields directly bypasses the IsActive setter, so edit
			// mode is not reset.
			if (ViewSourceState == DXViewSourceState.Loaded) return;

			var standby = IsStandby;
			var active = IsActive;
			_isStandby = false;
			_isActive = false;
			if (ViewSourceStateChanged != null)
				ViewSourceStateChanged(this, EventArgs.Empty);
			_isStandby = standby;
			_isActive = active;
			if (ViewSourceStateChanged != null)
				ViewSourceStateChanged(this, EventArgs.Empty);
		}
		#endregion

		#region public events
		public event EventHandler Seeked;
		public event EventHandler IsSeekingChanged;
		#endregion

		#region mutable properties
		public void SetDirty(bool isImageChanged)
		{
			// The container is marked dirty whenever one exists; the thumbnail dirty state is
			// marked only for image changes.
			if (_cardContainer != null)
				_cardContainer.DirtyState.SetDirty();
			if (isImageChanged)
				_thumbnailDirtyState.SetDirty();
		}
		#endregion

		protected async Task<StorageFile> ResolveAssetFileAsync(AssetFile assetFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// A null asset file is reported as FileNotFoundException before any lookup.
			if (assetFile == null)
				throw new FileNotFoundException();

			return await _cardContainer.ResourceResolver.GetAssetFileAsync(assetFile.Asset, cancellationToken, downloadProgress);
		}

		protected string GetCardNameFromTitle(string defaultName)
		{
			// Falls back to the escaped defaultName when the title text is missing, or blank after
			// trimming and escaping. Escaping happens before truncation; for example, a
			// 30-character title with nothing to escape returns its first 20 characters.
			if (_card.TitleGadget?.Text == null)
			{
				return RemoteDataHelper.EscapeInvalidFileNameChars(defaultName);
			}

			var name = RemoteDataHelper.EscapeInvalidFileNameChars(_card.TitleGadget.Text.Trim());
			if (string.IsNullOrWhiteSpace(name))
				return RemoteDataHelper.EscapeInvalidFileNameChars(defaultName);

			if (name.Length > OptimizeCardNameMaxLength)
				return name.Substring(0, OptimizeCardNameMaxLength);

			return name;
		}

		#region functions

		public abstract CardViewModel ReId();

		#endregion

		#region source provider

		/// <summary>
		/// Pause the card's content on player.
		/// </summary>
		public void Pause()
		{
			// Pausing also ends seeking, so a later EndSeeking does nothing and the saved play
			// state is not restored.
			IsSeeking = false;
			IsPlaying = false;
		}

		/// <summary>
		/// Play the card's content on player manually.
		/// </summary>
		public void Play()
		{
			// Manual play is refused during seeking and always leaves slideshow mode.
			if (IsSeeking)
				return;
			InSlideshow = false;
			IsPlaying = true;
		}

		public void Slideshow()
		{
			InSlideshow = true;
			IsPlaying = true;
		}

		void TogglePlay()
		{
			if (IsSeeking)
				return;
			// Toggling on starts slideshow mode, not manual Play; toggling is ignored while
			// seeking.
			if (IsPlaying)
			{
				Pause();
			}
			else
			{
				Slideshow();
			}
		}

		public void EndSeeking()
		{
			if (IsSeeking)
			{
				IsSeeking = false;
				// Restores the state saved by BeginSeeking; for example, playing, then seek, then
				// end resumes playback with a new PlaySession.
				IsPlaying = _isPlaySuspending;
			}
		}

		public void BeginSeeking(double startSeconds)
		{
			// The play state is saved before IsPlaying is cleared. CurrentSeconds is set before
			// IsSeeking becomes true, so this jump does not raise Seeked unless a seek was already
			// in progress.
			_isPlaySuspending = IsPlaying;

			IsPlaying = false;
			this.CurrentSeconds = startSeconds;
			IsSeeking = true;
		}

		#region source provider
		
		/// <summary>
		/// Reset the card's author with current user.
		/// </summary>
		public void ResetAuthor()
		{
			// Without a container the author is cleared; otherwise it is taken from the
			// container's current author.
			if (_cardContainer == null)
			{
				_card.Author = null;
				return;
			}
			_card.Author = _cardContainer.Author.ToTag();
		}

		#endregion

		#region utilities for converter

		public override string ToString()
		{
			return Id.ToString();
		}

		#endregion
	
		public void ApplyChanged()
		{
			// Nothing happens unless something marked the thumbnail dirty state since the last
			// invalidation.
			if (!_thumbnailDirtyState.IsDirty)
				return;
			this.OnPropertyChanged("ShowTitleToolGuide");
			this.InvalidateThumbnail();
		}

		public void InvalidateThumbnail()
		{
			// One timestamp is used for both the cache clear and ContentTimestamp, and the dirty
			// flag is reset afterwards so ApplyChanged will not repeat the work.
			var now = DateTime.UtcNow;
			_cardMipmap.Clear(now);
			ContentTimestamp = now;
			_thumbnailDirtyState.ClearDirty();
		}

		public void RequestZoom(DXZoom zoom)
		{
			this._requestedZoom = zoom;
			if (ZoomRequested != null)
				ZoomRequested(this, EventArgs.Empty);
		}

		public event EventHandler ZoomChanged;
		public event EventHandler ScreenSizeChanged;
		public event EventHandler PreviewSourceLoadingStarted;
		public event EventHandler PreviewSourceLoadingCompleted;
		#endregion
		#region IDXMovieSceneSource
		Size IDXMovieScene.ContentSize { get { return ContentSize; } }
		double IDXMovieScene.DurationSeconds { get { return DurationSeconds; } }
		double IDXMovieScene.InSeconds { get { return InSeconds; } }
		double IDXMovieScene.OutSeconds { get { return OutSeconds; } }

		/// <summary>
		/// This base scene always reports an image scene.
		/// </summary>
		DXMovieSceneMediaType IDXMovieScene.MediaType { get { return DXMovieSceneMediaType.Image; } }

		IAsyncOperationWithProgress<IEnumerable<IDXLayer>, DXProgress> IDXMovieScene.GetVideoLayersAsync(DXResourceTransit transit, Size renderSize)
		{
			// The work runs as a WinRT async operation, with byte transfer progress converted to
			// DXProgress. Layers are created one after another, in the order the factories are
			// returned.
			return AsyncInfo.Run(async (ct, pr) =>
				{
					var map = await _card.GetVideoLayerFactoriesAsync(
						CardContainer.ResourceLoader, CardContainer.ResourceResolver,
						IsAnnotationSupported && IsVisibleAnnotation,
						ct, new Progress<AmountOfDataTransferred>((entry) => { pr.Report(new DXProgress { Proceeded = entry.TransferredBytes, Total = entry.TotalBytes }); }));

					var list = new List<IDXLayer>();
					foreach (var factory in map)
					{
						var layer = await factory.CreateLayerAsync(transit, ContentSize, renderSize);
						list.Add(layer);
					}
					return (IEnumerable<IDXLayer>)list;
				});
		}

		bool IDXMovieScene.HasSlaveAudioFile { get { return this.HasNarrationFile; } }

		double IDXMovieSceneWithSlaveAudioFile.SlaveAudioStartSeconds
		{
			get
			{
				// Returns 0.0 when HasNarrationFile is false, including during a recording that
				// has no preview yet.
				if (!HasNarrationFile)
					return 0.0;
				return Card.NarrationGadget.StartSeconds;
			}
		}

		IAsyncOperationWithProgress<StorageFile, DXProgress> IDXMovieSceneWithSlaveAudioFile.GetSlaveAudioFileAsync()
		{
			return AsyncInfo.Run(async (CancellationToken ct, IProgress<DXProgress> pr) =>
				{
					// Reads the saved narration gadget directly, unlike GetNarrationFileAsync,
					// which also handles recording previews and a missing gadget.
					var r = await ResolveAssetFileAsync(Card.NarrationGadget.NarrationFile, ct, new Progress<AmountOfDataTransferred>((p) => { pr.Report(new DXProgress { Proceeded = p.TransferredBytes, Total = p.TotalBytes }); }));
					return r;
				});
		}
		#endregion

		public abstract Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

		public event EventHandler StartFadeOut;
		public event EventHandler StopFadeOut;
		/// <summary>
		/// Hiding the preview raises StartFadeOut and showing it raises StopFadeOut; neither
		/// changes any state here.
		/// </summary>
		public void OnPreviewHiding()
		{
			if (StartFadeOut != null)
				StartFadeOut.Invoke(this, EventArgs.Empty);
		}
		public void OnPreviewShowing()
		{
			if (StopFadeOut != null)
				StopFadeOut.Invoke(this, EventArgs.Empty);
		}
	}
}
