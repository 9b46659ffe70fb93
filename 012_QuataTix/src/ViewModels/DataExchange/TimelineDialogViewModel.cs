/*
 * Hosts a dialog that shows a share or submission timeline of activities for a note session and
 * returns a CardClip. Each Show method builds the matching timeline view model with
 * ShowDocumentPreviewAsync as its callback, and the private ShowDialogAsync binds that model's
 * activity collection to a CollectionViewSource and exposes its ProcessState. A nested document
 * preview dialog, created once in the constructor, supplies the result: a preview that is not
 * cancelled submits its data as this dialog's result. Cancel, abort and release are passed on to
 * the preview, and release also cancels and disposes the activity collection.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Mvvm;
using Prism.Windows.AppModel;
using Windows.UI.Xaml.Data;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.Services.Sessions;
using NoteCard = QuataTix.Models.Cards.CardClip;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using QuataTix.Repositories;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed class TimelineDialogViewModel : DialogSource<NoteCard>, ITimelineDialogViewModel, IDialogSource
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ISafeCommandFactory _safeCommandFactory;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly ICardClipViewModelFactory _clipViewModelFactory;
        /// <summary>
        /// Kept for the lifetime of this instance; only its Source is swapped per Show and cleared
        /// on release, and each swap is followed by a TimelineView change notification so bindings
        /// re-read View.
        /// </summary>
        private readonly CollectionViewSource _timelineViewSource;
        /// <summary>
        /// One preview dialog, reused for every timeline this instance shows.
        /// </summary>
        private readonly DocumentPreviewDialogViewModel _previewDialogViewModel;

        private ITimelineViewModel _timelineViewModel;
        private ProcessState _processState;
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
            IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel,
            IUserSettingsRepository userSettingsRepository)
        {
            _resourceLoader = resourceLoader;
            _safeCommandFactory = safeCommandFactory;
            _networkStatusMonitor = networkStatusMonitor;
            _clipViewModelFactory = clipViewModelFactory;

            var processState = new ProcessState();
            _timelineViewSource = new CollectionViewSource();
            // The preview gets its own new ProcessState and fresh drawing, boolean and pointer
            // helpers rather than shared ones, and auto-hide of its controls is turned off.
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
                isAutoHideControlEnabled: false,
                userSettingsRepository: userSettingsRepository);

            HideTimelineCommand = safeCommandFactory.FromSyncHandler(processState, CancelDialog);
        }

        public ProcessState ProcessState
        {
            get
            {
                return _processState;
            }
            private set
            {
                SetProperty(ref _processState, value);
            }
        }

        /// <summary>
        /// Cancels the preview before this dialog, so an open preview closes together with the
        /// timeline.
        /// </summary>
        private void CancelDialog()
        {
            _previewDialogViewModel.CancelDialog();
            Cancel();
        }

        /// <summary>
        /// Only forwards the abort to the preview; the activity collection is torn down in
        /// OnReleaseDialogAsync.
        /// </summary>
        protected override async Task OnAbortDialogAsync()
        {
            await _previewDialogViewModel.AbortDialogAsync();
        }

        protected override Task OnReleaseDialogAsync()
        {
            // The null check lets release run before any Show or a second time without touching a
            // disposed collection; Cancel comes before Dispose.
            if (_activities != null)
            {
                _activities.Cancel();
                _activities.Dispose();
                _activities = null;
            }

            _timelineViewSource.Source = null;
            _timelineViewModel = null;
            // Set through the property so bindings are told the state is gone.
            ProcessState = null;

            // Source changed, so bindings must re-read TimelineView.
            OnPropertyChanged(nameof(TimelineView));
            return Task.FromResult(0);
        }

        /// <summary>
        /// The two Show methods differ only in the timeline view model type; both pass
        /// ShowDocumentPreviewAsync so the timeline can open the shared preview.
        /// </summary>
        public Task<DialogResult<NoteCard>> ShowShareTimelineAsync(INoteSession noteSession)
        {
            var viewModel = new ShareTimelineViewModel(
                _resourceLoader,
                _safeCommandFactory,
                _networkStatusMonitor,
                _clipViewModelFactory,
                noteSession,
                ShowDocumentPreviewAsync);

            return ShowDialogAsync(viewModel);
        }

        public Task<DialogResult<NoteCard>> ShowSubmissionTimelineAsync(INoteSession noteSession)
        {
            var viewModel = new SubmissionTimelineViewModel(
                _resourceLoader,
                _safeCommandFactory,
                _networkStatusMonitor,
                _clipViewModelFactory,
                noteSession,
                ShowDocumentPreviewAsync);

            return ShowDialogAsync(viewModel);
        }

        private Task<DialogResult<NoteCard>> ShowDialogAsync(ITimelineViewModel timelineViewModel)
        {
            // Setup runs in the delegate handed to the base ShowDialogAsync, replacing the
            // previous timeline, activities, view source and ProcessState in that order.
            return ShowDialogAsync(delegate
            {
                _timelineViewModel = timelineViewModel;
                _activities = _timelineViewModel.GetActivities();
                _timelineViewSource.Source = _activities;
                // The dialog's ProcessState is the activity collection's own, so it reflects that
                // collection's state.
                ProcessState = _activities.ProcessState;
                OnPropertyChanged(nameof(TimelineView));
            });
        }

        public ICollectionView TimelineView => _timelineViewSource.View;

        public ICommand HideTimelineCommand { get; private set; }

        private async Task ShowDocumentPreviewAsync(DocumentPreviewDialogArgs args)
        {
            var result = await _previewDialogViewModel.ShowDialogAsync(args);

            // A cancelled preview leaves this dialog open with no result; otherwise the preview's
            // data is submitted as this dialog's result.
            if (result.IsCancelled)
            {
                return;
            }

            this.Submit(result.Data);
        }

        public IDocumentPreviewDialogViewModel PreviewDialogViewModel
        {
            get
            {
                return _previewDialogViewModel;
            }
        }
    }
}
