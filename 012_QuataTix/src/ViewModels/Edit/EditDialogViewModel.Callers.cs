/*
 * Gives the edit dialog's callers and interfaces their entry points by handing each call to a
 * differently named method, and sets up and tears down the dialog's live wiring. LoadDrawnAsync
 * fills the card series with the starting card and makes that card current and selected. It then
 * seeds the alignment, font size, colour, background and duration pickers from the card, and
 * attaches card, collection-view, session, event-aggregator and print-service handlers.
 * OnReleaseDialogAsync detaches those handlers, unsubscribes the stored tokens, and disposes the
 * print callback registration, the auto-hide timer and the operation monitor. Release relies on
 * the tokens and fields that load stored, so the two work as a pair. An extension at the end
 * awaits a task and passes any exception it raises to the exception service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using DravoNia.UI.Lite;
using Prism.Events;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using QuataTix.Services.Print;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;

namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// Members that EditDialogViewModel's callers and interfaces use, handed on to the pieces' members that do the job.
    /// </summary>
    public sealed partial class EditDialogViewModel
    {
        /// <summary>
        /// Preview pages come from CreatePreviewPageAsync. It takes the cancellation token before
        /// the layout flag, while the print path below takes it last, so the arguments are
        /// reordered here.
        /// </summary>
        public Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
            => CreatePreviewPageAsync(page, desc, cancellationToken, isContentLayoutAdjusting);

        /// <summary>
        /// Pages for the actual print job come from CreateAutoModePageAsync, with the arguments in
        /// the caller's order.
        /// </summary>
        public Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
            => CreateAutoModePageAsync(page, desc, isContentLayoutAdjusting, cancellationToken);

        /// <summary>
        /// Whatever UpdateVisibleStateAsync returns is discarded, so this void method returns
        /// without waiting for the update to finish.
        /// </summary>
        public void NotifyVisibleState(VisibleState state, bool isClipped) => UpdateVisibleStateAsync(state, isClipped);

        /// <summary>Callers name the flag <c>immediate</c>, or call with none.</summary>
        private Task SaveDirtyAsync(bool immediate = false, bool isConfirmed = false) => SaveDirtyAsync(immediateUpload: immediate);

        /// <summary>
        /// Submit runs synchronously before the completed task is returned. An exception from it
        /// therefore reaches the caller directly instead of being carried in the task.
        /// </summary>
        private Task SubmitAsync(EditDialogResult result)
        {
            Submit(result);
            return Task.CompletedTask;
        }

        /// <summary>A photo or video from the app's camera dialog; null when cancelled.</summary>
        private Task<Windows.Storage.StorageFile> DravoNiaCameraCaptureAsync() => ExternalCameraCaptureAsync();

        /// <summary>A temporary file of the session for a shrunk photo (the shrink writes JPEG).</summary>
        private Task<DravoNia.Foundation.TemporaryFile> CreateTemporaryFileAsync() => GetSnapshotTemporaryFileAsync();

        /// <summary>
        /// Loads the note's cards into the series with the initial card current, seeds the pickers
        /// from it, and attaches the handlers that <see cref="OnReleaseDialogAsync"/> detaches.
        /// </summary>
        private async Task LoadDrawnAsync(CardViewModel initialCard)
        {
            // Resets the transition to a scale of 1 on both axes about the point (0.5, 0.5) before
            // any card is shown.
            _transitionScaleX = 1;
            _transitionScaleY = 1;
            _transitionPivot = new Windows.Foundation.Point(0.5d, 0.5d);
            // The draw palette starts out showing only when the pen is the selected drawing
            // setting.
            ShouldDrawPaletteShowing = DrawingSettings.IsPenSelected;

            // The series source is built from the starting card, and the view is moved to that
            // card before SelectedCard is set, so the view's current item and the selection agree.
            _cardSeries.Source = CardGroupViewModel.CreateCardGroupViewModelList(initialCard);
            CardSeriesView.MoveCurrentTo(initialCard);

            // The card starts at its in-point. KeepCurrentSeconds is held true only while
            // SelectedCard is assigned, so the assignment keeps this position, and the finally
            // clears the flag even if the setter throws.
            initialCard.CurrentSeconds = initialCard.InSeconds;
            initialCard.KeepCurrentSeconds = true;
            try { SelectedCard = initialCard; }
            finally { initialCard.KeepCurrentSeconds = false; }

            // Pickers are seeded from the selected card's title settings and duration. The
            // background picker is set only for cards that implement IBackgroundHolder.
            SelectVerticalAlignment(SelectedCard.TitleGadget.VerticalAlignment);
            SelectHorizontalAlignment(SelectedCard.TitleGadget.TextAlignment);
            SelectFontSize(SelectedCard.TitleGadget.FontSize);
            SelectForeground(SelectedCard.TitleGadget.Forecolor);
            SelectDurationSeconds(SelectedCard.DurationSeconds);
            if (SelectedCard is IBackgroundHolder) SelectBackground(SelectedCard.Backcolor);

            UpdateCollectionProperties();
            OnPropertyChanged(nameof(CardSeriesView));
            OnPropertyChanged(nameof(IsVisibleControl));
            OnPropertyChanged(nameof(InCourse));

            // Removing a handler before adding it keeps it from being attached twice if the same
            // card is loaded again. The same pattern guards DrawnChanged and the tool panel's
            // ScreenLockChanged.
            SelectedCard.IsPlayingChanged -= HandleAutoHideControlEvent;
            SelectedCard.IsPlayingChanged += HandleAutoHideControlEvent;
            SelectedCard.DrawnChanged -= loading_DrawnChanged;
            SelectedCard.DrawnChanged += loading_DrawnChanged;
            // The card reports the end of playback through this command, and release sets it back
            // to null.
            SelectedCard.PlayEndedCommand = PlayEndedCommand;
            SelectedCard.Activate();

            // AutoHideControl runs after a delay of 5 seconds. The timer is disposed and cleared
            // at release.
            _delayProcessTimer = new DelayProcessTimer(TimeSpan.FromSeconds(5), AutoHideControl);
            // The monitor takes the series view, so it must be created after the source is set
            // above.
            _opMonitor = new CardClipOperationMonitor(_eventAggregator, _noteSessionViewModel.Session, _cardSeries.View, _isScreenSharing, _screenSharingStatusViewViewModel.SyncState);

            _noteSessionViewModel.Data.IsVisibleControl.ValueChanged += HandleAutoHideControlEvent;
            _screenSharingStatusViewViewModel.SyncState.ReceiverStateChanged += SyncState_ReceiverStateChanged;
            _courseManagementToolPanelViewModel.ScreenLockChanged -= _courseManagementToolPanelViewModel_ScreenLockChanged;
            _courseManagementToolPanelViewModel.ScreenLockChanged += _courseManagementToolPanelViewModel_ScreenLockChanged;

            // Aggregator subscriptions deliver on the UI thread. The returned tokens are kept so
            // release can unsubscribe exactly these subscriptions.
            _networkStatusChangedEventToken = _networkStatusChangedEvent.Subscribe(OnNetworkStatusChanged, ThreadOption.UIThread);
            _realtimeCommunicationErrorEventToken = _realtimeCommunicationErrorEvent.Subscribe(OnRealtimeCommunicationError, ThreadOption.UIThread);
            _printTaskEventToken = _printTaskEvent.Subscribe(OnPrintEvent, ThreadOption.UIThread);

            // Attached after the pickers are seeded, so seeding does not write back to the card.
            CardSeriesView.CurrentChanging += CardSeriesView_CurrentChanging;
            CardSeriesView.CurrentChanged += CardSeriesView_CurrentChanged;
            CardSeriesView.VectorChanged += CardSeriesView_VectorChanged;
            HorizontalAlignmentView.CurrentChanged += HorizontalAlignmentView_CurrentChanged;
            VerticalAlignmentView.CurrentChanged += VerticalAlignmentView_CurrentChanged;
            ForegroundPresetView.CurrentChanged += EditingForegroundView_CurrentChanged;
            FontSizePresetView.CurrentChanged += EditingFontSizeView_CurrentChanged;
            BackgroundPresetView.CurrentChanged += BackgroundPresetView_CurrentChanged;
            DurationSecondsView.CurrentChanged += DurationSecondsView_CurrentChanged;

            _noteSessionViewModel.Session.ScreenLockChanged += Session_ScreenLockChanged;
            // PushCallback registers this dialog with the print service. The returned object is
            // disposed at release to end that registration.
            _printScenePeriod = _printService.PushCallback(this);

            // Play-button and seek-slider visibility are re-read now. The handlers below tie them
            // to this card's narration and edit-mode changes and to the recorder's state, and
            // unlike the handlers above they are added without a prior removal.
            OnPropertyChanged(nameof(IsVisiblePlayButton));
            OnPropertyChanged(nameof(IsVisibleSeekSlider));
            SelectedCard.NarrationFileChanged += PlayButton_OnVisibilitySourceChanged;
            AudioRecorder.State.PropertyChanged += PlayButton_OnVisibilitySourceChanged;
            SelectedCard.EditModeChanged += PlayButton_OnVisibilitySourceChanged;
            SelectedCard.EditModeChanged += Thumbnails_OnVisibilitySourceChanged;
            SelectedCard.EditModeChanged += SeekSlider_OnVisibilitySourceChanged;
            SelectedCard.NarrationFileChanged += SeekSlider_OnVisibilitySourceChanged;
            AudioRecorder.State.PropertyChanged += SeekSlider_OnVisibilitySourceChanged;
        }

        /// <summary>Detaches what <see cref="LoadDrawnAsync"/> attached, once the dialog is hidden or aborted.</summary>
        protected override async Task OnReleaseDialogAsync()
        {
            // The card is read once, so every card handler is detached from the card selected at
            // release time. A null selection skips only the card handlers.
            var card = SelectedCard;
            if (card != null)
            {
                card.IsPlayingChanged -= HandleAutoHideControlEvent;
                card.DrawnChanged -= loading_DrawnChanged;
                card.NarrationFileChanged -= PlayButton_OnVisibilitySourceChanged;
                card.EditModeChanged -= PlayButton_OnVisibilitySourceChanged;
                card.EditModeChanged -= Thumbnails_OnVisibilitySourceChanged;
                card.EditModeChanged -= SeekSlider_OnVisibilitySourceChanged;
                card.NarrationFileChanged -= SeekSlider_OnVisibilitySourceChanged;
                card.PlayEndedCommand = null;
            }
            // Recorder handlers are detached whether or not a card is selected.
            AudioRecorder.State.PropertyChanged -= PlayButton_OnVisibilitySourceChanged;
            AudioRecorder.State.PropertyChanged -= SeekSlider_OnVisibilitySourceChanged;

            CardSeriesView.CurrentChanging -= CardSeriesView_CurrentChanging;
            CardSeriesView.CurrentChanged -= CardSeriesView_CurrentChanged;
            CardSeriesView.VectorChanged -= CardSeriesView_VectorChanged;
            HorizontalAlignmentView.CurrentChanged -= HorizontalAlignmentView_CurrentChanged;
            VerticalAlignmentView.CurrentChanged -= VerticalAlignmentView_CurrentChanged;
            ForegroundPresetView.CurrentChanged -= EditingForegroundView_CurrentChanged;
            FontSizePresetView.CurrentChanged -= EditingFontSizeView_CurrentChanged;
            BackgroundPresetView.CurrentChanged -= BackgroundPresetView_CurrentChanged;
            DurationSecondsView.CurrentChanged -= DurationSecondsView_CurrentChanged;

            // The tokens stored by LoadDrawnAsync identify which subscriptions to remove.
            _networkStatusChangedEvent.Unsubscribe(_networkStatusChangedEventToken);
            _realtimeCommunicationErrorEvent.Unsubscribe(_realtimeCommunicationErrorEventToken);
            _printTaskEvent.Unsubscribe(_printTaskEventToken);
            _screenSharingStatusViewViewModel.SyncState.ReceiverStateChanged -= SyncState_ReceiverStateChanged;
            _courseManagementToolPanelViewModel.ScreenLockChanged -= _courseManagementToolPanelViewModel_ScreenLockChanged;
            // Only the session handlers are guarded against a missing session view model; the
            // calls above use their fields without a check.
            if (_noteSessionViewModel != null)
            {
                _noteSessionViewModel.Data.IsVisibleControl.ValueChanged -= HandleAutoHideControlEvent;
                _noteSessionViewModel.Session.ScreenLockChanged -= Session_ScreenLockChanged;
            }

            // Each disposable is cleared after disposal, so a second release finds null and
            // disposes nothing twice.
            _printScenePeriod?.Dispose();
            _printScenePeriod = null;
            _delayProcessTimer?.Dispose();
            _delayProcessTimer = null;
            // The monitor field is cleared before the asynchronous dispose, so code running during
            // that await already sees no monitor.
            var monitor = _opMonitor;
            _opMonitor = null;
            if (monitor != null) await monitor.DisposeAsync();
        }

        /// <summary>
        /// Any change of the current card in the series view ends the current edit through
        /// UnloadEdit.
        /// </summary>
        private void CardSeriesView_CurrentChanged(object sender, object e) => UnloadEdit();

        private void SyncState_ReceiverStateChanged(object sender, EventArgs e) => OnScreenReceiverStateChanged();
    }

    /// <summary>The exception service's form for a task that runs on unawaited.</summary>
    internal static class ExceptionHandlingServiceTaskExtensions
    {
        /// <summary>Awaits the task and hands its failure to the service; true when it failed and was handled.</summary>
        public static async Task<bool> HandleExceptionAsync(this IExceptionHandlingService service, Task task)
        {
            // Returns false when the task succeeds. Any exception, cancellation included since it
            // derives from Exception, is passed to the service, and the service's answer is
            // returned instead.
            try
            {
                await task;
                return false;
            }
            catch (Exception exception)
            {
                return await service.HandleExceptionAsync(exception);
            }
        }
    }
}
