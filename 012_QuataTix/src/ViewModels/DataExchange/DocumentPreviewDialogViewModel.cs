/*
 * Runs a full-screen preview dialog over one document's cards, which are shown through an
 * ICollectionView that the args' SourceViewModel supplies. ShowDialogAsync calls InitializeAsync,
 * and it binds the document: it prepares the data, selects the current card, and subscribes to
 * position changes, screen-sharing events and print callbacks; UnbindDocumentAsync undoes all of
 * this. Page moves pass through View_CurrentChanging, which records the leaving position, and then
 * View_CurrentChanged, which swaps the selected card under a one-slot semaphore. Moving past
 * either end of the view unbinds the document and rebinds a neighbouring one that the args'
 * callbacks supply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Events.Print;
using QuataTix.Events.ScreenSharing;
using QuataTix.Formatting;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Publishes;
using QuataTix.Repositories;
using QuataTix.Serializing;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Remote;
using QuataTix.Services.Remote.ScreenSharing;
using QuataTix.Services.Sessions.Dispensers;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using Microsoft.Xaml.Interactivity;
using Prism.Events;
using Prism.Windows.AppModel;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.UI.DX;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed partial class DocumentPreviewDialogViewModel : DialogSource, IDocumentPreviewDialogViewModel, IPrintCallback
    {
        private readonly IAppPackageInformationService _appPackageInformationService;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        /// <summary>
        /// Fixed at construction. When false, AutoHideControl does nothing and
        /// HandleAutoDelayControlEvent always stops the timer, so the controls never hide on their
        /// own.
        /// </summary>
        private readonly bool _isAutoHideControlEnabled;
        private readonly IMessageDialogService _messageDialogService;
        /// <summary>
        /// Busy only while View_CurrentChanged swaps cards. View_CurrentChanging cancels any
        /// position change while it is busy, so a second move cannot begin in the middle of a swap.
        /// </summary>
        private readonly ProcessState _moveCurrentState;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        /// <summary>
        /// Both document commands are kept as IAsyncCommand so that OnSourceViewModelChanged can
        /// raise CanExecuteChanged after the document in front changes.
        /// </summary>
        private readonly IAsyncCommand _nextDocumentCommand;
        private readonly IAsyncCommand _prevDocumentCommand;
        private readonly IPrintService _printService;
        private readonly PrintTaskEvent _printTaskEvent;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly ScreenSharingAuthorPresentationEndEvent _screenSharingAuthorPresentationEndEvent;
        /// <summary>
        /// Created with one slot out of one, so runs of View_CurrentChanged that overlap across
        /// awaits take turns instead of swapping cards at the same time.
        /// </summary>
        private readonly SemaphoreContext _semaphoreContext;
        /// <summary>
        /// Shared progress state from the caller. It is marked busy during a card swap, during
        /// SaveChangedAsync, and while the exported PDF is moved into place.
        /// </summary>
        private readonly ProcessState _showProgressState;
        private readonly BooleanViewModel _showSentBackNotification;
        private readonly ITrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;
        private readonly ReadOnlyWebCardBrowserDialogViewModel _webCardBrowserDialogViewModel;
        /// <summary>
        /// Set by InitializeAsync and cleared by OnReleaseDialogAsync. While it is null, the
        /// properties that read through it fall back to false, null or empty.
        /// </summary>
        private DocumentPreviewDialogArgs _args;
        private SlideInPanelContentLocation _contentLocation;
        /// <summary>
        /// Exists only between BindDocumentAsync and UnbindDocumentAsync. While it is null,
        /// HandleAutoDelayControlEvent returns early.
        /// </summary>
        private DelayProcessTimer _delayProcessTimer;
        private string _displayCurrentFramePosition;
        private double _downloadPercentage;
        private IWaitingDialogViewModel _exportProgressDialog;
        private bool _isAnimationSuspended;
        private bool _isDownloading;
        private bool _isTeacher;
        private BitmapImage _preparingImage;
        /// <summary>
        /// Lives from OnBeginPrinting to OnEndPrinting, and both page builders render through it,
        /// so they expect to be called within that span.
        /// </summary>
        private DXImageRendererHost _printingImgeRendererHost;
        /// <summary>
        /// Disposing this handle from PushCallback in UnbindDocumentAsync ends this view model's
        /// time as the print callback.
        /// </summary>
        private IDisposable _printScenePeriod;
        private SubscriptionToken _printTaskEventToken;
        private SubscriptionToken _authorPresentationEndToken;
        private SubscriptionToken _screenSharingAuthorPresentationEndEventToken;
        private CardViewModel _selectedCard;
        private int _selectedIndex;
        private bool _shouldDrawPaletteShowing;
        private BitmapImage _slideOutImage;
        /// <summary>
        /// Together with the two scales this forms the pinch-out transform that GetScreenRect
        /// applies. Scale 1 with pivot (0.5, 0.5) leaves the rect as it is, and each show and each
        /// release resets it to that.
        /// </summary>
        private Point _transitionPivot;
        private double _transitionScaleX;
        private double _transitionScaleY;
        /// <summary>
        /// Written by View_CurrentChanging just before the view moves, and read by
        /// View_CurrentChanged to find the card to unload. The value -1 means no card is to be
        /// unloaded.
        /// </summary>
        private int _unloadingPosition;
        private VisibleState _visibleState;
        private string _actionMessage;
        private bool _isVisibleActionMessage;
        private IUserSettingsRepository _userSettingsRepository;

        /// <summary>
        /// Most commands are built on the shared ProcessState. PlayEnded, ToggleVisibleControl and
        /// OnSlideInCompleted each get a fresh ProcessState of their own, so their busy state is
        /// kept apart from the others.
        /// </summary>
        public DocumentPreviewDialogViewModel(IAppPackageInformationService appPackageInformationService,
                                              IResourceLoader resourceLoader,
                                              IEventAggregator eventAggregator,
                                              ISafeCommandFactory safeCommandFactory,
                                              IExceptionHandlingService exceptionHandlingService,
                                              IMessageDialogService messageDialogService,
                                              IPrintService printService,
                                              INetworkStatusMonitor networkStatusMonitor,
                                              IWebBrowseInformationService webBrowseInformationService,
                                              IServerCapabilitiesViewModel serverCapabilities,
                                              DrawingSettingsViewModel drawingSettingsViewModel,
                                              ProcessState showProgressState,
                                              BooleanViewModel isScreenSharing,
                                              IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel,
                                              ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel,
                                              bool isAutoHideControlEnabled,
                                              IUserSettingsRepository userSettingsRepository)
        {
            _visibleState = VisibleState.Hidden;
            _transitionScaleX = 1;
            _transitionScaleY = 1;
            _transitionPivot = new Point(0.5, 0.5);
            _appPackageInformationService = appPackageInformationService;
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _exceptionHandlingService = exceptionHandlingService;
            _messageDialogService = messageDialogService;
            _printService = printService;
            _networkStatusMonitor = networkStatusMonitor;
            ServerCapabilities = serverCapabilities;
            _showProgressState = showProgressState;
            IsScreenSharing = isScreenSharing;
            ScreenSharingStatusViewViewModel = screenSharingStatusViewViewModel;
            _trajectoryPointerViewViewModel = trajectoryPointerViewViewModel;
            _isAutoHideControlEnabled = isAutoHideControlEnabled;
            _showSentBackNotification = new BooleanViewModel();
            // Starts at -1 so that the first View_CurrentChanged has no previous card to unload.
            _unloadingPosition = -1;
            _semaphoreContext = new SemaphoreContext(1, 1);
            _moveCurrentState = new ProcessState();
            ProcessState = new ProcessState();
            DrawingSettings = drawingSettingsViewModel;
            _webCardBrowserDialogViewModel = new ReadOnlyWebCardBrowserDialogViewModel(safeCommandFactory,
                                                                                       webBrowseInformationService);
            _screenSharingAuthorPresentationEndEvent = eventAggregator.GetEvent<ScreenSharingAuthorPresentationEndEvent>();
            _printTaskEvent = eventAggregator.GetEvent<PrintTaskEvent>();
            _userSettingsRepository = userSettingsRepository;
            HidePreviewCommand = safeCommandFactory.FromSyncHandler(ProcessState, CancelDialog);
            UseDocumentCommand = safeCommandFactory.FromSyncHandler(ProcessState, SubmitDialog);
            BeginEditAnnotaionsCommand = safeCommandFactory.FromSyncHandler(ProcessState, BeginEditAnnotaions);
            EndEditAnnotationsCommand = safeCommandFactory.FromAsyncHandler(ProcessState, EndEditAnnotations);
            DrawingSelectPenCommand = safeCommandFactory.FromSyncHandler(ProcessState, SelectPen);
            DrawingSelectEraserCommand = safeCommandFactory.FromSyncHandler(ProcessState, SelectEraser);
            DrawingSelectLaserPointerCommand = safeCommandFactory.FromSyncHandler(ProcessState, ToggleLaserPointer);
            PlayEndedCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), OnPlayEnded);
            ToggleVisibleControlCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), ToggleVisibleControl);
            ToggleScreenSharingCommand = safeCommandFactory.FromSyncHandler(ProcessState, ToggleScreenSharing);
            DesignatePresenterCommand = safeCommandFactory.FromSyncHandler(ProcessState, DesignatePresenter);
            BrowseCommand = safeCommandFactory.FromAsyncHandler(ProcessState, BrowseAsync);
            PrintCommand = safeCommandFactory.FromAsyncHandler(ProcessState, PrintAsync);
            SaveAsPdfCommand = safeCommandFactory.FromAsyncHandler(ProcessState, SaveAsPdfAsync);
            ExtractToFileCommand = safeCommandFactory.FromAsyncHandler(ProcessState, ExtractToFileAsync);
            // The pinch-out close is offered only when comparing or when not screen sharing.
            // CancelDialogForPinchOut checks the same condition again before it acts.
            HideForPinchOutCommand = safeCommandFactory.FromSyncHandler<DXPinchOutCommandArgs>(ProcessState,
                                                                        CancelDialogForPinchOut,
                                                                        entry => IsComparing || !IsScreenSharing.Value);
            SendBackCommand = safeCommandFactory.FromAsyncHandler(ProcessState, SendBackAsync);
            // The document commands can run only while the args' callbacks return a neighbour.
            // Their CanExecute is re-queried whenever OnSourceViewModelChanged runs.
            _prevDocumentCommand = safeCommandFactory.FromAsyncHandler(ProcessState,
                                                                       MoveToPrevDocumentAsync,
                                                                       () => CanMovePrevDocument);
            _nextDocumentCommand = safeCommandFactory.FromAsyncHandler(ProcessState,
                                                                       MoveToNextDocumentAsync,
                                                                       () => CanMoveNextDocument);
            OnSlideInCompletedCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), OnSlideInCompleted);
            MovePrevCommand = safeCommandFactory.FromAsyncHandler(ProcessState, MoveToPrevAsync);
            MoveNextCommand = safeCommandFactory.FromAsyncHandler(ProcessState, MoveToNextAsync);
        }

        /// <summary>
        /// Handed to the selected card in BindDocumentAsync and View_CurrentChanged, and taken back
        /// on unload. This lets the card report the end of playback to OnPlayEnded.
        /// </summary>
        private ICommand PlayEndedCommand { get; }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            private set { SetProperty(ref _selectedIndex, value); }
        }

        /// <summary>
        /// InTransition is derived from this value, so a real change also announces InTransition.
        /// </summary>
        public VisibleState VisibleState
        {
            get { return _visibleState; }
            set
            {
                if (SetProperty(ref _visibleState, value)) {
                    OnPropertyChanged(nameof(InTransition));
                }
            }
        }

        /// <summary>
        /// Reads and writes go through _args, so with no args the getter returns null and the
        /// setter does nothing.
        /// </summary>
        private IDocumentPreviewSourceViewModel SourceViewModel
        {
            get { return _args?.SourceViewModel; }
            set {
                if (_args == null) {
                    return;
                }
                _args.SourceViewModel = value;
            }
        }

        private bool IsFolded
        {
            get {
                if (_args == null) {
                    return false;
                }
                return _args.IsFolded;
            }
        }

        private bool IsComparing
        {
            get {
                if (_args == null) {
                    return false;
                }
                return _args.IsComparing;
            }
        }

        private bool IsNameSuppressed
        {
            get {
                if (_args == null) {
                    return false;
                }
                return _args.IsNameSuppressed;
            }
        }

        /// <summary>
        /// CanSendBack depends on this value, so a change also announces CanSendBack.
        /// </summary>
        public bool IsTeacher
        {
            get { return _isTeacher; }
            private set {
                if (SetProperty(ref _isTeacher, value)) {
                    OnPropertyChanged(nameof(CanSendBack));
                }
            }
        }

        /// <summary>
        /// True only for a teacher viewing a document that someone else published. A teacher's own
        /// document, a student, or no document at all gives false.
        /// </summary>
        public bool CanSendBack
        {
            get {
                var sourceViewModel = SourceViewModel;
                if (sourceViewModel == null) {
                    return false;
                }
                return IsTeacher && sourceViewModel.Publisher.Id != sourceViewModel.NoteSession.SignedInUser.PersonalUser.Id;
            }
        }

        public ICommand ToggleVisibleControlCommand { get; }

        public ICommand HidePreviewCommand { get; }

        public ICommand UseDocumentCommand { get; }

        public ICommand ToggleScreenSharingCommand { get; }

        public ICommand BeginEditAnnotaionsCommand { get; }

        public ICommand EndEditAnnotationsCommand { get; }

        public ICommand DrawingSelectPenCommand { get; }

        public ICommand DrawingSelectEraserCommand { get; }

        public ICommand DrawingSelectLaserPointerCommand { get; }

        public ICommand BrowseCommand { get; }

        public ICommand DesignatePresenterCommand { get; }

        public ICommand PrintCommand { get; }

        public ICommand SaveAsPdfCommand { get; }

        public ICommand ExtractToFileCommand { get; }

        public ICommand HideForPinchOutCommand { get; }

        public ProcessState ProcessState { get; }

        public IServerCapabilitiesViewModel ServerCapabilities { get; }

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        public ScreenSharingSyncState ScreenSharingSyncState
        {
            get { return ScreenSharingStatusViewViewModel?.SyncState; }
        }

        public BooleanViewModel IsScreenSharing { get; }

        public IWebCardBrowserDialogViewModel WebCardBrowserDialogViewModel
        {
            get { return _webCardBrowserDialogViewModel; }
        }

        public ITrajectoryPointerSwitch TrajectoryPointerSwitch
        {
            get { return _trajectoryPointerViewViewModel; }
        }

        /// <summary>
        /// True for every state except Shown, that is Hidden, Showing and Hiding.
        /// </summary>
        public bool InTransition
        {
            get { return VisibleState != VisibleState.Shown; }
        }

        public bool IsAnimationSuspended
        {
            get { return _isAnimationSuspended; }
            private set { SetProperty(ref _isAnimationSuspended, value); }
        }

        public DrawingSettingsViewModel DrawingSettings { get; }

        public bool ShouldDrawPaletteShowing
        {
            get { return _shouldDrawPaletteShowing; }
            private set { SetProperty(ref _shouldDrawPaletteShowing, value); }
        }

        public IWaitingDialogViewModel ExportProgressDialog
        {
            get { return _exportProgressDialog; }
            private set { SetProperty(ref _exportProgressDialog, value); }
        }

        public bool IsDownloading
        {
            get { return _isDownloading; }
            private set { SetProperty(ref _isDownloading, value); }
        }

        public double DownloadPercentage
        {
            get { return _downloadPercentage; }
            private set { SetProperty(ref _downloadPercentage, value); }
        }

        public IBooleanViewModel ShowSentBackNotification
        {
            get { return _showSentBackNotification; }
        }

        /// <summary>
        /// ContentSize prefers this image's pixel size, so a change here also announces
        /// ContentSize.
        /// </summary>
        public BitmapImage PreparingImage
        {
            get { return _preparingImage; }
            private set {
                if (SetProperty(ref _preparingImage, value)) {
                    OnPropertyChanged(nameof(ContentSize));
                }
            }
        }

        public CardViewModel SelectedCard
        {
            get { return _selectedCard; }
            private set {
                if (SetProperty(ref _selectedCard, value)) {
                    OnPropertyChanged(nameof(ContentSize));
                }
            }
        }

        public string DisplayCurrentFramePosition
        {
            get { return _displayCurrentFramePosition; }
            private set { SetProperty(ref _displayCurrentFramePosition, value); }
        }

        public bool IsAsset
        {
            get {
                if (SourceViewModel == null) {
                    return false;
                }
                return SourceViewModel.IsAsset;
            }
        }

        /// <summary>
        /// Checked in order: a material uses its material name; a suppressed name uses the resource
        /// string "Code_Answer"; anything else uses the formatted publisher name. With no document
        /// the title is empty.
        /// </summary>
        public string Title
        {
            get {
                var sourceViewModel = SourceViewModel;
                if (sourceViewModel == null) {
                    return string.Empty;
                }
                if (sourceViewModel.IsMaterial) {
                    return sourceViewModel.MaterialName;
                }
                if (IsNameSuppressed) {
                    return _resourceLoader.GetString("Code_Answer");
                }
                return UserNameFormatter.Format(SourceViewModel.Publisher);
            }
        }

        /// <summary>
        /// Before the document data is prepared, each read returns a new BooleanViewModel set to
        /// true. A value written to that object is not kept, and no change is raised for it.
        /// </summary>
        public BooleanViewModel IsVisibleControl
        {
            get {
                if (SourceViewModel?.DocumentData == null) {
                    return new BooleanViewModel { Value = true };
                }
                return SourceViewModel.DocumentData.IsVisibleControl;
            }
        }

        /// <summary>
        /// While a preparing image exists, its pixel size wins over the selected card's size, so
        /// the layout holds its shape during download. With neither, the size is Size.Empty.
        /// </summary>
        public Size ContentSize
        {
            get {
                if (PreparingImage != null) {
                    return new Size(PreparingImage.PixelWidth, PreparingImage.PixelHeight);
                }
                if (SelectedCard != null) {
                    return SelectedCard.ContentSize;
                }
                return Size.Empty;
            }
        }

        public ICollectionView PreviewView
        {
            get { return SourceViewModel?.DocumentView; }
        }

        public SlideInPanelContentLocation ContentLocation
        {
            get { return _contentLocation; }
            private set { SetProperty(ref _contentLocation, value); }
        }

        public BitmapImage SlideOutImage
        {
            get { return _slideOutImage; }
            private set { SetProperty(ref _slideOutImage, value); }
        }

        public ICommand OnSlideInCompletedCommand { get; }

        public bool CanScreenSharing
        {
            get { return ServerCapabilities.IsScreenSharingSupported && IsTeacher; }
        }

        public bool CanScreenSharingDelegation
        {
            get { return ServerCapabilities.IsScreenSharingDelegationSupported && IsTeacher; }
        }

        public bool CanEditAnnotation
        {
            get { return ServerCapabilities.IsDocumentAttachmentSupported && IsTeacher; }
        }

        /// <summary>
        /// Non-teachers get an empty string. For the teacher's own document the message depends on
        /// sharing and name suppression. For other documents it depends first on name suppression
        /// and then on whether the publisher is a teacher.
        /// </summary>
        public string DesignateMessage
        {
            get {
                if (!IsTeacher) {
                    return string.Empty;
                }
                var sourceViewModel = SourceViewModel;
                if (sourceViewModel == null) {
                    return string.Empty;
                }
                if (sourceViewModel.Publisher.Id == sourceViewModel.NoteSession.SignedInUser.PersonalUser.Id) {
                    if (IsScreenSharing.Value) {
                        return _resourceLoader.GetString("Code_EndPresentation");
                    } else if (IsNameSuppressed) {
                        return _resourceLoader.GetString("Code_DesignateAnswererToPresenter");
                    }
                    return _resourceLoader.GetString("Code_DesignateMeToPresenter");
                }
                if (IsNameSuppressed) {
                    return _resourceLoader.GetString("Code_DesignateAnswererToPresenter");
                }
                if (sourceViewModel.Publisher.Role == Models.Remote.Role.Teacher) {
                    return _resourceLoader.GetString("Code_DesignateTeacherToPresenter");
                }
                return _resourceLoader.GetString("Code_DesignateStudentToPresenter");
            }
        }

        public ICommand SendBackCommand { get; }

        /// <summary>
        /// Each read calls the args' callback again, so the result follows whatever that callback
        /// returns at the time.
        /// </summary>
        public bool CanMovePrevDocument
        {
            get { return TryGetPrevDocument(SourceViewModel) != null; }
        }

        public bool CanMoveNextDocument
        {
            get { return TryGetNextDocument(SourceViewModel) != null; }
        }

        public ICommand NextDocumentCommand
        {
            get { return _nextDocumentCommand; }
        }

        public ICommand PrevDocumentCommand
        {
            get { return _prevDocumentCommand; }
        }

        /// <summary>
        /// Within the document, position 2 of Count 3 gives 3 &lt; 3, which is false, so the result
        /// falls back to whether a next document exists. With no view the result is false.
        /// </summary>
        public bool CanMoveNext
        {
            get {
                var preview = PreviewView;
                if (preview == null) {
                    return false;
                }
                return preview.CurrentPosition + 1 < preview.Count || CanMoveNextDocument;
            }
        }

        public ICommand MoveNextCommand { get; }

        /// <summary>
        /// Position 0 gives -1 &gt;= 0, which is false, so the result then depends on a previous
        /// document existing.
        /// </summary>
        public bool CanMovePrev
        {
            get {
                var preview = PreviewView;
                if (preview == null) {
                    return false;
                }
                return preview.CurrentPosition - 1 >= 0 || CanMovePrevDocument;
            }
        }

        public ICommand MovePrevCommand { get; }

        public bool IsVisibleActionMessage
        {
            get { return _isVisibleActionMessage; }
            private set { SetProperty(ref _isVisibleActionMessage, value); }
        }

        public string ActionMessage
        {
            get { return _actionMessage; }
            private set { SetProperty(ref _actionMessage, value); }
        }

        /// <summary>
        /// When hiding and the content is either not clipped or zoomed past 2, the card is told it
        /// is hiding. When clipped at a zoom in (1, 2], only the zoom is reset to 1 at the centre.
        /// When clipped at zoom 1 or below, nothing happens. The state is stored in every case.
        /// </summary>
        public void NotifyVisibleState(VisibleState state, bool isClipped)
        {
            if (state == VisibleState.Hiding) {
                if (SelectedCard != null) {
                    if (!isClipped || SelectedCard.CurrentZoom.Scale > 2) {
                        SelectedCard.OnPreviewHiding();
                    } else if (SelectedCard.CurrentZoom.Scale > 1) {
                        SelectedCard.RequestZoom(new DXZoom { Center = new Point(0.5, 0.5), Scale = 1 });
                    }
                }
            } else if (state == VisibleState.Showing || state == VisibleState.Shown) {
                SelectedCard?.OnPreviewShowing();
            }
            VisibleState = state;
        }

        /// <summary>
        /// The origin rect comes from the source's proxy, and with no proxy or an empty rect the
        /// result is empty. A folded document past page 0 shrinks to a 1×1 rect at the origin's
        /// centre. Otherwise the content size is fitted into the origin rect and then scaled by the
        /// pinch-out factors about the pivot.
        /// </summary>
        public Rect GetScreenRect()
        {
            // AsZoomDialog: コンテントサイズとビューサイズを同じにする
            var source = SourceViewModel?.OriginRectProxy?.Value;
            if (source == null) {
                return Rect.Empty;
            }
            var originRect = source.GetScreenRect();
            if (originRect.IsEmpty) {
                return Rect.Empty;
            }
            if (IsFolded && SelectedIndex > 0) {
                var center = Math2D.Center(originRect);
                return new Rect(center.X, center.Y, 1, 1);
            }
            var contentSize = ContentSize;
            if (contentSize.IsEmpty) {
                return Rect.Empty;
            }
            return Math2D.Scale(Math2D.CreateUniformRect(contentSize, originRect), _transitionScaleX, _transitionScaleY, _transitionPivot);
        }

        public void OnBeginPrinting()
        {
            _printingImgeRendererHost = new DXImageRendererHost();
        }

        /// <summary>
        /// Reports the page count and the current page from the preview view, which must exist
        /// while printing.
        /// </summary>
        public PrintTargetInformaion QueryTargetInformation()
        {
            return new PrintTargetInformaion(PreviewView.Count, PreviewView.CurrentPosition);
        }

        /// <summary>
        /// Builds the preview page from the card's print thumbnail. The print page below renders a
        /// full image instead, passing isContentLayoutAdjusting into the render. Both cast the view
        /// item to CardViewModel and use the host created in OnBeginPrinting.
        /// </summary>
        public async Task<UIElement> GetPrintPreviewPageAsync(int page,
                                                              PrintPageDescription desc,
                                                              bool isContentLayoutAdjusting,
                                                              CancellationToken cancellationToken)
        {
            return CreatePrintContent(desc,
                                      isContentLayoutAdjusting,
                                      await ((CardViewModel)PreviewView[page]).CreateThumbnailImageForPrintingAsync(_printingImgeRendererHost, Math2D.Size(desc.ImageableRect), cancellationToken, new Progress<AmountOfDataTransferred>()));
        }

        public async Task<UIElement> GetPrintPageAsync(int page,
                                                       PrintPageDescription desc,
                                                       bool isContentLayoutAdjusting,
                                                       CancellationToken cancellationToken)
        {
            var content = (CardViewModel)PreviewView[page];
            var size = Math2D.Size(desc.ImageableRect);
            var source = await content.CreateImageAsync(_printingImgeRendererHost, size, isContentLayoutAdjusting, cancellationToken, new Progress<AmountOfDataTransferred>());
            return CreatePrintContent(desc, isContentLayoutAdjusting, source);
        }

        public void OnEndPrinting()
        {
            _printingImgeRendererHost = null;
        }

        public async Task<DialogResult<CardClip>> ShowDialogAsync(DocumentPreviewDialogArgs args)
        {
            // Submit returns the document data only when it was actually prepared; otherwise the
            // result is a cancel, even after a submit. The dialog is released (and _args let go)
            // before it returns, so the result comes from the caller's args, whose SourceViewModel
            // the setter keeps on the document in front.
            if (await ShowDialogAsync(cancellationToken => InitializeAsync(args, cancellationToken))) {
                if (args.SourceViewModel?.DocumentData != null) {
                    return DialogResults.Submit(args.SourceViewModel.DocumentData.Data);
                }
            }
            return DialogResults.Cancel<CardClip>();
        }

        /// <summary>
        /// Resets the per-show state before it stores args. Animation stays suspended through the
        /// bind so the first card shows without a transition. The finally block drops the preparing
        /// image whether the bind succeeds, fails or is cancelled.
        /// </summary>
        private async Task InitializeAsync(DocumentPreviewDialogArgs args, CancellationToken cancellationToken)
        {
            IsVisibleActionMessage = false;
            ActionMessage = null;
            _showSentBackNotification.Value = false;
            _transitionScaleX = 1;
            _transitionScaleY = 1;
            _transitionPivot = new Point(0.5, 0.5);
            VisibleState = VisibleState.Hidden;
            _args = args;
            // These two handlers are removed again in OnReleaseDialogAsync.
            ServerCapabilities.ServerCapabilitiesChanged += ServerCapabilities_ServerCapabilitiesChanged;
            IsScreenSharing.ValueChanged += IsScreenSharing_ValueChanged;
            IsAnimationSuspended = true;
            try {
                // Depends on args.SourceViewModel being set, because it is read before anything
                // else.
                IsTeacher = args.SourceViewModel.NoteSession.SignedInUser.PersonalUser.Role == Models.Remote.Role.Teacher;
                BitmapImage cache;
                // The cache may come back null. The cached image, when present, stands in for the
                // content and its size while the document data downloads.
                SourceViewModel.TryGetPreparingImage(out cache);
                PreparingImage = cache;
                // Raised before the bind so that bindings already see the new title, teacher state
                // and navigation state during the download.
                OnSourceViewModelChanged();
                await BindDocumentAsync(cancellationToken);
            } finally {
                PreparingImage = null;
                IsAnimationSuspended = false;
            }
        }

        /// <summary>
        /// Removes the handlers first and then unbinds while _args is still set, because
        /// UnbindDocumentAsync reaches the view and the card through SourceViewModel. Only after
        /// that are args cleared and defaults raised.
        /// </summary>
        protected override async Task OnReleaseDialogAsync()
        {
            IsScreenSharing.ValueChanged -= IsScreenSharing_ValueChanged;
            ServerCapabilities.ServerCapabilitiesChanged -= ServerCapabilities_ServerCapabilitiesChanged;
            await UnbindDocumentAsync();
            _args = null;
            _transitionScaleX = 1;
            _transitionScaleY = 1;
            _transitionPivot = new Point(0.5, 0.5);
            VisibleState = VisibleState.Hidden;
            PreparingImage = null;
            SlideOutImage = null;
            ContentLocation = SlideInPanelContentLocation.Center;
            OnSourceViewModelChanged();
        }

        private void ServerCapabilities_ServerCapabilitiesChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(CanScreenSharing));
            OnPropertyChanged(nameof(CanScreenSharingDelegation));
            OnPropertyChanged(nameof(CanEditAnnotation));
            OnPropertyChanged(nameof(CanSendBack));
            OnPropertyChanged(nameof(DesignateMessage));
        }

        /// <summary>
        /// Has two paths. When the server supports quick send-back and the user setting enables it,
        /// the document is replied to by id. Otherwise every card in the view is packed into a
        /// CardClip and sent to the publisher. Both paths save a pending edit first and mark the
        /// reply done. The notification shows only after success, because an exception skips the
        /// line that sets it.
        /// </summary>
        private async Task SendBackAsync()
        {
            var serverCapabilities = _args.SourceViewModel.NoteSession.SignedInUser.GetCapabilities();
            if (serverCapabilities.IsQuickSendbackSupported && _userSettingsRepository.IsQuickSendbackEnabled()) {
                _showSentBackNotification.Value = false;
                var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true);
                // The waiting dialog is exposed through ExportProgressDialog only inside the try,
                // and the finally block clears it before the dialog is disposed.
                using (waitingDialog) {
                    waitingDialog.Message = _resourceLoader.GetString("Code_Sending");
                    ExportProgressDialog = waitingDialog;
                    try {
                        if (SelectedCard != null) {
                            if (SelectedCard.EditMode != CardEditMode.Nothing) {
                                await SaveChangedAsync(SelectedCard, waitingDialog.CancellationToken);
                            }
                        }
                        var documentId = SourceViewModel.DocumentId;
                        await SourceViewModel.NoteSession.ReplyDocumentAsync(documentId,
                                                                             waitingDialog.CancellationToken,
                                                                             new Progress<AmountOfDataTransferred>(entry => {
                            waitingDialog.ProgressPercentage = entry.Percentage;
                        }));
                        (SourceViewModel as ISubmitDocumentViewModel)?.SetReplyStatusToDone();
                    } finally {
                        ExportProgressDialog = null;
                    }
                }
                _showSentBackNotification.Value = true;
            } else {
                // With no publisher there is nobody to send to, so the method returns before any
                // dialog is shown.
                var publisher = SourceViewModel.Publisher;
                if (publisher == null) {
                    return;
                }
                _showSentBackNotification.Value = false;
                var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true);
                using (waitingDialog) {
                    waitingDialog.Message = _resourceLoader.GetString("Code_Sending");
                    ExportProgressDialog = waitingDialog;
                    try {
                        if (SelectedCard != null) {
                            if (SelectedCard.EditMode != CardEditMode.Nothing) {
                                await SaveChangedAsync(SelectedCard, waitingDialog.CancellationToken);
                            }
                        }
                        // The cards are taken in view order and tagged with the signed-in user
                        // before they are sent.
                        var cards = from entry in PreviewView.Cast<CardViewModel>()
                                    select entry.Card;
                        var cardClip = CardClip.From(cards, SourceViewModel.NoteSession.SignedInUser.PersonalUser.ToTag());
                        // Head cards are those with no Socket. Walking each head to the end of its
                        // series visits every chained card once per series, and each card is
                        // prepared before the upload.
                        var headCards = from entry in cardClip
                                        where entry.Socket == null
                                        select entry;
                        foreach (var sourceHead in headCards) {
                            foreach (var sourceCard in sourceHead.EnumerateUntilEndOfSeries()) {
                                await QuickSendBackUtils.PrepareCardFromDocumentAsync(SourceViewModel.NoteSession,
                                                                                      sourceCard,
                                                                                      waitingDialog.CancellationToken);
                            }
                        }
                        var documentId = SourceViewModel.DocumentId;
                        await SourceViewModel.NoteSession.SendBackCardsAsync(documentId,
                                                                             cardClip,
                                                                             new[] { publisher },
                                                                             waitingDialog.CancellationToken,
                                                                             new Progress<UploadProgressInfo>(entry => {
                                                                                 waitingDialog.ProgressPercentage = entry.TotalProgressPercentage;
                                                                             }));
                        (SourceViewModel as ISubmitDocumentViewModel)?.SetReplyStatusToDone();
                    } finally {
                        ExportProgressDialog = null;
                    }
                }
                _showSentBackNotification.Value = true;
            }
        }

        private void IsScreenSharing_ValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(DesignateMessage));
        }

        /// <summary>
        /// The order matters. The data is prepared first, with progress setting IsDownloading, and
        /// a cancelled token throws before any subscription exists. Then the card at the current
        /// position is selected and activated, and last the view, timer, screen-sharing and print
        /// hooks are made for UnbindDocumentAsync to undo.
        /// </summary>
        private async Task BindDocumentAsync(CancellationToken cancellationToken)
        {
            ShouldDrawPaletteShowing = DrawingSettings.IsPenSelected;
            await SourceViewModel.PrepareDocumentDataAsync(cancellationToken,
                                                           new Progress<AmountOfDataTransferred>(UpdateDownloadPercentage));
            IsDownloading = false;
            cancellationToken.ThrowIfCancellationRequested();
            SourceViewModel.DocumentData.IsVisibleControl.ValueChanged += HandleAutoDelayControlEvent;
            OnSourceViewModelChanged();
            var position = SourceViewModel.DocumentView.CurrentPosition;
            // A view with no current item reports -1, which is clamped to 0 so that the first card
            // is selected.
            if (position < 0) {
                position = 0;
            }
            var card = (CardViewModel)SourceViewModel.DocumentView[position];
            // The card starts at its in-point, and KeepCurrentSeconds is raised only around the
            // assignment to SelectedCard. The finally block lowers it even if the assignment
            // throws.
            card.CurrentSeconds = card.InSeconds;
            card.KeepCurrentSeconds = true;
            try {
                SelectedCard = card;
            } finally {
                card.KeepCurrentSeconds = false;
            }
            SelectedIndex = position;
            card.PlayEndedCommand = PlayEndedCommand;
            // Removing the handler before adding it keeps it from being attached twice if this
            // card was already hooked.
            card.IsPlayingChanged -= HandleAutoDelayControlEvent;
            card.IsPlayingChanged += HandleAutoDelayControlEvent;
            card.Activate();
            UpdateCollectionProperties();
            SourceViewModel.DocumentView.CurrentChanging += View_CurrentChanging;
            SourceViewModel.DocumentView.CurrentChanged += View_CurrentChanged;
            // Five seconds after HandleAutoDelayControlEvent starts it, the timer calls
            // AutoHideControl.
            _delayProcessTimer = new DelayProcessTimer(TimeSpan.FromSeconds(5), AutoHideControl);
            _authorPresentationEndToken = _screenSharingAuthorPresentationEndEvent.Subscribe(OnAuthorPresentationEnd);
            ScreenSharingSyncState.ReceiverStateChanged += _screenSharingSyncState_ReceiverStateChanged;
            _printScenePeriod = _printService.PushCallback(this);
            _printTaskEventToken = _printTaskEvent.Subscribe(OnPrintEvent, ThreadOption.UIThread);
        }

        /// <summary>
        /// Undoes BindDocumentAsync: saves the selected card's edit and lets go of the document's
        /// view, its card and the subscriptions made for it.
        /// </summary>
        private async Task UnbindDocumentAsync()
        {
            _printTaskEventToken?.Dispose();
            _printTaskEventToken = null;
            _printScenePeriod?.Dispose();
            _printScenePeriod = null;
            _authorPresentationEndToken?.Dispose();
            _authorPresentationEndToken = null;
            // The timer and tokens are released before the early return below, so they go even
            // when no view exists.
            ScreenSharingSyncState.ReceiverStateChanged -= _screenSharingSyncState_ReceiverStateChanged;
            _delayProcessTimer?.Dispose();
            _delayProcessTimer = null;
            // With no view there was no successful bind of the view, so the view, data and card
            // hooks are left alone.
            if (SourceViewModel?.DocumentView == null) {
                return;
            }
            SourceViewModel.DocumentView.CurrentChanging -= View_CurrentChanging;
            SourceViewModel.DocumentView.CurrentChanged -= View_CurrentChanged;
            SourceViewModel.DocumentData.IsVisibleControl.ValueChanged -= HandleAutoDelayControlEvent;
            var card = SelectedCard;
            if (card != null) {
                // CancellationToken.None is used so that a pending annotation edit is still saved
                // while the dialog closes or the document changes.
                await EndEditAsync(card, CancellationToken.None);
                card.PlayEndedCommand = null;
                card.IsPlayingChanged -= HandleAutoDelayControlEvent;
                card.Pause();
                card.Deactivate();
                SelectedCard = null;
            }
        }

        protected override async Task OnAbortDialogAsync()
        {
            await _webCardBrowserDialogViewModel.AbortDialogAsync();
        }

        private void UpdateDisplayCurrentFramePosition()
        {
            // Shows a one-based position, so position 0 of 5 reads "1 / 5". With no view the text
            // is empty.
            DisplayCurrentFramePosition = PreviewView == null ? string.Empty : string.Format(CultureInfo.CurrentUICulture, "{0} / {1}", PreviewView.CurrentPosition + 1, PreviewView.Count);
        }

        private void UpdateCollectionProperties()
        {
            OnPropertyChanged(nameof(CanMovePrev));
            OnPropertyChanged(nameof(CanMoveNext));
            UpdateDisplayCurrentFramePosition();
        }

        /// <summary>
        /// Re-announces every property derived from SourceViewModel or _args, and re-queries the
        /// two document commands. It must run after any change to the document in front or to
        /// _args.
        /// </summary>
        private void OnSourceViewModelChanged()
        {
            OnPropertyChanged(nameof(IsAsset));
            OnPropertyChanged(nameof(IsVisibleControl));
            OnPropertyChanged(nameof(CanSendBack));
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(DesignateMessage));
            OnPropertyChanged(nameof(PreviewView));
            OnPropertyChanged(nameof(CanMovePrevDocument));
            OnPropertyChanged(nameof(CanMoveNextDocument));
            _prevDocumentCommand.RaiseCanExecuteChanged();
            _nextDocumentCommand.RaiseCanExecuteChanged();
            UpdateCollectionProperties();
        }

        /// <summary>
        /// Acts only when the message parses as a fullscreen command from this user and this client
        /// for this document. It then resets the zoom of the named page's card, pauses and seeks it
        /// to the sent time, and moves the view there without animation. EndAuthorPresentation runs
        /// whenever the dialog is enabled and a source exists, even when the message does not
        /// match.
        /// </summary>
        private void OnAuthorPresentationEnd(string message)
        {
            if (!IsEnabled) {
                return;
            }
            if (SourceViewModel == null) {
                return;
            }
            ScreenSharingCommandParser parser;
            if (ScreenSharingCommandParser.TryCreateParser(message, out parser) && parser.ParsePublisher() == SourceViewModel.NoteSession.SignedInUser.PersonalUser.Id && parser.ParseClientId() == ClientConstants.ClientId && parser.ParseType() == "fullscreen") {
                FullscreenSharingCommandParser fullscreenSharingCommand = parser.ParseFullscreenCommand();
                if (fullscreenSharingCommand.ParseDocument(0) == SourceViewModel.DocumentId) {
                    int page = fullscreenSharingCommand.ParsePage(0);
                    double currentSeconds = fullscreenSharingCommand.ParseCurrentSeconds(0);
                    var documentView = PreviewView;
                    if (documentView != null) {
                        if (documentView[page] is CardViewModel cardViewModel) {
                            cardViewModel.RequestZoom(new DXZoom {
                                Scale = 1,
                                Center = new Point(0.5, 0.5)
                            });
                            cardViewModel.Pause();
                            cardViewModel.BeginSeeking(currentSeconds);
                            cardViewModel.EndSeeking();
                        }
                        // The move raises View_CurrentChanging and View_CurrentChanged, which do
                        // the card swap. It is skipped when the page is already current.
                        if (documentView.CurrentPosition != page) {
                            IsAnimationSuspended = true;
                            try {
                                documentView.MoveCurrentToPosition(page);
                            } finally {
                                IsAnimationSuspended = false;
                            }
                        }
                    }
                }
            }
            SourceViewModel.EndAuthorPresentation();
        }

        /// <summary>
        /// In any of the four listed full-screen or comparison receiver behaviours, the selected
        /// card is paused.
        /// </summary>
        private void _screenSharingSyncState_ReceiverStateChanged(object sender, EventArgs e)
        {
            ScreenReceiverBehavior behavior = ScreenSharingSyncState.ReceiverState.Behavior;
            if (behavior == ScreenReceiverBehavior.AsObserverInFullscreen || behavior == ScreenReceiverBehavior.AsReceiverInComparison || behavior == ScreenReceiverBehavior.AsReceiverInFullscreen || behavior == ScreenReceiverBehavior.AsPresenterInFullscreen) {
                if (SelectedCard == null) {
                    return;
                }
                SelectedCard.Pause();
            }
        }

        /// <summary>
        /// An async void event handler, so every exception is caught here. A null token provider
        /// means the dialog is not running. The leaving position is copied before the semaphore
        /// wait, because a later View_CurrentChanging may overwrite the field while this run waits.
        /// </summary>
        private async void View_CurrentChanged(object sender, object e)
        {
            ICollectionView view = PreviewView;
            if (view == null) {
                return;
            }
            ICancellationTokenProvider cancellationTokenProvider = TryGetDialogCancellationToken();
            if (cancellationTokenProvider == null) {
                return;
            }
            int unloadingPosition = _unloadingPosition;
            try {
                using (_showProgressState.BeginProcessing())
                using (var semaphoreToken = _semaphoreContext.GetToken())
                using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationTokenProvider.Token))
                using (ProcessState.BeginProcessing())
                using (_moveCurrentState.BeginProcessing()) {
                    int currentPosition = view.CurrentPosition;
                    CardViewModel unloadingCard = null;
                    // When the view moves from 2 to 3, card 2 is unloaded and card 3 becomes
                    // current. A position equal to the leaving one unloads nothing.
                    if (unloadingPosition >= 0 && currentPosition != unloadingPosition) {
                        unloadingCard = view[unloadingPosition] as CardViewModel;
                    }
                    CardViewModel currentCard = null;
                    if (currentPosition >= 0) {
                        currentCard = view[currentPosition] as CardViewModel;
                    }
                    // Read before the old card is paused, so that a slideshow in progress carries
                    // over to the new card.
                    bool wasInSlideshow = unloadingCard != null && unloadingCard.IsPlaying && unloadingCard.InSlideshow;
                    if (unloadingCard != null && currentCard != null) {
                        // The edit mode passes to the new card, so an annotation session continues
                        // across pages.
                        currentCard.EditMode = unloadingCard.EditMode;
                    }
                    if (unloadingCard != null) {
                        unloadingCard.IsPlayingChanged -= HandleAutoDelayControlEvent;
                        unloadingCard.Pause();
                        unloadingCard.PlayEndedCommand = null;
                        unloadingCard.KeepCurrentSeconds = true;
                    }
                    if (currentCard != null) {
                        currentCard.CurrentSeconds = currentCard.InSeconds;
                        currentCard.KeepCurrentSeconds = true;
                        try {
                            SelectedCard = currentCard;
                        } finally {
                            currentCard.KeepCurrentSeconds = false;
                        }
                        SelectedIndex = currentPosition;
                        currentCard.PlayEndedCommand = PlayEndedCommand;
                        currentCard.IsPlayingChanged -= HandleAutoDelayControlEvent;
                        currentCard.IsPlayingChanged += HandleAutoDelayControlEvent;
                        if (wasInSlideshow) {
                            currentCard.Slideshow();
                        }
                        currentCard.Activate();
                    }
                    // The new card is shown and activated before the old card's edit is saved, so
                    // a slow save does not delay the page change. The old card is then deactivated
                    // and its KeepCurrentSeconds flag cleared.
                    if (unloadingCard != null) {
                        await EndEditAsync(unloadingCard, cancellationTokenProvider.Token);
                        unloadingCard.Deactivate();
                        unloadingCard.KeepCurrentSeconds = false;
                    }
                    if (currentCard == null && unloadingCard == null) {
                        SelectedCard = null;
                        SelectedIndex = -1;
                    }
                    UpdateCollectionProperties();
                    SourceViewModel?.HandleCurrentFrameChanged();
                }
            } catch (OperationCanceledException) {
                // A cancel moves the view back to the recorded leaving position. That move raises
                // the change events again.
                view.MoveCurrentToPosition(_unloadingPosition);
            } catch (Exception ex) {
                // The exception service decides whether the error ends the dialog. A true result
                // closes it as a cancel.
                if (_exceptionHandlingService.HandleException(ex)) {
                    CancelDialog();
                }
            } finally {
                cancellationTokenProvider.Dispose();
            }
        }

        /// <summary>
        /// Cancels any move while the dialog is disabled, while a swap is still running, or when no
        /// view exists. Otherwise it records where the view was for View_CurrentChanged.
        /// </summary>
        private void View_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            ICollectionView previewView = PreviewView;
            if (!IsEnabled || _moveCurrentState.IsProcessing || previewView == null) {
                e.Cancel = true;
                return;
            }
            _unloadingPosition = previewView.CurrentPosition;
        }

        /// <summary>
        /// Works only for material box assets. The picker offers just the asset's own extension.
        /// Cancelling the picker returns before any download. A failed copy throws past the closing
        /// message, and ExportProgressDialog is still cleared.
        /// </summary>
        private async Task ExtractToFileAsync()
        {
            var source = SourceViewModel as MaterialBoxAssetViewModel;
            if (source == null) {
                return;
            }
            var savePicker = new FileSavePicker();
            savePicker.SuggestedFileName = source.MaterialName;
            savePicker.SuggestedStartLocation = PickerLocationId.Downloads;
            savePicker.SettingsIdentifier = "Downloads";
            var extension = source.FileExtension;
            savePicker.FileTypeChoices.Add(extension, new[] { extension });
            var file = await savePicker.PickSaveFileAsync();
            if (file == null) {
                return;
            }
            var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true);
            using (waitingDialog) {
                waitingDialog.Message = _resourceLoader.GetString("Code_Saving");
                ExportProgressDialog = waitingDialog;
                try {
                    var candidate = await source.GetAssetFileAsync(waitingDialog.CancellationToken, new Progress<AmountOfDataTransferred>(entry => {
                        waitingDialog.ProgressPercentage = entry.Percentage;
                    }));
                    await candidate.CopyAndReplaceAsync(file).AsTask(waitingDialog.CancellationToken);
                } finally {
                    ExportProgressDialog = null;
                }
            }
            // 保存完了のメッセージダイアログを表示。
            var commands = new List<ResourceDialogCommand>();
            commands.Add(new ResourceDialogCommand { Id = true, Label = new ResourceStringResolver("Code_OpenWithOtherApp") });
            commands.Add(new ResourceDialogCommand { Id = false, Label = new ResourceStringResolver("Code_Close"), CommandType = DialogCommandType.Cancel });
            // The dialog reports the Id of the command chosen. A null result returns, true opens
            // the saved file with an app chooser, and false does nothing more.
            var id = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", file.Path), commands);
            if (id == null) {
                return;
            }
            if ((bool)id) {
                var options = new LauncherOptions();
                options.DisplayApplicationPicker = true;
                await Launcher.LaunchFileAsync(file, options);
            }
        }

        /// <summary>
        /// While screen sharing, this command only toggles the controls. Otherwise it opens the
        /// read-only browser for a web page card, and it shows the controls again once the browser
        /// closes.
        /// </summary>
        private async Task BrowseAsync()
        {
            if (IsScreenSharing.Value) {
                ToggleVisibleControl();
                return;
            }
            var cardViewModel = SelectedCard as WebPageCardViewModel;
            if (cardViewModel == null) {
                return;
            }
            cardViewModel.Pause();
            await _webCardBrowserDialogViewModel.ShowDialogAsync(cardViewModel);
            IsVisibleControl.Value = true;
        }

        /// <summary>
        /// For the user's own document this toggles screen sharing, checking the network only when
        /// turning sharing on. For anyone else's document it asks the source to designate that
        /// author as presenter. The selected card is paused in both cases.
        /// </summary>
        private void DesignatePresenter()
        {
            if (!IsEnabled) {
                return;
            }
            var source = SourceViewModel;
            if (source == null) {
                return;
            }
            SelectedCard?.Pause();
            if (source.Publisher.Id == source.NoteSession.SignedInUser.PersonalUser.Id) {
                if (IsScreenSharing.Value) {
                    IsScreenSharing.Value = false;
                } else {
                    _networkStatusMonitor.EnsureOnline();
                    IsScreenSharing.Value = true;
                }
            } else {
                source.DesignateAuthorToPresenter();
            }
        }

        /// <summary>
        /// Uses the dialog's token, so closing the dialog cancels the save. The provider is
        /// disposed in every case.
        /// </summary>
        private async Task EndEditAnnotations()
        {
            var dialogCancellationToken = TryGetDialogCancellationToken();
            if (dialogCancellationToken == null) {
                return;
            }
            try {
                await EndEditAsync(SelectedCard, dialogCancellationToken.Token);
                _trajectoryPointerViewViewModel.EndTrajectoryPointer();
            } finally {
                dialogCancellationToken.Dispose();
            }
        }

        /// <summary>
        /// The edit mode goes back to Nothing only after the save completes. A failed or cancelled
        /// save leaves the card in its edit mode.
        /// </summary>
        private async Task EndEditAsync(CardViewModel cardViewModel, CancellationToken cancellationToken)
        {
            if (cardViewModel != null && cardViewModel.EditMode != CardEditMode.Nothing) {
                await SaveChangedAsync(cardViewModel, cancellationToken);
                cardViewModel.EditMode = CardEditMode.Nothing;
            }
        }

        /// <summary>
        /// Without a source there is nowhere to save, so the method returns quietly.
        /// </summary>
        private async Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken)
        {
            if (SourceViewModel == null) {
                return;
            }
            await SourceViewModel.SaveChangedAsync(cardViewModel, cancellationToken, _showProgressState, new Progress<AmountOfDataTransferred>());
        }

        /// <summary>
        /// Needs both a selected card and a view. It shows the controls and pauses playback before
        /// editing starts, and then picks a tool that suits the user's role.
        /// </summary>
        private void BeginEditAnnotaions()
        {
            var card = SelectedCard;
            if (card == null || SourceViewModel?.DocumentView == null) {
                return;
            }
            _networkStatusMonitor.EnsureOnline();
            IsVisibleControl.Value = true;
            card.Pause();
            card.IsAnnotationEditing = true;
            RetrieveDrawingToolSelection();
        }

        private void ToggleScreenSharing()
        {
            if (!IsScreenSharing.Value) {
                _networkStatusMonitor.EnsureOnline();
            }
            IsScreenSharing.Value = !IsScreenSharing.Value;
        }

        /// <summary>
        /// The controls do not toggle while the card is being edited, seeked or narration-recorded,
        /// or while the trajectory pointer is on. The same guard appears in AutoHideControl.
        /// </summary>
        private void ToggleVisibleControl()
        {
            var preview = PreviewView;
            var card = SelectedCard;
            if (preview == null || card == null || card.IsEditing || card.IsSeeking || card.IsNarrationRecording || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled) {
                return;
            }
            IsVisibleControl.Value = !IsVisibleControl.Value;
        }

        /// <summary>
        /// The timer callback. It only ever hides the controls, and under the same guards as
        /// ToggleVisibleControl.
        /// </summary>
        private void AutoHideControl()
        {
            if (!_isAutoHideControlEnabled) {
                return;
            }
            var preview = PreviewView;
            var card = SelectedCard;
            if (preview == null || card == null || card.IsEditing || card.IsSeeking || card.IsNarrationRecording || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled) {
                return;
            }
            IsVisibleControl.Value = false;
        }

        /// <summary>
        /// Hooked to the card's IsPlayingChanged and to the controls' ValueChanged. The timer
        /// restarts only while auto-hide is on, a card is playing and the controls are visible, and
        /// any other combination stops it.
        /// </summary>
        private void HandleAutoDelayControlEvent(object sender, EventArgs e)
        {
            if (_delayProcessTimer == null) {
                return;
            }
            var card = SelectedCard;
            if (_isAutoHideControlEnabled && card != null && card.IsPlaying && IsVisibleControl.Value) {
                _delayProcessTimer.Start();
            } else {
                _delayProcessTimer.Stop();
            }
        }

        /// <summary>
        /// A document that can be submitted is marked read only while the dialog is enabled. The
        /// dialog is cancelled either way.
        /// </summary>
        public void CancelDialog()
        {
            if (IsEnabled) {
                (SourceViewModel as ISubmitDocumentViewModel)?.MakeAsRead();
            }
            Cancel();
        }

        /// <summary>
        /// Ignored until the document data is prepared, which matches ShowDialogAsync only
        /// submitting with data.
        /// </summary>
        private void SubmitDialog()
        {
            if (SourceViewModel?.DocumentData == null) {
                return;
            }
            Submit();
        }

        /// <summary>
        /// During a playing slideshow the view advances a page. With Count 4 at position 3, the
        /// next position 4 is not below 4, so playback stops and the controls show. A refused move,
        /// such as one cancelled by View_CurrentChanging, also pauses and shows the controls.
        /// Outside a slideshow the card simply stops.
        /// </summary>
        private void OnPlayEnded()
        {
            var view = PreviewView;
            var card = SelectedCard;
            if (card == null) {
                return;
            }
            if (view != null && card.IsPlaying && card.InSlideshow) {
                IsAnimationSuspended = true;
                try {
                    var nextPosition = view.CurrentPosition + 1;
                    if (nextPosition >= view.Count) {
                        card.Pause();
                        IsVisibleControl.Value = true;
                    } else if (!view.MoveCurrentToPosition(nextPosition)) {
                        SelectedCard?.Pause();
                        IsVisibleControl.Value = true;
                    }
                } finally {
                    IsAnimationSuspended = false;
                }
            } else {
                card.Pause();
                IsVisibleControl.Value = true;
            }
        }

        /// <summary>
        /// Students, and teachers on servers without document attachment, get the laser pointer.
        /// Everyone else gets the pen.
        /// </summary>
        private void RetrieveDrawingToolSelection()
        {
            if (!IsTeacher || !ServerCapabilities.IsDocumentAttachmentSupported) {
                SelectLaserPointer();
                return;
            }
            SelectPen();
        }

        private void SelectEraser()
        {
            DrawingSettings.IsEraserSelected = true;
            ShouldDrawPaletteShowing = false;
            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        private void SelectPen()
        {
            DrawingSettings.IsPenSelected = true;
            ShouldDrawPaletteShowing = true;
            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        /// <summary>
        /// When panning is already selected the toggle returns to the pen. Otherwise it switches to
        /// the laser pointer, which also selects panning.
        /// </summary>
        private void ToggleLaserPointer()
        {
            if (DrawingSettings.IsPanningSelected) {
                SelectPen();
                return;
            }
            SelectLaserPointer();
        }

        private void SelectLaserPointer()
        {
            DrawingSettings.IsPanningSelected = true;
            ShouldDrawPaletteShowing = false;
            _trajectoryPointerViewViewModel.BeginTrajectoryPointer();
        }

        /// <summary>
        /// An async void entry point. While sharing, it ends the annotation edit and sharing and
        /// then reports a sharing error. Otherwise it reports an annotation error only when an edit
        /// was actually cancelled.
        /// </summary>
        public async void OnOffline()
        {
            if (!IsEnabled) {
                return;
            }
            if (IsScreenSharing.Value) {
                CancelEditAnnotations();
                IsScreenSharing.Value = false;
                await _messageDialogService.ShowResourceAsync("Code_ScreenSharingOfflineErrorMessage");
            } else if (CancelEditAnnotations()) {
                await _messageDialogService.ShowResourceAsync("Code_AnnotationEditingOfflineErrorMessage");
            }
        }

        /// <summary>
        /// Drops the edit without saving and refreshes the card to undo it on screen. The return
        /// value tells the caller whether anything was cancelled.
        /// </summary>
        private bool CancelEditAnnotations()
        {
            var cardViewModel = SelectedCard;
            if (cardViewModel != null && cardViewModel.EditMode != CardEditMode.Nothing) {
                cardViewModel.EditMode = CardEditMode.Nothing;
                _trajectoryPointerViewViewModel.EndTrajectoryPointer();
                cardViewModel.Refresh();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lays one bitmap on a page-sized canvas. Under layout adjustment with mismatched
        /// orientation, the image is fitted into the swapped area and turned 90° about its centre.
        /// For example, a 533×800 fit in an 800×600 area is offset by (133.5, -100) and so ends up
        /// 800×533 and centred. Matching orientation centres the fit. Without adjustment the fit
        /// sits at the area's top-left corner.
        /// </summary>
        private static UIElement CreatePrintContent(
            PrintPageDescription desc,
            bool isContentLayoutAdjusting,
            BitmapImage bitmap)
        {
            var canvas = new Canvas { Width = desc.PageSize.Width, Height = desc.PageSize.Height };
            if (isContentLayoutAdjusting && (
                desc.ImageableRect.Width > desc.ImageableRect.Height && bitmap.PixelWidth < bitmap.PixelHeight ||
                desc.ImageableRect.Width < desc.ImageableRect.Height && bitmap.PixelWidth > bitmap.PixelHeight
                )) {
                var rect = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Height, desc.ImageableRect.Width);
                var image = new Image { Source = bitmap, Width = rect.Width, Height = rect.Height, Stretch = Stretch.Uniform };
                var transform = new RotateTransform();
                transform.Angle = 90;
                image.RenderTransform = transform;
                image.RenderTransformOrigin = new Point(0.5, 0.5);
                double pivotX = desc.ImageableRect.Width * 0.5 - rect.Width * 0.5;
                double pivotY = desc.ImageableRect.Height * 0.5 - rect.Height * 0.5;
                Canvas.SetLeft(image, desc.ImageableRect.X + pivotX);
                Canvas.SetTop(image, desc.ImageableRect.Y + pivotY);
                canvas.Children.Add(image);
                return canvas;
            } else if (isContentLayoutAdjusting) {
                var rect = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Width, desc.ImageableRect.Height);
                var image = new Image { Source = bitmap, Width = rect.Width, Height = rect.Height, Stretch = Stretch.Uniform };
                Canvas.SetLeft(image, desc.ImageableRect.X + rect.X);
                Canvas.SetTop(image, desc.ImageableRect.Y + rect.Y);
                canvas.Children.Add(image);
                return canvas;
            } else {
                // 印刷可能範囲をアスペクト比を変えないで埋める
                var rect = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Width, desc.ImageableRect.Height);
                var image = new Image { Source = bitmap, Width = rect.Width, Height = rect.Height, Stretch = Stretch.Uniform };
                Canvas.SetLeft(image, desc.ImageableRect.X);
                Canvas.SetTop(image, desc.ImageableRect.Y);
                canvas.Children.Add(image);
                return canvas;
            }
        }

        /// <summary>
        /// When the print preview opens, the selected card is paused and the controls are shown.
        /// </summary>
        private void OnPrintEvent(PrintTaskEventPayload payload)
        {
            if (payload.State == PrintTaskState.Previewing) {
                var card = SelectedCard;
                if (card != null) {
                    card.Pause();
                    IsVisibleControl.Value = true;
                }
            }
        }

        private async Task PrintAsync()
        {
            await PrintManager.ShowPrintUIAsync();
        }

        /// <summary>
        /// The file name comes from the source's default export name with invalid characters
        /// escaped and a clip limit of 100. Without a view nothing is exported. A null file means
        /// the user backed out of the picker.
        /// </summary>
        private async Task SaveAsPdfAsync()
        {
            string name;
            if (SourceViewModel?.DocumentView != null) {
                name = StringHelper.Clip(RemoteDataHelper.EscapeInvalidFileNameChars(SourceViewModel.DefaultExportFileName), 100);
            } else {
                return;
            }
            var file = await SaveAsPdfAsync(name);
            if (file == null) {
                return;
            }
            // 保存完了のメッセージダイアログを表示。
            var commands = new List<ResourceDialogCommand>();
            commands.Add(new ResourceDialogCommand { Id = true, Label = new ResourceStringResolver("Code_OpenWithOtherApp") });
            commands.Add(new ResourceDialogCommand { Id = false, Label = new ResourceStringResolver("Code_Close"), CommandType = DialogCommandType.Cancel });
            var id = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", file.Path), commands);
            if (id == null) {
                return;
            }
            if ((bool)id) {
                var options = new LauncherOptions();
                options.DisplayApplicationPicker = true;
                await Launcher.LaunchFileAsync(file, options);
            }
        }

        /// <summary>
        /// The PDF is first written to a temporary file from the note session, held by a detachable
        /// wrapper so it is disposed if the picker is cancelled or any step throws. The wrapper is
        /// detached only after the move into the picked file, and that hands back the StorageFile.
        /// The producer text is the app name and version.
        /// </summary>
        private async Task<StorageFile> SaveAsPdfAsync(string name)
        {
            var producer = string.Format(CultureInfo.InvariantCulture, "{0} {1}", _appPackageInformationService.GetAppName(), _appPackageInformationService.GetVersionString());
            var candidate = await Awaitables.Using(() => new AsyncDetachable<TemporaryFile>()).ProcessAsync(async candidateRef => {
                var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true);
                Func<string, Task<TemporaryFile>> createTempFileCallback = async extension => {
                    return await SourceViewModel.NoteSession.CreateUserTemporaryFileAsync(extension, waitingDialog.CancellationToken);
                };
                using (waitingDialog) {
                    waitingDialog.Message = _resourceLoader.GetString("Code_ExportingToPdf");
                    ExportProgressDialog = waitingDialog;
                    try {
                        candidateRef.Attach(await CardToPdf.CreatePdfFileAsync(createTempFileCallback, producer, PreviewView.Cast<CardViewModel>().ToList(), waitingDialog.CancellationToken, new Progress<double>(entry => {
                            waitingDialog.ProgressPercentage = ProgressUtils.ClampProgressPercentage(entry);
                        })));
                    } finally {
                        ExportProgressDialog = null;
                        // The controls are shown again whether the export succeeds or fails.
                        IsVisibleControl.Value = true;
                    }
                }
                var savePicker = new FileSavePicker();
                savePicker.SuggestedFileName = name;
                savePicker.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
                // 1つのピッカーに対して同じ保存パスを使用
                savePicker.SettingsIdentifier = "DocumentsLibrary";
                savePicker.FileTypeChoices.Add("PDF", FileExtensions.PdfFileExtensions.ToList());
                var pickedFile = await savePicker.PickSaveFileAsync();
                if (pickedFile == null) {
                    return null;
                }
                using (_showProgressState.BeginProcessing()) {
                    await candidateRef.Ref.Ref.MoveAndReplaceAsync(pickedFile);
                }
                return candidateRef.Detach().Detach();
            });
            return candidate;
        }

        /// <summary>
        /// The guard repeats the command's can-execute test. The recorded values shape the rect
        /// that GetScreenRect returns while the dialog hides.
        /// </summary>
        private void CancelDialogForPinchOut(DXPinchOutCommandArgs arg)
        {
            // AsZoomDialog: スケール値とピボットを記録する
            if (!IsComparing && IsScreenSharing.Value) {
                return;
            }
            _transitionScaleX = arg.ScaleX;
            _transitionScaleY = arg.ScaleY;
            _transitionPivot = arg.Pivot;
            CancelDialog();
        }

        /// <summary>
        /// With no args or no callback, the neighbour is null, so the navigation that depends on it
        /// is disabled.
        /// </summary>
        private IDocumentPreviewSourceViewModel TryGetPrevDocument(IDocumentPreviewSourceViewModel source)
        {
            return _args?.TryGetPrevDocument?.Invoke(source);
        }

        private IDocumentPreviewSourceViewModel TryGetNextDocument(IDocumentPreviewSourceViewModel source)
        {
            return _args?.TryGetNextDocument?.Invoke(source);
        }

        private void OnReplacePreview(IDocumentPreviewSourceViewModel prev, IDocumentPreviewSourceViewModel next)
        {
            _args?.OnReplacePreview?.Invoke(prev, next);
        }

        private async Task MoveToPrevDocumentAsync()
        {
            var prev = TryGetPrevDocument(SourceViewModel);
            if (prev == null) {
                return;
            }
            await ChangeDocumentAsync(prev, true, SlideInPanelContentLocation.Left);
        }

        private async Task MoveToNextDocumentAsync()
        {
            var next = TryGetNextDocument(SourceViewModel);
            if (next == null) {
                return;
            }
            await ChangeDocumentAsync(next, false, SlideInPanelContentLocation.Right);
        }

        /// <summary>
        /// Called after SourceViewModel has been replaced, so it describes the document just moved
        /// to. The direction matters only when names are suppressed.
        /// </summary>
        private string GetChangeDocumentMessage(bool toPrev)
        {
            var sourceViewModel = SourceViewModel;
            if (sourceViewModel == null) {
                return null;
            }
            if (sourceViewModel.IsMaterial) {
                return sourceViewModel.MaterialName;
            }
            if (IsNameSuppressed) {
                if (toPrev) {
                    return _resourceLoader.GetString("Code_PrevAnswer");
                }
                return _resourceLoader.GetString("Code_NextAnswer");
            }
            return string.Format(CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_AnswerFormat"), UserNameFormatter.Format(SourceViewModel.Publisher));
        }

        /// <summary>
        /// The edit mode is captured before unbinding, because UnbindDocumentAsync ends any edit
        /// and resets it. The old and new thumbnails cover the slide while the new data loads.
        /// ContentLocation is set to the side and then to Center, so bindings see both changes. Any
        /// failure closes the dialog and is rethrown.
        /// </summary>
        private async Task ChangeDocumentAsync(IDocumentPreviewSourceViewModel replacing,
                                               bool toPrev,
                                               SlideInPanelContentLocation slideInFrom)
        {
            IsAnimationSuspended = true;
            try {
                IsVisibleActionMessage = false;
                MipmapLevel mipmapLevel;
                BitmapImage preparingImage;
                SourceViewModel.TryGetThumbnailCacheImage(MipmapLevel.Level800, out mipmapLevel, out preparingImage);
                SlideOutImage = preparingImage;
                replacing.TryGetThumbnailCacheImage(MipmapLevel.Level800, out mipmapLevel, out preparingImage);
                PreparingImage = preparingImage;
                var cardEditMode = SelectedCard?.EditMode ?? CardEditMode.Nothing;
                await UnbindDocumentAsync();
                // The callback is told of the swap before SourceViewModel changes, so it receives
                // the outgoing document as the first argument.
                OnReplacePreview(SourceViewModel, replacing);
                SourceViewModel = replacing;
                ContentLocation = slideInFrom;
                ContentLocation = SlideInPanelContentLocation.Center;
                OnSourceViewModelChanged();
                ActionMessage = GetChangeDocumentMessage(toPrev);
                IsVisibleActionMessage = true;
                // CancellationToken.None is used because the move is not tied to the dialog's
                // token. An error here still reaches the catch block and closes the dialog.
                await BindDocumentAsync(CancellationToken.None);
                if (cardEditMode == CardEditMode.AnnotationEditing) {
                    BeginEditAnnotaions();
                }
            } catch (Exception) {
                CancelDialog();
                throw;
            } finally {
                PreparingImage = null;
                IsAnimationSuspended = false;
            }
        }

        /// <summary>
        /// The slide-out image is needed only until the slide-in finishes.
        /// </summary>
        private void OnSlideInCompleted()
        {
            SlideOutImage = null;
        }

        /// <summary>
        /// Steps within the view when a next page exists. For example, position 4 of Count 5 gives
        /// 5, which is not below 5, so the next document opens instead.
        /// </summary>
        private async Task MoveToNextAsync()
        {
            var currentDocument = PreviewView;
            if (currentDocument == null) {
                return;
            }
            var position = currentDocument.CurrentPosition + 1;
            if (position < currentDocument.Count) {
                currentDocument.MoveCurrentToPosition(position);
            } else {
                await MoveToNextDocumentAsync();
            }
        }

        private async Task MoveToPrevAsync()
        {
            var currentDocument = PreviewView;
            if (currentDocument == null) {
                return;
            }
            var position = currentDocument.CurrentPosition - 1;
            if (position >= 0) {
                currentDocument.MoveCurrentToPosition(position);
            } else {
                await MoveToPrevDocumentAsync();
            }
        }

        /// <summary>
        /// Each progress report also turns IsDownloading on, and BindDocumentAsync turns it off
        /// when preparation ends.
        /// </summary>
        private void UpdateDownloadPercentage(AmountOfDataTransferred amountOfData)
        {
            DownloadPercentage = amountOfData.Percentage;
            IsDownloading = true;
        }
    }
}
