/*
 * Shows a thumbnail from an IDXThumbnailSource in the template's "Content" Image. It loads the
 * mipmap level the source estimates for the current view size, dropping a level while the view is
 * not visible. A load starts only once every gate holds: template applied, size reported through
 * OnLayoutFixed, Loaded raised, source subscribed and IsSuspendiing false. The cache is tried
 * synchronously first unless AlwaysAsyncLoading is set; the rest goes to a task queue shared by
 * all instances, whose progress callbacks swap in intermediate images. A ContentTimestamp change
 * reloads from scratch, while ValidationTimestamp and layout changes only re-evaluate the wanted
 * level, tracked by a public and an internal LoadingState.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;
using System;
using System.Linq;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace DravoNia.UI.DX
{
    public sealed class DXThumbnailView2 : Control
    {
        /// <summary>
        /// Static, so loads from every thumbnail view go through this one queue.
        /// </summary>
        private static readonly DXThumbnailTaskQueue ThumbnailTaskQueue = new DXThumbnailTaskQueue(4);

        /// <summary>
        /// Gate flags; InitializeImage, RefreshImage and UpdateImage each return early unless all
        /// of them hold.
        /// </summary>
        private bool _isLoaded;
        private bool _isTemplateAvailable;
        private bool _isSizeAvailable;

        /// <summary>
        /// Set only once bindings to the current source are in place; cleared whenever the source
        /// changes.
        /// </summary>
        private bool _isSourceReadied;

        private Windows.UI.Xaml.Controls.Image _content;

        /// <summary>
        /// Exposed to callers; it stays Loaded while a shown image is replaced by another level of
        /// the same content, and returns to Loading only when the content is dirty.
        /// </summary>
        private readonly LoadingState _loadingState;
        /// <summary>
        /// Follows every task's start, end, failure and cancellation, and drives the decisions in
        /// InitializeImage and UpdateImage.
        /// </summary>
        private readonly LoadingState _internalLoadingState;


        /// <summary>
        /// Watch the source's ContentTimestamp, ValidationTimestamp and, for IDXThumbnailSource2,
        /// ViewSize through bindings.
        /// </summary>
        private readonly DependencyPropertyReference _refreshTrigger;
        private readonly DependencyPropertyReference _validateTrigger;
        private readonly DependencyPropertyReference _viewSizeTrigger;

        /// <summary>
        /// Last view size accepted by OnLayoutFixed, used to estimate the mipmap level.
        /// </summary>
        private Size _renderSize;

        private bool _isVisible;

        /// <summary>
        /// Identity of the current task; every callback compares its own id with this one and does
        /// nothing once it has been replaced.
        /// </summary>
        private Guid _taskId;
        private IQueuedTaskHandle _taskHandle;

        /// <summary>
        /// True when the shown image does not reflect the source's current content; cleared when a
        /// cached or loaded image is displayed.
        /// </summary>
        private bool _isDirty;

        /// <summary>
        /// Level being loaded toward and level of the image on screen; null when nothing is loading
        /// or shown.
        /// </summary>
        private MipmapLevel? _loadingLevel;
        private MipmapLevel? _displayLevel;

        public DXThumbnailView2()
        {
            _loadingState = new LoadingState();
            _internalLoadingState = new LoadingState();
            _refreshTrigger = new DependencyPropertyReference();
            _refreshTrigger.PropertyChanged += OnSourceRefresh;
            _validateTrigger = new DependencyPropertyReference();
            _validateTrigger.PropertyChanged += OnSourceValidate;
            _viewSizeTrigger = new DependencyPropertyReference();
            DefaultStyleKey = typeof(DXThumbnailView2);
            Loaded += DXThumbnailView_Loaded;
        }

        #region AlwaysAsyncLoading

        public static readonly DependencyProperty AlwaysAsyncLoadingProperty = DependencyProperty.Register("AlwaysAsyncLoading", typeof(bool), typeof(DXThumbnailView2), new PropertyMetadata(false));

        public bool AlwaysAsyncLoading
        {
            get { return (bool)GetValue(AlwaysAsyncLoadingProperty); }
            set { SetValue(AlwaysAsyncLoadingProperty, value); }
        }

        #endregion

        #region Stretch

        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(DXThumbnailView2), new PropertyMetadata(Stretch.Uniform));

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        #endregion

        #region ThumbnailSource

        /// <summary>
        /// IDXThumbnailSourceインターフェイスを実装したオブジェクト。
        /// </summary>
        public static readonly DependencyProperty ThumbnailSourceProperty = DependencyProperty.Register(
            "ThumbnailSource", typeof(object), typeof(DXThumbnailView2),
            new PropertyMetadata(null, OnThumbnailSourcePropertyChanged));

        private static void OnThumbnailSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DXThumbnailView2)?.OnThumbnailSourceChanged(e);
        }

        private void OnThumbnailSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // The same reference needs nothing; otherwise the new source starts dirty and unready
            // until it is subscribed below.
            if (e.OldValue == e.NewValue)
                return;
            _isSourceReadied = false;
            _isDirty = true;

            if (e.OldValue != null && e.OldValue is IDXThumbnailSource)
            {
                _refreshTrigger.Unsubscribe();
                _validateTrigger.Unsubscribe();
                _viewSizeTrigger.Unsubscribe();

                // Cancels the old load and clears the image so the previous thumbnail never
                // appears under the new source.
                Reset(true);
            }

            // Before Loaded, subscription is left to the Loaded handler, which performs the same
            // steps.
            if (_isLoaded && e.NewValue != null)
            {
                var newSource = e.NewValue as IDXThumbnailSource;
                if (newSource != null)
                {
                    _refreshTrigger.Subscribe(new Windows.UI.Xaml.Data.Binding { Source = newSource, Path = new PropertyPath("ContentTimestamp") });
                    _validateTrigger.Subscribe(new Windows.UI.Xaml.Data.Binding { Source = newSource, Path = new PropertyPath("ValidationTimestamp") });

                    var idxts2 = newSource as IDXThumbnailSource2;
                    if (idxts2 != null)
                    {
                        _viewSizeTrigger.Subscribe(new Windows.UI.Xaml.Data.Binding { Source = idxts2, Path = new PropertyPath("ViewSize") });
                    }

                    _isSourceReadied = true;
                    InitializeImage();
                }
            }
        }

        public object ThumbnailSource
        {
            get { return GetValue(ThumbnailSourceProperty); }
            set { SetValue(ThumbnailSourceProperty, value); }
        }

        #endregion

        #region IsSuspendiing

        public static readonly DependencyProperty IsSuspendiingProperty = DependencyProperty.Register(
            "IsSuspendiing", typeof(bool), typeof(DXThumbnailView2),
            new PropertyMetadata(false, OnIsSuspendingPropertyChanged));

        private static void OnIsSuspendingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DXThumbnailView2)?.OnIsSuspendingChanged(e);
        }

        private void OnIsSuspendingChanged(DependencyPropertyChangedEventArgs e)
        {
            // A null value is ignored; otherwise only a real change is acted on.
            if (e.NewValue == null)
                return;

            var isSuspendiing = (bool)e.NewValue;
            var oldIsSuspendiing = (bool?)e.OldValue;
            if (isSuspendiing == oldIsSuspendiing)
                return;

            // Entering suspension cancels nothing and only blocks new work at the gates. On
            // leaving it, any content change seen meanwhile has left _isDirty set, so UpdateImage
            // does a full refresh.
            if (isSuspendiing)
                return;
            UpdateImage();
        }

        public bool IsSuspendiing
        {
            get { return (bool)GetValue(IsSuspendiingProperty); }
            set { SetValue(IsSuspendiingProperty, value); }
        }

        #endregion

        #region LoadingState

        public LoadingState LoadingState
        {
            get { return _loadingState; }
        }

        #endregion


        #region イベントハンドラ

        private void OnSourceValidate(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Validation only re-checks whether the wanted level or the load state calls for a new
            // task.
            UpdateImage();
        }

        private void OnSourceRefresh(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The content changed, so the current image is stale and a full reload is needed.
            _isDirty = true;
            RefreshImage();
        }

        private void DXThumbnailView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;

            // Covers a source assigned before the control was loaded, whose change handler skipped
            // subscription.
            var newSource = ThumbnailSource as IDXThumbnailSource;
            if (newSource != null)
            {
                _refreshTrigger.Subscribe(new Windows.UI.Xaml.Data.Binding { Source = newSource, Path = new PropertyPath("ContentTimestamp") });
                _validateTrigger.Subscribe(new Windows.UI.Xaml.Data.Binding { Source = newSource, Path = new PropertyPath("ValidationTimestamp") });

                var idxts2 = newSource as IDXThumbnailSource2;
                if (idxts2 != null)
                {
                    _viewSizeTrigger.Subscribe(new Windows.UI.Xaml.Data.Binding { Source = idxts2, Path = new PropertyPath("ViewSize") });
                }

                _isSourceReadied = true;
                InitializeImage();
            }
        }

        #endregion

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _content = GetTemplateChild("Content") as Windows.UI.Xaml.Controls.Image;

            // Marked available even if the Content part is missing; every use of _content checks
            // for null.
            _isTemplateAvailable = true;
            InitializeImage();
        }

        /// <summary>
        /// ローディングに適したミップマップレベルを返す。
        /// ビューが表示不可能な状態の場合はローディング負荷軽減のためひとつ下のレベルを返す。
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private MipmapLevel GetLoadingLevel(IDXThumbnailSource source)
        {
            var loadingLevel = source.EstimateThumbnailMipmapLevel(_renderSize, Stretch == Stretch.UniformToFill);
            // Hidden views load one step lower: Level800 becomes Level400, Level400 becomes
            // Level200, and any other estimate becomes Level100.
            if (!_isVisible)
            {
                if (loadingLevel == MipmapLevel.Level800)
                {
                    return MipmapLevel.Level400;
                }
                if (loadingLevel == MipmapLevel.Level400)
                {
                    return MipmapLevel.Level200;
                }
                return MipmapLevel.Level100;
            }
            return loadingLevel;
        }

        #region ローダー関連

        private void RegisterLoadTask(IDXThumbnailSource source)
        {
            // With no thumbnail the image is cleared, and no task is started nor state changed.
            if (!source.HasThumbnailImage)
            {
                if (_content != null)
                    _content.Source = null;
                return;
            }

            var loadingLevel = GetLoadingLevel(source);
            _loadingLevel = loadingLevel;
            // Raised before registration so the state reads Loading even if the queue starts the
            // task later.
            NotifyLoading();

            // A fresh id makes callbacks from any earlier task compare unequal and stop.
            _taskId = Guid.NewGuid();
            _taskHandle = ThumbnailTaskQueue.Register(async (id, imageBlenderHost, cancellationToken) =>
            {
                // The task may start after it has been superseded; it then returns without
                // touching state.
                if (id != _taskId)
                    return;
                try
                {
                    var progress = new Progress<MipmapProgress>(entry =>
                    {
                        if (id != _taskId)
                            return;
                        // The target level reported by the source replaces the one requested.
                        _loadingLevel = entry.TargetLevel;
                        if (entry.Image != null)
                        {
                            // Once an image is shown, a repeat of its level is skipped, and only
                            // levels between the displayed and target levels (inclusive, by
                            // numeric value) are taken. For example, displayed 2 and target 4
                            // accept 3 or 4 but drop 1 or 5.
                            if (_displayLevel != null)
                            {
                                if (_displayLevel.Value == entry.ProcessingLevel)
                                    return;
                                var disp = _displayLevel.Value;
                                var target = (int)entry.TargetLevel;
                                var min = Math.Min((int)disp, target);
                                var max = Math.Max((int)disp, target);
                                var curt = (int)entry.ProcessingLevel;
                                if (curt < min || max < curt)
                                    return;
                            }
                            if (_content != null)
                                _content.Source = entry.Image;
                            _displayLevel = entry.ProcessingLevel;
                            _isDirty = false;
                        }
                    });

                    await source.GetThumbnailImageAsync(imageBlenderHost, loadingLevel, cancellationToken, progress);

                    // Stops here on cancellation the source did not throw itself, before the state
                    // can become Loaded.
                    cancellationToken.ThrowIfCancellationRequested();

                    NotifyLoaded();
                }
                catch (OperationCanceledException)
                {
                    // Cancellation propagates to the queue and is not reported as a failure.
                    throw;
                }
                catch (Exception ex)
                {
                    // Errors from a superseded task are ignored entirely.
                    if (id != _taskId)
                        return;
                    Log.Warn(ex);
                    // An image of the current content that is already shown is kept despite the
                    // failure; only a dirty view is cleared.
                    if (_isDirty)
                    {

                        _loadingLevel = null;
                        _displayLevel = null;
                        if (_content != null)
                            _content.Source = null;
                    }
                    NotifyFailed(ex);
                }
            }, _taskId);
        }

        private void CancelLoading()
        {
            if (_taskHandle != null)
            {
                // The id is replaced before cancelling, so progress or errors arriving later from
                // the cancelled task are dropped by the id checks.
                _taskId = Guid.NewGuid();
                _taskHandle.Cancel();
                _taskHandle = null;
            }
        }

        #endregion

        private void Reset(bool clearDisplay)
        {
            CancelLoading();
            _loadingLevel = null;
            _displayLevel = null;

            // With clearDisplay false, as RefreshImage uses it, the old image stays on screen
            // until a replacement arrives.
            if (clearDisplay && _content != null)
                _content.Source = null;

            NotifyUnloaded();
        }

        private void InitializeImage()
        {
            if (DesignMode.DesignModeEnabled)
                return;
            if (!_isTemplateAvailable)
                return;
            if (!_isSizeAvailable)
                return;
            if (!_isLoaded)
                return;
            if (!_isSourceReadied)
                return;
            if (IsSuspendiing)
                return;

            var source = ThumbnailSource as IDXThumbnailSource;
            if (source == null)
                return;
            // Starts only from an idle state, so repeated calls from the template, Loaded and
            // source changes don't launch a second task.
            if (!_internalLoadingState.IsUnloaded)
                return;

            if (!AlwaysAsyncLoading)
            {
                try
                {
                    MipmapLevel level;
                    MipmapLevel displayLevel;
                    BitmapImage cacheBitmap;
                    // On a hit the cached bitmap is shown at once. If its level equals the wanted
                    // one nothing more loads; otherwise the async load below upgrades it.
                    if (source.TryGetThumbnailCacheImage(_renderSize, Stretch == Stretch.UniformToFill,
                        out level, out displayLevel, out cacheBitmap))
                    {
                        _loadingLevel = level;
                        if (_content != null)
                            _content.Source = cacheBitmap;
                        _displayLevel = displayLevel;
                        _isDirty = false;
                        if (level == displayLevel)
                        {
                            NotifyLoaded();
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A cache failure is only logged, and the async load still runs.
                    Log.Warn(ex);
                }
            }

            RegisterLoadTask(source);
        }

        private void RefreshImage()
        {
            if (DesignMode.DesignModeEnabled)
                return;
            if (!_isTemplateAvailable)
                return;
            if (!_isSizeAvailable)
                return;
            if (!_isLoaded)
                return;
            if (!_isSourceReadied)
                return;
            if (IsSuspendiing)
                return;
            var source = ThumbnailSource as IDXThumbnailSource;
            if (source == null)
                return;

            Reset(false);
            RegisterLoadTask(source);
        }

        private void UpdateImage()
        {
            if (DesignMode.DesignModeEnabled)
                return;
            // Dirty content always needs a full reload, whatever the current level.
            if (_isDirty)
            {
                RefreshImage();
                return;
            }
            if (!_isTemplateAvailable)
                return;
            if (!_isSizeAvailable)
                return;
            if (!_isLoaded)
                return;
            if (!_isSourceReadied)
                return;
            if (IsSuspendiing)
                return;
            var source = ThumbnailSource as IDXThumbnailSource;
            if (source == null)
                return;

            // If nothing is running or the last task failed, a new task is started.
            if (_internalLoadingState.IsUnloaded || _internalLoadingState.IsFailed)
            {
                RegisterLoadTask(source);
                return;
            }
            // Already loading or loaded at the level the current size and visibility call for, so
            // there is nothing to do.
            if (_loadingLevel != null)
            {
                MipmapLevel level = GetLoadingLevel(source);
                if (_loadingLevel.Value == level)
                    return;
            }

            // A running task toward another level is cancelled and the internal state reset before
            // its replacement is registered; a finished load needs no cancel.
            if (_internalLoadingState.IsLoading)
            {
                CancelLoading();
                NotifyUnloaded();
            }

            RegisterLoadTask(source);
        }

        #region 状態通知メソッド

        private void NotifyUnloaded()
        {
            // A view that has shown its image keeps reporting Loaded publicly through level
            // changes.
            if (!_loadingState.IsLoaded)
            {
                _loadingState.NotifyUnloaded();
            }
            if (!_internalLoadingState.IsUnloaded)
            {
                _internalLoadingState.NotifyUnloaded();
            }
        }

        private void NotifyLoading()
        {
            // The public state returns to Loading only for new content or while nothing has loaded
            // yet.
            if (_isDirty || !_loadingState.IsLoaded)
            {
                _loadingState.NotifyLoading();
            }
            _internalLoadingState.NotifyLoading();
        }

        private void NotifyLoaded()
        {
            // Public completion or failure is reported only for a load it announced, keeping its
            // transitions in order.
            if (_loadingState.IsLoading)
            {
                _loadingState.NotifyLoaded();
            }
            _internalLoadingState.NotifyLoaded();
        }

        private void NotifyFailed(Exception ex)
        {
            if (_loadingState.IsLoading)
            {
                _loadingState.NotifyFailed(ex);
            }
            _internalLoadingState.NotifyFailed(ex);
        }

        #endregion

        /// <summary>
        /// Called by the hosting layout with the view's visibility and size. It is the only place
        /// that sets _isSizeAvailable, so no thumbnail loads before the first call.
        /// </summary>
        public void OnLayoutFixed(bool isVisible, Size viewSize)
        {
            // Repeated reports with the same visibility and a size equal within 1e-10 are ignored.
            if (isVisible == _isVisible &&
                _isSizeAvailable &&
                Math.Abs(viewSize.Width - _renderSize.Width) < 0.0000000001 &&
                Math.Abs(viewSize.Height - _renderSize.Height) < 0.0000000001)
                return;
            // Zero, NaN or infinite sizes are dropped without changing any state.
            if (Math2D.IsNaNOrInfinityOrZero(viewSize.Width) ||
                Math2D.IsNaNOrInfinityOrZero(viewSize.Height))
                return;
            _isVisible = isVisible;
            _renderSize = viewSize;
            _isSizeAvailable = true;
            UpdateImage();
        }
    }


}
