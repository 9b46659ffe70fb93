/*
 * Shows a thumbnail from an IDXThumbnailSource inside a templated Image. It first tries a
 * synchronous cache hit, and otherwise queues an asynchronous load on one static task queue that
 * every instance shares. Any load starts only when four conditions hold: the template is applied,
 * a positive size is known, Loaded has fired, and the source's timestamps are subscribed;
 * IsSuspendiing must also be false. Changes to the source's ContentTimestamp, ValidationTimestamp
 * and ViewSize are bridged through bindings into the refresh, update and resolution paths. A
 * per-task Guid makes stale progress and failure callbacks drop out, and two LoadingState objects
 * split what is reported publicly from what drives the reload decisions.
 */
namespace DravoNia.UI.DX
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using global::Windows.ApplicationModel;
    using global::Windows.Foundation;
    using global::Windows.UI.Xaml;
    using global::Windows.UI.Xaml.Controls;
    using global::Windows.UI.Xaml.Data;
    using global::Windows.UI.Xaml.Markup;
    using global::Windows.UI.Xaml.Media;
    using global::Windows.UI.Xaml.Media.Animation;
    using global::Windows.UI.Xaml.Media.Imaging;
    using global::Windows.UI.Xaml.Shapes;
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using DravoNiaDX;

    public sealed class DXThumbnailView : Control
    {
        /// <summary>
        /// Every load path checks these four flags, together with IsSuspendiing being false, before
        /// doing anything; in this class _isLoaded is only ever set to true.
        /// </summary>
        bool _isLoaded;
        bool _isTemplateAvailable;
        /// <summary>
        /// Becomes true on the first SizeChanged whose width and height are both positive, and is
        /// never cleared afterwards.
        /// </summary>
        bool _isSizeAvailable;
        /// <summary>
        /// True once the current source's timestamps are subscribed; each source change clears it
        /// until the new source is subscribed.
        /// </summary>
        bool _isSourceReadied;

        /// <summary>
        /// 表示用の Image コンテント。
        /// </summary>
        Image _content;

        /// <summary>
        /// サムネイル生成処理のリクエストをキューイングするやつ。
        /// </summary>
        static readonly DXThumbnailTaskQueue ThumbnailTaskQueue = new DXThumbnailTaskQueue(4);

        /// <summary>
        /// ロード状態を管理するオブジェクト。
        /// </summary>
        readonly LoadingState _loadingState;

        /// <summary>
        /// 内部的な処理に用いるロード状態を管理するオブジェクト。ビューの状態が Unloaded になったときにロードを中止する必要があるかどうかを管理する都合上、外部に公開しているロード状態を表すオブジェクトとは分けておく必要がある。
        /// </summary>
        readonly LoadingState _internalLoadingState;

        /// <summary>
        /// Source の Refresh イベントをブリッジする。
        /// </summary>
        readonly DependencyPropertyReference _refreshTrigger;

        /// <summary>
        /// Source の Validate イベントをブリッジする。
        /// </summary>
        readonly DependencyPropertyReference _validateTrigger;

        /// <summary>
        /// ビューサイズ変更イベントをブリッジする。
        /// </summary>
        readonly DependencyPropertyReference _viewSizeTrigger;

        /// <summary>
        /// レンダーサイズ
        /// </summary>
        Size _renderSize;

        /// <summary>
        /// タスク ID。
        /// </summary>
        Guid _taskId;

        /// <summary>
        /// タスクハンドル。
        /// </summary>
        IQueuedTaskHandle _taskHandle;

        /// <summary>
        /// 更新が必要かどうか。
        /// </summary>
        bool _isDirty;

        /// <summary>
        /// ロードとしてオーダーされている MipmapLevel。
        /// </summary>
        MipmapLevel? _loadingLevel = null;

        /// <summary>
        /// 表示に用いられている MipmapLevel。
        /// </summary>
        MipmapLevel? _displayLevel = null;

        /// <summary>
        /// The three triggers are created unbound here; they are bound to a concrete source only
        /// when one is assigned after Loaded, or in the Loaded handler.
        /// </summary>
        public DXThumbnailView()
        {
            this._loadingState = new LoadingState();
            this._internalLoadingState = new LoadingState();
            this._refreshTrigger = new DependencyPropertyReference();
            // A ContentTimestamp change marks the view dirty and forces a full reload; a
            // ValidationTimestamp change (next handler) reloads only if dirty, unloaded or failed;
            // a ViewSize change re-estimates the mipmap level.
            this._refreshTrigger.PropertyChanged += this.OnSourceRefresh;
            this._validateTrigger = new DependencyPropertyReference();
            this._validateTrigger.PropertyChanged += this.OnSourceValidate;
            this._viewSizeTrigger = new DependencyPropertyReference();
            this._viewSizeTrigger.PropertyChanged += this.OnSourceViewSizeChanged;
            // The default template is expected to contain an Image part named "Content", which
            // OnApplyTemplate looks up.
            this.DefaultStyleKey = typeof(DXThumbnailView);
            this.Loaded += this.DXThumbnailView_Loaded;
            this.SizeChanged += this.DXThumbnailView_SizeChanged;
        }

        #region DependencyProperty "AlwaysAsyncLoading"

        /// <summary>
        /// When true, InitializeImage skips TryGetThumbnailCacheImage and always queues an
        /// asynchronous load.
        /// </summary>
        public static readonly DependencyProperty AlwaysAsyncLoadingProperty = DependencyProperty.Register(nameof(AlwaysAsyncLoading), typeof(bool), typeof(DXThumbnailView), new PropertyMetadata(false));

        /// <summary>
        /// 常に非同期ロードで描画するかどうかを表す値を取得、または設定する。
        /// </summary>
        public bool AlwaysAsyncLoading
        {
            get { return (bool)base.GetValue(AlwaysAsyncLoadingProperty); }
            set { base.SetValue(AlwaysAsyncLoadingProperty, value); }
        }

        #endregion
        #region DependencyProperty "Stretch"

        /// <summary>
        /// For loading, only UniformToFill matters: it is passed to the source as isFilling when
        /// estimating and fetching.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(nameof(Stretch), typeof(Stretch), typeof(DXThumbnailView), new PropertyMetadata(Stretch.Uniform));

        /// <summary>
        /// 画像がビューのサイズに合わせて引き延ばされる方法を表す Stretch 値を取得、または設定する。
        /// </summary>
        public Stretch Stretch
        {
            get { return (Stretch)base.GetValue(StretchProperty); }
            set { base.SetValue(StretchProperty, value); }
        }

        #endregion
        #region DependencyProperty "UseViewSize"

        /// <summary>
        /// When true, and the source is an IDXThumbnailSource2 with a non-empty ViewSize, that size
        /// drives the request; it also enables OptimizeResolution.
        /// </summary>
        public static readonly DependencyProperty UseViewSizeProperty = DependencyProperty.Register(nameof(UseViewSize), typeof(bool), typeof(DXThumbnailView), new PropertyMetadata(false));

        /// <summary>
        /// ビューのサイズを調査するかどうかを表す値を取得、または設定する。
        /// </summary>
        public bool UseViewSize
        {
            get { return (bool)base.GetValue(UseViewSizeProperty); }
            set { base.SetValue(UseViewSizeProperty, value); }
        }

        #endregion
        #region DependencyProperty "UseThumbnailRenderSize"

        /// <summary>
        /// When true, ThumbnailRenderSize is requested instead of the control's size, and
        /// SizeChanged stops updating _renderSize once a size is known.
        /// </summary>
        public static readonly DependencyProperty UseThumbnailRenderSizeProperty = DependencyProperty.Register(nameof(UseThumbnailRenderSize), typeof(bool), typeof(DXThumbnailView), new PropertyMetadata(false));

        /// <summary>
        /// 独自に指定したレンダリングサイズを使用するかどうかを表す値を取得、または設定する。
        /// </summary>
        public bool UseThumbnailRenderSize
        {
            get { return (bool)base.GetValue(UseThumbnailRenderSizeProperty); }
            set { base.SetValue(UseThumbnailRenderSizeProperty, value); }
        }

        #endregion
        #region DependencyProperty "ThumbnailRenderSize"

        /// <summary>
        /// The value is handed to the source unchanged; the default is a 0x0 Size.
        /// </summary>
        public static readonly DependencyProperty ThumbnailRenderSizeProperty = DependencyProperty.Register(nameof(ThumbnailRenderSize), typeof(Size), typeof(DXThumbnailView), new PropertyMetadata(default(Size)));

        /// <summary>
        /// 画像の表示部分のサイズを取得、または設定する。
        /// </summary>
        public Size ThumbnailRenderSize
        {
            get { return (Size)GetValue(ThumbnailRenderSizeProperty); }
            set { SetValue(ThumbnailRenderSizeProperty, value); }
        }

        #endregion
        #region DependencyProperty "ThumbnailSource"

        /// <summary>
        /// Typed as object; only values implementing IDXThumbnailSource cause a subscription or a
        /// load, and any other value leaves the view idle.
        /// </summary>
        public static readonly DependencyProperty ThumbnailSourceProperty = DependencyProperty.Register(nameof(ThumbnailSource), typeof(object), typeof(DXThumbnailView), new PropertyMetadata(null, OnThumbnailSourcePropertyChanged));

        static void OnThumbnailSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DXThumbnailView)?.OnThumbnailSourceChanged(e);
        }

        void OnThumbnailSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // This is a reference comparison of the boxed values, so only assigning the very same
            // instance again is ignored.
            if (e.OldValue == e.NewValue) return;

            // Clearing the ready flag first means a non-thumbnail value, or a view not yet loaded,
            // keeps every load path gated off; dirty forces the next update through RefreshImage.
            this._isSourceReadied = false;
            this._isDirty = true;

            // 変更前のソースを参照して管理していたリファレンスを解放する。
            if (e.OldValue != null && e.OldValue is IDXThumbnailSource)
            {
                // Unsubscribing before Reset stops the old source's timestamps from reaching the
                // handlers. Reset(true) cancels its queued task, blanks the Image and returns the
                // internal state to Unloaded, which InitializeImage requires.
                this._refreshTrigger.Unsubscribe();
                this._validateTrigger.Unsubscribe();
                this._viewSizeTrigger.Unsubscribe();
                this.Reset(true);
            }

            // Before Loaded, the subscription is deferred: DXThumbnailView_Loaded performs the
            // same subscription for whatever source is set by then.
            if (this._isLoaded && e.NewValue != null)
            {
                if (e.NewValue is IDXThumbnailSource)
                {
                    // The binding paths name the source's timestamp properties; each new value
                    // raises PropertyChanged on the matching trigger.
                    var source = (IDXThumbnailSource)e.NewValue;

                    // ソースの変更を監視する。
                    this._refreshTrigger.Subscribe(new Binding { Source = source, Path = new PropertyPath("ContentTimestamp"), });
                    this._validateTrigger.Subscribe(new Binding { Source = source, Path = new PropertyPath("ValidationTimestamp"), });
                    if (source is IDXThumbnailSource2)
                    {
                        // ViewSize is watched only on IDXThumbnailSource2, the only source type
                        // that exposes it.
                        this._viewSizeTrigger.Subscribe(new Binding { Source = source as IDXThumbnailSource2, Path = new PropertyPath("ViewSize"), });
                    }

                    this._isSourceReadied = true;

                    // InitializeImage still waits for the template and a positive size, so this
                    // may do nothing until OnApplyTemplate or SizeChanged runs.
                    this.InitializeImage();
                }
            }
        }

        /// <summary>
        /// ソース。
        /// </summary>
        public object ThumbnailSource
        {
            get { return GetValue(ThumbnailSourceProperty); }
            set { SetValue(ThumbnailSourceProperty, value); }
        }

        #endregion
        #region DependencyProperty "IsSuspendiing"

        public static readonly DependencyProperty IsSuspendiingProperty = DependencyProperty.Register(nameof(IsSuspendiing), typeof(bool), typeof(DXThumbnailView), new PropertyMetadata(false, OnIsSuspendingPropertyChanged));

        static void OnIsSuspendingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DXThumbnailView)?.OnIsSuspendingChanged(e);
        }

        void OnIsSuspendingChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only a true-to-false transition resumes loading. Setting it to true only blocks
            // later gate checks and does not cancel a task already queued.
            if (e.NewValue == null) return;
            if (((bool)e.NewValue) == (bool?)e.OldValue) return;
            if (((bool)e.NewValue)) return;

            // Resuming goes through UpdateImage, not InitializeImage, so it reloads when the view
            // is dirty or the internal state is Unloaded or Failed, without trying the cache
            // first.
            this.UpdateImage();
        }

        /// <summary>
        /// サムネイルの読み込みを保留するかどうか。
        /// </summary>
        public bool IsSuspendiing
        {
            get { return (bool)GetValue(IsSuspendiingProperty); }
            set { SetValue(IsSuspendiingProperty, value); }
        }

        #endregion

        /// <summary>
        /// ロード状態を取得する。
        /// </summary>
        /// <remarks>
        /// DXThumbnaulView はクオリティーの低いサムネイルを先にロードしてから、クオリティレベルの高いサムネイルをロードすることがあります。<br/>
        /// ここで返されるのはクオリティーの低いサムネイルの状態ではなく、クオリティーの高いサムネイルの状態を返します。
        /// </remarks>
        public LoadingState LoadingState { get { return this._loadingState; } }

        void OnSourceViewSizeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Re-estimates the mipmap level for the new ViewSize and reloads only if it changed or
            // nothing is loaded.
            this.OptimizeResolution();
        }

        void OnSourceValidate(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Validation does not reset anything; it only fills in a load that is missing, failed
            // or marked dirty.
            this.UpdateImage();
        }

        void OnSourceRefresh(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Marking dirty also makes NotifyLoading move the public state back to Loading, even
            // when it was Loaded.
            this._isDirty = true;

            this.RefreshImage();
        }

        void DXThumbnailView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // もしレンダリングサイズを独自指定していて、かつサイズが参照できる場合は、ビューのサイズの変更を無視する。
            if (this._isSizeAvailable && this.UseThumbnailRenderSize) return;

            // 縦または横どちらかのサイズが 0 の場合は無視する
            if (e.NewSize.Width <= 0 || e.NewSize.Height <= 0) return;

            // For example, a change to 200x150 stores that size. A 0x150 change returned above
            // without setting _isSizeAvailable, so loading stays gated.
            this._renderSize = e.NewSize;
            this._isSizeAvailable = true;

            // 独自レンダリングサイズを指定されていない場合はサイズと実際のレンダリングサイズが必ず一致するため、変更に伴って再描画する必要がある。
            if (!this.UseThumbnailRenderSize)
            {
                // With a custom render size the control's size does not affect the request, so the
                // image is not marked stale. The first positive size still opens the size gate.
                this._isDirty = true;
            }

            // While dirty (always true after a source change until an image is shown), this goes
            // through RefreshImage; otherwise it loads only if nothing is loaded or loading.
            this.UpdateImage();
        }

        void DXThumbnailView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised again when the control is re-inserted; the flag keeps the
            // subscriptions from being made twice.
            if (this._isLoaded) return;

            this._isLoaded = true;

            // A source assigned before Loaded skipped subscription in OnThumbnailSourceChanged, so
            // it is subscribed here.
            if (this.ThumbnailSource is IDXThumbnailSource)
            {
                var source = this.ThumbnailSource as IDXThumbnailSource;

                // ソースの変更を監視する。
                this._refreshTrigger.Subscribe(new Binding { Source = source, Path = new PropertyPath("ContentTimestamp"), });
                this._validateTrigger.Subscribe(new Binding { Source = source, Path = new PropertyPath("ValidationTimestamp"), });
                if (source is IDXThumbnailSource2)
                {
                    // nameof yields the same "ViewSize" path string used in
                    // OnThumbnailSourceChanged.
                    this._viewSizeTrigger.Subscribe(new Binding { Source = source as IDXThumbnailSource2, Path = new PropertyPath(nameof(IDXThumbnailSource2.ViewSize)), });
                }

                this._isSourceReadied = true;

                this.InitializeImage();
            }
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The cast gives null if the template lacks an Image named "Content"; every write to
            // _content.Source checks for null, so loads and state changes still run.
            this._content = this.GetTemplateChild("Content") as Image;

            this._isTemplateAvailable = true;

            // This may be the last of the gate conditions to be met, so it also tries to start
            // loading.
            this.InitializeImage();
        }

        /// <summary>
        /// サムネイルのレンダリングサイズを取得する。
        /// </summary>
        /// <param name="logicalSize">論理サイズ</param>
        /// <returns>論理サイズをそのまま返す。</returns>
        static Size GetThumbnailRenderSize(Size logicalSize)
        {
            // The logical size is passed through unscaled.
            return logicalSize;
        }

        /// <summary>
        /// The order of priority is ThumbnailRenderSize when opted in, then the source's non-empty
        /// ViewSize when useViewSize is set, and otherwise the control's last positive size.
        /// </summary>
        Size GetThumbnailRenderSize(IDXThumbnailSource source, bool useViewSize)
        {
            if (this.UseThumbnailRenderSize)
            {
                // 独自のレンダリングサイズを使用する場合はそれをそのまま返す。
                return GetThumbnailRenderSize(this.ThumbnailRenderSize);
            }
            else
            {
                if (useViewSize)
                {
                    if (source is IDXThumbnailSource2)
                    {
                        if (!((IDXThumbnailSource2)source).ViewSize.IsEmpty)
                        {
                            // ビューサイズを使用する場合は、ソースのビューサイズが取得可能な場合はそのサイズから逆算する
                            return GetThumbnailRenderSize(((IDXThumbnailSource2)source).ViewSize);
                        }
                    }
                }

                // それ以外の場合は、単純にビューの計算済みサイズを使用し、計算する。
                return GetThumbnailRenderSize(this._renderSize);
            }
        }

        /// <summary>
        /// サムネイル生成処理をタスクキューに登録する。
        /// </summary>
        /// <param name="source"></param>
        void RegisterLoadTask(IDXThumbnailSource source)
        {
            // ソースに画像内容がなければ、Image は空にする。
            if (!source.HasThumbnailImage)
            {
                // Returns without changing any loading state, so after a Reset the internal state
                // stays Unloaded.
                if (this._content != null) this._content.Source = null;
                return;
            }

            // 与えられた情報から今回の MipmapLevel を見積もる
            bool isFilling = this.Stretch == Stretch.UniformToFill;
            var renderSize = this.GetThumbnailRenderSize(source, this.UseViewSize);
            // The estimate is kept so OptimizeResolution can compare it against a fresh estimate
            // later.
            this._loadingLevel = source.EstimateThumbnailMipmapLevel(renderSize, isFilling);

            // The state is set to Loading before queuing, so UpdateImage and OptimizeResolution
            // see the task as running even while it waits in the queue.
            this.NotifyLoading();

            // Each registration gets a fresh id and is registered under it; the task and its
            // callbacks compare the id they receive with the current field, which CancelLoading or
            // the next registration replaces.
            this._taskId = Guid.NewGuid();
            this._taskHandle = ThumbnailTaskQueue.Register(async (id, imageBlenderHost, cancellationToken) =>
            {
                // id がすでに現在有効な id でない場合はキャンセルされたものとして処理を中断する。
                if (id != this._taskId) return;

                var progress = new Progress<MipmapProgress>(entry =>
                {
                    // id がすでに現在有効な id でない場合はキャンセルされたものとして処理を中断する。
                    if (id != this._taskId) return;

                    // progress は value が最後に指定した value と一致しない場合 PropertyChanged が発する仕組みになっているため、必ず毎回取得する。
                    this._loadingLevel = entry.TargetLevel;

                    // Entries without an image only update the pending target level.
                    if (entry.Image != null)
                    {
                        if (this._displayLevel.HasValue)
                        {
                            // 表示中のサムネイル画像イメージが entry のサムネイル画像イメージと同じ場合は何もしない
                            {
                                // The same level is already shown, so replacing the image would
                                // add nothing.
                                if (this._displayLevel.Value == entry.ProcessingLevel)
                                    return;
                            }

                            // 表示中のサムネイル画像イメージが entry のサムネイル画像イメージよりも劣化画像の場合は何もしない
                            {
                                // For example, with display 3 and target 1 the accepted range is
                                // 1..3, so processing level 2 is shown and processing level 4 is
                                // dropped.
                                var displayLevel = this._displayLevel.Value;
                                var requestLevel = (int)entry.TargetLevel;
                                var minLevel = Math.Min((int)displayLevel, requestLevel);
                                var maxLevel = Math.Max((int)displayLevel, requestLevel);
                                var currentLevel = (int)entry.ProcessingLevel;
                                if (currentLevel < minLevel || maxLevel < currentLevel)
                                    return;
                            }
                        }

                        // Accepting an image clears dirty, so a later failure of this task keeps
                        // it on screen instead of blanking.
                        if (this._content != null) this._content.Source = entry.Image;
                        this._displayLevel = entry.ProcessingLevel;
                        this._isDirty = false;
                    }
                });

                try
                {
                    // Progress reports arrive while this awaits, and each may swap the displayed
                    // image.
                    await source.GetThumbnailImageAsync(imageBlenderHost, renderSize, isFilling, cancellationToken, progress);

                    // A cancellation that arrives after the fetch finished still counts as
                    // cancelled, so the state is not marked Loaded.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Unlike the progress and failure paths, this call is not checked against the
                    // current task id.
                    this.NotifyLoaded();
                }
                catch (OperationCanceledException)
                {
                    // Cancellations are rethrown unchanged; CancelLoading's callers already reset
                    // the state, so none is recorded here.
                    throw;
                }
                catch (Exception ex)
                {
                    // id がすでに現在有効な id でない場合はキャンセルされたものとして処理を中断する。
                    if (id != this._taskId) return;
                    // Failures of superseded tasks are dropped before logging.
                    Log.Warn(ex);

                    // 失敗してかつさらに更新がマークされている場合は表示をクリアする。
                    if (this._isDirty)
                    {
                        this._loadingLevel = null;
                        this._displayLevel = null;

                        if (this._content != null)
                            this._content.Source = null;
                    }

                    // The public state becomes Failed only if it was Loading; the internal state
                    // always does.
                    this.NotifyFailed(ex);
                }
            }, this._taskId);
        }

        /// <summary>
        /// 読み込みタスクをキャンセル。
        /// </summary>
        void CancelLoading()
        {
            // タスク ID を更新して、実行中のタスクの結果が反映されないようにしてからキャンセルする。
            if (this._taskHandle != null)
            {
                // Replacing the id before Cancel makes callbacks of the old task that run after
                // this point fail the id check.
                this._taskId = Guid.NewGuid();
                this._taskHandle.Cancel();
                this._taskHandle = null;
            }
        }

        /// <summary>
        /// RefreshImage passes false so the old image stays visible until a new one arrives; a
        /// source change passes true.
        /// </summary>
        void Reset(bool clearDisplay)
        {
            this.CancelLoading();

            this._loadingLevel = null;
            this._displayLevel = null;

            if (clearDisplay)
            {
                if (this._content != null)
                {
                    this._content.Source = null;
                }
            }

            // Only states that differ are changed; a public Loaded state is kept, while the
            // internal state goes to Unloaded.
            this.NotifyUnloaded();
        }

        void InitializeImage()
        {
            // In the designer no source access or queueing happens.
            if (DesignMode.DesignModeEnabled) return;
            // ビューがロードされるまで処理は保留する
            if (!this._isTemplateAvailable || !this._isSizeAvailable || !this._isLoaded || !this._isSourceReadied || this.IsSuspendiing) return;

            var source = this.ThumbnailSource as IDXThumbnailSource;
            if (source == null)
            {
                return;
            }

            // ロード状態が Unloaded （＝ロード処理未開始）ではない場合は何もしない
            {
                // Only runs from a fresh state: after construction, or after a source change reset
                // the internal state.
                if (!this._internalLoadingState.IsUnloaded) return;
            }

            if (!this.AlwaysAsyncLoading)
            {
                try
                {
                    // The same isFilling and render size are used for the async path, so cached
                    // and loaded images match.
                    bool isFilling = this.Stretch == Stretch.UniformToFill;
                    var renderSize = this.GetThumbnailRenderSize(source, this.UseViewSize);

                    MipmapLevel requestLevel;
                    MipmapLevel displayLevel;
                    BitmapImage image;

                    // サムネイルキャッシュイメージが利用可能であれば同期表示する（ステータスを Loaded にしない）
                    if (source.TryGetThumbnailCacheImage(renderSize, isFilling, out requestLevel, out displayLevel, out image))
                    {
                        // Levels are set without any Notify call, so the internal state stays
                        // Unloaded until RegisterLoadTask marks it Loading or NotifyLoaded below
                        // marks it Loaded.
                        this._loadingLevel = requestLevel;
                        if (this._content != null) this._content.Source = image;
                        this._displayLevel = displayLevel;

                        this._isDirty = false;

                        // 最高品質のサムネイルが取得できている場合はロード済みとして処理を終了する。
                        if (requestLevel == displayLevel)
                        {
                            // The cache already holds the requested level, so no task is queued;
                            // otherwise the cached image stays visible while a better one loads.
                            this.NotifyLoaded();
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A cache failure only logs and falls back to the asynchronous load.
                    Log.Warn(ex);
                }
            }

            this.RegisterLoadTask(source);
        }

        void RefreshImage()
        {
            if (DesignMode.DesignModeEnabled) return;
            // ビューがロードされるまで処理は保留する
            if (!this._isTemplateAvailable || !this._isSizeAvailable || !this._isLoaded || !this._isSourceReadied || this.IsSuspendiing) return;

            var source = this.ThumbnailSource as IDXThumbnailSource;
            if (source == null)
            {
                return;
            }

            // サムネイルの再描画は、現在表示しているサムネイル（Unloaded もありうる）を破棄して再読込するか、以前と同じサイズに更新するか、どちらでも適用可能
            this.Reset(false);

            // Reset(false) has cancelled any previous task and reset both levels, so the new
            // task's first image is always accepted.
            this.RegisterLoadTask(source);
        }

        void UpdateImage()
        {
            // Dirty bypasses the loading and loaded checks below, because new content makes any
            // running or finished load stale.
            if (this._isDirty)
            {
                this.RefreshImage();
                return;
            }

            if (DesignMode.DesignModeEnabled) return;
            // ビューがロードされるまで処理は保留する
            if (!this._isTemplateAvailable || !this._isSizeAvailable || !this._isLoaded || !this._isSourceReadied || this.IsSuspendiing) return;

            var source = this.ThumbnailSource as IDXThumbnailSource;
            if (source == null)
            {
                return;
            }

            // ロード中なら無視
            if (this._internalLoadingState.IsLoading) return;

            // ロード済みも無視
            if (this._internalLoadingState.IsLoaded) return;

            // Reached only when the internal state is Unloaded or Failed.
            this.RegisterLoadTask(source);
        }

        /// <summary>
        /// ビューのサイズの変更に伴ってレンダリング精度を見直す。
        /// </summary>
        void OptimizeResolution()
        {
            if (DesignMode.DesignModeEnabled) return;
            // ビューがロードされるまで処理は保留する
            if (!this.UseViewSize) return;
            if (!this._isTemplateAvailable || !this._isSizeAvailable || !this._isLoaded || !this._isSourceReadied || this.IsSuspendiing) return;

            var source = this.ThumbnailSource as IDXThumbnailSource;
            if (source == null)
            {
                return;
            }

            // UnLoaded または失敗状態なら単純に読み直すだけ
            if (this._internalLoadingState.IsUnloaded || this._internalLoadingState.IsFailed)
            {
                // Nothing to compare against, so this loads at the current estimate.
                this.RegisterLoadTask(source);
                return;
            }

            // ロード予約中の MipmapLevel があれば再計算
            if (this._loadingLevel.HasValue)
            {
                // For example, if level 2 was requested and the new ViewSize still estimates 2,
                // nothing happens; an estimate of 3 falls through and reloads.
                bool isFilling = this.Stretch == Stretch.UniformToFill;
                var renderSize = this.GetThumbnailRenderSize(source, this.UseViewSize);

                // 取得予定の MipmapLevel を見積もる
                var requestLevel = source.EstimateThumbnailMipmapLevel(renderSize, isFilling);

                // 現在ロード予約している MipmapLevel と見積もられた MipmapLevel が同じならば何もしない。
                if (this._loadingLevel.Value == requestLevel)
                {
                    return;
                }
            }

            // 現在ロード中ならば、キャンセルしてから再ロードする。
            if (this._internalLoadingState.IsLoading)
            {
                // A running task is cancelled first; with the view already Loaded, a new task is
                // queued without cancelling, and the shown image stays until replaced.
                this.CancelLoading();
                this.NotifyUnloaded();
            }

            this.RegisterLoadTask(source);
        }

        /// <summary>
        /// 外部向けのロード状態を未ロードにする。
        /// </summary>
        void NotifyUnloaded()
        {
            // A public Loaded state is left alone, so consumers keep seeing Loaded during
            // resolution-only reloads.
            if (!this._loadingState.IsLoaded)
            {
                this._loadingState.NotifyUnloaded();
            }

            if (!this._internalLoadingState.IsUnloaded)
            {
                this._internalLoadingState.NotifyUnloaded();
            }
        }

        /// <summary>
        /// 外部向けのロード状態をロード中にする。
        /// </summary>
        void NotifyLoading()
        {
            // Public state returns to Loading only for new content (dirty) or when nothing is
            // loaded yet. Re-estimating a clean, loaded view stays public Loaded.
            if (this._isDirty || !this._loadingState.IsLoaded)
            {
                this._loadingState.NotifyLoading();
            }

            // The internal state always moves, because UpdateImage and OptimizeResolution decide
            // from it.
            this._internalLoadingState.NotifyLoading();
        }

        /// <summary>
        /// 外部向けのロード状態をロード済みにする。
        /// </summary>
        void NotifyLoaded()
        {
            // Public state advances only from Loading, so a reload hidden under Loaded produces no
            // second Loaded notification.
            if (this._loadingState.IsLoading)
            {
                this._loadingState.NotifyLoaded();
            }

            this._internalLoadingState.NotifyLoaded();
        }

        /// <summary>
        /// 外部向けのロード状態をエラーにする。
        /// </summary>
        /// <param name="ex"></param>
        void NotifyFailed(Exception ex)
        {
            if (this._loadingState.IsLoading)
            {
                this._loadingState.NotifyFailed(ex);
            }

            this._internalLoadingState.NotifyFailed(ex);
        }
    }
}
