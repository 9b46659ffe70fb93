/*
 * Runs a dialog that shows several submitted documents together and completes with the card clips
 * the user chooses: one clip from a single-document preview, or every document's clip at once.
 * ShowDialogAsync fills the document collection, builds a ComparisonOperationMonitor over it,
 * registers the view model as the print callback and can switch screen sharing on.
 * OnReleaseDialogAsync undoes that setup and leaves the collection null. A nested
 * DocumentPreviewDialogViewModel handles single-document previews, and preview begin and end are
 * sent to the operation reporter. Printing captures the current view through CaptureViewAsync,
 * which the view must assign, after any delay set by OnBeginPrinting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Thumbnails;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Services.Print;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.ScreenSharing.Reporters;
using QuataTix.ViewModels.Trajectory;
using Prism.Events;
using Prism.Windows.AppModel;
using Windows.Foundation;
using Windows.Graphics.Printing;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// The dialog's result is an IEnumerable&lt;CardClip&gt;, and as IPrintCallback it supplies the
    /// pages whenever the print service uses it as its callback.
    /// </summary>
    public sealed class CompareDocumentDialogViewModel
        : DialogSource<IEnumerable<CardClip>>
        , ICompareDocumentDialogViewModel
        , IPrintCallback
    {
        private readonly IMessageDialogService _messageDialogService;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly DocumentPreviewDialogViewModel _previewDialogViewModel;
        private readonly IPrintService _printService;
        private readonly ProcessState _processState;
        private readonly BooleanViewModel _showSentBackNotification;
        private readonly ITrajectoryPointerViewViewModel _trajectoryPointerViewViewModel;
        /// <summary>
        /// Null before the first ShowDialogAsync and again after release, so every method that
        /// reads it checks for null first.
        /// </summary>
        private CompareDocumentCollection _documents;
        private bool _isDocumentPreviewing;
        private bool _isLayoutMode;
        private bool _isNameSuppressed;
        private ComparisonOperationMonitor _monitor;
        private IDocumentsOperationReporter _operationReporter;
        /// <summary>
        /// Publisher id of the document open in the preview, or 0 when no preview is open;
        /// NotifyDocumentsChanging compares against it.
        /// </summary>
        private long _previewingItemPublisher;
        /// <summary>
        /// Earliest time a print page may be captured; it keeps its default value until
        /// OnBeginPrinting sets it, so WaitForPrintableAsync has nothing to wait for before then.
        /// </summary>
        private DateTimeOffset _printableAt;
        /// <summary>
        /// Handle returned by PushCallback; disposing it in OnReleaseDialogAsync removes this
        /// callback from the print service.
        /// </summary>
        private IDisposable _printToken;
        private bool _isTeacher;

        public CompareDocumentDialogViewModel(
            IAppPackageInformationService appPackageInformationService,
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
            IUserSettingsRepository userSettingsRepository)
        {
            _messageDialogService = messageDialogService;
            _printService = printService;
            _networkStatusMonitor = networkStatusMonitor;
            ScreenSharingStatusViewViewModel = screenSharingStatusViewViewModel;
            ServerCapabilities = serverCapabilities;

            IsScreenSharing = isScreenSharing;
            _trajectoryPointerViewViewModel = trajectoryPointerViewViewModel;

            _showSentBackNotification = new BooleanViewModel();
            // One preview dialog is built here and reused for every preview, sharing the services,
            // the screen-sharing flag and the trajectory pointer with this dialog.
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
                drawingSettingsViewModel,
                showProgressState,
                isScreenSharing,
                screenSharingStatusViewViewModel,
                trajectoryPointerViewViewModel,
                true,
                userSettingsRepository);

            // The injected showProgressState goes only to the preview dialog; these commands and
            // ShowPreviewDialogAsync all share this new ProcessState instead.
            _processState = new ProcessState();
            HideCommand = safeCommandFactory.FromSyncHandler(_processState, CancelDialog);
            ToggleLayoutModeCommand = safeCommandFactory.FromSyncHandler(_processState, ToggleLayoutMode);
            RemoveCommand = safeCommandFactory.FromSyncHandler<SubmitDocumentViewModel>(_processState, Remove);
            ToggleScreenSharingCommand = safeCommandFactory.FromSyncHandler(_processState, ToggleScreenSharing);
            BeginTrajectoryPointerCommand = safeCommandFactory.FromSyncHandler(_processState, BeginTrajectoryPointer);
            EndTrajectoryPointerCommand = safeCommandFactory.FromSyncHandler(_processState, EndTrajectoryPointer);
            PrintCommand = safeCommandFactory.FromAsyncHandler(_processState, PrintAsync);
            UseAllCommand = safeCommandFactory.FromSyncHandler(_processState, UseAllDocuments);
        }

        public IBooleanViewModel ShowSentBackNotification => _showSentBackNotification;

        public bool IsTeacher
        {
            get { return _isTeacher; }
            private set { SetProperty(ref _isTeacher, value); }
        }

        public bool IsDocumentPreviewing
        {
            get { return _isDocumentPreviewing; }
            private set { SetProperty(ref _isDocumentPreviewing, value); }
        }

        public ICommand BeginTrajectoryPointerCommand { get; }
        public ICommand EndTrajectoryPointerCommand { get; }

        public ITrajectoryPointerSwitch TrajectoryPointerSwitch => _trajectoryPointerViewViewModel;

        public bool IsLayoutMode
        {
            get { return _isLayoutMode; }
            private set { SetProperty(ref _isLayoutMode, value); }
        }

        public ICommand ToggleLayoutModeCommand { get; }

        public ICommand RemoveCommand { get; set; }

        public IEnumerable<ISubmitDocumentViewModel> Documents => _documents;

        public ICommand HideCommand { get; }

        public IDocumentPreviewDialogViewModel PreviewDialogViewModel => _previewDialogViewModel;

        public BooleanViewModel IsScreenSharing { get; }
        public ICommand ToggleScreenSharingCommand { get; }

        public IServerCapabilitiesViewModel ServerCapabilities { get; }

        public Func<Size, bool, CancellationToken, Task<BitmapImage>> CaptureViewAsync { get; set; }
        public ICommand PrintCommand { get; }

        public bool IsNameSuppressed
        {
            get { return _isNameSuppressed; }
            private set { SetProperty(ref _isNameSuppressed, value); }
        }

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        public void OnBeginPrinting()
        {
            // Leaving layout mode for printing moves the printable time 768 ms ahead, so page
            // requests made right after the switch wait until then instead of capturing at once.
            if (IsLayoutMode)
            {
                _printableAt = DateTimeOffset.Now.Add(TimeSpan.FromMilliseconds(768));
                IsLayoutMode = false;
            }
            else
            {
                _printableAt = DateTimeOffset.Now;
            }
        }

        public PrintTargetInformaion QueryTargetInformation() => new PrintTargetInformaion(1, 0);

        public async Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            await WaitForPrintableAsync(cancellationToken);

            // The preview image is the medium thumbnail area scaled to fit inside the page's
            // imageable rectangle.
            var size = Math2D.FitWithinArea(ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Medium), new Size(desc.ImageableRect.Width, desc.ImageableRect.Height));
            // CaptureViewAsync must be assigned by the view before printing starts, because it is
            // called here without a null check.
            var view = await CaptureViewAsync(size, isContentLayoutAdjusting, cancellationToken);

            var element = PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, view);
            return element;
        }

        public async Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            await WaitForPrintableAsync(cancellationToken);

            // The final print page is captured at the full render size that PrintSpecification
            // derives from the page description, not at preview size.
            var size = PrintSpecification.GetImageRenderSize(desc);
            var view = await CaptureViewAsync(size, isContentLayoutAdjusting, cancellationToken);

            var element = PrintElementFactory.CreatePrintContent(desc, isContentLayoutAdjusting, view);
            return element;
        }

        public void OnEndPrinting()
        {
        }

        private async Task PrintAsync()
        {
            await PrintManager.ShowPrintUIAsync();
        }

        private void EndTrajectoryPointer()
        {
            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        private void BeginTrajectoryPointer()
        {
            _trajectoryPointerViewViewModel.BeginTrajectoryPointer();
        }

        /// <summary>
        /// A connection is checked only when sharing is being switched on, before the flag flips;
        /// switching it off needs no connection.
        /// </summary>
        private void ToggleScreenSharing()
        {
            if (!IsScreenSharing.Value)
            {
                _networkStatusMonitor.EnsureOnline();
            }
            IsScreenSharing.Value = !IsScreenSharing.Value;
        }

        /// <summary>
        /// Closing without a choice still marks every shown document as read and shuts any open
        /// preview before the dialog is cancelled.
        /// </summary>
        private void CancelDialog()
        {
            if (_documents != null)
            {
                foreach (var operand in _documents)
                {
                    operand.MakeAsRead();
                }
            }
            _previewDialogViewModel.CancelDialog();
            Cancel();
        }

        internal async Task ShowPreviewDialogAsync(IDocumentPreviewSourceViewModel sourceViewModel)
        {
            // A preview request is dropped without notice while a command is processing, a preview
            // is already open, the trajectory pointer is enabled, or layout mode is on.
            if (_processState.IsProcessing || IsDocumentPreviewing || _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled || IsLayoutMode)
            {
                return;
            }
            using (_processState.BeginProcessing())
            {
                IsDocumentPreviewing = true;
                _previewingItemPublisher = sourceViewModel.Publisher.Id;
                try
                {
                    // A document without a DocumentView is reported at position 0.
                    _operationReporter.ReportBeginPreview(new DocumentPageTag(
                        sourceViewModel.DocumentId,
                        sourceViewModel.DocumentView?.CurrentPosition ?? 0,
                        sourceViewModel.Publisher.Id,
                        sourceViewModel.Attachment));
                    DialogResult<CardClip> r;
                    try
                    {
                        // The three callbacks let the preview step through this dialog's documents
                        // and report each switch back here.
                        var args = new DocumentPreviewDialogArgs(sourceViewModel, false, true, _isNameSuppressed)
                        {
                            TryGetPrevDocument = TryGetPrevDocument,
                            TryGetNextDocument = TryGetNextDocument,
                            OnReplacePreview = OnReplacePreview,
                        };

                        r = await _previewDialogViewModel.ShowDialogAsync(args);
                    }
                    finally
                    {
                        // The end report sits in a finally block, so every begin report made above
                        // is matched even if the preview dialog throws.
                        _operationReporter.ReportEndPreview();
                    }

                    // A cancelled preview submits nothing and leaves this dialog open on its
                    // document list.
                    if (r.IsCancelled)
                    {
                        return;
                    }

                    // A confirmed preview ends the whole dialog with a list holding just that one
                    // clip.
                    Submit(new List<CardClip>
                    {
                        r.Data,
                    });
                }
                finally
                {
                    // Both reset values are restored on every exit path, so later previews and
                    // NotifyDocumentsChanging see that no preview is open.
                    _previewingItemPublisher = 0;
                    IsDocumentPreviewing = false;
                }
            }
        }

        /// <summary>
        /// Called when the preview moves from prev to next; only a new begin report is sent, and
        /// the tracked publisher changes so later change notices are checked against the document
        /// now shown.
        /// </summary>
        private void OnReplacePreview(IDocumentPreviewSourceViewModel prev, IDocumentPreviewSourceViewModel next)
        {
            next.ResetCurrentFrameIndex();
            _previewingItemPublisher = next.Publisher.Id;
            _operationReporter.ReportBeginPreview(new DocumentPageTag(
                next.DocumentId,
                next.DocumentView?.CurrentPosition ?? 0,
                next.Publisher.Id,
                next.Attachment));
        }

        /// <summary>
        /// Neighbours follow the Order value, not the collection order: for documents with Order 3,
        /// 1, 2 the sorted list is 1, 2, 3, so the document with Order 2 sits at index 1 and its
        /// previous one has Order 1. The first document, or one not found, gives index 0 or -1 and
        /// returns null.
        /// </summary>
        private IDocumentPreviewSourceViewModel TryGetPrevDocument(IDocumentPreviewSourceViewModel viewModel)
        {
            if (_documents == null)
            {
                return null;
            }
            var item = viewModel as ISubmitDocumentViewModel;
            if (item == null)
            {
                return null;
            }

            // The list is sorted again on each call, so changes to the collection or to Order
            // values take effect at once.
            var list = _documents.OrderBy(entry => entry.Order).ToList();
            var i = list.IndexOf(item);
            if (i <= 0)
            {
                return null;
            }
            return list[i - 1];
        }

        /// <summary>
        /// Uses the same sorted order as TryGetPrevDocument: with three documents the last sits at
        /// index 2, which equals Count - 1, so it has no next document and null is returned.
        /// </summary>
        private IDocumentPreviewSourceViewModel TryGetNextDocument(IDocumentPreviewSourceViewModel viewModel)
        {
            if (_documents == null)
            {
                return null;
            }
            var item = viewModel as ISubmitDocumentViewModel;
            if (item == null)
            {
                return null;
            }

            var list = _documents.OrderBy(entry => entry.Order).ToList();
            var i = list.IndexOf(item);
            if (i >= list.Count - 1)
            {
                return null;
            }
            return list[i + 1];
        }

        /// <summary>
        /// A document is marked as read only if it was actually in the collection and got removed.
        /// </summary>
        private void Remove(SubmitDocumentViewModel viewModel)
        {
            if (_documents == null)
            {
                return;
            }

            if (_documents.Remove(viewModel))
            {
                viewModel.MakeAsRead();
            }
        }

        private void ToggleLayoutMode()
        {
            IsLayoutMode = !IsLayoutMode;
        }

        /// <summary>
        /// Documents is computed from _documents, so the change has to be announced here for
        /// bindings to refresh.
        /// </summary>
        private void SetDocuments(CompareDocumentCollection compareDocumentCollection)
        {
            _documents = compareDocumentCollection;
            OnPropertyChanged(nameof(Documents));
        }

        /// <summary>
        /// All setup runs inside the initializer passed to the base ShowDialogAsync, and this
        /// method returns that call's task. The reporter is stored before the monitor is built with
        /// it, and the print callback is registered only after the collection is in place.
        /// </summary>
        public Task<DialogResult<IEnumerable<CardClip>>> ShowDialogAsync(IEnumerable<ISubmitDocumentViewModel> documents, IDocumentsOperationReporter operationReporter, bool isTeacher, bool isNameSuppressed, bool beScreenSharing)
        {
            return ShowDialogAsync(() =>
            {
                IsTeacher = isTeacher;
                IsNameSuppressed = isNameSuppressed;
                _showSentBackNotification.Value = false;

                var collection = new CompareDocumentCollection();
                foreach (var document in documents)
                {
                    // Each incoming document is marked as read as it is added, so opening the
                    // dialog clears its unread state.
                    document.MakeAsRead();
                    collection.Add(document);
                }
                _operationReporter = operationReporter;
                _monitor = new ComparisonOperationMonitor(collection, operationReporter);

                SetDocuments(collection);
                _printToken = _printService.PushCallback(this);
                
                if (beScreenSharing)
                {
                    _networkStatusMonitor.EnsureOnline();
                    // This sets the shared flag on. If sharing is already on when the dialog
                    // opens, it stays on.
                    IsScreenSharing.Value = true;
                }
            });
        }

        public ICommand UseAllCommand { get; }

        /// <summary>
        /// Submits the clip of every document in the collection's own enumeration order, not sorted
        /// by Order; if the dialog is not open it does nothing.
        /// </summary>
        public void UseAllDocuments()
        {
            if (_documents == null)
            {
                return;
            }

            var list = new List<CardClip>();
            foreach (var document in _documents)
            {
                list.Add(document.DocumentData.Data);
            }
            Submit(list);
        }

        /// <summary>
        /// Only a change from the publisher whose document is open in the preview closes that
        /// preview; changes from other publishers leave it open.
        /// </summary>
        public void NotifyDocumentsChanging(long publisher)
        {
            if (_previewingItemPublisher != publisher)
            {
                return;
            }

            _previewDialogViewModel.CancelDialog();
        }

        public void NotifyDocumentsChanged()
        {
            // The null-conditional call makes this a no-op while no dialog is open.
            _monitor?.NotifyDocumentsChanged();
        }

        /// <summary>
        /// Teardown mirrors ShowDialogAsync: the print callback is removed, the trajectory pointer
        /// is ended, layout mode is reset, the monitor is disposed, and the reporter and documents
        /// are cleared, with the last step raising a change for Documents.
        /// </summary>
        protected override Task OnReleaseDialogAsync()
        {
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
            SetDocuments(null);
            return Task.FromResult(0);
        }

        protected override async Task OnAbortDialogAsync()
        {
            // Aborting this dialog also aborts the nested preview dialog.
            await _previewDialogViewModel.AbortDialogAsync();
        }

        /// <summary>
        /// While the preview is enabled it handles the offline case itself. Otherwise active screen
        /// sharing is switched off before the message is shown, and with sharing already off
        /// nothing happens. Because the method is async void, its caller cannot await the message.
        /// </summary>
        public async void OnOffline()
        {
            if (_previewDialogViewModel.IsEnabled)
            {
                _previewDialogViewModel.OnOffline();
            }
            else
            {
                if (IsScreenSharing.Value)
                {
                    IsScreenSharing.Value = false;

                    await _messageDialogService.ShowResourceAsync(
                        "Code_ScreenSharingOfflineErrorMessage");
                }
            }
        }

        /// <summary>
        /// Waits only for the part of the delay still left: if OnBeginPrinting set the time 768 ms
        /// ahead and a page is requested 200 ms later, it waits about 568 ms. A cancelled token
        /// ends the wait with an exception from Task.Delay.
        /// </summary>
        private async Task WaitForPrintableAsync(CancellationToken cancellationToken)
        {
            var now = DateTimeOffset.Now;
            var d = _printableAt - now;
            if (d.Ticks > 0)
            {
                await Task.Delay(d, cancellationToken);
            }
        }
    }
}
