/*
 * A XAML control that shows a thumbnail from a source object by picking a mipmap level for a
 * target size and loading it through a queue shared by every instance. Loading waits until five
 * things hold: the template is applied, a positive size is known, Loaded has fired, a source is
 * subscribed, and the control is not suspended. Loaded, OnApplyTemplate, SizeChanged and
 * ThumbnailSource changes each set one of these flags and then try to start a load. Source
 * timestamp and view-size bindings route to a full reload, a conditional load or a resolution
 * check. Each load task carries a fresh id object, and replacing _taskId makes callbacks from
 * older tasks return early.
 */
using System;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.UI.DX
{
	/// <summary>表示をサムネイルレベルに切り替えて高速化を図ったビューです。</summary>
	public sealed class DXThumbnailView : Control
	{
		/// <summary>読み込みタスクの管理に使用する共有オブジェクトです。</summary>
		private static readonly DXThumbnailTaskQueue ThumbnailTaskQueue = new DXThumbnailTaskQueue(4);

		#region 同期

		/// <summary>Loaded イベントを受け取った場合は true、そうでない場合は false。</summary>
		private bool _isLoaded;

		/// <summary>テンプレートが適用済みの場合は true、適用されていない場合は false。</summary>
		private bool _isTemplateAvailable;

		/// <summary>サイズ変更イベントを受け取りレイアウトが確定している場合は true、そうではない場合は false。</summary>
		private bool _isSizeAvailable;

		/// <summary>サムネイル ソースが設定されて表示の準備が整った場合は true、そうでない場合は false。</summary>
		private bool _isSourceReadied;

		/// <summary>OnApplyTemplate 経由取得した表示要素です。</summary>
		private Image _content;

		/// <summary><see cref="UpdateImage"/> などで更新が必要な状態となった場合は true、そうでない場合は false。</summary>
		private bool _isDirty;

		/// <summary>レンダリングに使用している画像の倍率レベル。</summary>
		private MipmapLevel? _loadingLevel;

		/// <summary>表示している画像の倍率レベル。</summary>
		private MipmapLevel? _displayLevel;

		/// <summary>当該サイズを表示するキャンバスサイズ。</summary>
		private Size _renderSize;

		/// <summary>現在のタスク ID。</summary>
		private object _taskId;

		/// <summary>現在の読み込みタスクを取り消すためのハンドル。</summary>
		private ICancellable _taskHandle;

		#endregion

		#region ライフサイクル

		/// <summary><see cref="DXThumbnailView"/> の既定のインスタンスを初期化します。</summary>
		public DXThumbnailView()
		{
			// Two states are kept: the public one only reports Loading when the picture must
			// change, while the internal one follows every task and drives the load decisions.
			_loadingState = new LoadingState(this);
			_internalLoadingState = new LoadingState(this);
			// Each reference is bound to a source property later, in Loaded or
			// OnThumbnailSourceChanged; when that value changes it raises PropertyChanged into the
			// handler wired here.
			_refreshTrigger = new DependencyPropertyReference(this);
			_refreshTrigger.PropertyChanged += OnSourceRefresh;
			_validateTrigger = new DependencyPropertyReference(this);
			_validateTrigger.PropertyChanged += OnSourceValidate;
			_viewSizeTrigger = new DependencyPropertyReference(this);
			_viewSizeTrigger.PropertyChanged += OnSourceViewSizeChanged;
			DefaultStyleKey = typeof (DXThumbnailView);
			Loaded += DXThumbnailView_Loaded;
			SizeChanged += DXThumbnailView_SizeChanged;
		}

		private void DXThumbnailView_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire again after the control re-enters the tree; this guard keeps the
			// bindings from being subscribed twice.
			if (_isLoaded)
				return;
			_isLoaded = true;
			// A source that is not IDXThumbnailSource leaves _isSourceReadied false, so every load
			// path stops at its gates.
			var source = ThumbnailSource as IDXThumbnailSource;
			if (source is null)
				return;

			// A ContentTimestamp change marks the view dirty and reloads, while a
			// ValidationTimestamp change only loads if nothing is loading or loaded.
			_refreshTrigger.Subscribe(new Binding() { Source = source, Path = new PropertyPath(nameof(IDXThumbnailSource.ContentTimestamp)) });
			_validateTrigger.Subscribe(new Binding() { Source = source, Path = new PropertyPath(nameof(IDXThumbnailSource.ValidationTimestamp)) });
			if (source is IDXThumbnailSource2 source2)
				_viewSizeTrigger.Subscribe(new Binding() { Source = source2, Path = new PropertyPath(nameof(source2.ViewSize)) });

			_isSourceReadied = true;
			// Whichever of Loaded, OnApplyTemplate or a source change happens last passes all of
			// InitializeImage's gates and starts the first load.
			InitializeImage();
		}

		/// <inheritdoc />
		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// If the template has no Image named "Content", _content stays null; loads still run
			// and states still change, but no picture is assigned.
			_content = GetTemplateChild("Content") as Image;
			_isTemplateAvailable = true;

			InitializeImage();
		}

		#endregion

		#region 依存プロパティ

		#region AlwaysAsyncLoading

		/// <summary>この依存プロパティを識別します。</summary>
		public static readonly DependencyProperty AlwaysAsyncLoadingProperty = DependencyProperty.Register(nameof(AlwaysAsyncLoading), typeof (bool), typeof (DXThumbnailView), new PropertyMetadata(false));

		/// <summary>常に非同期読み込みを行うべき場合は true、起動直後のサムネイルキャッシュ利用を試みる場合は false。</summary>
		public bool AlwaysAsyncLoading
		{
			get { return (bool)GetValue(AlwaysAsyncLoadingProperty); }
			set { SetValue(AlwaysAsyncLoadingProperty, value); }
		}

		#endregion // AlwaysAsyncLoading

		#region Stretch

		/// <summary>この依存プロパティを識別します。</summary>
		public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(nameof(Stretch), typeof(Stretch), typeof(DXThumbnailView), new PropertyMetadata(Stretch.Uniform));

		/// <summary>コンテンツが描画されるモードを指定する値を取得または設定します。 既定値は <see cref="Stretch.Uniform"/>。</summary>
		/// <value>コンテンツを描画するために使うモードを表す <see cref="Stretch"/> 値。</value>
		public Stretch Stretch
		{
			get { return (Stretch)GetValue(StretchProperty); }
			set { SetValue(StretchProperty, value); }
		}

		#endregion // Stretch

		#region UseViewSize

		/// <summary>この依存プロパティを識別します。</summary>
		public static readonly DependencyProperty UseViewSizeProperty = DependencyProperty.Register(nameof(UseViewSize), typeof(bool), typeof(DXThumbnailView), new PropertyMetadata(false));

		/// <summary>表示倍率に応じて適切な解像度の画像を生成すべき場合は true、表示時の矩形に描画される画像を生成する場合は false。</summary>
		public bool UseViewSize
		{
			get { return (bool)GetValue(UseViewSizeProperty); }
			set { SetValue(UseViewSizeProperty, value); }
		}

		#endregion // UseViewSize

		#region UseThumbnailRenderSize

		/// <summary>この依存プロパティを識別します。</summary>
		public static readonly DependencyProperty UseThumbnailRenderSizeProperty = DependencyProperty.Register(nameof(UseThumbnailRenderSize), typeof (bool), typeof (DXThumbnailView), new PropertyMetadata(false));

		/// <summary>この <see cref="ThumbnailRenderSize"/> を指定した解像度の画像を生成すべき場合は true、実際の表示サイズを指定した解像度の画像を生成すべき場合は false。</summary>
		/// <remarks>この値が有効な場合、実際の表示領域の大きさを指す <see cref="UseViewSize"/> は無視されます。</remarks>
		public bool UseThumbnailRenderSize
		{
			get { return (bool)GetValue(UseThumbnailRenderSizeProperty); }
			set { SetValue(UseThumbnailRenderSizeProperty, value); }
		}

		#endregion // UseThumbnailRenderSize

		#region ThumbnailRenderSize

		/// <summary>この依存プロパティを識別します。</summary>
		public static readonly DependencyProperty ThumbnailRenderSizeProperty = DependencyProperty.Register(nameof(ThumbnailRenderSize), typeof (Size), typeof (DXThumbnailView), new PropertyMetadata(default(Size)));

		/// <summary>レンダリングを行う描画要素のサイズ。 <see cref="UseThumbnailRenderSize"/> が真の場合に利用されます。</summary>
		public Size ThumbnailRenderSize
		{
			get { return (Size)GetValue(ThumbnailRenderSizeProperty); }
			set { SetValue(ThumbnailRenderSizeProperty, value); }
		}

		#endregion // ThumbnailRenderSize

		#region ThumbnailSource

		/// <summary>この依存プロパティを識別します。</summary>
		public static readonly DependencyProperty ThumbnailSourceProperty = DependencyProperty.Register(nameof (ThumbnailSource), typeof (object), typeof (DXThumbnailView), new PropertyMetadata(null, OnThumbnailSourcePropertyChanged));

		/// <summary>サムネイル画像を取得するソースを表す <see cref="ThumbnailSource"/>。</summary>
		public object ThumbnailSource
		{
			get { return GetValue(ThumbnailSourceProperty); }
			set { SetValue(ThumbnailSourceProperty, value); }
		}

		private static void OnThumbnailSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			=> (d as DXThumbnailView)?.OnThumbnailSourceChanged(e);

		private void OnThumbnailSourceChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue == e.NewValue)
				return;
			// The flag is cleared and the view marked dirty so that nothing loads until the new
			// source is subscribed, and the next update reloads instead of keeping the old result.
			_isSourceReadied = false;
			_isDirty = true;
			// The old source's bindings are dropped, its task cancelled and its picture cleared
			// before any new source is handled.
			if (e.OldValue is not null && e.OldValue is IDXThumbnailSource)
			{
				_refreshTrigger.Unsubscribe();
				_validateTrigger.Unsubscribe();
				_viewSizeTrigger.Unsubscribe();
				Reset(true);
			}

			// Before Loaded, subscription is deferred: the Loaded handler reads ThumbnailSource
			// and subscribes then.
			if (_isLoaded && e.NewValue is not null)
			{
				if (e.NewValue is IDXThumbnailSource source)
				{
					_refreshTrigger.Subscribe(new Binding() { Source = source, Path = new PropertyPath(nameof(IDXThumbnailSource.ContentTimestamp)) });
					_validateTrigger.Subscribe(new Binding() { Source = source, Path = new PropertyPath(nameof(IDXThumbnailSource.ValidationTimestamp)) });
					if (source is IDXThumbnailSource2 source2)
						_viewSizeTrigger.Subscribe(new Binding() { Source = source2, Path = new PropertyPath(nameof(source2.ViewSize)) });

					_isSourceReadied = true;
					InitializeImage();
				}
			}
		}

		#endregion // ThumbnailSource

		#region IsSuspendiing

		/// <summary>この依存プロパティを識別します。</summary>
		public static readonly DependencyProperty IsSuspendiingProperty = DependencyProperty.Register(nameof(IsSuspendiing), typeof (bool), typeof (DXThumbnailView), new PropertyMetadata(false, OnIsSuspendingPropertyChanged));

		/// <summary>描画更新を一時停止している場合は true、そうでない場合は false。</summary>
		public bool IsSuspendiing
		{
			get { return (bool)GetValue(IsSuspendiingProperty); }
			set { SetValue(IsSuspendiingProperty, value); }
		}
		private static void OnIsSuspendingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			=> (d as DXThumbnailView)?.OnIsSuspendingChanged(e);
		private void OnIsSuspendingChanged(DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is null)
				return;
			// Only a change from true to false resumes work. Setting it to true only makes the
			// gates return early and does not cancel a running task.
			if ((bool)e.NewValue == e.OldValue as bool?)
				return;
			if ((bool)e.NewValue)
				return;
			UpdateImage();
		}

		#endregion // IsSuspendiing

		#endregion // 依存プロパティ

		private readonly LoadingState _loadingState;
		/// <summary>描画内容の取得状態。</summary>
		public LoadingState LoadingState => _loadingState;
		private readonly LoadingState _internalLoadingState;
		
		private readonly DependencyPropertyReference _refreshTrigger;
		private readonly DependencyPropertyReference _validateTrigger;
		private readonly DependencyPropertyReference _viewSizeTrigger;
		/// <summary>
		/// A view-size change from IDXThumbnailSource2 may need another mipmap level, so it goes
		/// through the level comparison rather than a full reload.
		/// </summary>
		private void OnSourceViewSizeChanged(object sender, DependencyPropertyChangedEventArgs e)
			=> OptimizeResolution();

		private void OnSourceValidate(object sender, DependencyPropertyChangedEventArgs e)
			=> UpdateImage();

		private void OnSourceRefresh(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Marking dirty makes NotifyLoading move the public state back to Loading.
			// RefreshImage keeps the old picture on screen until the new one arrives.
			_isDirty = true;
			RefreshImage();
		}

		private void DXThumbnailView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Once a size is known and a fixed render size is in use, later resizes change
			// nothing. The first valid size is still stored because it unlocks the loading gates.
			if (_isSizeAvailable && UseThumbnailRenderSize)
				// 指定の解像度を採用する設定なので何もしない
				return;
			// Width or height of zero during layout would yield a useless render size, so such
			// events are skipped.
			if (e.NewSize.Width <= 0 || e.NewSize.Height <= 0)
				// サイズ調整中の 0 は採用しない
				return;
			_renderSize = e.NewSize;
			_isSizeAvailable = true;
			// With a fixed render size, the first size only unlocks loading. It does not force a
			// reload, so UpdateImage loads only if nothing is loading or loaded.
			if (!UseThumbnailRenderSize)
				_isDirty = true;

			UpdateImage();
		}

		#region 画像管理

		/// <summary>
		/// Every size choice passes through this mapping, which returns the logical size unchanged.
		/// </summary>
		private static Size GetThumbnailRenderSize(Size logicalSize)
		{
			return logicalSize;
		}

		/// <summary>
		/// Order of choice: the fixed ThumbnailRenderSize, then a non-empty ViewSize when requested
		/// and available, then the measured control size. For example, with UseViewSize true but an
		/// empty ViewSize, _renderSize is used.
		/// </summary>
		private Size GetThumbnailRenderSize(IDXThumbnailSource source, bool useViewSize)
		{
			if (UseThumbnailRenderSize)
				return GetThumbnailRenderSize(ThumbnailRenderSize);
			if (useViewSize && source is IDXThumbnailSource2 source2 && !source2.ViewSize.IsEmpty)
				return GetThumbnailRenderSize(source2.ViewSize);
			return GetThumbnailRenderSize(_renderSize);
		}

		private void RegisterLoadTask(IDXThumbnailSource source)
		{
			// Without an image, the display is cleared and no task is queued; the loading states
			// stay as the caller left them.
			if (!source.HasThumbnailImage)
			{
				// ないものはしょうがない。
				if (_content is not null)
					_content.Source = null;
				return;
			}

			// UniformToFill is passed on as "filling" so the source can pick a level large enough
			// to cover the whole area.
			bool isFilling = Stretch is Stretch.UniformToFill;
			Size renderSize = GetThumbnailRenderSize(source, UseViewSize);
			// The estimated target is stored before the task runs so that OptimizeResolution can
			// compare a new estimate against it.
			_loadingLevel = source.EstimateThumbnailMipmapLevel(renderSize, isFilling);
			NotifyLoading();
			// The task body reads _taskId when it runs; if CancelLoading or a newer registration
			// has replaced it, the mismatch makes this task do nothing.
			_taskId = new object();
			_taskHandle = ThumbnailTaskQueue.Enqueue(async (id, imageBlenderHost, cancellationToken) => 
			{
				if (id != _taskId)
					return;
				try
				{
					Progress<MipmapProgress> progress = new Progress<MipmapProgress>
					(
						entry =>
						{
							// Reports from a superseded task are dropped here as well, because a
							// report can arrive after a newer task has started.
							if (id != _taskId)
								return;
							_loadingLevel = entry.TargetLevel;
							if (entry.Image is not null)
							{
								// 表示倍率
								if (_displayLevel is not null)
								{
									// 表示中の矩形に最も近い解像度です。
									if (_displayLevel.Value == entry.ProcessingLevel)
										// 表示中の矩形と同じ解像度は新規解像度から除外
										return;

									// 中間の解像度を許可して切り替え処理中にできるだけキャッシュを表示中に戻らないよう対応
									int displayLevelValue = (int)_displayLevel.Value;
									// The levels are compared by numeric value. With display level
									// 2 and target 5, processing levels 3, 4 and 5 are accepted (2
									// was excluded above), and levels 1 or 6 are dropped.
									int targetLevelValue = (int)entry.TargetLevel;
									int minLevelValue = Math.Min(displayLevelValue, targetLevelValue);
									int maxLevelValue = Math.Max(displayLevelValue, targetLevelValue);

									int processingLevelValue = (int)entry.ProcessingLevel;
									if (processingLevelValue < minLevelValue || maxLevelValue < processingLevelValue)
										// 要求範囲の外の解像度は捨てます。
										return;
								}

								if (_content is not null)
									_content.Source = entry.Image;
								// Once a picture for the current content is on screen the view is
								// no longer dirty, which changes the failure handling below and
								// stops UpdateImage from reloading.
								_displayLevel = entry.ProcessingLevel;
								_isDirty = false;
							}
						}
					);

					// Images reach the display only through the progress callback; the awaited
					// call's result is not used.
					await source.GetThumbnailImageAsync(imageBlenderHost, renderSize, isFilling, cancellationToken, progress);
					// A cancellation the source did not notice is still raised here, so a
					// cancelled task never reports Loaded.
					cancellationToken.ThrowIfCancellationRequested();
					NotifyLoaded();
				}
				catch (OperationCanceledException)
				{
					// Cancellation is passed on to the queue without touching state, because
					// whoever cancelled has already reset it.
					throw;
				}
				catch (Exception ex)
				{
					// A failure from a superseded task is ignored completely, so it cannot
					// overwrite the state of the current load.
					if (id != _taskId)
						return;
					Log.Warn(ex);
				    // The display is cleared only when no level arrived for the current content. A
				    // lower level that did arrive stays visible, and only the state reports
				    // failure.
				    if (_isDirty)
				    {
				        _loadingLevel = null;
				        _displayLevel = null;
				        if (_content is not null)
				            _content.Source = null;
				    }
					NotifyFailed(ex);
				}
			}, _taskId);
		}

		/// <summary>
		/// The id is replaced before cancelling, so any callback that still runs finds a mismatch.
		/// When no task is registered, nothing happens.
		/// </summary>
		private void CancelLoading()
		{
			if (_taskHandle is not null)
			{
				_taskId = new object();
				_taskHandle.Cancel();
				_taskHandle = null;
			}
		}

		/// <summary>
		/// clearDisplay is false for RefreshImage, so the old picture stays during a reload, and
		/// true when the source is replaced.
		/// </summary>
		private void Reset(bool clearDisplay)
		{
			CancelLoading();
			_loadingLevel = null;
			_displayLevel = null;
			if (clearDisplay && _content is not null)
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
			if (source is null)
				return;
			// InitializeImage is called from several events; requiring the internal state to be
			// Unloaded keeps it from starting a second load.
			if (!_internalLoadingState.IsUnloaded)
				return;

			if (!AlwaysAsyncLoading)
			{
				try
				{
					// 非同期ロードを強制でない、かつ、同期実行可能なキャッシュがある場合は
					// サムネイル画像取得を同期的に実行してしまう。
					// メインスレッドが止まるので与える影響は大きくスクロールには向かない。
					// アプリ起動直後の数秒間キャッシュ表示したい場合のために使用する。
					// ThumbnailItem で IsSuspendingChange でこうしないようにしている。
					bool isFilling = Stretch is Stretch.UniformToFill;
					Size renderSize = GetThumbnailRenderSize(source, UseViewSize);
					// On a cache hit the picture is shown at once. If the cached level equals the
					// target, the load is finished; otherwise the async task still runs to fetch
					// the better level.
					if (source.TryGetThumbnailCacheImage(renderSize, isFilling, out MipmapLevel loadingLevel, out MipmapLevel cacheLevel, out BitmapImage image))
					{
						_loadingLevel = loadingLevel;
						if (_content is not null)
							_content.Source = image;
						_displayLevel = cacheLevel;
						_isDirty = false;
						if (loadingLevel == cacheLevel)
						{
							NotifyLoaded();
							return;
						}
					}
				}
				catch (Exception ex)
				{
					// A failure on the cache path is only logged, and the async load below is
					// still tried.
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
			if (source is null)
				return;

			// Unlike UpdateImage, this reloads whatever the current state is, cancelling any
			// running task first.
			Reset(false);
			RegisterLoadTask(source);
		}

		private void UpdateImage()
		{
			// A dirty view always takes the full reload path. RefreshImage checks the same gates
			// itself.
			if (_isDirty)
			{
				RefreshImage();
				return;
			}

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
			if (source is null)
				return;
			// Only an Unloaded or Failed internal state gets here, so this path also retries a
			// failed load.
			if (_internalLoadingState.IsLoading || _internalLoadingState.IsLoaded)
				return;

			RegisterLoadTask(source);
		}

		private void OptimizeResolution()
		{
			if (DesignMode.DesignModeEnabled)
				return;

			if (!UseViewSize)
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
			if (source is null)
				return;

			// If nothing loaded yet or the last load failed, there is no level to compare, so a
			// load simply starts.
			if (_internalLoadingState.IsUnloaded || _internalLoadingState.IsFailed)
			{
				RegisterLoadTask(source);
				return;
			}

			if (_loadingLevel.HasValue)
			{
				bool isFilling = Stretch is Stretch.UniformToFill;
				Size renderSize = GetThumbnailRenderSize(source, UseViewSize);

				MipmapLevel loadingLevel = source.EstimateThumbnailMipmapLevel(renderSize, isFilling);
				// The same estimated level means the current load already fits the new view size.
				if (_loadingLevel.Value == loadingLevel)
					return;
			}

			// A running load at another level is cancelled. A finished one is not cancelled, so
			// its picture stays until the progress filter accepts levels from the new task.
			if (_internalLoadingState.IsLoading)
			{
				// 読み込み中だが別解像度なので読み込みを中断して新規開始
				CancelLoading();
				NotifyUnloaded();
			}
			RegisterLoadTask(source);
		}

		#endregion

		#region 動作系

		private void NotifyUnloaded()
		{
			// Once the public state reaches Loaded it is left there on reset, so background
			// reloads do not show as unloaded to consumers.
			if (!_loadingState.IsLoaded)
				_loadingState.NotifyUnloaded();
			if (!_internalLoadingState.IsUnloaded)
				_internalLoadingState.NotifyUnloaded();
		}

		private void NotifyLoading()
		{
			// The public state goes back to Loading only when the content changed or nothing has
			// been shown yet.
			if (_isDirty || !_loadingState.IsLoaded)
				_loadingState.NotifyLoading();
			_internalLoadingState.NotifyLoading();
		}

		private void NotifyLoaded()
		{
			// The public state only leaves Loading here. A reload that started while it was Loaded
			// does not produce another Loaded or Failed transition.
			if (_loadingState.IsLoading)
				_loadingState.NotifyLoaded();
			_internalLoadingState.NotifyLoaded();
		}

		private void NotifyFailed(Exception ex)
		{
			if (_loadingState.IsLoading)
				_loadingState.NotifyFailed(ex);
			_internalLoadingState.NotifyFailed(ex);
		}

		#endregion
	}
}
