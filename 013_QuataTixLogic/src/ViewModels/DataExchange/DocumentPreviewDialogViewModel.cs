/*
 * Drives a full-screen preview dialog for a document made of cards: it shows the current card,
 * moves between cards and between whole documents, and handles annotation editing, screen sharing,
 * printing, PDF export, file extraction and sending the cards back. ShowDialogAsync stores the
 * arguments and calls BindDocumentAsync, which downloads the document data, selects the starting
 * card and attaches the collection-view, timer, event-aggregator and print subscriptions.
 * UnbindDocumentAsync detaches the same set, and both release and document swapping call it before
 * the arguments or source change. Card changes arrive as CurrentChanging, which records the old
 * position, followed by CurrentChanged, which swaps the active card under a one-slot semaphore.
 * Most commands are built on the shared ProcessState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using DravoNiaDX;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

using QuataTix.Logic.Events.Print;
using QuataTix.Logic.Events.ScreenSharing;
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Serializing;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Remote.ScreenSharing;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Sessions.Dispensers;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.Trajectory;

namespace QuataTix.Logic.ViewModels.DataExchange {
    public sealed class DocumentPreviewDialogViewModel : DialogSource, IZoomInOutDialogSource, IDocumentPreviewDialogViewModel, IPrintCallback {
        #region Dependencies

        readonly IAppPackageInformationService _appPackageInformationService;
        readonly IExceptionHandlingService _exceptionHandlingService;
        /// <summary>
        /// Fixed at construction; when false, AutoHideControl returns at once and
        /// HandleAutoDelayControlEvent only stops the timer.
        /// </summary>
        readonly bool _isAutoHideControlEnabled;
        readonly IMessageDialogService _messageDialogService;
        /// <summary>
        /// Held for the whole body of View_CurrentChanged; View_CurrentChanging cancels any move
        /// while it is processing, so a second card switch cannot start mid-switch.
        /// </summary>
        readonly ProcessState _moveCurrentState;
        readonly INetworkStatusMonitor _networkStatusMonitor;
        readonly IAsyncCommand _nextDocumentCommand;
        readonly IAsyncCommand _prevDocumentCommand;
        readonly IPrintService _printService;
        readonly PrintTaskEvent _printTaskEvent;
        readonly IResourceLoader _resourceLoader;
        readonly ISafeCommandFactory _safeCommandFactory;
        readonly ScreenSharingAuthorPresentationEndEvent _screenSharingAuthorPresentationEndEvent;
        /// <summary>
        /// Created with one initial and one maximum slot, so View_CurrentChanged bodies run one at
        /// a time in arrival order.
        /// </summary>
        readonly SemaphoreContext _semaphoreContext;
        readonly ProcessState _showProgressState;
        /// <summary>
        /// Cleared when a send-back starts and set again only after the upload returns, so a failed
        /// or canceled upload leaves it false.
        /// </summary>
        readonly BooleanViewModel _showSentBackNotification;
        readonly ITrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;
        readonly ReadOnlyWebCardBrowserDialogViewModel _webCardBrowserDialogViewModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the dependencies, creates the local state objects and builds every command; no
        /// event subscriptions happen here, they are made per show in ShowDialogAsync and
        /// BindDocumentAsync.
        /// </summary>
        public DocumentPreviewDialogViewModel(IAppPackageInformationService appPackageInformationService, IResourceLoader resourceLoader, IEventAggregator eventAggregator, ISafeCommandFactory safeCommandFactory, IExceptionHandlingService exceptionHandlingService, IMessageDialogService messageDialogService, IPrintService printService, INetworkStatusMonitor networkStatusMonitor, IWebBrowseInformationService webBrowseInformationService, IServerCapabilitiesViewModel serverCapabilities, DrawingSettingsViewModel drawingSettingsViewModel, ProcessState showProgressState, BooleanViewModel isScreenSharing, IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel, ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel, bool isAutoHideControlEnabled, BooleanViewModel showSentBackNotification) {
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
            _showSentBackNotification = showSentBackNotification;

            // A negative value means no card has been recorded as leaving; View_CurrentChanged
            // skips the unloading card in that case.
            _unloadingPosition = -1;
            _semaphoreContext = new SemaphoreContext(1, 1);
            _moveCurrentState = new ProcessState();
            ProcessState = new ProcessState();
            DrawingSettings = drawingSettingsViewModel;
            _webCardBrowserDialogViewModel = new ReadOnlyWebCardBrowserDialogViewModel(safeCommandFactory, webBrowseInformationService);

            _screenSharingAuthorPresentationEndEvent = eventAggregator.GetEvent<ScreenSharingAuthorPresentationEndEvent>();
            _printTaskEvent = eventAggregator.GetEvent<PrintTaskEvent>();

            HidePreviewCommand = safeCommandFactory.FromSyncHandler(ProcessState, CancelDialog);
            UseDocumentCommand = safeCommandFactory.FromSyncHandler(ProcessState, SubmitDialog);

            BeginEditAnnotaionsCommand = safeCommandFactory.FromSyncHandler(ProcessState, BeginEditAnnotaions);
            EndEditAnnotationsCommand = safeCommandFactory.FromAsyncHandler(ProcessState, EndEditAnnotations);
            DrawingSelectPenCommand = safeCommandFactory.FromSyncHandler(ProcessState, SelectPen);
            DrawingSelectEraserCommand = safeCommandFactory.FromSyncHandler(ProcessState, SelectEraser);
            DrawingSelectLaserPointerCommand = safeCommandFactory.FromSyncHandler(ProcessState, ToggleLaserPointer);

            // Gets its own ProcessState rather than the shared one, so the end-of-playback handler
            // is not tied to whatever the other commands are doing; ToggleVisibleControlCommand
            // and OnSlideInCompletedCommand follow the same pattern.
            PlayEndedCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), OnPlayEnded);
            ToggleVisibleControlCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), ToggleVisibleControl);
            ToggleScreenSharingCommand = safeCommandFactory.FromSyncHandler(ProcessState, ToggleScreenSharing);
            DesignatePresenterCommand = safeCommandFactory.FromSyncHandler(ProcessState, DesignatePresenter);
            BrowseCommand = safeCommandFactory.FromAsyncHandler(ProcessState, BrowseAsync);
            PrintCommand = safeCommandFactory.FromAsyncHandler(ProcessState, PrintAsync);
            SaveAsPdfCommand = safeCommandFactory.FromAsyncHandler(ProcessState, SaveAsPdfAsync);
            ExtractToFileCommand = safeCommandFactory.FromAsyncHandler(ProcessState, ExtractToFileAsync);

            // Can-execute allows pinch-out closing when comparing or when not screen sharing;
            // CancelDialogForPinchOut repeats the same test before acting.
            HideForPinchOutCommand = safeCommandFactory.FromSyncHandler<DXPinchOutCommandArgs>(ProcessState, CancelDialogForPinchOut, entry => IsComparing || !IsScreenSharing.Value);

            SendBackCommand = safeCommandFactory.FromAsyncHandler(ProcessState, SendBackAsync);

            // Availability comes from the delegates in the dialog arguments;
            // OnSourceViewModelChanged calls RaiseCanExecuteChanged on both document commands so
            // bound buttons re-query it.
            _prevDocumentCommand = safeCommandFactory.FromAsyncHandler(ProcessState, MoveToPrevDocumentAsync, () => CanMovePrevDocument);
            _nextDocumentCommand = safeCommandFactory.FromAsyncHandler(ProcessState, MoveToNextDocumentAsync, () => CanMoveNextDocument);
            OnSlideInCompletedCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), OnSlideInCompleted);

            MovePrevCommand = safeCommandFactory.FromAsyncHandler(ProcessState, MoveToPrevAsync);
            MoveNextCommand = safeCommandFactory.FromAsyncHandler(ProcessState, MoveToNextAsync);
        }
        
        #endregion

        #region Public Properties

        /// <summary>
        /// Private command handed to each card that becomes selected, so that card's end of
        /// playback runs OnPlayEnded; the leaving card has it set back to null.
        /// </summary>
        ICommand PlayEndedCommand { get; }

        int _selectedIndex;
        public int SelectedIndex {
            get { return _selectedIndex; }
            private set { SetProperty(ref _selectedIndex, value); }
        }

        VisibleState _visibleState;
        public VisibleState VisibleState {
            get { return _visibleState; }
            set {
                // InTransition is derived from VisibleState, so it is raised only when the state
                // actually changes.
                if (SetProperty(ref _visibleState, value)) {
                    OnPropertyChanged(nameof(InTransition));
                }
            }
        }
        /// <summary>
        /// Backed by the dialog arguments; before ShowDialogAsync or after release there are no
        /// arguments, reads give null and writes are dropped.
        /// </summary>
        IDocumentPreviewSourceViewModel SourceViewModel {
            get { return _args?.SourceViewModel; }
            set {
                if (_args == null) return;
                _args.SourceViewModel = value;
            }
        }
        bool IsFolded {
            get { return _args?.IsFolded ?? false; }
        }
        bool IsComparing {
            get { return _args?.IsComparing ?? false; }
        }
        bool IsNameSuppressed {
            get { return _args?.IsNameSuppressed ?? false; }
        }
        bool _isTeacher;
        public bool IsTeacher {
            get { return _isTeacher; }
            private set {
                // CanSendBack depends on IsTeacher, so it is re-raised with it.
                if (SetProperty(ref _isTeacher, value)) {
                    OnPropertyChanged(nameof(CanSendBack));
                }
            }
        }
        /// <summary>
        /// True only for a teacher viewing a document published by someone other than the signed-in
        /// user; with no source it is false.
        /// </summary>
        public bool CanSendBack {
            get {
                var entry = SourceViewModel;
                if (entry == null) {
                    return false;
                }
                return IsTeacher && (entry.Publisher.Id != entry.NoteSession.SignedInUser.PersonalUser.Id);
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
        public ScreenSharingSyncState ScreenSharingSyncState {
            // Null when no status view model was supplied.
            get { return ScreenSharingStatusViewViewModel?.SyncState; }
        }
        public BooleanViewModel IsScreenSharing { get; }

        public IWebCardBrowserDialogViewModel WebCardBrowserDialogViewModel {
            get { return _webCardBrowserDialogViewModel; }
        }

        public ITrajectoryPointerSwitch TrajectoryPointerSwitch {
            get { return _trajectoryPointerViewViewModel; }
        }

        public bool InTransition {
            // True in every state except Shown, including Hidden.
            get { return VisibleState != VisibleState.Shown; }
        }

        bool _isAnimationSuspended;
        public bool IsAnimationSuspended {
            get { return _isAnimationSuspended; }
            private set { SetProperty(ref _isAnimationSuspended, value); }
        }

        public DrawingSettingsViewModel DrawingSettings { get; }

        bool _shouldDrawPaletteShowing;
        public bool ShouldDrawPaletteShowing {
            get { return _shouldDrawPaletteShowing; }
            private set { SetProperty(ref _shouldDrawPaletteShowing, value); }
        }

        IWaitingDialogViewModel _exportProgressDialog;
        public IWaitingDialogViewModel ExportProgressDialog {
            get { return _exportProgressDialog; }
            private set { SetProperty(ref _exportProgressDialog, value); }
        }

        bool _isDownloading;
        public bool IsDownloading {
            get { return _isDownloading; }
            private set { SetProperty(ref _isDownloading, value); }
        }

        double _downloadPercentage;
        public double DownloadPercentage {
            get { return _downloadPercentage; }
            private set { SetProperty(ref _downloadPercentage, value); }
        }

        BitmapImage _preparingImage;
        public BitmapImage PreparingImage {
            get { return _preparingImage; }
            private set {
                // ContentSize prefers the preparing image, so a change here changes the reported
                // size.
                if (SetProperty(ref _preparingImage, value)) {
                    OnPropertyChanged(nameof(ContentSize));
                }
            }
        }

        CardViewModel _selectedCard;
        public CardViewModel SelectedCard {
            get { return _selectedCard; }
            private set {
                // When no preparing image is set, ContentSize comes from the selected card, so it
                // is re-raised here as well.
                if (SetProperty(ref _selectedCard, value)) {
                    OnPropertyChanged(nameof(ContentSize));
                }
            }
        }
        
        string _displayCurrentFramePosition;
        public string DisplayCurrentFramePosition {
            get { return _displayCurrentFramePosition; }
            private set { SetProperty(ref _displayCurrentFramePosition, value); }
        }

        public bool IsAsset {
            get {
                if (SourceViewModel == null) {
                    return false;
                }
                // False while no source is loaded.
                return SourceViewModel.IsAsset;
            }
        }

        /// <summary>
        /// Material documents show their name; otherwise a suppressed name shows a fixed resource
        /// string, and only then the publisher's formatted name.
        /// </summary>
        public string Title {
            get {
                var entry = SourceViewModel;
                if (entry == null) {
                    return "";
                }
                if (entry.IsMaterial) {
                    return entry.MaterialName;
                }
                if (IsNameSuppressed) {
                    return _resourceLoader.GetString("Code_Answer");
                }
                return UserNameFormatter.Format(SourceViewModel.Publisher);
            }
        }

        public BooleanViewModel IsVisibleControl {
            // Until document data exists this returns a new object with Value true on every read,
            // so anything written to it before data is prepared is not kept.
            get {
                if (SourceViewModel?.DocumentData == null) {
                    return new BooleanViewModel { Value = true };
                }
                return SourceViewModel.DocumentData.IsVisibleControl;
            }
        }

        /// <summary>
        /// Priority is preparing image, then selected card, then Size.Empty; for example a
        /// 1600x1200 preparing image yields Size(1600,1200) even if a card is already selected.
        /// </summary>
        public Size ContentSize {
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
        public ICollectionView PreviewView {
            // The source must implement IDocumentSourceViewModel; only a null source gives a null
            // view.
            get { return ((IDocumentSourceViewModel) SourceViewModel)?.DocumentView; }
        }

        /// <summary>
        /// On Hiding, a clipped card or one zoomed past 2x gets OnPreviewHiding, one zoomed between
        /// 1x and 2x is asked to zoom back to 1x centered, and one at 1x or less is left alone; for
        /// example scale 1.5 requests a reset while 3.0 calls OnPreviewHiding. Showing and Shown
        /// notify the card before the state is stored.
        /// </summary>
        public void NotifyVisibleState(VisibleState state, bool isClipped) {
            if (state == VisibleState.Hiding) {
                if (SelectedCard != null) {
                    if (isClipped || SelectedCard.CurrentZoom.Scale > 2.0) {
                        SelectedCard.OnPreviewHiding();
                    } else if (SelectedCard.CurrentZoom.Scale > 1.0) {
                        SelectedCard.RequestZoom(new DXZoom { Center = new Point(0.5, 0.5), Scale = 1.0 });
                    }
                }
            } else if (state == VisibleState.Showing || state == VisibleState.Shown) {
                SelectedCard?.OnPreviewShowing();
            }
            VisibleState = state;
        }

        /// <summary>
        /// Gives the screen rectangle the dialog animates to or from, based on the origin
        /// thumbnail's screen rectangle; empty results mean there is no target.
        /// </summary>
        public Rect GetScreenRect() {
            var entry = SourceViewModel?.OriginRectProxy?.Value;
            if (entry == null) {
                return Rect.Empty;
            }
            var source = entry.GetScreenRect();
            if (source.IsEmpty) {
                return Rect.Empty;
            }
            // A folded origin that is not on its first card collapses to a 1x1 rectangle at the
            // origin's center, so the animation shrinks to a point.
            if (IsFolded && SelectedIndex > 0) {
                var center = source.Center();
                return new Rect(center.X, center.Y, 1, 1);
            }
            var rhs = ContentSize;
            if (rhs.IsEmpty) {
                return Rect.Empty;
            }
            // The content is fitted uniformly into the origin rectangle, then scaled by the
            // pinch-out factors around their pivot; with the defaults of 1.0 and a centered pivot
            // the fitted rectangle is unchanged.
            var target = rhs.CreateUniformRect(source);
            var scaled = target.Scale(_transitionScaleX, _transitionScaleY, _transitionPivot);
            return scaled;
        }

        /// <summary>
        /// Set only by CancelDialogForPinchOut, and reset to 1.0 and a centered pivot on every show
        /// and release.
        /// </summary>
        double _transitionScaleX = 1.0;
        double _transitionScaleY = 1.0;
        Point _transitionPivot = new Point(0.5, 0.5);

        public ICommand SendBackCommand { get; }

        public ICommand NextDocumentCommand {
            get { return _nextDocumentCommand; }
        }

        public ICommand PrevDocumentCommand {
            get { return _prevDocumentCommand; }
        }

        SlideInPanelContentLocation _contentLocation;
        /// <summary>
        /// BindableBase-style setter; ChangeDocumentAsync writes a slide direction and then None,
        /// so observers see the direction as one change.
        /// </summary>
        public SlideInPanelContentLocation ContentLocation {
            get { return _contentLocation; }
            private set { SetProperty(ref _contentLocation, value); }
        }

        BitmapImage _slideOutImage;
        /// <summary>
        /// Thumbnail of the outgoing document shown during a document swap; OnSlideInCompleted
        /// clears it.
        /// </summary>
        public BitmapImage SlideOutImage {
            get { return _slideOutImage; }
            private set { SetProperty(ref _slideOutImage, value); }
        }

        public ICommand OnSlideInCompletedCommand { get; }

        #endregion


        #region IWebCardBrowserViewModel Methods

        /// <summary>
        /// Screen sharing, delegation and annotation editing each need both the server capability
        /// and a teacher account.
        /// </summary>
        public bool CanScreenSharing {
            get { return ServerCapabilities.IsScreenSharingSupported && IsTeacher; }
        }

        public bool CanScreenSharingDelegation {
            get { return ServerCapabilities.IsScreenSharingDelegationSupported && IsTeacher; }
        }

        public bool CanEditAnnotation {
            get { return ServerCapabilities.IsDocumentAttachmentSupported && IsTeacher; }
        }

        /// <summary>
        /// Picks the presenter prompt: empty for non-teachers or no source; for one's own document,
        /// an end prompt while sharing, otherwise an answerer or self prompt; for others, answerer
        /// when names are suppressed, otherwise by the publisher's role.
        /// </summary>
        public string DesignateMessage {
            get {
                if (!IsTeacher) return string.Empty;

                var entry = SourceViewModel;
                if (entry == null) return string.Empty;

                if (entry.Publisher.Id == entry.NoteSession.SignedInUser.PersonalUser.Id) {
                    if (IsScreenSharing.Value) return _resourceLoader.GetString("Code_EndPresentation");
                    if (IsNameSuppressed) return _resourceLoader.GetString("Code_DesignateAnswererToPresenter");
                    return _resourceLoader.GetString("Code_DesignateMeToPresenter");
                }

                if (IsNameSuppressed) return _resourceLoader.GetString("Code_DesignateAnswererToPresenter");
                if (entry.Publisher.Role == Role.Teacher) return _resourceLoader.GetString("Code_DesignateTeacherToPresenter");
                return _resourceLoader.GetString("Code_DesignateStudentToPresenter");
            }
        }

        /// <summary>
        /// Asks the argument delegate for a neighbour; a missing delegate or null answer means no
        /// move.
        /// </summary>
        public bool CanMovePrevDocument {
            get { return TryGetPrevDocument(SourceViewModel) != null; }
        }

        public bool CanMoveNextDocument {
            get { return TryGetNextDocument(SourceViewModel) != null; }
        }

        /// <summary>
        /// True when another card follows in this document or a next document exists; for example
        /// position 2 of 3 gives 3 &lt; 3, so it falls back to CanMoveNextDocument.
        /// </summary>
        public bool CanMoveNext {
            get {
                if (PreviewView == null) {
                    return false;
                }
                return PreviewView.CurrentPosition + 1 < PreviewView.Count || CanMoveNextDocument;
            }
        }

        public ICommand MoveNextCommand { get; }

        /// <summary>
        /// True when a card precedes this one or a previous document exists; position 0 depends
        /// only on CanMovePrevDocument.
        /// </summary>
        public bool CanMovePrev {
            get {
                if (PreviewView == null) {
                    return false;
                }
                return PreviewView.CurrentPosition - 1 >= 0 || CanMovePrevDocument;
            }
        }

        public ICommand MovePrevCommand { get; }

        /// <summary>
        /// Sends a copy of this document's cards to its publisher: unsaved edits on the current
        /// card are saved, the cards are wrapped in a clip tagged with the signed-in user, every
        /// card tied to a document page has its layers baked in, and the clip is shared to the
        /// publisher only.
        /// </summary>
        async Task SendBackAsync() {
            var publisher = SourceViewModel.Publisher;
            // Returns before touching the notification when there is no publisher.
            if (publisher == null) {
                return;
            }

            _showSentBackNotification.Value = false;

            var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true);
            using (waitingDialog) {
                waitingDialog.Message = _resourceLoader.GetString("Code_Sending");
                ExportProgressDialog = waitingDialog;

                try {
                    // Saving first makes the clip include the latest strokes of the card being
                    // edited.
                    if (SelectedCard != null && SelectedCard.EditMode != CardEditMode.Nothing) {
                        await SaveChangedAsync(SelectedCard, waitingDialog.CancellationToken);
                    }

                    var cards = PreviewView.Cast<CardViewModel>().Select(entry => entry.Card);
                    var cardClip = CardClip.From(cards, SourceViewModel.NoteSession.SignedInUser.PersonalUser.ToTag());

                    // Only cards with no predecessor are taken, and each one is walked to the end
                    // of its series, so each series is processed once from its head.
                    var prevlessSeries = cardClip.Where(entry => entry.Prev == null);
                    foreach (var card in prevlessSeries) {
                        foreach (var item in card.EnumerateUntilEndOfSeries()) {
                            await PrepareCardFromDocumentAsync(SourceViewModel.NoteSession, item, waitingDialog.CancellationToken);
                        }
                    }

                    // Upload progress is copied into the waiting dialog's percentage.
                    await SourceViewModel.NoteSession.ImmediateShareCardsAsync(cardClip, new RemoteUser[] { publisher }, waitingDialog.CancellationToken, new Progress<UploadProgressInfo>(p => waitingDialog.ProgressPercentage = p.TotalProgressPercentage));
                }
                finally {
                    // Runs on success, cancel and failure alike; an exception still propagates, so
                    // the notification below stays false.
                    ExportProgressDialog = null;
                }
            }

            _showSentBackNotification.Value = true;
        }

        /// <summary>
        /// Subscribed in ShowDialogAsync and removed in OnReleaseDialogAsync; every
        /// capability-dependent property is re-raised.
        /// </summary>
        void ServerCapabilities_ServerCapabilitiesChanged(object sender, EventArgs e) {
            OnPropertyChanged(nameof(CanScreenSharing));
            OnPropertyChanged(nameof(CanScreenSharingDelegation));
            OnPropertyChanged(nameof(CanEditAnnotation));
            OnPropertyChanged(nameof(CanSendBack));
            OnPropertyChanged(nameof(DesignateMessage));
        }

        /// <summary>
        /// Cards with no document page tag are skipped. For the others the extension and annotation
        /// layers are fetched; a non-empty simplified layer becomes a new gadget sized to the card
        /// content and committed through a dispenser, an empty one clears that gadget, and a null
        /// fetch leaves the gadget as it was. The page tag is cleared at the end.
        /// </summary>
        async Task PrepareCardFromDocumentAsync(INoteSession session, ICard card, CancellationToken cancellationToken) {
            if (card.DocumentPageTag == null) return;

            var objects = await session.TryGetFullsetDrawnLayerDataSetAsync(card.DrawnGadget, card.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, new Progress<AmountOfDataTransferred>());
            var typedNoteData = await session.TryGetFullsetDrawnLayerDataSetAsync(card.AnnotationGadget, card.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, new Progress<AmountOfDataTransferred>());
            if (objects != null) {
                var simplified = objects.Simplify();
                if (simplified.Contents.Any()) {
                    await Awaitables.Using(() => session.PrepareDrawnGadgetAsync()).ProcessAsync(async dispenser => {
                        card.DrawnGadget = await dispenser.PayoutAsync(card.Content.Size, simplified, cancellationToken);

                        await dispenser.CommitAsync();
                    });
                }
                else {
                    card.DrawnGadget = null;
                }
            }

            if (typedNoteData != null) {
                var simplified = typedNoteData.Simplify();
                if (simplified.Contents.Any()) {
                    await Awaitables.Using(() => session.PrepareDrawnGadgetAsync()).ProcessAsync(async dispenser => {
                        card.AnnotationGadget = await dispenser.PayoutAsync(card.Content.Size, simplified, cancellationToken);

                        await dispenser.CommitAsync();
                    });
                }
                else {
                    card.AnnotationGadget = null;
                }
            }
            card.DocumentPageTag = null;
        }

        #endregion

        #region Event Subscriptions

        /// <summary>
        /// Order matters: handlers are removed first, the document is unbound while the arguments
        /// still give access to the source, and only then are the arguments dropped and the view
        /// state reset.
        /// </summary>
        protected override async Task OnReleaseDialogAsync() {
            IsScreenSharing.ValueChanged -= IsScreenSharing_ValueChanged;
            ServerCapabilities.ServerCapabilitiesChanged -= ServerCapabilities_ServerCapabilitiesChanged;

            await UnbindDocumentAsync();

            // Must follow UnbindDocumentAsync, which reaches the document view and data through
            // the source held in the arguments.
            _args = null;

            _transitionScaleX = 1.0;
            _transitionScaleY = 1.0;
            _transitionPivot = new Point(0.5, 0.5);

            VisibleState = VisibleState.Hidden;
            PreparingImage = null;
            SlideOutImage = null;
            ContentLocation = SlideInPanelContentLocation.None;

            // Raises the source-dependent properties so bindings see the empty state.
            OnSourceViewModelChanged();
        }

        /// <summary>
        /// Reverses BindDocumentAsync: detaches the view, control-visibility and playback handlers,
        /// stops and drops the auto-hide timer, unsubscribes both aggregator events and pops the
        /// print callback.
        /// </summary>
        async Task UnbindDocumentAsync() {
            var documentView = ((IDocumentSourceViewModel) SourceViewModel)?.DocumentView;
            if (documentView != null) {
                documentView.CurrentChanging -= View_CurrentChanging;
                documentView.CurrentChanged -= View_CurrentChanged;
            }
            if (SourceViewModel?.DocumentData != null) {
                SourceViewModel.DocumentData.IsVisibleControl.ValueChanged -= HandleAutoDelayControlEvent;
            }
            if (SelectedCard != null) {
                SelectedCard.IsPlayingChanged -= HandleAutoDelayControlEvent;
            }
            var syncState = ScreenSharingSyncState;
            if (syncState != null) {
                syncState.ReceiverStateChanged -= _screenSharingSyncState_ReceiverStateChanged;
            }
            _delayProcessTimer?.Stop();
            _delayProcessTimer = null;
            // Tokens are nulled after unsubscribing so a second unbind does nothing for them.
            if (_screenSharingAuthorPresentationEndEventToken != null) {
                _screenSharingAuthorPresentationEndEvent.Unsubscribe(_screenSharingAuthorPresentationEndEventToken);
                _screenSharingAuthorPresentationEndEventToken = null;
            }
            if (_printTaskEventToken != null) {
                _printTaskEvent.Unsubscribe(_printTaskEventToken);
                _printTaskEventToken = null;
            }
            _printScenePeriod?.Dispose();
            _printScenePeriod = null;

            // Controls are forced visible while the visibility duration plus an animation buffer
            // elapses in parallel, so the call returns only after that whole delay.
            await Task.WhenAll(
                Awaitables.Using(() => IsVisibleControl.BeginUpdating()).Process(() => {
                    IsVisibleControl.Value = true;
                }),
                Task.Delay(VisibleControlConstants.VisibleControlVisibilityDuration + VisibleControlConstants.AdditionalAnimationBuffer)
            );
        }

        /// <summary>
        /// Opens the dialog for one document; the body runs under the dialog's cancellation token.
        /// A submit with document data returns that data, and every other outcome returns a cancel
        /// result.
        /// </summary>
        public async Task<DialogResult<QuataTix.Logic.Models.Cards.CardClip>> ShowDialogAsync(DocumentPreviewDialogArgs args) {
            var result = await ShowDialogAsync(async cancellationToken => {
                this.IsVisibleActionMessage = false;
                this.ActionMessage = null;

                _transitionScaleX = 1.0;
                _transitionScaleY = 1.0;
                _transitionPivot = new Point(0.5, 0.5);

                // Starts Hidden so the show transition runs from the beginning.
                VisibleState = VisibleState.Hidden;
                // Must precede everything below, because SourceViewModel, IsComparing and the
                // other argument-backed properties read from it.
                _args = args;

                ServerCapabilities.ServerCapabilitiesChanged += ServerCapabilities_ServerCapabilitiesChanged;
                IsScreenSharing.ValueChanged += IsScreenSharing_ValueChanged;
                // Animations stay suspended through the initial bind and are restored in the
                // finally block even on failure.
                IsAnimationSuspended = true;

                try {
                    IsTeacher = args.SourceViewModel.NoteSession.SignedInUser.PersonalUser.Role == Role.Teacher;

                    BitmapImage preparingImage;
                    ((IDocumentSourceViewModel)SourceViewModel).TryGetPreparingImage(out preparingImage);
                    PreparingImage = preparingImage;
                    OnSourceViewModelChanged();

                    await BindDocumentAsync(cancellationToken);
                }
                finally {
                    // Cleared after binding so ContentSize switches over to the selected card.
                    PreparingImage = null;
                    IsAnimationSuspended = false;
                }
            });
            
            // Submitted without document data still yields a cancel result.
            if (result) {
                if (SourceViewModel?.DocumentData != null) {
                    return DialogResults.Submit(SourceViewModel.DocumentData.Data);
                }
            }
            return DialogResults.Cancel<CardClip>();
        }
        
        /// <summary>
        /// Downloads the document data and then wires the dialog to it; it needs at least one card
        /// in the document view.
        /// </summary>
        async Task BindDocumentAsync(CancellationToken cancellationToken) {
            ShouldDrawPaletteShowing = DrawingSettings.IsPenSelected;

            // Progress reports go to Download_ProgressChanged, which raises IsDownloading.
            await ((IDocumentSourceViewModel) SourceViewModel).PrepareDocumentDataAsync(cancellationToken, new Progress<AmountOfDataTransferred>(Download_ProgressChanged));

            IsDownloading = false;

            // Checked after the download and before any handler is attached, so a canceled show
            // leaves no subscriptions behind.
            cancellationToken.ThrowIfCancellationRequested();

            SourceViewModel.DocumentData.IsVisibleControl.ValueChanged += HandleAutoDelayControlEvent; 

            OnSourceViewModelChanged();

            var documentView = ((IDocumentSourceViewModel) SourceViewModel).DocumentView;
            // A negative current position, meaning no current item, falls back to the first card.
            var position = documentView.CurrentPosition >= 0 ? documentView.CurrentPosition : 0;
            var card = (CardViewModel) documentView[position];
            // Playback starts from the card's in point; KeepCurrentSeconds is true only while the
            // card is assigned as SelectedCard and is reset in finally even if a change handler
            // throws, the same pattern View_CurrentChanged uses.
            card.CurrentSeconds = card.InSeconds;
            
            card.KeepCurrentSeconds = true;
            try {
                SelectedCard = card;
            }
            finally {
                card.KeepCurrentSeconds = false;
            }
            
            SelectedIndex = position;
            card.PlayEndedCommand = PlayEndedCommand;
            // Removing before adding keeps a single subscription if the same card is bound again.
            card.IsPlayingChanged -= HandleAutoDelayControlEvent;
            card.IsPlayingChanged += HandleAutoDelayControlEvent;
            card.Activate();

            UpdateCollectionProperties();

            ((IDocumentSourceViewModel) SourceViewModel).DocumentView.CurrentChanging += View_CurrentChanging;
            ((IDocumentSourceViewModel) SourceViewModel).DocumentView.CurrentChanged += View_CurrentChanged;

            // Auto-hide fires AutoHideControl five seconds after HandleAutoDelayControlEvent
            // starts it.
            _delayProcessTimer = new DelayProcessTimer(TimeSpan.FromSeconds(5), AutoHideControl);
            
            _screenSharingAuthorPresentationEndEventToken = _screenSharingAuthorPresentationEndEvent.Subscribe(this.OnAuthorPresentationEnd);
            ScreenSharingSyncState.ReceiverStateChanged += _screenSharingSyncState_ReceiverStateChanged;

            // The returned handle is disposed in UnbindDocumentAsync; print events are delivered
            // on the UI thread.
            _printScenePeriod = _printService.PushCallback(this);
            _printTaskEventToken = _printTaskEvent.Subscribe(OnPrintEvent, ThreadOption.UIThread);
        }

        protected override async Task OnAbortDialogAsync() {
            await _webCardBrowserDialogViewModel.AbortDialogAsync();
        }

        /// <summary>
        /// Shows the 1-based position over the count; position 0 of 5 gives "1 / 5", and no current
        /// item (-1) gives "0 / 5".
        /// </summary>
        void UpdateDisplayCurrentFramePosition() {
            DisplayCurrentFramePosition = PreviewView == null ? string.Empty : string.Format(CultureInfo.CurrentUICulture, "{0} / {1}", PreviewView.CurrentPosition + 1, PreviewView.Count);
        }

        void UpdateCollectionProperties() {
            OnPropertyChanged(nameof(CanMovePrev));
            OnPropertyChanged(nameof(CanMoveNext));
            UpdateDisplayCurrentFramePosition();
        }

        /// <summary>
        /// Raises every property that depends on the current source and re-evaluates both document
        /// commands; called after each source change, download and release.
        /// </summary>
        void OnSourceViewModelChanged() {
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
        /// Handles an end-of-presentation message: when it came from the signed-in user on this
        /// client, is of fullscreen type and names this document, the matching card is reset to 1x,
        /// paused and seeked to the reported time, and the view jumps to the reported page.
        /// </summary>
        private void OnAuthorPresentationEnd(string message) {
            if (!IsEnabled) return;

            if (SourceViewModel == null) return;

            ScreenSharingCommandParser parser;
            if (ScreenSharingCommandParser.TryCreateParser(message, out parser)
                && parser.ParsePublisher() == SourceViewModel.NoteSession.SignedInUser.PersonalUser.Id
                && parser.ParseClientId() == ClientConstants.ClientId
                && parser.ParseType() == "fullscreen") {

                var command = parser.ParseFullscreenCommand();
                // Missing fields fall back to document 0, page 0 and 0.0 seconds.
                if (command.ParseDocument(0L) == ((IDocumentSourceViewModel) SourceViewModel).DocumentId) {
                    var page = command.ParsePage(0);
                    var targetSeconds = command.ParseCurrentSeconds(0.0);
                    var collectionView = PreviewView;

                    if (collectionView != null) {
                        var viewModel = collectionView[page] as CardViewModel;

                        if (viewModel != null) {
                            viewModel.RequestZoom(new DXZoom {
                                Scale = 1.0,
                                Center = new Point(0.5, 0.5),
                            });
                            viewModel.Pause();
                            viewModel.BeginSeeking(targetSeconds);
                            viewModel.EndSeeking();
                        }

                        // The jump is made with animation suspended so the page changes without a
                        // transition.
                        if (collectionView.CurrentPosition != page) {
                            IsAnimationSuspended = true;
                            try {
                                collectionView.MoveCurrentToPosition(page);
                            }
                            finally {
                                IsAnimationSuspended = false;
                            }
                        }
                    }
                }
            }

            // Reached whenever the dialog is enabled and a source exists, whether or not the
            // message matched.
            SourceViewModel.EndAuthorPresentation();
        }

        /// <summary>
        /// Pauses the selected card when this client becomes an observer, receiver or presenter in
        /// fullscreen or comparison.
        /// </summary>
        void _screenSharingSyncState_ReceiverStateChanged(object sender, EventArgs e) {
            var behavior = ScreenSharingSyncState.ReceiverState.Behavior;
            if (behavior == ScreenReceiverBehavior.AsObserverInFullscreen || behavior == ScreenReceiverBehavior.AsReceiverInComparison || behavior == ScreenReceiverBehavior.AsReceiverInFullscreen || behavior == ScreenReceiverBehavior.AsPresenterInFullscreen) {
                SelectedCard?.Pause();
            }
        }

        /// <summary>
        /// Switches the active card after the view's current item changes; async void, so every
        /// failure is handled inside.
        /// </summary>
        async void View_CurrentChanged(object sender, object e) {
            var view = PreviewView;
            if (view == null) {
                return;
            }

            // No dialog token means the dialog is not running, so nothing is switched.
            var cancellationToken = TryGetDialogCancellationToken();
            if (cancellationToken == null) {
                return;
            }

            // Snapshot of the position recorded by View_CurrentChanging, taken before waiting for
            // the semaphore.
            var unloadingPosition = _unloadingPosition;
            try {
                // Progress, semaphore, ProcessState and the move state are all held for the whole
                // switch and released in reverse order.
                using (_showProgressState.BeginProcessing())
                using (var semaphoreToken = _semaphoreContext.GetToken())
                using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken.Token))
                using (ProcessState.BeginProcessing())
                using (_moveCurrentState.BeginProcessing()) {
                    var position = view.CurrentPosition;

                    CardViewModel unloading = null;
                    // There is an unloading card only if a position was recorded and the view
                    // actually moved away from it.
                    if (unloadingPosition >= 0 && position != unloadingPosition) {
                        unloading = view[unloadingPosition] as CardViewModel;
                    }
                    CardViewModel loading = null;
                    if (position >= 0) {
                        loading = view[position] as CardViewModel;
                    }

                    // A card left while playing in slideshow mode passes slideshow playback on to
                    // the new card.
                    var saved = unloading != null && unloading.IsPlaying && unloading.InSlideshow;
                    if (unloading != null && loading != null) {
                        // The edit mode carries over so annotation editing continues on the new
                        // card.
                        loading.EditMode = unloading.EditMode;
                    }

                    if (unloading != null) {
                        unloading.IsPlayingChanged -= HandleAutoDelayControlEvent;
                        unloading.Pause();
                        unloading.PlayEndedCommand = null;
                        // The leaving card keeps its time until it is deactivated below.
                        unloading.KeepCurrentSeconds = true;
                    }

                    if (loading != null) {
                        loading.CurrentSeconds = loading.InSeconds;

                        loading.KeepCurrentSeconds = true;
                        try {
                            SelectedCard = loading;
                        }
                        finally {
                            loading.KeepCurrentSeconds = false;
                        }
                        SelectedIndex = position;
                        loading.PlayEndedCommand = PlayEndedCommand;
                        loading.IsPlayingChanged -= HandleAutoDelayControlEvent;
                        loading.IsPlayingChanged += HandleAutoDelayControlEvent;
                        if (saved) {
                            loading.Slideshow();
                        }
                        loading.Activate();
                    }
                    // The leaving card's edits are saved only after the new card is active; the
                    // save runs under the dialog token, so cancellation lands in the catch below.
                    if (unloading != null) {
                        await EndEditAsync(unloading, cancellationToken.Token);
                        unloading.Deactivate();
                        unloading.KeepCurrentSeconds = false;
                    }

                    // With neither card known, the selection is cleared and the index set to -1.
                    if (loading == null && unloading == null) {
                        SelectedCard = null;
                        SelectedIndex = -1;
                    }

                    UpdateCollectionProperties();

                    SourceViewModel?.HandleCurrentFrameChanged();
                }
            }
            catch (OperationCanceledException) {
                // On cancellation the view is moved back to the position recorded by
                // View_CurrentChanging.
                view.MoveCurrentToPosition(_unloadingPosition);
            }
            catch (Exception ex) {
                // When the handling service returns true, the dialog is closed.
                if (_exceptionHandlingService.HandleException(ex)) {
                    CancelDialog();
                }
            }
            finally {
                // The dialog token wrapper is owned here and disposed on every path.
                cancellationToken.Dispose();
            } 
        }

        /// <summary>
        /// Vetoes the move while the dialog is disabled, a switch is running or there is no view;
        /// otherwise records the current position for View_CurrentChanged.
        /// </summary>
        void View_CurrentChanging(object sender, CurrentChangingEventArgs e) {
            var view = PreviewView;

            if (!IsEnabled || _moveCurrentState.IsProcessing || view == null) {
                e.Cancel = true;
                return;
            }
            _unloadingPosition = view.CurrentPosition;
        }

        /// <summary>
        /// Only material-box assets can be extracted. The user picks a target with the asset's own
        /// extension, the asset is copied over it with progress, and a dialog offers to open the
        /// saved file; canceling the picker ends without any copy.
        /// </summary>
        async Task ExtractToFileAsync() {
            if (SourceViewModel == null) return;
            var materialBoxAsset = SourceViewModel as MaterialBoxAssetViewModel;
            if (materialBoxAsset == null) return;

            var save = new FileSavePicker();
            save.SuggestedFileName = materialBoxAsset.MaterialName;
            save.SuggestedStartLocation = PickerLocationId.Downloads;
            save.SettingsIdentifier = "Downloads";
            var fileExtension = materialBoxAsset.FileExtension;
            save.FileTypeChoices.Add(fileExtension, new[] { fileExtension });
            var candidate = await save.PickSaveFileAsync();
            if (candidate == null) return;

            var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true);
            using (waitingDialog) {
                waitingDialog.Message = _resourceLoader.GetString("Code_Saving");
                ExportProgressDialog = waitingDialog;
                try {
                    var entity = await materialBoxAsset.GetAssetFileAsync(waitingDialog.CancellationToken, new Progress<AmountOfDataTransferred>(progress => waitingDialog.ProgressPercentage = progress.Percentage));
                    await entity.CopyAndReplaceAsync(candidate).AsTask(waitingDialog.CancellationToken);
                }
                finally {
                    ExportProgressDialog = null;
                }
            }

            var commands = new List<ResourceDialogCommand>();
            commands.Add(new ResourceDialogCommand { Id = true, Label = new ResourceStringResolver("Code_OpenWithOtherApp") });
            commands.Add(new ResourceDialogCommand { Id = false, Label = new ResourceStringResolver("Code_Close"), CommandType = DialogCommandType.Cancel });
            var selected = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", candidate.Path), commands);
            // A dismissed dialog returns null and does nothing; true opens the file with the
            // application picker shown.
            if (selected == null) return;
            if ((bool) selected) {
                await Launcher.LaunchFileAsync(candidate, new LauncherOptions { DisplayApplicationPicker = true });
            }
        }

        /// <summary>
        /// While screen sharing this only toggles the controls; otherwise only a web page card
        /// opens the read-only browser, paused first, and the controls are shown when it closes.
        /// </summary>
        async Task BrowseAsync() {
            if (IsScreenSharing.Value) {
                ToggleVisibleControl();
                return;
            }
            var frozen = SelectedCard as WebPageCardViewModel;
            if (frozen == null) return;

            frozen.Pause();

            await _webCardBrowserDialogViewModel.ShowDialogAsync(frozen);

            IsVisibleControl.Value = true;
        }

        /// <summary>
        /// For one's own document it toggles screen sharing, checking the network only when turning
        /// it on; for anyone else's it designates the author as presenter.
        /// </summary>
        void DesignatePresenter() {
            if (!IsEnabled) return;

            var frozen = SourceViewModel;
            if (frozen == null) return;

            SelectedCard?.Pause();

            if (frozen.Publisher.Id == frozen.NoteSession.SignedInUser.PersonalUser.Id) {
                if (IsScreenSharing.Value) {
                    IsScreenSharing.Value = false;
                }
                else {
                    _networkStatusMonitor.EnsureOnline();
                    IsScreenSharing.Value = true;
                }
            }
            else {
                frozen.DesignateAuthorToPresenter();
            }
        }

        /// <summary>
        /// Saves and leaves editing on the selected card, then ends the trajectory pointer; nothing
        /// happens without a dialog token.
        /// </summary>
        async Task EndEditAnnotations() {
            var cancellationToken = TryGetDialogCancellationToken();
            if (cancellationToken == null) {
                return;
            }
            using (cancellationToken) {
                await EndEditAsync(SelectedCard, cancellationToken.Token);
                _trajectoryPointerViewViewModel.EndTrajectoryPointer();
            }
        }

        /// <summary>
        /// The edit mode is reset only after the save completes, so a failed save leaves the card
        /// in edit mode.
        /// </summary>
        async Task EndEditAsync(CardViewModel cardViewModel, CancellationToken cancellationToken) {
            if (cardViewModel != null && cardViewModel.EditMode != CardEditMode.Nothing) {
                await SaveChangedAsync(cardViewModel, cancellationToken);
                cardViewModel.EditMode = CardEditMode.Nothing;
            }
        }

        /// <summary>
        /// Without a source, changes are not saved.
        /// </summary>
        async Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken) {
            if (SourceViewModel != null) {
                await SourceViewModel.SaveChangedAsync(cardViewModel, cancellationToken, _showProgressState, new Progress<AmountOfDataTransferred>());
            }
        }

        /// <summary>
        /// Needs a selected card and a view; checks the network, shows the controls, pauses
        /// playback, turns on annotation editing and then picks a drawing tool.
        /// </summary>
        void BeginEditAnnotaions() {
            if (SelectedCard == null) return;
            if (PreviewView == null) return;

            _networkStatusMonitor.EnsureOnline();
            IsVisibleControl.Value = true;
            SelectedCard.Pause();
            SelectedCard.IsAnnotationEditing = true;
            RetrieveDrawingToolSelection();
        }

        void ToggleScreenSharing() {
            if (!IsScreenSharing.Value) {
                _networkStatusMonitor.EnsureOnline();
            }
            IsScreenSharing.Value = !IsScreenSharing.Value;
        }

        /// <summary>
        /// Ignored with no card or view, and while the card is editing, seeking, recording
        /// narration or the trajectory pointer is on.
        /// </summary>
        void ToggleVisibleControl() {
            if (PreviewView == null || SelectedCard == null || SelectedCard.IsEditing || SelectedCard.IsSeeking || SelectedCard.IsNarrationRecording || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled) {
                return;
            }
            IsVisibleControl.Value = !IsVisibleControl.Value;
        }

        /// <summary>
        /// Timer callback; it hides the controls only under the same conditions
        /// ToggleVisibleControl accepts.
        /// </summary>
        void AutoHideControl() {
            if (!_isAutoHideControlEnabled) {
                return;
            }
            if (PreviewView == null || SelectedCard == null || SelectedCard.IsEditing || SelectedCard.IsSeeking || SelectedCard.IsNarrationRecording || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled) {
                return;
            }
            IsVisibleControl.Value = false;
        }

        DelayProcessTimer _delayProcessTimer;
        /// <summary>
        /// Called on visibility and playback changes; the timer restarts while a card plays with
        /// visible controls and auto-hide enabled, and stops otherwise, for example when the card
        /// is paused.
        /// </summary>
        void HandleAutoDelayControlEvent(object sender, EventArgs e) {
            if (_delayProcessTimer == null) {
                return;
            }
            if (_isAutoHideControlEnabled && SelectedCard != null && SelectedCard.IsPlaying && IsVisibleControl.Value) {
                _delayProcessTimer.Start();
            }
            else {
                _delayProcessTimer.Stop();
            }
        }

        /// <summary>
        /// When enabled, a submit-type source is marked read before the dialog is canceled.
        /// </summary>
        public void CancelDialog() {
            if (IsEnabled) {
                (SourceViewModel as ISubmitDocumentViewModel)?.MakeAsRead();
            }
            Cancel();
        }

        /// <summary>
        /// Submitting without document data does nothing, matching ShowDialogAsync's rule that a
        /// submit must return data.
        /// </summary>
        void SubmitDialog() {
            if (SourceViewModel?.DocumentData == null) return;
            Submit();
        }

        /// <summary>
        /// In slideshow mode it advances to the next card; at the last card, or when the move
        /// fails, it pauses and shows the controls. For example with 4 cards at position 3 the
        /// target 4 is not below 4, so playback stops there.
        /// </summary>
        void OnPlayEnded() {
            if (SelectedCard == null) {
                return;
            }
            if (PreviewView != null && SelectedCard.IsPlaying && SelectedCard.InSlideshow) {
                IsAnimationSuspended = true;
                try {
                    var position = PreviewView.CurrentPosition + 1;
                    if (position >= PreviewView.Count()) {
                        SelectedCard.Pause();
                        IsVisibleControl.Value = true;
                        return;
                    }
                    // Returns false when the move does not happen, as when View_CurrentChanging
                    // cancels it.
                    if (!PreviewView.MoveCurrentToPosition(position)) {
                        SelectedCard?.Pause();
                        IsVisibleControl.Value = true;
                    }
                }
                finally {
                    IsAnimationSuspended = false;
                }
            }
            else {
                SelectedCard.Pause();
                IsVisibleControl.Value = true;
            }
        }

        /// <summary>
        /// Non-teachers, or servers without attachment support, get the laser pointer instead of
        /// the pen.
        /// </summary>
        void RetrieveDrawingToolSelection() {
            if (!IsTeacher || !ServerCapabilities.IsDocumentAttachmentSupported) {
                SelectLaserPointer();
                return;
            }
            SelectPen();
        }

        void SelectEraser() {
            DrawingSettings.IsEraserSelected = true;
            ShouldDrawPaletteShowing = false;
            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        void SelectPen() {
            DrawingSettings.IsPenSelected = true;
            ShouldDrawPaletteShowing = true;
            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        /// <summary>
        /// Panning is the mode SelectLaserPointer sets, so with it active this switches back to the
        /// pen.
        /// </summary>
        void ToggleLaserPointer() {
            if (DrawingSettings.IsPanningSelected) {
                SelectPen();
            }
            else {
                SelectLaserPointer();
            }
        }

        void SelectLaserPointer() {
            DrawingSettings.IsPanningSelected = true;
            ShouldDrawPaletteShowing = false;
            _trajectoryPointerViewViewModel.BeginTrajectoryPointer();
        }

        void IsScreenSharing_ValueChanged(object sender, EventArgs e) {
            OnPropertyChanged(nameof(DesignateMessage));
        }

        /// <summary>
        /// When the network drops during screen sharing, editing is canceled, sharing stops and a
        /// message is shown; otherwise a message is shown only if an edit was canceled.
        /// </summary>
        public async void OnOffline() {
            if (!IsEnabled) return;
            if (IsScreenSharing.Value) {
                CancelEditAnnotations();
                IsScreenSharing.Value = false;
                await _messageDialogService.ShowResourceAsync("Code_ScreenSharingOfflineErrorMessage");
            }
            else if (CancelEditAnnotations()) {
                await _messageDialogService.ShowResourceAsync("Code_AnnotationEditingOfflineErrorMessage");
            }
        }

        /// <summary>
        /// Discards, without saving, any edit on the selected card; returns true only when
        /// something was canceled.
        /// </summary>
        bool CancelEditAnnotations() {
            var frozen = SelectedCard;
            if (frozen != null && frozen.EditMode != CardEditMode.Nothing) {
                frozen.EditMode = CardEditMode.Nothing;
                _trajectoryPointerViewViewModel.EndTrajectoryPointer();
                frozen.Refresh();
                return true;
            }
            return false;
        }

        #endregion

        #region PrintPreview

        /// <summary>
        /// One renderer host per print job; OnEndPrinting drops it.
        /// </summary>
        public void OnBeginPrinting() {
            _printingImgeRendererHost = new DXImageRendererHost();
        }

        public PrintTargetInformaion QueryTargetInformation() {
            // Reports the page count and the current position to the print service.
            return new PrintTargetInformaion(PreviewView.Count, PreviewView.CurrentPosition);
        }

        /// <summary>
        /// Preview pages use a print thumbnail; GetPrintPageAsync renders the full image for the
        /// same page index.
        /// </summary>
        public async Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken) {
            var viewModel = (CardViewModel) PreviewView[page];
            var bitmap = await viewModel.CreateThumbnailImageForPrintingAsync(_printingImgeRendererHost, desc.ImageableRect.Size(), cancellationToken, new Progress<AmountOfDataTransferred>());
            return CreatePrintContent(desc, isContentLayoutAdjusting, bitmap);
        }
        public async Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken) {
            var viewModel = (CardViewModel) PreviewView[page];
            var bitmap = await viewModel.CreateImageAsync(_printingImgeRendererHost, desc.ImageableRect.Size(), isContentLayoutAdjusting, cancellationToken, new Progress<AmountOfDataTransferred>());
            return CreatePrintContent(desc, isContentLayoutAdjusting, bitmap);
        }

        /// <summary>
        /// Places a bitmap on a page-sized canvas. With layout adjustment, a bitmap whose
        /// orientation differs from the imageable area is fitted into the swapped area, rotated 90
        /// degrees about its center and centered; otherwise it is fitted and offset by the fitted
        /// frame. Without adjustment it is fitted and pinned to the imageable top-left.
        /// </summary>
        static UIElement CreatePrintContent(PrintPageDescription desc, bool isContentLayoutAdjusting, BitmapImage bitmap) {
            var page = new Canvas {
                Width = desc.PageSize.Width,
                Height = desc.PageSize.Height,
            };
            if (isContentLayoutAdjusting) {
                if (desc.ImageableRect.Width > desc.ImageableRect.Height && bitmap.PixelWidth < bitmap.PixelHeight || desc.ImageableRect.Width < desc.ImageableRect.Height && bitmap.PixelWidth > bitmap.PixelHeight) {
                    var frame = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Height, desc.ImageableRect.Width);
                    var image = new Image {
                        Source = bitmap,
                        Width = frame.Width,
                        Height = frame.Height,
                        Stretch = Stretch.Uniform,
                        RenderTransform = new RotateTransform {
                            Angle = 90,
                        },
                        RenderTransformOrigin = new Point(0.5, 0.5),
                    };
                    // Example: a 600x800 imageable area and a 1600x1200 bitmap fit into 800x600,
                    // giving left 300-400=-100 and top 400-300=100, so after rotation about its
                    // center the image covers the 600x800 area.
                    var left = desc.ImageableRect.Width * 0.5 - frame.Width * 0.5;
                    var top = desc.ImageableRect.Height * 0.5 - frame.Height * 0.5;
                    Canvas.SetLeft(image, desc.ImageableRect.X + left);
                    Canvas.SetTop(image, desc.ImageableRect.Y + top);
                    page.Children.Add(image);
                }
                else {
                    var frame = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Width, desc.ImageableRect.Height);
                    var image = new Image {
                        Source = bitmap,
                        Width = frame.Width,
                        Height = frame.Height,
                        Stretch = Stretch.Uniform,
                    };
                    Canvas.SetLeft(image, desc.ImageableRect.X + frame.X);
                    Canvas.SetTop(image, desc.ImageableRect.Y + frame.Y);
                    page.Children.Add(image);
                }
            }
            else {
                var target = Math2D.CreateUniformRect(bitmap.PixelWidth, bitmap.PixelHeight, desc.ImageableRect.Width, desc.ImageableRect.Height);
                var image = new Image {
                    Source = bitmap,
                    Width = target.Width,
                    Height = target.Height,
                    Stretch = Stretch.Uniform,
                };
                Canvas.SetLeft(image, desc.ImageableRect.X);
                Canvas.SetTop(image, desc.ImageableRect.Y);
                page.Children.Add(image);
            }
            return page;
        }
        /// <summary>
        /// During print preview the selected card is paused and the controls shown.
        /// </summary>
        void OnPrintEvent(PrintTaskEventPayload payload) {
            if (payload.State == PrintTaskState.Previewing) {
                var card = SelectedCard;
                if (card != null) {
                    card.Pause();
                    IsVisibleControl.Value = true;
                }
            }
        }
        /// <summary>
        /// Opens the system print UI; pages then come through the callback methods above.
        /// </summary>
        async Task PrintAsync() {
            await PrintManager.ShowPrintUIAsync();
        }

        public void OnEndPrinting() {
            _printingImgeRendererHost = null;
        }

        /// <summary>
        /// Renders every card of the view into a temporary PDF, asks where to save it and moves it
        /// there. The temporary file sits in a detachable holder scoped by Awaitables.Using, and
        /// only the success path detaches and returns it; a canceled picker returns null.
        /// </summary>
        async Task<StorageFile> SaveAsPdfAsync(string name) {
            // The producer string is the app name and version joined by a space.
            var producer = string.Format(CultureInfo.InvariantCulture, "{0} {1}", _appPackageInformationService.GetAppName(), _appPackageInformationService.GetVersionString());
            return await Awaitables.Using(() => new AsyncDetachable<TemporaryFile>()).ProcessAsync(async candidate => {
                var frozen = new {
                    waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, true, true),
                };
                using (frozen.waitingDialog) {
                    frozen.waitingDialog.Message = _resourceLoader.GetString("Code_ExportingToPdf");
                    ExportProgressDialog = frozen.waitingDialog;
                    try {
                        var file = await CardToPdf.CreatePdfFileAsync(extension => ((ICourseSession) SourceViewModel.NoteSession).CreateUserTemporaryFileAsync(extension, frozen.waitingDialog.CancellationToken), producer, PreviewView.Cast<CardViewModel>().ToList(), frozen.waitingDialog.CancellationToken, new Progress<double>(entry => frozen.waitingDialog.ProgressPercentage = ProgressUtils.ClampProgressPercentage(entry)));
                        candidate.Attach(file);
                    }
                    finally {
                        ExportProgressDialog = null;
                        // Controls are shown again whether export succeeds or fails.
                        IsVisibleControl.Value = true;
                    }
                }
                var save = new FileSavePicker();
                save.SuggestedFileName = name;
                save.SuggestedStartLocation = PickerLocationId.DocumentsLibrary;
                save.SettingsIdentifier = "DocumentsLibrary";
                save.FileTypeChoices.Add("PDF", FileExtensions.PdfFileExtensions.ToList());
                var entity = await save.PickSaveFileAsync();
                if (entity == null) return null;
                using (_showProgressState.BeginProcessing()) {
                    await candidate.Ref.Ref.MoveAndReplaceAsync(entity);
                }
                return candidate.Detach().Detach();
            });
        }

        /// <summary>
        /// Requires a document view; the default name is escaped and clipped to 100 characters
        /// before export.
        /// </summary>
        async Task SaveAsPdfAsync() {
            if (((IDocumentSourceViewModel) SourceViewModel)?.DocumentView == null) return;

            var fileName = StringHelper.Clip(RemoteDataHelper.EscapeInvalidFileNameChars(SourceViewModel.DefaultExportFileName), 100);
            var saved = await SaveAsPdfAsync(fileName);
            if (saved == null) return;

            var commands = new List<ResourceDialogCommand>();
            commands.Add(new ResourceDialogCommand { Id = true, Label = new ResourceStringResolver("Code_OpenWithOtherApp") });
            commands.Add(new ResourceDialogCommand { Id = false, Label = new ResourceStringResolver("Code_Close"), CommandType = DialogCommandType.Cancel });
            var selected = await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", saved.Path), commands);
            if (selected == null) return;
            if ((bool) selected) {
                await Launcher.LaunchFileAsync(saved, new LauncherOptions { DisplayApplicationPicker = true });
            }
        }

        /// <summary>
        /// Ignored while screen sharing outside comparison; otherwise keeps the pinch factors for
        /// GetScreenRect and closes.
        /// </summary>
        void CancelDialogForPinchOut(DXPinchOutCommandArgs arg) {
            if (!IsComparing && IsScreenSharing.Value) {
                return;
            }
            _transitionScaleX = arg.ScaleX;
            _transitionScaleY = arg.ScaleY;
            _transitionPivot = arg.Pivot;
            CancelDialog();
        }
        #endregion

        #region Document Movemevt

        /// <summary>
        /// Both moves do nothing when no neighbour exists; the prev move slides in from the left
        /// and the next move from the right.
        /// </summary>
        async Task MoveToPrevDocumentAsync() {
            var replacing = TryGetPrevDocument(SourceViewModel);
            if (replacing == null) return;

            await ChangeDocumentAsync(replacing, true, SlideInPanelContentLocation.SlideInFromLeft);
        }

        async Task MoveToNextDocumentAsync() {
            var replacing = TryGetNextDocument(SourceViewModel);
            if (replacing == null) return;

            await ChangeDocumentAsync(replacing, false, SlideInPanelContentLocation.SlideInFromRight);
        }
        IDocumentPreviewSourceViewModel TryGetPrevDocument(IDocumentPreviewSourceViewModel source) {
            return _args?.TryGetPrevDocument?.Invoke(source);
        }
        IDocumentPreviewSourceViewModel TryGetNextDocument(IDocumentPreviewSourceViewModel source) {
            return _args?.TryGetNextDocument?.Invoke(source);
        }

        void OnReplacePreview(IDocumentPreviewSourceViewModel prev, IDocumentPreviewSourceViewModel next) {
            _args?.OnReplacePreview?.Invoke(prev, next);
        }

        /// <summary>
        /// Called after the source is replaced, so it describes the newly shown document.
        /// </summary>
        string GetChangeDocumentMessage(bool toPrev) {
            var entry = SourceViewModel;
            if (entry == null) {
                return null;
            }
            if (entry.IsMaterial) {
                return entry.MaterialName;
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
        /// Swaps the shown document in place: the outgoing and incoming level-800 thumbnails become
        /// the slide-out and preparing images, the old document is unbound, the source replaced,
        /// the action message set and the new document bound; annotation editing is resumed if it
        /// was active.
        /// </summary>
        async Task ChangeDocumentAsync(IDocumentPreviewSourceViewModel replacing, bool toPrev, SlideInPanelContentLocation slideInFrom) {
            IsAnimationSuspended = true;
            try {
                IsVisibleActionMessage = false;

                MipmapLevel ignored1;
                BitmapImage cached1;
                ((IDXThumbnailSource) SourceViewModel).TryGetThumbnailCacheImage(MipmapLevel.Level800, out ignored1, out cached1);
                SlideOutImage = cached1;

                MipmapLevel ignored2;
                BitmapImage cached2;
                ((IDXThumbnailSource) replacing).TryGetThumbnailCacheImage(MipmapLevel.Level800, out ignored2, out cached2);
                PreparingImage = cached2;

                // Read before unbinding, since unbinding leaves the old card.
                var editMode = SelectedCard?.EditMode ?? CardEditMode.Nothing;

                await UnbindDocumentAsync();

                OnReplacePreview(SourceViewModel, replacing);
                SourceViewModel = replacing;
                // Writing the direction and then None yields two notifications, the first carrying
                // the direction; the property ends as None.
                ContentLocation = slideInFrom;
                ContentLocation = SlideInPanelContentLocation.None;
                OnSourceViewModelChanged();

                ActionMessage = GetChangeDocumentMessage(toPrev);
                IsVisibleActionMessage = true;

                // Not cancellable, since no dialog token is passed.
                await BindDocumentAsync(CancellationToken.None);

                if (editMode == CardEditMode.AnnotationEditing) {
                    BeginEditAnnotaions();
                }
            }
            catch (Exception) {
                CancelDialog();
                throw;
            }
            finally {
                PreparingImage = null;
                IsAnimationSuspended = false;
            }
        }

        /// <summary>
        /// Ends the slide transition by dropping the outgoing thumbnail.
        /// </summary>
        void OnSlideInCompleted() {
            SlideOutImage = null;
        }

        /// <summary>
        /// Moves within the document first and only moves to the next document past the last card;
        /// for example position 4 of 5 moves to the next document.
        /// </summary>
        async Task MoveToNextAsync() {
            if (PreviewView == null) {
                return;
            }
            var index = PreviewView.CurrentPosition + 1;
            if (index < PreviewView.Count()) {
                PreviewView.MoveCurrentToPosition(index);
                return;
            }

            await MoveToNextDocumentAsync();
        }

        /// <summary>
        /// Moves back within the document, and from the first card to the previous document.
        /// </summary>
        async Task MoveToPrevAsync() {
            if (PreviewView == null) {
                return;
            }
            var index = PreviewView.CurrentPosition - 1;
            if (index >= 0) {
                PreviewView.MoveCurrentToPosition(index);
                return;
            }

            await MoveToPrevDocumentAsync();
        }

        #endregion
        private DocumentPreviewDialogArgs _args;
        private DravoNia.UI.DX.DXImageRendererHost _printingImgeRendererHost;
        private System.IDisposable _printScenePeriod;
        private Microsoft.Practices.Prism.PubSubEvents.SubscriptionToken _printTaskEventToken;
        private Microsoft.Practices.Prism.PubSubEvents.SubscriptionToken _screenSharingAuthorPresentationEndEventToken;
        /// <summary>
        /// -1 until View_CurrentChanging records a position.
        /// </summary>
        private int _unloadingPosition;
        private string _actionMessage;
        private bool _isVisibleActionMessage;
        public bool IsVisibleActionMessage {
            get { return _isVisibleActionMessage; }
            private set { SetProperty(ref _isVisibleActionMessage, value); }
        }

        public string ActionMessage {
            get { return _actionMessage; }
            private set { SetProperty(ref _actionMessage, value); }
        }

        /// <summary>
        /// Any progress report marks the download as running; BindDocumentAsync sets it back to
        /// false once data is prepared.
        /// </summary>
        private void Download_ProgressChanged(DravoNia.Foundation.AmountOfDataTransferred amountOfData) {
            DownloadPercentage = amountOfData.Percentage;
            IsDownloading = true;
        }
    }
}
