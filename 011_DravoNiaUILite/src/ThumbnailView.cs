/*
 * Shows a thumbnail image from an IThumbnailSource and keeps it in step with that source. Loading
 * starts only once the template, a non-zero size and the Loaded event are all present. Loads are
 * queued on a TaskQueue shared by every ThumbnailView, and their progress is tracked in
 * LoadingState. Bindings on the source's ContentTimestamp and ValidationTimestamp call Refresh,
 * which reloads, and Validate, which retries only after a failure; a size change also calls
 * Refresh. Each load carries a Guid, and a task whose Guid no longer matches _taskId does nothing.
 */
using System;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using DravoNia.Foundation;
using DravoNia.Logging;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// サムネールを示すコントロールです。
    /// </summary>
    public sealed class ThumbnailView : Control
    {
        /// <summary>
        /// Static, so all instances queue their loads together.
        /// </summary>
        static readonly TaskQueue ThumbnailTaskQueue = new TaskQueue(4);

        /// <summary>
        /// <see cref="StretchProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            "Stretch", typeof (Stretch), typeof (ThumbnailView),
            new PropertyMetadata(Stretch.Uniform));

        /// <summary>
        /// <see cref="ThumbnailSourceProperty"/> の依存関係プロパティを識別します。
        /// </summary>
        public static readonly DependencyProperty ThumbnailSourceProperty = DependencyProperty.Register(
            "ThumbnailSource", typeof(object), typeof(ThumbnailView), 
            new PropertyMetadata(null, OnThumbnailSourcePropertyChanged));

        /// <summary>
        /// イメージをどのように配置するかを取得または設定します。
        /// </summary>
        public Stretch Stretch
        {
            get { return (Stretch) GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        static void OnThumbnailSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var t = d as ThumbnailView;
            if (t == null) { return; }

            t.OnThumbnailSourceChanged(e);
        }

        void OnThumbnailSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // Setting the same object again does nothing.
            if (e.OldValue == e.NewValue) { return; }

            if (e.OldValue != null)
            {
                var oldContentData = e.OldValue as IThumbnailSource;
                if (oldContentData != null)
                {
                    // 監視を外す
                    _refreshTrigger.Unsubscribe();
                    _varidateTrigger.Unsubscribe();
                    // When a load was registered, Reset cancels it, clears the image and returns
                    // the state to unloaded, so the new source starts from scratch.
                    Reset();
                }
            }

            if (e.NewValue != null)
            {
                var newContentData = e.NewValue as IThumbnailSource;
                if (newContentData != null)
                {
                    // Before Loaded, subscribing and the first load are left to
                    // ThumbnailView_Loaded, which reads ThumbnailSource itself.
                    if (_isLoaded)
                    {
                        // 新規に監視させる 
                        _refreshTrigger.Subscribe(
                            new Binding
                            {
                                Source = newContentData,
                                Path = new PropertyPath("ContentTimestamp"), 
                            });
                        _varidateTrigger.Subscribe(
                            new Binding
                            {
                                Source = newContentData,
                                Path = new PropertyPath("ValidationTimestamp"), 
                            });
                        Present();
                    }
                }
            }
        }

        /// <summary>
        /// <see cref="IThumbnailSource"/> を取得または設定します。
        /// </summary>
        public object ThumbnailSource
        {
            get { return GetValue(ThumbnailSourceProperty); }
            set { SetValue(ThumbnailSourceProperty, value); }
        }

        /// <summary>
        /// 読み込み状態を取得します。
        /// </summary>
        public LoadingState LoadingState
        {
            get
            {
                return _loadingState;
            }
        }

        
        bool _isTemplateAvailable;
        bool _isSizeAvailable;
        bool _isLoaded;
        Image _content;
        Size _renderSize;

        /// <summary>
        /// _taskId identifies the current load and _taskHandle lets Reset cancel it. _renderSize is
        /// the size requested from the source.
        /// </summary>
        Guid _taskId;
        IQueuedTaskHandle _taskHandle;

        readonly LoadingState _loadingState;
        readonly DependencyPropertyReference _refreshTrigger;
        readonly DependencyPropertyReference _varidateTrigger;

        public ThumbnailView()
        {
            DefaultStyleKey = typeof(ThumbnailView);
            _loadingState = new LoadingState();
            _refreshTrigger = new DependencyPropertyReference();
            _refreshTrigger.PropertyChanged += OnSourceRefresh;
            _varidateTrigger = new DependencyPropertyReference();
            _varidateTrigger.PropertyChanged += OnSourceValidate;
            Loaded += ThumbnailView_Loaded;
            SizeChanged += ThumbnailView_SizeChanged;
        }

        void OnSourceValidate(object sender, DependencyPropertyChangedEventArgs e)
        {
            Validate();
        }

        void OnSourceRefresh(object sender, DependencyPropertyChangedEventArgs e)
        {
            Refresh();
        }

        void ThumbnailView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Zero or negative sizes are ignored, so _isSizeAvailable turns true only with a
            // drawable size.
            if (e.NewSize.Width <= 0 || e.NewSize.Height <= 0)
            {
                return;
            }

            _renderSize = e.NewSize;
            _isSizeAvailable = true;

            // A new size calls Refresh, so a loaded thumbnail is fetched again at the new size.
            Refresh();
        }

        void ThumbnailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded subscribes and presents; later ones return here.
            if (_isLoaded) { return; }
            _isLoaded = true;

            var contentData = ThumbnailSource as IThumbnailSource;
            if (contentData != null)
            {
                // 監視させる 
                _refreshTrigger.Subscribe(
                    new Binding
                    {
                        Source = contentData,
                        Path = new PropertyPath("ContentTimestamp"),
                    });
                _varidateTrigger.Subscribe(
                    new Binding
                    {
                        Source = contentData,
                        Path = new PropertyPath("ValidationTimestamp"),
                    });
            }

            Present();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain an Image named Content, because RegisterLoadTask writes to
            // _content without checking for null.
            _content = GetTemplateChild("Content") as Image;

            _isTemplateAvailable = true;

            Present();
        }

        void Present()
        {
            if (DesignMode.DesignModeEnabled) { return; }
            if (_isTemplateAvailable == false || _isSizeAvailable == false || _isLoaded == false) { return; }

            var source = ThumbnailSource as IThumbnailSource;
            if (source == null) { return; }

            // Present starts a load only from the unloaded state. A view that is loading, loaded
            // or failed is left to Refresh or Validate.
            if (LoadingState.IsUnloaded == false)
            {
                return;
            }

            RegisterLoadTask(source);
        }

        void RegisterLoadTask(IThumbnailSource source)
        {
            // Without a thumbnail the image is cleared and the state stays unloaded, so a later
            // Present or Refresh tries again.
            if (source.HasThumbnailImage == false)
            {
                _content.Source = null;
                return;
            }

            LoadingState.NotifyLoading();

            _taskId = Guid.NewGuid();
            _taskHandle = ThumbnailTaskQueue.Register(async (id, cancellationToken) =>
            {
                // A task whose Guid was replaced by a newer load or by Reset before it ran does
                // nothing.
                if (id != _taskId)
                {
                    return;
                }

                try
                {
                    // Requests the image at the current render size, passing whether Stretch is
                    // UniformToFill. The check after the await stops a load cancelled in the
                    // meantime from setting the image.
                    var image = await source.GetThumbnailImageAsync(_renderSize, Stretch == Stretch.UniformToFill, cancellationToken, new Progress<AmountOfDataTransferred>());
                    cancellationToken.ThrowIfCancellationRequested();
                    _content.Source = image;
                    LoadingState.NotifyLoaded();
                }
                catch (OperationCanceledException)
                {
                    // Throw して良い。
                    throw;
                }
                catch (Exception ex)
                {
                    // A failure in a task that has already been superseded is not reported, so it
                    // cannot mark the newer load as failed.
                    if (id != _taskId)
                    {
                        return;
                    }

                    Log.Warn(ex);
                    LoadingState.NotifyFailed(ex);
                }
            }, _taskId);
        }

        void Reset()
        {
            // With no registered load there is nothing to cancel, and the state is left as it is.
            // A new Guid is taken before Cancel, so the cancelled task is already stale when it
            // checks its id.
            if (_taskHandle != null)
            {
                _taskId = Guid.NewGuid();
                _taskHandle.Cancel();
                _taskHandle = null;
                _content.Source = null;
                LoadingState.NotifyUnloaded();
            }
        }

        void Refresh()
        {
            if (DesignMode.DesignModeEnabled) { return; }
            if (_isTemplateAvailable == false || _isSizeAvailable == false || _isLoaded == false) { return; }

            var source = ThumbnailSource as IThumbnailSource;
            if (source == null) { return; }

            // Unloaded starts a normal load, and Loading cancels the running load and starts
            // again. Loaded or Failed registers a new load straight away, and the fresh Guid makes
            // any older task stale.
            if (LoadingState.IsUnloaded)
            {
                Present();
                return;
            }

            if (LoadingState.IsLoading)
            {
                Reset();
                Present();
                return;
            }

            RegisterLoadTask(source);
        }

        void Validate()
        {
            if (DesignMode.DesignModeEnabled) { return; }
            if (_isTemplateAvailable == false || _isSizeAvailable == false || _isLoaded == false) { return; }

            var source = ThumbnailSource as IThumbnailSource;
            if (source == null) { return; }

            // Only a failed load is retried when ValidationTimestamp changes; any other state
            // ignores the change.
            if (LoadingState.IsFailed == false)
            {
                return;
            }

            RegisterLoadTask(source);
        }
    }
}
