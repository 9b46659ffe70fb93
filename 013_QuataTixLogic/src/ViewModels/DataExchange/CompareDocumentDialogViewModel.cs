/*
 * Runs a dialog that lists submitted documents for comparison, opens one at a time in a nested
 * preview dialog with stepping to neighbours, and handles removal, layout mode, screen sharing, a
 * trajectory pointer and printing. ShowDialogAsync fills a fresh collection, marks each item read,
 * starts a ComparisonOperationMonitor and registers the instance as print callback;
 * OnReleaseDialogAsync undoes these steps. All seven commands are built over one ProcessState,
 * which ShowPreviewDialogAsync also checks and holds while a preview is open. Printing captures
 * the view through CaptureViewAsync, and OnBeginPrinting can delay those captures briefly when it
 * switches layout mode off.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Edit;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using QuataTix.Logic.ViewModels.Trajectory;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>
    /// Acts as a dialog whose result is a CardClip, and as the print callback that supplies page
    /// content while the print UI is open.
    /// </summary>
    public sealed class CompareDocumentDialogViewModel : DialogSource<CardClip>, ICompareDocumentDialogViewModel, IPrintCallback
    {
        readonly IMessageDialogService _messageDialogService;
        readonly INetworkStatusMonitor _networkStatusMonitor;
        readonly DocumentPreviewDialogViewModel _previewDialogViewModel;
        readonly IPrintService _printService;
        readonly ProcessState _processState;
        /// <summary>
        /// Created here and passed into the preview dialog, so both view models share one flag; it
        /// is reset to false each time this dialog is shown.
        /// </summary>
        readonly BooleanViewModel _showSentBackNotification;
        readonly ITrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;
        CompareDocumentCollection _documents;
        bool _isDocumentPreviewing;
        bool _isLayoutMode;
        bool _isNameSuppressed;
        ComparisonOperationMonitor _monitor;
        IDocumentsOperationReporter _operationReporter;
        /// <summary>
        /// Publisher Id of the document shown in the preview, or 0 when none is;
        /// NotifyDocumentsChanging compares against it.
        /// </summary>
        long _previewingItemPublisher;
        /// <summary>
        /// Earliest time at which print pages may be captured; WaitForPrintableAsync delays until
        /// then.
        /// </summary>
        DateTimeOffset _printableAt;
        /// <summary>
        /// Registration returned by PushCallback, held from ShowDialogAsync until release.
        /// </summary>
        IDisposable _printToken;
        bool _isTeacher;

        public CompareDocumentDialogViewModel(IAppPackageInformationService appPackageInformationService, IResourceLoader resourceLoader, IEventAggregator eventAggregator, ISafeCommandFactory safeCommandFactory,
            IExceptionHandlingService exceptionHandlingService, IMessageDialogService messageDialogService, IPrintService printService, INetworkStatusMonitor networkStatusMonitor,
            IWebBrowseInformationService webBrowseInformationService, IServerCapabilitiesViewModel serverCapabilities, DrawingSettingsViewModel drawingSettingsViewModel,
            ProcessState showProgressState, BooleanViewModel isScreenSharing, IScreenSharingStatusViewViewModel screenSharingStatusViewViewModel, ITrajectoryPointerViewViewModel trajectoryPointerViewViewModel)
        {
            _messageDialogService = messageDialogService;
            _printService = printService;
            _networkStatusMonitor = networkStatusMonitor;
            ScreenSharingStatusViewViewModel = screenSharingStatusViewViewModel;
            ServerCapabilities = serverCapabilities;
            IsScreenSharing = isScreenSharing;
            _trajectoryPointerViewViewModel = trajectoryPointerViewViewModel;

            _showSentBackNotification = new BooleanViewModel();
            // The nested preview dialog gets the same services as this one, plus the shared
            // sent-back flag.
            _previewDialogViewModel = new DocumentPreviewDialogViewModel(appPackageInformationService, resourceLoader, eventAggregator, safeCommandFactory, exceptionHandlingService,
                messageDialogService, printService, networkStatusMonitor, webBrowseInformationService, serverCapabilities, drawingSettingsViewModel, showProgressState, isScreenSharing, screenSharingStatusViewViewModel, trajectoryPointerViewViewModel, true, _showSentBackNotification);

            _processState = new ProcessState();
            // Each command is created over the same _processState.
            HideCommand = safeCommandFactory.FromSyncHandler(_processState, CancelDialog);
            ToggleLayoutModeCommand = safeCommandFactory.FromSyncHandler(_processState, ToggleLayoutMode);
            RemoveCommand = safeCommandFactory.FromSyncHandler<SubmitDocumentViewModel>(_processState, Remove);
            ToggleScreenSharingCommand = safeCommandFactory.FromSyncHandler(_processState, ToggleScreenSharing);
            BeginTrajectoryPointerCommand = safeCommandFactory.FromSyncHandler(_processState, BeginTrajectoryPointer);
            EndTrajectoryPointerCommand = safeCommandFactory.FromSyncHandler(_processState, EndTrajectoryPointer);
            PrintCommand = safeCommandFactory.FromAsyncHandler(_processState, PrintAsync);
        }

        public IBooleanViewModel ShowSentBackNotification
        {
            get { return _showSentBackNotification; }
        }

        public bool IsTeacher
        {
            get { return _isTeacher; }
            private set
            {
                SetProperty(ref _isTeacher, value);
            }
        }
        
        public bool IsDocumentPreviewing
        {
            get { return _isDocumentPreviewing; } 
            private set
            {
                SetProperty(ref _isDocumentPreviewing, value);
            }
        }

        public System.Windows.Input.ICommand BeginTrajectoryPointerCommand
        {
            get;
            private set;
        }

        public System.Windows.Input.ICommand EndTrajectoryPointerCommand
        {
            get;
            private set;
        }

        public ITrajectoryPointerSwitch TrajectoryPointerSwitch
        {
            get { return _trajectoryPointerViewViewModel; }
        }

        public bool IsLayoutMode
        {
            get { return _isLayoutMode; }
            private set
            {
                SetProperty(ref _isLayoutMode, value);
            }
        }

        public System.Windows.Input.ICommand ToggleLayoutModeCommand
        {
            get;
            private set;
        }

        public System.Windows.Input.ICommand RemoveCommand
        {
            get;
            set;
        }

        public IEnumerable<ISubmitDocumentViewModel> Documents
        {
            get { return _documents; }
        }

        public System.Windows.Input.ICommand HideCommand
        {
            get;
            private set;
        }

        public IDocumentPreviewDialogViewModel PreviewDialogViewModel
        {
            get { return _previewDialogViewModel; }
        }

        public BooleanViewModel IsScreenSharing
        {
            get;
            private set;
        }

        public System.Windows.Input.ICommand ToggleScreenSharingCommand
        {
            get;
            private set;
        }

        public IServerCapabilitiesViewModel ServerCapabilities
        {
            get;
            private set;
        }

        /// <summary>
        /// Supplied from outside and called by both print page methods with the target size, the
        /// layout-adjusting flag and the cancellation token, so it has to be set before printing
        /// starts.
        /// </summary>
        public Func<Size, bool, CancellationToken, Task<BitmapImage>> CaptureViewAsync
        {
            get;
            set;
        }

        public System.Windows.Input.ICommand PrintCommand
        {
            get;
            private set;
        }

        public bool IsNameSuppressed
        {
            get { return _isNameSuppressed; } 
            private set
            {
                SetProperty(ref _isNameSuppressed, value);
            }
        }

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel
        {
            get;
            private set;
        }

        /// <summary>
        /// When layout mode is on, it is turned off and captures wait 768 ms from now; otherwise
        /// captures may run at once.
        /// </summary>
        public void OnBeginPrinting()
        {
            if (IsLayoutMode)
            {
                _printableAt = DateTimeOffset.Now + TimeSpan.FromMilliseconds(768);
                IsLayoutMode = false;
            }
            else
            {
                _printableAt = DateTimeOffset.Now;
            }
        }

        public PrintTargetInformaion QueryTargetInformation()
        {
            // Both page methods ignore their page number, so every page request yields the same
            // capture of the view.
            return new PrintTargetInformaion(1, 0);
        }

        public async Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            await WaitForPrintableAsync(cancellationToken);
            // The preview image is the large thumbnail area scaled to fit the printer's imageable
            // rectangle.
            var imageSize = Math2D.FitWithinArea(ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Large), new Size(desc.ImageableRect.Width, desc.ImageableRect.Height));
            var frameSource = await CaptureViewAsync(imageSize, isContentLayoutAdjusting, cancellationToken);
            return PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, frameSource);
        }

        public async Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            await WaitForPrintableAsync(cancellationToken);
            // The real print uses the render size derived from the page description instead of the
            // thumbnail area.
            var imageSize = PrintSpecification.GetImageRenderSize(desc);
            var frameSource = await CaptureViewAsync(imageSize, isContentLayoutAdjusting, cancellationToken);
            return PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, frameSource);
        }

        public void OnEndPrinting()
        {
        }

        async Task PrintAsync()
        {
            await PrintManager.ShowPrintUIAsync();
        }

        void EndTrajectoryPointer()
        {
            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        void BeginTrajectoryPointer()
        {
            _trajectoryPointerViewViewModel.BeginTrajectoryPointer();
        }

        void ToggleScreenSharing()
        {
            // Only switching sharing on checks the network; switching it off works offline.
            if (!IsScreenSharing.Value)
            {
                _networkStatusMonitor.EnsureOnline();
            }
            IsScreenSharing.Value = !IsScreenSharing.Value;
        }

        void CancelDialog()
        {
            // Marks every remaining document read before closing the nested preview and then this
            // dialog; _documents is null once the dialog has been released.
            if (_documents != null)
            {
                foreach (var vm in _documents)
                {
                    vm.MakeAsRead();
                }
            }
            _previewDialogViewModel.CancelDialog();
            Cancel();
        }

        internal async Task ShowPreviewDialogAsync(IDocumentPreviewSourceViewModel sourceViewModel)
        {
            // Returns silently when a command is running, a preview is already open, the
            // trajectory pointer is on or layout mode is active.
            if (_processState.IsProcessing || IsDocumentPreviewing || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled || IsLayoutMode) return;
            // Holding the process state keeps IsProcessing true for the whole preview, so a second
            // call is turned away by the guard above.
            using (_processState.BeginProcessing())
            {
                IsDocumentPreviewing = true;
                _previewingItemPublisher = sourceViewModel.Publisher.Id;
                try
                {
                    // A document without a DocumentView is reported at position 0.
                    _operationReporter.ReportBeginPreview(new DocumentPageTag(sourceViewModel.DocumentId, sourceViewModel.DocumentView?.CurrentPosition ?? 0, sourceViewModel.Publisher.Id, sourceViewModel.Attachment));
                    DialogResult<CardClip> result;
                    try
                    {
                        result = await _previewDialogViewModel.ShowDialogAsync(new DocumentPreviewDialogArgs(sourceViewModel, false, true, _isNameSuppressed)
                        {
                            TryGetPrevDocument = (viewModel) => TryGetPrevDocument(viewModel),
                            TryGetNextDocument = (viewModel) => TryGetNextDocument(viewModel),
                            OnReplacePreview = (prev, next) => OnReplacePreview(prev, next),
                        });
                    }
                    finally
                    {
                        // In a finally block so the end of the preview is reported even when the
                        // dialog throws.
                        _operationReporter.ReportEndPreview();
                    }
                    // A cancelled preview leaves this dialog open; otherwise the preview's
                    // CardClip is submitted as this dialog's own result.
                    if (result.IsCancelled) return;
                    Submit(result.Data);
                }
                finally
                {
                    // Cleared in finally so NotifyDocumentsChanging stops matching once the
                    // preview has closed.
                    _previewingItemPublisher = 0;
                    IsDocumentPreviewing = false;
                }
            }
        }

        /// <summary>
        /// Called by the preview dialog when it steps to another document: the new one starts at
        /// its first frame, becomes the tracked publisher and is reported as a new preview, with no
        /// end report for the previous one.
        /// </summary>
        void OnReplacePreview(IDocumentPreviewSourceViewModel prev, IDocumentPreviewSourceViewModel next)
        {
            next.ResetCurrentFrameIndex();
            _previewingItemPublisher = next.Publisher.Id;
            _operationReporter.ReportBeginPreview(new DocumentPageTag(next.DocumentId, next.DocumentView?.CurrentPosition ?? 0, next.Publisher.Id, next.Attachment));
        }

        IDocumentPreviewSourceViewModel TryGetPrevDocument(IDocumentPreviewSourceViewModel viewModel)
        {
            if (_documents == null) return null;
            var item = viewModel as ISubmitDocumentViewModel;
            if (item == null) return null;
            // The list is re-sorted by Order on every call, so neighbours follow Order, not
            // insertion order. Example: three items at indexes 0, 1, 2; index 0 gives null and
            // index 2 gives the item at index 1.
            var list = _documents.OrderBy((entry) => entry.Order).ToList();
            var numOfItem = list.IndexOf(item);
            if (numOfItem <= 0) return null;
            return list[numOfItem - 1];
        }

        IDocumentPreviewSourceViewModel TryGetNextDocument(IDocumentPreviewSourceViewModel viewModel)
        {
            if (_documents == null) return null;
            var item = viewModel as ISubmitDocumentViewModel;
            if (item == null) return null;
            var list = _documents.OrderBy((entry) => entry.Order).ToList();
            var numOfItem = list.IndexOf(item);
            // Example: with three items, index 2 is the last (2 >= 3 - 1) and gives null, while
            // index 1 gives the item at index 2.
            if (numOfItem >= list.Count - 1) return null;
            return list[numOfItem + 1];
        }

        void Remove(SubmitDocumentViewModel viewModel)
        {
            if (_documents == null) return;
            // Only a document that was actually in the collection is marked read.
            if (_documents.Remove(viewModel))
            {
                viewModel.MakeAsRead(); 
            }
        }

        void ToggleLayoutMode()
        {
            IsLayoutMode = !IsLayoutMode;
        }

        /// <summary>
        /// Documents has no setter, so the change notification is raised here by hand, also when
        /// the collection is cleared to null.
        /// </summary>
        void SetDocuments(CompareDocumentCollection compareDocumentCollection)
        {
            _documents = compareDocumentCollection;
            OnPropertyChanged("Documents");
        }

        public Task<DialogResult<CardClip>> ShowDialogAsync(IEnumerable<ISubmitDocumentViewModel> documents, IDocumentsOperationReporter operationReporter, bool isTeacher, bool isNameSuppressed, bool beScreenSharing)
        {
            // The setup runs through the base ShowDialogAsync: flags first, then a new collection
            // with each item marked read, then the reporter and a monitor over that same
            // collection, then publication, print registration and optional sharing.
            return ShowDialogAsync(() =>
            {
                IsTeacher = isTeacher;
                IsNameSuppressed = isNameSuppressed;
                _showSentBackNotification.Value = false;

                var compareDocumentCollection = new CompareDocumentCollection();
                foreach (var item in documents)
                {
                    item.MakeAsRead();
                    compareDocumentCollection.Add(item);
                }
                _operationReporter = operationReporter;
                // The monitor is given the new collection and reporter; NotifyDocumentsChanged
                // forwards to it.
                _monitor = new ComparisonOperationMonitor(compareDocumentCollection, operationReporter);

                SetDocuments(compareDocumentCollection);
                // Registers this instance as the print callback for as long as the dialog is
                // shown.
                _printToken = _printService.PushCallback(this);
                if (beScreenSharing)
                {
                    _networkStatusMonitor.EnsureOnline();
                    // Turns sharing on, and leaves it on if it already is. EnsureOnline runs
                    // first, so it may stop this when offline.
                    IsScreenSharing.Value = true;
                }
            });
        }

        /// <summary>
        /// Closes the preview only when the changing documents come from the publisher being
        /// previewed.
        /// </summary>
        public void NotifyDocumentsChanging(long publisher)
        {
            if (_previewingItemPublisher != publisher) return;
            _previewDialogViewModel.CancelDialog();
        }

        public void NotifyDocumentsChanged()
        {
            // The monitor is null before the first show and after release, when the call does
            // nothing.
            _monitor?.NotifyDocumentsChanged();
        }

        protected override Task OnReleaseDialogAsync()
        {
            // Unregisters the print callback first, then ends the trajectory pointer and layout
            // mode before dropping the monitor, reporter and documents.
            if (_printToken != null)
            {
                _printToken.Dispose();
                _printToken = null;
            }
            EndTrajectoryPointer();
            IsLayoutMode = false;
            if (_monitor != null)
            {
                _monitor.Dispose();
                _monitor = null;
            }
            _operationReporter = null;
            // Leaves Documents null, which CancelDialog, Remove and the neighbour lookups all
            // check for.
            SetDocuments(null);
            return Task.FromResult(0);
        }

        protected override async Task OnAbortDialogAsync()
        {
            await _previewDialogViewModel.AbortDialogAsync();
        }

        /// <summary>
        /// async void, so it returns at the first await and exceptions from the message dialog are
        /// not returned to the caller.
        /// </summary>
        public async void OnOffline()
        {
            // An open preview handles going offline itself; only without one is screen sharing
            // switched off here and a message shown.
            if (_previewDialogViewModel.IsEnabled)
            {
                _previewDialogViewModel.OnOffline();
            }
            else if (IsScreenSharing.Value)
            {
                IsScreenSharing.Value = false;
                await _messageDialogService.ShowResourceAsync("Code_ScreenSharingOfflineErrorMessage");
            }
        }

        async Task WaitForPrintableAsync(CancellationToken cancellationToken)
        {
            var now = DateTimeOffset.Now;
            // Example: _printableAt set 768 ms ahead and a page requested 300 ms later gives about
            // 468 ms of waiting; zero or negative time skips the delay.
            var lockTime = _printableAt - now;
            if (lockTime.Ticks > 0)
            {
                // Cancelling the token ends the delay with an exception, so the capture is not
                // taken.
                await Task.Delay(lockTime, cancellationToken);
            }
        }
    }

}
