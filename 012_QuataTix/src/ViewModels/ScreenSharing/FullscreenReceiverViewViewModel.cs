/*
 * Drives a fullscreen view that shows a shared document, either as the presenter or as a receiver
 * who follows someone else. ShowAsync reads the incoming command, loads or reuses a document from
 * the cache through PrepareDocumentAsync, and wires up the card at the current position. Later
 * page moves go through the collection view's CurrentChanging and CurrentChanged handlers, which
 * move the event hooks from the old card to the new one. Drawing, laser pointer and
 * control-visibility commands act on SelectedCard, and a delay timer hides the controls while a
 * card plays. CloseAsync undoes what ShowAsync set up, and DisposeAsync calls it at most once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuataTix.Services.Remote.ScreenSharing;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using DravoNia.UI.DX;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using QuataTix.ViewModels.Trajectory;
using Prism.Events;
using Prism.Mvvm;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using Windows.Foundation;
using Windows.UI.Xaml.Data;

namespace QuataTix.ViewModels.ScreenSharing
{
    public sealed class FullscreenReceiverViewViewModel : BindableBase, IAsyncDisposable, IFullscreenReceiverViewViewModel
    {
        /// <summary>
        /// Delay in seconds for the DelayProcessTimer that ShowAsync creates with AutoHideControl
        /// as its callback.
        /// </summary>
        private const int SwitchControlPeriodTimeSeconds = 5;

        /// <summary>
        /// Set by the first DisposeAsync call, so any later call returns without running CloseAsync
        /// again.
        /// </summary>
        private bool _isDisposed;

        private readonly IEventAggregator _eventAggregator;
        private readonly IExceptionHandlingService _exceptionHandlingService;
        private readonly ICourseSession _courseSession;
        private readonly ScreenSharingDocumentCache _documentCache;
        private readonly IViewSwitch _viewSwitch;
        private readonly ITrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;

        /// <summary>
        /// Document currently on screen, or null. Only PrepareDocumentAsync assigns it and only
        /// ReleaseDocumentAsync clears it.
        /// </summary>
        private ScreenSharingDocumentViewModel _document;

        /// <summary>
        /// Exists only in presenter mode. ShowAsync disposes it when the screen-sharing id changes
        /// or when it switches to receiver mode, and CloseAsync disposes it too.
        /// </summary>
        private AuthorPresentationOperationMonitor _opMonitor;

        private bool _shouldDrawPaletteShowing;
        /// <summary>
        /// Kept between ShowAsync calls, because the parser gets the previous value as its
        /// fallback. Used for the stretch layout in receiver mode.
        /// </summary>
        private double _screenWidth;
        private double _screenHeight;

        private bool _isPresenter;
        private FlexViewboxLayout _viewboxLayout;
        private bool _isPresenterFinished;
        private bool _isObserver;
        private bool _isShowing;

        /// <summary>
        /// Given to the selected card as its PlayEndedCommand and taken away from a card when it is
        /// unloaded. It has its own ProcessState, separate from the editing commands.
        /// </summary>
        private readonly ISyncCommand _playEndedCommand;

        private bool _isAnimationSuspended;

        private CardViewModel _selectedCard;

        public FullscreenReceiverViewViewModel(
            IEventAggregator eventAggregator,
            ISafeCommandFactory safeCommandFactory,
            IExceptionHandlingService exceptionHandlingService,
            IServerCapabilitiesViewModel serverCapabilities,
            DrawingSettingsViewModel drawingSettingsViewModel,
            ICourseSession courseSession,
            ScreenSharingDocumentCache documentCache,
            IViewSwitch viewSwitch,
            ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel,
            IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel)
        {
            _eventAggregator = eventAggregator;
            _exceptionHandlingService = exceptionHandlingService;
            ServerCapabilities = serverCapabilities;
            _courseSession = courseSession;
            _documentCache = documentCache;
            _viewSwitch = viewSwitch;
            _trajectoryPointerViewViewModel = trajectoryPointerViewViewModel;
            ScreenSharingStatusViewViewModel = screenSharingStatusViewViewModel;

            DrawingSettings = drawingSettingsViewModel;

            // A single slot, so overlapping DocumentView_CurrentChanged runs are handled one after
            // another.
            _semaphoreContext = new SemaphoreContext(1, 1);

            // Marks that a page change is being processed. CurrentChanging cancels any new move
            // while it is set.
            _moveCurrentState = new ProcessState();

            // The edit, drawing-tool and move commands share this instance, and it is also exposed
            // publicly. The play-ended and toggle commands each get their own new ProcessState
            // instead.
            _processState = new ProcessState();

            _playEndedCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), OnPlayEnded);

            ToggleVisibleControlCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), ToggleVisibleControl);

            BeginEditDrawnCommand = safeCommandFactory.FromSyncHandler(_processState, BeginEditDrawn);

            EndEditCommand = safeCommandFactory.FromAsyncHandler(_processState, EndEditAsync);

            DrawingSelectPenCommand = safeCommandFactory.FromSyncHandler(_processState, SelectPen);

            DrawingSelectEraserCommand = safeCommandFactory.FromSyncHandler(_processState, SelectEraser);

            DrawingSelectLaserPointerCommand = safeCommandFactory.FromSyncHandler(_processState, ToggleLaserPointer);

            MovePrevCommand = safeCommandFactory.FromSyncHandler(_processState, MoveToPrev);

            MoveNextCommand = safeCommandFactory.FromSyncHandler(_processState, MoveToNext);
        }

        public IServerCapabilitiesViewModel ServerCapabilities { get; }

        public bool IsAnimationSuspended
        {
            get => _isAnimationSuspended;

            private set => SetProperty(ref _isAnimationSuspended, value);
        }

        public bool IsShowing
        {
            get => _isShowing;

            private set => SetProperty(ref _isShowing, value);
        }

        public bool IsObserver
        {
            get => _isObserver;

            private set => SetProperty(ref _isObserver, value);
        }

        public bool IsPresenter
        {
            get => _isPresenter;

            private set => SetProperty(ref _isPresenter, value);
        }

        public bool IsPresenterFinished
        {
            get => _isPresenterFinished;

            private set => SetProperty(ref _isPresenterFinished, value);
        }

        public FlexViewboxLayout ViewboxLayout
        {
            get => _viewboxLayout;

            private set => SetProperty(ref _viewboxLayout, value);
        }

        /// <summary>
        /// Null until a document has been prepared, and again after it is released.
        /// </summary>
        public ICollectionView DocumentView => _document?.DocumentView;

        /// <summary>
        /// The document object itself serves as the label source.
        /// </summary>
        public IDynamicLabelSource LabelSource => _document;

        public CardViewModel SelectedCard
        {
            get => _selectedCard;

            private set => SetProperty(ref _selectedCard, value);
        }

        public ITrajectoryPointerSwitch TrajectoryPointerSwitch => _trajectoryPointerViewViewModel;

        public BooleanViewModel IsVisibleControl => _viewSwitch.IsVisibleControl;

        public ICommand ToggleVisibleControlCommand { get; }

        /// <summary>
        /// Does nothing when there is no card, or while the card is editing, seeking or recording
        /// narration, or while the trajectory pointer is on. AutoHideControl uses the same guard.
        /// </summary>
        private void ToggleVisibleControl()
        {
            if (SelectedCard == null
                || SelectedCard.IsEditing
                || SelectedCard.IsSeeking
                || SelectedCard.IsNarrationRecording
                || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled)
            {
                return;
            }

            // ShowAsync subscribes HandleAutoHideControlEvent to this value's ValueChanged event,
            // so flipping it also decides whether the auto-hide timer runs.
            IsVisibleControl.Value = !IsVisibleControl.Value;
        }

        /// <summary>
        /// True once the selected card's preview has finished loading. It is cleared when loading
        /// starts again and whenever a new card is selected.
        /// </summary>
        private bool _isCurrentPreviewLoaded;

        /// <summary>
        /// IsReadiedChanged is raised only by the preview-loading and document ready-state
        /// handlers, not by changes to DocumentView or SelectedCard.
        /// </summary>
        public bool IsReadied => DocumentView != null && SelectedCard != null && _isCurrentPreviewLoaded;

        public event EventHandler IsReadiedChanged;

        private void OnIsReadiedChanged()
        {
            IsReadiedChanged?.Invoke(this, EventArgs.Empty);
        }

        public DrawingSettingsViewModel DrawingSettings { get; }

        public bool ShouldDrawPaletteShowing
        {
            get => _shouldDrawPaletteShowing;

            private set => SetProperty(ref _shouldDrawPaletteShowing, value);
        }

        public ICommand BeginEditDrawnCommand { get; }

        public ICommand EndEditCommand { get; }

        public ICommand DrawingSelectPenCommand { get; }

        public ICommand DrawingSelectEraserCommand { get; }

        public ICommand DrawingSelectLaserPointerCommand { get; }


        private readonly SemaphoreContext _semaphoreContext;

        private readonly ProcessState _moveCurrentState;


        private readonly ProcessState _processState;

        public ProcessState ProcessState => _processState;

        public ScreenSharingSyncState SyncState => ScreenSharingStatusViewViewModel?.SyncState;

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        /// <summary>
        /// Command handler: saves the current card's drawing before switching off the trajectory
        /// pointer.
        /// </summary>
        private async Task EndEditAsync()
        {
            await EndEditAsync(SelectedCard, CancellationToken.None);

            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        /// <summary>
        /// A null card does nothing. The drawing is saved before EditMode is reset.
        /// </summary>
        private async Task EndEditAsync(CardViewModel card, CancellationToken cancellationToken)
        {
            if (card != null)
            {
                await SaveChangedAsync(card, cancellationToken);

                card.EditMode = CardEditMode.Nothing;
            }
        }

        /// <summary>
        /// Saves only when every condition holds: the signed-in user's capabilities allow document
        /// attachments, the card is in content drawing, and its presenter is loaded and has unsaved
        /// content strokes. The progress bar stays up while it flushes, reserves a thumbnail update
        /// for the page and clears the dirty flag. If the flush or the reservation throws, the
        /// dirty flag stays set.
        /// </summary>
        private async Task SaveChangedAsync(CardViewModel cardViewModel, CancellationToken cancellationToken)
        {
            if (cardViewModel != null
                && _courseSession.SignedInUser.GetCapabilities().IsDocumentAttachmentSupported
                && cardViewModel.IsContentDrawing
                && cardViewModel.Presenter != null
                && cardViewModel.Presenter.IsLoaded
                && cardViewModel.Presenter.IsDrawnDirty(DXDrawTarget.Content))
            {
                using (_viewSwitch.ShowProgressBarState.BeginProcessing())
                {
                    await cardViewModel.Presenter.FlushAsync(DXDrawTarget.Content);

                    await _courseSession.ReserveUpdateDocumentThumbnailAsync(cardViewModel.DocumentPageTag.Id, cardViewModel.DocumentPageTag.Page, cancellationToken);

                    cardViewModel.Presenter.ClearDrawnDirty(DXDrawTarget.Content);
                    cardViewModel.InvalidateThumbnail();
                }
            }
        }


        /// <summary>
        /// Ignored until IsReadied. Playback is paused before drawing starts.
        /// </summary>
        private void BeginEditDrawn()
        {
            if (!IsReadied)
            {
                return;
            }

            SelectedCard.Pause();
            SelectedCard.IsContentDrawing = true;
            RetrieveDrawingToolSelection();
        }


        /// <summary>
        /// Chooses the laser pointer when the server capabilities do not allow document
        /// attachments, and the pen otherwise. Note that SaveChangedAsync checks the signed-in
        /// user's capabilities instead.
        /// </summary>
        private void RetrieveDrawingToolSelection()
        {
            if (!ServerCapabilities.IsDocumentAttachmentSupported)
            {
                SelectLaserPointer();
                return;
            }

            SelectPen();
        }

        /// <summary>
        /// The pen shows the draw palette, while the eraser and the laser pointer hide it. Every
        /// tool switch ends or starts the trajectory pointer to match.
        /// </summary>
        private void SelectPen()
        {
            DrawingSettings.IsPenSelected = true;
            ShouldDrawPaletteShowing = true;

            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        private void SelectEraser()
        {
            DrawingSettings.IsEraserSelected = true;
            ShouldDrawPaletteShowing = false;

            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        /// <summary>
        /// The laser pointer is represented by IsPanningSelected, so pressing it again while it is
        /// active goes back to the pen.
        /// </summary>
        private void ToggleLaserPointer()
        {
            if (DrawingSettings.IsPanningSelected)
            {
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
        /// The ready-state handler is removed first so that the outgoing document no longer raises
        /// IsReadiedChanged. The card hooks are removed and SelectedCard is cleared only when
        /// DetachAsync returns false; otherwise they are left as they are.
        /// </summary>
        private async Task ReleaseDocumentAsync()
        {
            if (_document != null)
            {
                _document.ReadyStateChanged -= document_ReadyStateChanged;

                var detached = await _document.DetachAsync();

                _document?.Dispose();
                _document = null;

                if (!detached)
                {
                    if (SelectedCard != null)
                    {
                        SelectedCard.PreviewSourceLoadingStarted -= currentItem_PreviewSourceLoadingStarted;
                        SelectedCard.PreviewSourceLoadingCompleted -= currentItem_PreviewSourceLoadingCompleted;
                        SelectedCard.PlayEndedCommand = null;
                        SelectedCard.IsPlayingChanged -= HandleAutoHideControlEvent;
                    }
                    SelectedCard = null;
                }
            }
        }

        /// <summary>
        /// CanMovePrev and CanMoveNext are computed properties, so their change notifications have
        /// to be raised by hand after a document load or a page move.
        /// </summary>
        private void UpdateCollectionProperties()
        {
            OnPropertyChanged(nameof(CanMovePrev));
            OnPropertyChanged(nameof(CanMoveNext));
        }

        private void OnDocumentChanged()
        {
            OnPropertyChanged(nameof(DocumentView));

            OnPropertyChanged(nameof(LabelSource));

            UpdateCollectionProperties();
        }

        /// <summary>
        /// Returns true only when a different document was loaded. Id 0 releases the current
        /// document. The same id only updates the anonymous flag, and the display states when
        /// ensureUpdateDisplayStates is set. For example, calling it twice with id 42 loads on the
        /// first call and returns false on the second.
        /// </summary>
        private async Task<bool> PrepareDocumentAsync(long documentId, long authorId, bool anonymous, ScreenSharingDocumentDisplayStates displayStates, bool ensureUpdateDisplayStates, CancellationToken cancellationToken, System.IProgress<AmountOfDataTransferred> progress)
        {
            if (documentId == 0)
            {
                await ReleaseDocumentAsync();
                SelectedCard = null;
                return false;
            }

            if (_document != null && _document.DocumentId == documentId)
            {
                _document.SetAnonymous(anonymous);
                if (ensureUpdateDisplayStates)
                {
                    _document.SetDisplayStates(displayStates);
                }
                return false;
            }

            await ReleaseDocumentAsync();

            // The cache is asked with the id, the author and the anonymous flag. Display states
            // are set before the data is prepared.
            var document = _documentCache.Get(documentId, authorId, anonymous);
            try
            {
                document.SetDisplayStates(displayStates);

                document.ReadyStateChanged += document_ReadyStateChanged;

                await document.PrepareDocumentDataAsync(cancellationToken, progress);
            }
            catch
            {
                // Removes the handler so a document that failed to load cannot raise
                // IsReadiedChanged. _document is still null at this point, because
                // ReleaseDocumentAsync ran just before.
                document.ReadyStateChanged -= document_ReadyStateChanged;
                throw;
            }
            _document = document;

            // A negative position, meaning there is no current item, wires up no card here.
            var position = _document.DocumentView.CurrentPosition;
            if (position >= 0)
            {
                SelectedCard = _document.DocumentView[position] as CardViewModel;
                if (SelectedCard != null)
                {
                    _isCurrentPreviewLoaded = false;
                    SelectedCard.PreviewSourceLoadingStarted += currentItem_PreviewSourceLoadingStarted;
                    SelectedCard.PreviewSourceLoadingCompleted += currentItem_PreviewSourceLoadingCompleted;
                    SelectedCard.PlayEndedCommand = _playEndedCommand;
                    // Removing the handler before adding it keeps it from being subscribed twice
                    // if this card was already hooked.
                    SelectedCard.IsPlayingChanged -= HandleAutoHideControlEvent;
                    SelectedCard.IsPlayingChanged += HandleAutoHideControlEvent;
                    SelectedCard.Activate();
                }
            }

            // These handlers are attached after the first card is wired, so only later position
            // changes go through them.
            _document.DocumentView.CurrentChanging += DocumentView_CurrentChanging;
            _document.DocumentView.CurrentChanged += DocumentView_CurrentChanged;

            OnDocumentChanged();

            // DrawingSettings persists between documents, so the palette follows whatever tool is
            // still selected.
            ShouldDrawPaletteShowing = DrawingSettings.IsPenSelected;

            return true;
        }


        /// <summary>
        /// Created by the first ShowAsync and disposed by CloseAsync. While it is null, the
        /// auto-hide handler does nothing.
        /// </summary>
        private DelayProcessTimer _delayProcessTimer;

        /// <summary>
        /// Runs when the card's IsPlayingChanged fires and when the controls' visibility changes.
        /// The timer is started only while the card is playing and the controls are visible, and
        /// stopped in every other case.
        /// </summary>
        private void HandleAutoHideControlEvent(object sender, EventArgs e)
        {
            if (_delayProcessTimer == null)
            {
                return;
            }

            if (SelectedCard != null
                && SelectedCard.IsPlaying
                && IsVisibleControl.Value)
            {
                _delayProcessTimer.Start();
            }
            else
            {
                _delayProcessTimer.Stop();
            }
        }

        /// <summary>
        /// As presenter during a playing slideshow, moves to the next page. For example, with 5
        /// cards and the current position at 4, the next position is 5, which is not below 5, so
        /// the card pauses and the controls appear. Outside a slideshow the card simply pauses. A
        /// receiver passes the event to the document.
        /// </summary>
        private void OnPlayEnded()
        {
            var view = DocumentView;
            if (view == null)
            {
                return;
            }

            var currentItem = SelectedCard;
            if (currentItem == null)
            {
                return;
            }

            if (IsPresenter)
            {
                if (currentItem.IsPlaying && currentItem.InSlideshow)
                {
                    // Animation is suspended only for the length of the move; the finally block
                    // restores it even on an early return.
                    IsAnimationSuspended = true;
                    try
                    {
                        var position = view.CurrentPosition + 1;
                        if (position >= view.Count)
                        {
                            currentItem.Pause();
                            currentItem.IsVisibleControl.Value = true;
                            return;
                        }

                        // A move that CurrentChanging cancels returns false, and that case is
                        // handled the same way as reaching the end.
                        if (!view.MoveCurrentToPosition(position))
                        {
                            currentItem.Pause();
                            currentItem.IsVisibleControl.Value = true;
                        }
                    }
                    finally
                    {
                        IsAnimationSuspended = false;
                    }
                }
                else
                {
                    currentItem.Pause();
                    currentItem.IsVisibleControl.Value = true;
                    return;
                }
            }
            else
            {
                _document.HandlePlayEnded();
            }
        }


        /// <summary>
        /// Both preview handlers raise IsReadiedChanged, because _isCurrentPreviewLoaded is part of
        /// IsReadied.
        /// </summary>
        private void currentItem_PreviewSourceLoadingCompleted(object sender, EventArgs e)
        {
            _isCurrentPreviewLoaded = true;
            OnIsReadiedChanged();
        }

        private void currentItem_PreviewSourceLoadingStarted(object sender, EventArgs e)
        {
            _isCurrentPreviewLoaded = false;
            OnIsReadiedChanged();
        }


        private void document_ReadyStateChanged(object sender, EventArgs e)
        {
            OnIsReadiedChanged();
        }

        /// <summary>
        /// Position before the move, recorded in CurrentChanging and read by CurrentChanged.
        /// </summary>
        private int _unloadingPosition;

        /// <summary>
        /// An async void event handler, so every exception is caught here, and all except
        /// cancellation go to the exception handling service. The unloading position is copied
        /// before waiting, so a later CurrentChanging cannot overwrite the value this run uses.
        /// </summary>
        private async void DocumentView_CurrentChanged(object sender, object e)
        {
            if (DocumentView == null)
            {
                return;
            }

            var cancellationToken = CancellationToken.None;
            var unloadingPosition = _unloadingPosition;
            try
            {
                using (var semaphoreToken = _semaphoreContext.GetToken())
                using (await ConcurrentRestrictor.WaitAsync(semaphoreToken.Semaphore, cancellationToken))
                {
                    // Read again after the wait, because the document may have been released in
                    // the meantime.
                    var view = DocumentView;
                    if (view == null)
                    {
                        return;
                    }

                    // While this state is set, CurrentChanging cancels any move that card calls
                    // made in this block would start.
                    using (_moveCurrentState.BeginProcessing())
                    {
                        var newPosition = view.CurrentPosition;

                        CardViewModel unloadingItem = null;
                        // For example, a move from 2 to 3 unloads card 2, while a stored position
                        // of -1 or an unchanged position unloads nothing.
                        if (unloadingPosition >= 0 && newPosition != unloadingPosition)
                        {
                            unloadingItem = view[unloadingPosition] as CardViewModel;
                        }

                        CardViewModel currentItem = null;
                        if (newPosition >= 0)
                        {
                            currentItem = view[newPosition] as CardViewModel;
                        }

                        // Read from the unloading card before it is paused below, so the slideshow
                        // can carry on to the new card.
                        var currentItemIsPlayingInSlideShow = IsPresenter
                            && unloadingItem != null
                            && unloadingItem.IsPlaying
                            && unloadingItem.InSlideshow;

                        if (unloadingItem != null && currentItem != null)
                        {
                            // The new card takes over the edit mode, so drawing stays on across
                            // the page move.
                            currentItem.EditMode = unloadingItem.EditMode;
                        }

                        if (unloadingItem != null)
                        {
                            unloadingItem.PreviewSourceLoadingStarted -= currentItem_PreviewSourceLoadingStarted;
                            unloadingItem.PreviewSourceLoadingCompleted -= currentItem_PreviewSourceLoadingCompleted;
                            unloadingItem.PlayEndedCommand = null;
                            unloadingItem.IsPlayingChanged -= HandleAutoHideControlEvent;
                            unloadingItem.Pause();
                            // The unloading card keeps its time position until EndEditAsync and
                            // Deactivate finish below.
                            unloadingItem.KeepCurrentSeconds = true;
                        }

                        if (currentItem != null)
                        {
                            _isCurrentPreviewLoaded = false;
                            currentItem.PreviewSourceLoadingStarted -= currentItem_PreviewSourceLoadingStarted;
                            currentItem.PreviewSourceLoadingCompleted -= currentItem_PreviewSourceLoadingCompleted;

                            currentItem.PreviewSourceLoadingStarted += currentItem_PreviewSourceLoadingStarted;
                            currentItem.PreviewSourceLoadingCompleted += currentItem_PreviewSourceLoadingCompleted;

                            // The presenter starts the new card at its InSeconds point. Receivers
                            // keep the time the card already has.
                            if (IsPresenter)
                            {
                                currentItem.CurrentSeconds = currentItem.InSeconds;
                            }

                            // KeepCurrentSeconds is true only while SelectedCard is assigned, and
                            // the finally block resets it even if that assignment throws.
                            currentItem.KeepCurrentSeconds = true;
                            try
                            {
                                SelectedCard = currentItem;
                            }
                            finally
                            {
                                currentItem.KeepCurrentSeconds = false;
                            }

                            currentItem.PlayEndedCommand = _playEndedCommand;
                            currentItem.IsPlayingChanged -= HandleAutoHideControlEvent;
                            currentItem.IsPlayingChanged += HandleAutoHideControlEvent;

                            if (currentItemIsPlayingInSlideShow)
                            {
                                currentItem.Slideshow();
                            }

                            currentItem.Activate();
                        }

                        // The position has changed, so the move availability may have changed too.
                        UpdateCollectionProperties();

                        if (unloadingItem != null)
                        {
                            // ここから下でビデオやグリフプレゼンテーターを解放してしまうので
                            // 落書きを反映しておく
                            await EndEditAsync(unloadingItem, cancellationToken);

                            // Runs after the new card is already active, so the outgoing card is
                            // torn down last.
                            unloadingItem.Deactivate();

                            unloadingItem.KeepCurrentSeconds = false;
                        }

                        // Reached when the new position is negative and nothing was unloaded,
                        // which clears the selection.
                        if (currentItem == null && unloadingItem == null)
                        {
                            SelectedCard = null;
                        }

                        unloadingItem = null;
                        currentItem = null;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // noop
            }
            catch (Exception ex)
            {
                _exceptionHandlingService.HandleException(ex);
            }
        }

        /// <summary>
        /// Cancels the move when no document is shown or a previous move is still being processed.
        /// Otherwise it records the old position for CurrentChanged.
        /// </summary>
        private void DocumentView_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            if (DocumentView == null || _moveCurrentState.IsProcessing)
            {
                e.Cancel = true;
                return;
            }

            _unloadingPosition = DocumentView.CurrentPosition;
        }

        /// <summary>
        /// Each parsed value falls back to the current one, and the document id falls back to the
        /// open document's id, or 0 when none is open, which releases it. The timer and its
        /// visibility hook are set up only once until CloseAsync.
        /// </summary>
        public async Task ShowAsync(ScreenSharingCommandParser parser, bool isPresenter, bool isObserver, CancellationToken cancellationToken, System.IProgress<AmountOfDataTransferred> progress)
        {
            _screenWidth = parser.ParseScreenWidth(_screenWidth);
            _screenHeight = parser.ParseScreenHeight(_screenHeight);
            var anonymous = parser.ParseAnonymous();
            var fullscreenCommand = parser.ParseFullscreenCommand();
            var documentId = fullscreenCommand.ParseDocument(_document?.DocumentId ?? 0L);

            if (_delayProcessTimer == null)
            {
                _delayProcessTimer = new DelayProcessTimer(TimeSpan.FromSeconds(SwitchControlPeriodTimeSeconds), AutoHideControl);

                IsVisibleControl.ValueChanged += HandleAutoHideControlEvent;
            }

            if (isPresenter)
            {
                // True when switching into presenter mode or when the screen-sharing id changed.
                // It decides whether display states are applied to a reused document and whether
                // the controls are forced visible.
                var forcely = !IsPresenter;

                var id = parser.ParseId();
                if (_opMonitor != null && !_opMonitor.IsCurrentScreenSharing(id))
                {
                    forcely = true;

                    _opMonitor.Dispose();
                    _opMonitor = null;
                }

                ViewboxLayout = FlexViewboxLayout.Disabled;
                IsPresenter = true;
                IsObserver = false;
                IsPresenterFinished = false;

                // Without a document the defaults are page 0, scale 1, centre (0.5, 0.5), not
                // playing, time 0 and not ended. Each field can be replaced by the command.
                var displayStates = _document?.GetDisplayStates() ?? new ScreenSharingDocumentDisplayStates(0, 1d, new Point(0.5, 0.5), false, 0d, false);
                var page = fullscreenCommand.ParsePage(displayStates.PageIndex);
                var scale = fullscreenCommand.ParseScale(displayStates.Scale);
                var center = fullscreenCommand.ParseCenter(displayStates.Center);
                var isPlaying = fullscreenCommand.ParseIsPlaying(displayStates.IsPlaying);
                var currentSeconds = fullscreenCommand.ParseCurrentSeconds(displayStates.CurrentTime);
                var isPlayEnded = fullscreenCommand.ParseIsPlayEnded(displayStates.IsPlayEnded);
                var newDisplayStates = new ScreenSharingDocumentDisplayStates(page, scale, center, isPlaying, currentSeconds, isPlayEnded);

                var authorId = fullscreenCommand.ParseAuthor(0L);
                // The return value is not used here, because forcely already decides whether the
                // controls are shown.
                await PrepareDocumentAsync(documentId, authorId, anonymous, newDisplayStates, forcely, cancellationToken, progress);

                cancellationToken.ThrowIfCancellationRequested();

                // Created after the document is prepared so it gets the new DocumentView, and kept
                // across calls while the id still matches.
                if (_opMonitor == null)
                {
                    _opMonitor = new AuthorPresentationOperationMonitor(_eventAggregator, _exceptionHandlingService, _courseSession, parser, DocumentView, ScreenSharingStatusViewViewModel?.SyncState);
                }

                IsShowing = true;
                if (forcely)
                {
                    IsVisibleControl.Value = true;
                }
            }
            else
            {
                // Receiver mode: the presenter monitor goes away, and leaving presenter mode marks
                // the presentation as finished and shows the controls.
                if (_opMonitor != null)
                {
                    _opMonitor.Dispose();
                    _opMonitor = null;
                }

                if (IsPresenter)
                {
                    IsPresenterFinished = true;
                    IsPresenter = false;
                    IsVisibleControl.Value = true;
                }

                await EndEditAsync();

                _trajectoryPointerViewViewModel.EndTrajectoryPointer();

                IsObserver = isObserver;
                ViewboxLayout = FlexViewboxLayout.Stretch(_screenWidth, _screenHeight);

                var displayStates = _document?.GetDisplayStates() ?? new ScreenSharingDocumentDisplayStates(0, 1d, new Point(0.5, 0.5), false, 0d, false);
                var page = fullscreenCommand.ParsePage(displayStates.PageIndex);
                var scale = fullscreenCommand.ParseScale(displayStates.Scale);
                var center = fullscreenCommand.ParseCenter(displayStates.Center);
                var isPlaying = fullscreenCommand.ParseIsPlaying(displayStates.IsPlaying);
                var currentSeconds = fullscreenCommand.ParseCurrentSeconds(displayStates.CurrentTime);
                var isPlayEnded = fullscreenCommand.ParseIsPlayEnded(displayStates.IsPlayEnded);
                var newDisplayStates = new ScreenSharingDocumentDisplayStates(page, scale, center, isPlaying, currentSeconds, isPlayEnded);

                var authorId = fullscreenCommand.ParseAuthor(0L);
                // Display states are always applied here, but the controls are forced visible only
                // when a new document was loaded.
                var forcely = await PrepareDocumentAsync(documentId, authorId, anonymous, newDisplayStates, true, cancellationToken, progress);

                if (forcely)
                {
                    IsVisibleControl.Value = true;
                }

                // A cancelled call throws here, so IsShowing is not set by this call.
                cancellationToken.ThrowIfCancellationRequested();

                IsShowing = true;
            }
        }

        /// <summary>
        /// Timer callback. Hides the controls unless the same conditions that block
        /// ToggleVisibleControl apply.
        /// </summary>
        private void AutoHideControl()
        {
            if (SelectedCard == null
                || SelectedCard.IsEditing
                || SelectedCard.IsSeeking
                || SelectedCard.IsNarrationRecording
                || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled)
            {
                return;
            }

            IsVisibleControl.Value = false;
        }


        /// <summary>
        /// Stays within bounds. The move still goes through CurrentChanging, which can cancel it.
        /// </summary>
        private void MoveToNext()
        {
            var view = DocumentView;
            if (view == null)
            {
                return;
            }

            var position = view.CurrentPosition + 1;
            if (position >= view.Count)
            {
                return;
            }

            view.MoveCurrentToPosition(position);
        }

        private void MoveToPrev()
        {
            var view = DocumentView;
            if (view == null)
            {
                return;
            }

            var position = view.CurrentPosition - 1;
            if (position < 0)
            {
                return;
            }

            view.MoveCurrentToPosition(position);
        }

        /// <summary>
        /// The nullable comparison is false when DocumentView is null, so the final null check
        /// returns false. With 5 items, position 4 gives 5, which is at least 5, so the result is
        /// false.
        /// </summary>
        public bool CanMoveNext
        {
            get
            {
                if (DocumentView?.CurrentPosition + 1 >= DocumentView?.Count)
                {
                    return false;
                }

                return DocumentView != null;
            }
        }

        public ICommand MoveNextCommand { get; }

        /// <summary>
        /// With a null view the comparison is false and the null check returns false. Position 0
        /// gives -1, so the result is false.
        /// </summary>
        public bool CanMovePrev
        {
            get
            {
                if (DocumentView?.CurrentPosition - 1 < 0)
                {
                    return false;
                }

                return DocumentView != null;
            }
        }
        public ICommand MovePrevCommand { get; }


        /// <summary>
        /// Restores visible controls only if the view was showing, then resets the mode flags. An
        /// error while releasing the document is only logged, so the monitor and timer are still
        /// cleaned up.
        /// </summary>
        public async Task CloseAsync()
        {
            if (IsShowing)
            {
                _trajectoryPointerViewViewModel.EndTrajectoryPointer();
                IsVisibleControl.Value = true;
            }

            IsShowing = false;
            IsPresenterFinished = false;
            IsPresenter = false;

            // とりあえず post mortem は送らないことにする
            try
            {
                await ReleaseDocumentAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            if (_opMonitor != null)
            {
                _opMonitor.Dispose();
                _opMonitor = null;
            }

            if (_delayProcessTimer != null)
            {
                // Unsubscribes before disposing the timer, so the next ShowAsync can create the
                // timer and subscribe again without doubling the handler.
                IsVisibleControl.ValueChanged -= HandleAutoHideControlEvent;
                _delayProcessTimer.Dispose();
                _delayProcessTimer = null;
            }
        }

        /// <summary>
        /// The flag is set before awaiting, so a second call made while CloseAsync is still running
        /// returns immediately.
        /// </summary>
        public async Task DisposeAsync()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            await CloseAsync();
        }
    }
}
