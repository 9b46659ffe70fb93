/*
 * Drives a dialog that lists a note session's timeline and lets the user pick a card clip from it
 * through a nested document preview. Each time the dialog is shown, a new incremental timeline
 * collection becomes the source of the view. Previewing an entry opens the preview dialog, and a
 * preview that is not cancelled submits its clip as this dialog's result. Releasing the dialog
 * detaches and disposes the collection, which cancels any load in flight.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using Prism.Events;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class Timeline2DialogViewModel : DialogSource<CardClip>, ITimeline2DialogViewModel
    {
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        /// <summary>
        /// The view source holds the current timeline collection, and TimelineView exposes its view
        /// to the page.
        /// </summary>
        private readonly CollectionViewSource _timelineViewSource;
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
            IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel,
            IUserSettingsRepository userSettingsRepository)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;

            // Shared with each timeline collection so the dialog can show the busy state while
            // pages load.
            ProcessState = new ProcessState();

            _timelineViewSource = new CollectionViewSource();

            _previewDialogViewModel = new DocumentPreviewDialogViewModel(
                appPackageInformationService, resourceLoader, eventAggregator,
                safeCommandFactory, exceptionHandlingService,
                messageDialogService, printService, networkStatusMonitor, webBrowseInformationService,
                serverCapabilities,
                new DrawingSettingsViewModel(), new ProcessState(), new BooleanViewModel(),
                screenSharingStatusViewViewModel,
                new NullTrajectoryPointerViewViewModel(),
                false,
                userSettingsRepository);

            HideTimelineCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), () =>
            {
                // Closes any open preview first, then cancels the timeline dialog itself.
                _previewDialogViewModel.CancelDialog();

                Cancel();
            });
        }

        public ProcessState ProcessState { get; }

        public ICommand HideTimelineCommand { get; }

        public ICollectionView TimelineView => _timelineViewSource.View;

        public IDocumentPreviewDialogViewModel PreviewDialogViewModel => _previewDialogViewModel;

        private async Task ShowDocumentPreviewAsync(DocumentPreviewDialogArgs args)
        {
            // A cancelled preview returns the user to the timeline with the dialog still open.
            var result = await _previewDialogViewModel.ShowDialogAsync(args);
            if (result.IsCancelled)
            {
                return;
            }

            Submit(result.Data);
        }

        public Task<DialogResult<CardClip>> ShowTimelineDialogAsync(INoteSession noteSession)
        {
            return ShowDialogAsync(() =>
            {
                // A fresh collection per showing means paging, read position and retry state never
                // carry over between sessions.
                _timelineViewSource.Source = new Timeline2Collection(
                    _resourceLoader,
                    _safeCommandFactory,
                    _networkStatusMonitor,
                    _clipViewModelFactory,
                    ProcessState,
                    noteSession,
                    ShowDocumentPreviewAsync);

                // CollectionViewSource.View changes with its Source, so the binding must be told
                // to read TimelineView again.
                OnPropertyChanged(nameof(TimelineView));
            });
        }

        protected override Task OnReleaseDialogAsync()
        {
            // The collection is detached from the view and the binding refreshed before it is
            // disposed, which cancels its running load.
            var timelineSource = _timelineViewSource.Source as IDisposable;
            _timelineViewSource.Source = null;
            OnPropertyChanged(nameof(TimelineView));
            timelineSource?.Dispose();

            return base.OnReleaseDialogAsync();
        }
    }
}
