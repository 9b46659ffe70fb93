/*
 * Shows a timeline of card-clip activities for a note session, in a share or a submission variant,
 * and resolves the dialog with a CardClip. Each public show method builds a timeline view model
 * and hands it ShowDocumentPreviewAsync as its preview callback; the base dialog then runs a setup
 * step that loads the activities, binds them to the collection view and raises TimelineView. One
 * document preview dialog is owned here and reused; a preview that is not cancelled passes its
 * data to Submit. Cancel and abort are forwarded to the preview, and release cancels, disposes and
 * unbinds the activities.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Capabilities;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.Trajectory;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class TimelineDialogViewModel : DialogSource<Models.Cards.CardClip>, ITimelineDialogViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        /// <summary>
        /// Created once and reused; only its Source changes between shows, so TimelineView must be
        /// re-raised whenever Source is set or cleared.
        /// </summary>
        private readonly CollectionViewSource _timelineViewSource;
        /// <summary>
        /// A single preview dialog serves every timeline this dialog shows.
        /// </summary>
        private readonly DocumentPreviewDialogViewModel _previewDialogViewModel;

        private ITimelineViewModel _timelineViewModel;
        /// <summary>
        /// Follows the current activity collection's ProcessState and is null after release.
        /// </summary>
        private ProcessState _processState;

        private readonly ChangedEventSource _changedEventSource;
        /// <summary>
        /// Given to every timeline created here, together with _changedEventSource.
        /// </summary>
        private readonly BooleanViewModel _isSelecting;

        /// <summary>
        /// Non-null only between the setup step of a show and the next release.
        /// </summary>
        private IActivityViewModelCollection _activities;

        public TimelineDialogViewModel(
            IAppPackageInformationService appPackageInformationService,
            IResourceLoader resourceLoader,
            IEventAggregator eventAggregator,
            ISafeCommandFactory safeCommandFactory,
            IExceptionHandlingService exceptionHandlingService,
            IMessageDialogService messageDialogService,
            IPrintService printService,
            INetworkStatusMonitor networkStatusMonitor,
            IWebBrowseInformationService webBrowseInformationService,
            ICardClipViewModelFactory clipViewModelFactory,
            IServerCapabilitiesViewModel serverCapabilities,
            IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;

            // Used only by HideTimelineCommand and kept apart from the ProcessState property,
            // which follows the loaded activities.
            var processState = new ProcessState();

            _timelineViewSource = new CollectionViewSource();
            _changedEventSource = new ChangedEventSource();
            _isSelecting = new BooleanViewModel();

            // NOTE:以下のViewModelはシェア画面でのみ使用するためViewModelとして保持する必要がない。
            var drawingSettings = new DrawingSettingsViewModel();
            var processStateForRestoring = new ProcessState();
            var isDrawingLocked = new BooleanViewModel();
            var trajectoryPointerView = new NullTrajectoryPointerViewViewModel();
            // Passed as false to the preview dialog's constructor.
            var isPicturePresentationMode = false;
            var isVideoPlaying = new BooleanViewModel();

            _previewDialogViewModel = new DocumentPreviewDialogViewModel(
                appPackageInformationService,
                resourceLoader,
                eventAggregator,
                safeCommandFactory,
                exceptionHandlingService,
                messageDialogService,
                printService,
                networkStatusMonitor,
                webBrowseInformationService,
                serverCapabilities,
                drawingSettings,
                processStateForRestoring,
                isDrawingLocked,
                screenSharingStatusViewViewModel,
                trajectoryPointerView,
                isPicturePresentationMode,
                isVideoPlaying);

            // Hiding runs CancelDialog synchronously under the local process state.
            HideTimelineCommand = safeCommandFactory.FromSyncHandler(
                processState,
                CancelDialog,
                null);
        }

        public ProcessState ProcessState
        {
            get { return _processState; }
            private set { SetProperty(ref _processState, value); }
        }

        // NOTE: this can be called not only hide command but also back key in Windows.
        private void CancelDialog()
        {
            // The preview is cancelled before this dialog, so an open preview is closed along with
            // the timeline.
            _previewDialogViewModel.CancelDialog();
            Cancel();
        }

        protected override async Task OnAbortDialogAsync()
        {
            // Aborting only forwards to the preview dialog.
            await _previewDialogViewModel.AbortDialogAsync();
        }

        protected override Task OnReleaseDialogAsync()
        {
            // The null check lets release run when nothing was loaded or when it has already run.
            if (_activities != null)
            {
                // Cancelled and disposed, then cleared, so the next show starts from a fresh
                // GetActivities call.
                _activities.Cancel();
                _activities.Dispose();
                _activities = null;
            }

            _timelineViewSource.Source = null;
            _timelineViewModel = null;
            ProcessState = null;

            // The view changes when Source is cleared, so bindings are told to reread it.
            OnPropertyChanged("TimelineView");

            // Release has no asynchronous work, so a completed task is returned.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Both show methods differ only in which timeline type they build.
        /// </summary>
        public Task<DialogResult<Models.Cards.CardClip>> ShowShareTimelineAsync(INoteSession noteSession)
        {
            var timelineViewModel = new ShareTimelineViewModel(
                _resourceLoader,
                _safeCommandFactory,
                _networkStatusMonitor,
                _clipViewModelFactory,
                _changedEventSource,
                _isSelecting,
                noteSession,
                ShowDocumentPreviewAsync);

            // The dialog's result comes from Submit in ShowDocumentPreviewAsync or from Cancel in
            // CancelDialog.
            return ShowDialogAsync(timelineViewModel);
        }

        public Task<DialogResult<Models.Cards.CardClip>> ShowSubmissionTimelineAsync(INoteSession noteSession)
        {
            var timelineViewModel = new SubmissionTimelineViewModel(
                _resourceLoader,
                _safeCommandFactory,
                _networkStatusMonitor,
                _clipViewModelFactory,
                _changedEventSource,
                _isSelecting,
                noteSession,
                ShowDocumentPreviewAsync);

            return ShowDialogAsync(timelineViewModel);
        }

        private Task<DialogResult<Models.Cards.CardClip>> ShowDialogAsync(ITimelineViewModel timelineViewModel)
        {
            // The setup lambda is handed to the base dialog; it stores the timeline, loads
            // activities, binds them, adopts their process state and then notifies TimelineView,
            // in that order.
            return base.ShowDialogAsync(() =>
            {
                _timelineViewModel = timelineViewModel;

                _activities = _timelineViewModel.GetActivities();

                _timelineViewSource.Source = _activities;
                // ProcessState must be set after _activities is assigned, since it is read from
                // that collection.
                ProcessState = _activities.ProcessState;

                OnPropertyChanged("TimelineView");
            });
        }

        public ICollectionView TimelineView
        {
            // Returns the current view of the CollectionViewSource, which changes as its Source is
            // set and cleared.
            get { return _timelineViewSource.View; }
        }

        #region Dialog Commands.

        // NOTE:ダイアログ自体を閉じてシェア画面に戻る。
        public ICommand HideTimelineCommand { get; private set; }

        /// <summary>
        /// Passed to each timeline view model as its preview callback and awaits the shared preview
        /// dialog.
        /// </summary>
        private async Task ShowDocumentPreviewAsync(DocumentPreviewDialogArgs args)
        {
            var shareScreenResult = await _previewDialogViewModel.ShowDialogAsync(args);
            // A cancelled preview returns without a result, leaving the timeline dialog open.
            if (shareScreenResult.IsCancelled)
                return;

            // NOTE:キャンセルされていなかったらシェア画面で使われる時系列の結果を書き換える。
            Submit(shareScreenResult.Data);
        }

        /// <summary>
        /// Exposes the shared preview instance so the view can bind to it.
        /// </summary>
        public IDocumentPreviewDialogViewModel PreviewDialogViewModel
        {
            get { return _previewDialogViewModel; }
        }

        #endregion
    }
}
