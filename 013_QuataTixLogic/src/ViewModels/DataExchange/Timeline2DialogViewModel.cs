/*
 * Drives a dialog that lists a note session's timeline and returns the card clip chosen in a
 * nested document preview dialog. ShowTimelineDialogAsync builds a new Timeline2Collection as the
 * view source and hands it ShowDocumentPreviewAsync as a callback. That callback awaits the
 * preview and submits the preview's data as this dialog's result, unless the preview was
 * cancelled. HideTimelineCommand cancels both dialogs, and OnReleaseDialogAsync detaches and
 * disposes the collection.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml.Data;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class Timeline2DialogViewModel : DialogSource<CardClip>, ITimeline2DialogViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;

        /// <summary>
        /// Binding source for TimelineView. Its Source is replaced on every show and cleared on
        /// release.
        /// </summary>
        private readonly CollectionViewSource _timelineViewSource;
        /// <summary>
        /// Created once and reused for every preview opened from the timeline.
        /// </summary>
        private readonly DocumentPreviewDialogViewModel _previewDialogViewModel;

        public Timeline2DialogViewModel(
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

            // Passed to each Timeline2Collection this dialog creates, so the timeline and this
            // view model report the same busy state.
            this.ProcessState = new ProcessState();

            _timelineViewSource = new CollectionViewSource();

            // The preview gets its own ProcessState and fresh settings objects, so its busy state
            // stays separate from the timeline's.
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
                new DrawingSettingsViewModel(),
                new ProcessState(),
                new BooleanViewModel(),
                screenSharingStatusViewViewModel,
                new NullTrajectoryPointerViewViewModel(),
                false,
                new BooleanViewModel());

            // The command has its own ProcessState. It closes any open preview before cancelling
            // this dialog.
            this.HideTimelineCommand = safeCommandFactory.FromSyncHandler(
                new ProcessState(),
                () =>
                {
                    _previewDialogViewModel.CancelDialog();
                    this.Cancel();
                },
                null);
        }

        public ProcessState ProcessState { get; }

        public ICommand HideTimelineCommand { get; }

        public ICollectionView TimelineView { get { return _timelineViewSource.View; } }

        public IDocumentPreviewDialogViewModel PreviewDialogViewModel { get { return _previewDialogViewModel; } }

        private async Task ShowDocumentPreviewAsync(DocumentPreviewDialogArgs args)
        {
            var result = await _previewDialogViewModel.ShowDialogAsync(args);
            // A cancelled preview leaves the timeline open. Otherwise the previewed clip becomes
            // this dialog's result.
            if (result.IsCancelled) return;
            this.Submit(result.Data);
        }

        public Task<DialogResult<CardClip>> ShowTimelineDialogAsync(INoteSession noteSession)
        {
            // Each show creates a new collection bound to the given note session. The property
            // notification tells bindings that TimelineView now points to a different view.
            return this.ShowDialogAsync(() =>
            {
                _timelineViewSource.Source = new Timeline2Collection(
                    _resourceLoader,
                    _safeCommandFactory,
                    _networkStatusMonitor,
                    _clipViewModelFactory,
                    this.ProcessState,
                    noteSession,
                    this.ShowDocumentPreviewAsync);
                this.OnPropertyChanged("TimelineView");
            });
        }

        protected override Task OnReleaseDialogAsync()
        {
            // The source is detached and bindings are notified before disposal, so the view is
            // never left bound to a disposed collection. If no disposable source was set, the cast
            // gives null and disposal is skipped.
            var timelineSource = _timelineViewSource.Source as IDisposable;
            _timelineViewSource.Source = null;
            this.OnPropertyChanged("TimelineView");
            timelineSource?.Dispose();
            return base.OnReleaseDialogAsync();
        }
    }
}
