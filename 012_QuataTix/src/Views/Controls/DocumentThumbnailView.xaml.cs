/*
 * Templated control that shows a document thumbnail and loads the document data behind it on a
 * queue shared by every instance, exposing download progress, a placeholder image and a
 * LoadingState to the template. Loading begins in InitializeImage only once the template is
 * applied, the control is loaded and DocumentThumbnailSource is an
 * IUpdateTrackableDocumentSourceViewModel, so whichever of OnApplyTemplate, Loaded or a source
 * change comes last starts it. Two property references watch the source: a new ContentTimestamp
 * reloads through RefreshImage, and a new ValidationTimestamp retries through ValidateImage only
 * after a failure. Each queued load carries a fresh _taskId, and a run whose id no longer matches
 * is dropped.
 */
using Windows.UI.Xaml.Controls;
using System.Windows.Input;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.ApplicationModel;
using System;
using System.CodeDom.Compiler;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.Views.Controls
{
    public sealed class DocumentThumbnailView : Control
    {
        /// <summary>
        /// Static, so thumbnail loads from all instances go through this one queue.
        /// </summary>
        private static readonly TaskRunner ThumbnailTaskQueue = new TaskRunner(4);

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof (bool), typeof (DocumentThumbnailView), new PropertyMetadata(false));

        public bool IsReadOnly
        {
            get { return (bool) GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty DocumentThumbnailSourceProperty = DependencyProperty.Register(
            "DocumentThumbnailSource", typeof (object), typeof (DocumentThumbnailView),
            new PropertyMetadata(null, OnDocumentThumbnailSourcePropertyChanged));

        public object DocumentThumbnailSource
        {
            get { return GetValue(DocumentThumbnailSourceProperty); }
            set { SetValue(DocumentThumbnailSourceProperty, value); }
        }

        public static readonly DependencyProperty ThumbnailTapCommandProperty = DependencyProperty.Register(
            "ThumbnailTapCommand", typeof (ICommand), typeof (DocumentThumbnailView),
            new PropertyMetadata(null));

        public ICommand ThumbnailTapCommand
        {
            get { return (ICommand) GetValue(ThumbnailTapCommandProperty); }
            set { SetValue(ThumbnailTapCommandProperty, value); }
        }

        public static readonly DependencyProperty IsDownloadingProperty = DependencyProperty.Register(
            "IsDownloading", typeof (bool), typeof (DocumentThumbnailView), new PropertyMetadata(false));

        public bool IsDownloading
        {
            get { return (bool) GetValue(IsDownloadingProperty); }
            private set { SetValue(IsDownloadingProperty, value); }
        }

        public static readonly DependencyProperty DownloadPercentageProperty = DependencyProperty.Register(
            "DownloadPercentage", typeof (double), typeof (DocumentThumbnailView), new PropertyMetadata(0.0));

        public double DownloadPercentage
        {
            get { return (double) GetValue(DownloadPercentageProperty); }
            set { SetValue(DownloadPercentageProperty, value); }
        }

        public static readonly DependencyProperty PreparingImageProperty = DependencyProperty.Register(
            "PreparingImage", typeof (BitmapImage), typeof (DocumentThumbnailView), new PropertyMetadata(null));

        public BitmapImage PreparingImage
        {
            get { return (BitmapImage) GetValue(PreparingImageProperty); }
            private set { SetValue(PreparingImageProperty, value); }
        }

        /// <summary>
        /// Moved between unloaded, loading, loaded and failed by the Notify calls below, and read
        /// by InitializeImage, RefreshImage and ValidateImage to choose what to do.
        /// </summary>
        public LoadingState LoadingState { get; }

        /// <summary>
        /// Raises OnSourceRefresh when the bound ContentTimestamp of the current source changes.
        /// </summary>
        private readonly DependencyPropertyReference _refreshTrigger;
        /// <summary>
        /// Raises OnSourceValidate when the bound ValidationTimestamp of the current source
        /// changes.
        /// </summary>
        private readonly DependencyPropertyReference _validateTrigger;
        private bool _isLoaded;
        private bool _isTemplateAvailable;
        /// <summary>
        /// Handle of the most recently queued load, kept so CancelLoading can cancel it. It is null
        /// when nothing has been queued or after a cancel.
        /// </summary>
        private ICancellable _taskHandle;
        /// <summary>
        /// Identity of the newest load. RegisterLoadTask and CancelLoading replace it, so older
        /// runs can tell that they are stale.
        /// </summary>
        private object _taskId;

        public DocumentThumbnailView()
        {
            LoadingState = new LoadingState();
            _refreshTrigger = new DependencyPropertyReference();
            _refreshTrigger.PropertyChanged += OnSourceRefresh;
            _validateTrigger = new DependencyPropertyReference();
            _validateTrigger.PropertyChanged += OnSourceValidate;
            // Subscriptions to a source wait for Loaded, since OnDocumentThumbnailSourceChanged
            // skips them while _isLoaded is false.
            Loaded += DocumentThumbnailView_Loaded;
        }

        private static void OnDocumentThumbnailSourcePropertyChanged(DependencyObject d,
                                                                     DependencyPropertyChangedEventArgs e)
        {
            var control = d as DocumentThumbnailView;
            if (control == null)
            {
                return;
            }
            control.OnDocumentThumbnailSourceChanged(e);
        }

        private void OnDocumentThumbnailSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Setting the same object again is a no-op.
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            // Only an old source of the trackable type had subscriptions and a load to tear down.
            // ResetImage cancels that load and returns the state to unloaded, so the new source
            // starts from scratch.
            if (e.OldValue != null)
            {
                var oldSource = e.OldValue as IUpdateTrackableDocumentSourceViewModel;

                if (oldSource != null)
                {
                    _refreshTrigger.Unsubscribe();
                    _validateTrigger.Unsubscribe();
                    ResetImage();
                }
            }

            if (e.NewValue != null)
            {
                var newSource = e.NewValue as IUpdateTrackableDocumentSourceViewModel;

                // Before Loaded nothing is subscribed here; DocumentThumbnailView_Loaded does it
                // later for whatever source is set then.
                if (newSource != null && _isLoaded)
                {
                    _refreshTrigger.Subscribe(new Binding {Source = newSource, Path = new PropertyPath("ContentTimestamp")});
                    _validateTrigger.Subscribe(new Binding { Source = newSource, Path = new PropertyPath("ValidationTimestamp") });
                    InitializeImage();
                }
            }
        }

        private void OnSourceValidate(object sender, DependencyPropertyChangedEventArgs e)
        {
            ValidateImage();
        }

        private void OnSourceRefresh(object sender, DependencyPropertyChangedEventArgs e)
        {
            RefreshImage();
        }

        private void DocumentThumbnailView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                return;
            }

            _isLoaded = true;

            var source = DocumentThumbnailSource as IUpdateTrackableDocumentSourceViewModel;

            // Subscribes to, and starts loading, a source that was set before the control was
            // loaded.
            if (source != null)
            {
                _refreshTrigger.Subscribe(new Binding { Source = source, Path = new PropertyPath("ContentTimestamp") });
                _validateTrigger.Subscribe(new Binding { Source = source, Path = new PropertyPath("ValidationTimestamp") });
                InitializeImage();
            }
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Loading needs the template, so this flag gates every load entry point; if Loaded
            // already ran, this call starts the first load.
            _isTemplateAvailable = true;

            InitializeImage();
        }

        private void InitializeImage()
        {
            // Nothing loads in the designer.
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            if (!_isTemplateAvailable || !_isLoaded)
            {
                return;
            }

            var documentSource = DocumentThumbnailSource as IUpdateTrackableDocumentSourceViewModel;

            if (documentSource == null)
            {
                // NULL が渡ったときは何もしない
                return;
            }

            // Keeps to one load per source. After the first call the state is loading, loaded or
            // failed, so repeated calls from Loaded, OnApplyTemplate or a source change return
            // here until ResetImage sets it back.
            if (!LoadingState.IsUnloaded)
            {
                // 既に読込動作が開始されていたら何もしない
                return;
            }

            BitmapImage preparingImage;

            // A placeholder, when the source has one, is shown while the data loads, and a
            // successful load clears it.
            if (documentSource.TryGetPreparingImage(out preparingImage))
            {
                PreparingImage = preparingImage;
            }

            RegisterLoadTask(documentSource);
        }

        private void CancelLoading()
        {
            if (_taskHandle != null)
            {
                // A new id makes a run of the cancelled task that has not started return at once,
                // and one that fails afterwards leave the state alone.
                _taskId = new object();
                _taskHandle.Cancel();
                _taskHandle = null;
            }
        }

        private void ResetImage()
        {
            // Cancels the pending load, then clears progress and the placeholder and returns
            // LoadingState to unloaded, which lets InitializeImage start again.
            CancelLoading();
            IsDownloading = false;
            DownloadPercentage = 0.0;
            LoadingState.NotifyUnloaded();
            PreparingImage = null;
        }

        private void RefreshImage()
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            if (!_isTemplateAvailable || !_isLoaded)
            {
                return;
            }

            var documentSource = DocumentThumbnailSource as IUpdateTrackableDocumentSourceViewModel;

            if (documentSource == null)
            {
                // NULL が渡ったときは何もしない
                return;
            }

            // Chosen by state: unloaded starts a normal first load; loading is reset and requeued,
            // so the run for the old content is superseded; loaded or failed queues a new load
            // directly, without a reset.
            if (LoadingState.IsUnloaded)
            {
                InitializeImage();
                return;
            }

            if (LoadingState.IsLoading)
            {
                ResetImage();
                RegisterLoadTask(documentSource);
                return;
            }

            RegisterLoadTask(documentSource);
        }

        private void ValidateImage()
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }

            if (!_isTemplateAvailable || !_isLoaded)
            {
                return;
            }

            var documentSource = DocumentThumbnailSource as IUpdateTrackableDocumentSourceViewModel;

            if (documentSource == null)
            {
                // NULL が渡ったときは何もしない
                return;
            }

            // Only a failed load is retried, and any other state ignores the new
            // ValidationTimestamp.
            if (!LoadingState.IsFailed)
            {
                return;
            }

            RegisterLoadTask(documentSource);
        }

        private void RegisterLoadTask(IUpdateTrackableDocumentSourceViewModel source)
        {
            // The state is set to loading before queueing, so InitializeImage will not start a
            // second load in the meantime.
            LoadingState.NotifyLoading();

            _taskId = new object();

            _taskHandle = ThumbnailTaskQueue.Enqueue(async (id, cancellationToken) =>
            {
                // Runs superseded by a later RegisterLoadTask or CancelLoading return without
                // touching any state.
                if (id != _taskId)
                {
                    return;
                }

                try
                {
                    // Each progress report shows its percentage and turns IsDownloading on, and
                    // both are reset on success or failure.
                    await source.PrepareDocumentDataAsync(cancellationToken, new Progress<AmountOfDataTransferred>(entry =>
                    {
                        DownloadPercentage = entry.Percentage;
                        IsDownloading = true;
                    }));
                    // If cancellation was requested while the data was being prepared, the success
                    // updates below are skipped and the cancellation propagates.
                    cancellationToken.ThrowIfCancellationRequested();

                    IsDownloading = false;
                    DownloadPercentage = 0.0;
                    LoadingState.NotifyLoaded();
                    PreparingImage = null;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation passes to the queue unchanged and leaves LoadingState as it is.
                    throw;
                }
                catch (Exception e)
                {
                    // A failure from a superseded run is not recorded, so it cannot mark a newer
                    // load as failed.
                    if (id != _taskId)
                    {
                        return;
                    }
                    IsDownloading = false;
                    DownloadPercentage = 0.0;
                    LoadingState.NotifyFailed(e);
                }
            }, _taskId);
        }
    }

}
