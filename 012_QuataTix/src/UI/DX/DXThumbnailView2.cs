/*
 * Displays a thumbnail from an IDXThumbnailSource in a templated Image. It picks a mipmap level
 * from the laid-out size and visibility, and loads it through a task queue shared by all
 * instances. Loading starts only once the template, a usable layout size, the Loaded event and a
 * subscribed source are all present and the view is not suspended; InitializeImage, RefreshImage
 * and UpdateImage each recheck these. Bindings to the source's ContentTimestamp and
 * ValidationTimestamp trigger a full reload or a level check, and OnLayoutFixed supplies size and
 * visibility from outside. Two LoadingState objects run side by side: the internal one drives
 * decisions, while the public one keeps reporting Loaded through reloads that still show an
 * earlier image.
 */
using System;
using System.Linq;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using Data = Windows.UI.Xaml.Data;

namespace QuataTix.UI.DX {
  public sealed class DXThumbnailView2 : Control {
    /// <summary>
    /// Size changes smaller than this in either dimension count as no change in OnLayoutFixed, and
    /// the same value is passed to the zero check there.
    /// </summary>
    private const double Tolerance = 1e-10;

    /// <summary>
    /// Static, so every instance of the control enqueues its load tasks on this one queue.
    /// </summary>
    private static readonly DXThumbnailTaskQueue ThumbnailTaskQueue = new DXThumbnailTaskQueue(4);

    /// <summary>
    /// When true, InitializeImage skips the synchronous cache lookup and always goes through a
    /// queued load.
    /// </summary>
    public static readonly DependencyProperty AlwaysAsyncLoadingProperty = DependencyProperty.Register(
        "AlwaysAsyncLoading",
        typeof(bool),
        typeof(DXThumbnailView2),
        new PropertyMetadata(false)
    );

    public bool AlwaysAsyncLoading {
      get { return (bool)this.GetValue(AlwaysAsyncLoadingProperty); }
      set { this.SetValue(AlwaysAsyncLoadingProperty, value); }
    }

    /// <summary>
    /// Within this class only whether this equals UniformToFill is used, passed as a flag both when
    /// estimating the mipmap level and when querying the cache.
    /// </summary>
    public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
        "Stretch",
        typeof(Stretch),
        typeof(DXThumbnailView2),
        new PropertyMetadata(Stretch.Uniform)
    );

    public Stretch Stretch {
      get { return (Stretch)this.GetValue(StretchProperty); }
      set { this.SetValue(StretchProperty, value); }
    }

    /// <summary>
    /// Set by the first Loaded event and never cleared, so later Loaded events are ignored.
    /// </summary>
    private bool _isLoaded;
    private bool _isTemplateAvailable;
    private bool _isSizeAvailable;
    /// <summary>
    /// True only after the current source's timestamp bindings are subscribed; a source change
    /// clears it until that happens.
    /// </summary>
    private bool _isSourceReadied;
    private Image _content;
    #region Loading constants

    /// <summary>
    /// _loadingState is the one exposed publicly; _internalLoadingState tracks the actual task and
    /// is what InitializeImage and UpdateImage test.
    /// </summary>
    private readonly LoadingState _loadingState = new LoadingState();
    private readonly LoadingState _internalLoadingState = new LoadingState();
    /// <summary>
    /// Each reference wraps a binding to one source property; the constructor attaches handlers to
    /// the first two only.
    /// </summary>
    private readonly DependencyPropertyReference _refreshTrigger = new DependencyPropertyReference();
    private readonly DependencyPropertyReference _validateTrigger = new DependencyPropertyReference();
    private readonly DependencyPropertyReference _viewSizeTrigger = new DependencyPropertyReference();

    #endregion


    #region Layout variables

    private Size _renderSize;
    private bool _isVisible = false;

    #endregion


    #region Loading variables

    /// <summary>
    /// Identifies the current load; replacing it makes callbacks from any older task return without
    /// touching the view.
    /// </summary>
    private object _taskId;
    private ICancellable _taskHandle;
    /// <summary>
    /// True while the shown image does not yet reflect the current source content; set on a source
    /// change or content refresh, cleared once any image from a load or the cache is shown.
    /// </summary>
    private bool _isDirty;
    /// <summary>
    /// _loadingLevel is the level being fetched, updated from progress to each entry's TargetLevel;
    /// _displayLevel is the level of the image on screen; null means nothing is requested or shown.
    /// </summary>
    private MipmapLevel? _loadingLevel;
    private MipmapLevel? _displayLevel;

    #endregion

    /// <summary>
    /// Subscriptions to the source itself wait for Loaded or a source change; here only the
    /// handlers are wired.
    /// </summary>
    public DXThumbnailView2() {
      this._refreshTrigger.PropertyChanged += this.OnSourceRefresh;
      this._validateTrigger.PropertyChanged += this.OnSourceValidate;
      this.Loaded += this.DXThumbnailView_Loaded;
    }

    public static readonly DependencyProperty ThumbnailSourceProperty = DependencyProperty.Register(
        "ThumbnailSource",
        typeof(Object),
        typeof(DXThumbnailView2),
        new PropertyMetadata(null, OnThumbnailSourcePropertyChanged)
    );

    private static void OnThumbnailSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      (d as DXThumbnailView2)?.OnThumbnailSourceChanged(e);
    }

    private void OnThumbnailSourceChanged(DependencyPropertyChangedEventArgs e) {
      // Compares by reference, so setting the same object again does nothing.
      if (e.OldValue == e.NewValue) { return; }
      this._isSourceReadied = false;
      this._isDirty = true;

      // Old bindings are dropped and any running load is cancelled, with the image cleared, before
      // the new source is considered.
      if ((e.OldValue != null) && (e.OldValue is IDXThumbnailSource)) {
        this._refreshTrigger.Unsubscribe();
        this._validateTrigger.Unsubscribe();
        this._viewSizeTrigger.Unsubscribe();

        this.Reset(true);
      }

      // Before the first Loaded event, subscription is left to DXThumbnailView_Loaded, which
      // performs the same steps.
      if (this._isLoaded && (e.NewValue != null)) {
        var source = e.NewValue as IDXThumbnailSource;
        if (source != null) {
          this._refreshTrigger.Subscribe(new Data.Binding {Source = source, Path = new PropertyPath("ContentTimestamp")});
          this._validateTrigger.Subscribe(new Data.Binding {Source = source, Path = new PropertyPath("ValidationTimestamp")});
          var source2 = source as IDXThumbnailSource2;
          if (source2 != null) {
            this._viewSizeTrigger.Subscribe(new Data.Binding {Source = source2, Path = new PropertyPath("ViewSize")});
          }

          this._isSourceReadied = true;
          this.InitializeImage();
        }
      }
    }

    public Object ThumbnailSource {
      get { return (Object)this.GetValue(ThumbnailSourceProperty); }
      set { this.SetValue(ThumbnailSourceProperty, value); }
    }

    public static readonly DependencyProperty IsSuspendiingProperty = DependencyProperty.Register(
        "IsSuspendiing",
        typeof(bool),
        typeof(DXThumbnailView2),
        new PropertyMetadata(false, OnIsSuspendingPropertyChanged)
    );

    private static void OnIsSuspendingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      (d as DXThumbnailView2)?.OnIsSuspendingChanged(e);
    }

    /// <summary>
    /// Only a change from suspended to not suspended acts, calling UpdateImage to pick up work the
    /// guard methods skipped while IsSuspendiing was true.
    /// </summary>
    private void OnIsSuspendingChanged(DependencyPropertyChangedEventArgs e) {
      if (e.NewValue == null) { return; }
      if (((bool)e.NewValue == (bool?)e.OldValue)) { return; }
      if ((bool)e.NewValue) { return; }

      this.UpdateImage();
    }

    public bool IsSuspendiing {
      get { return (bool)this.GetValue(IsSuspendiingProperty); }
      set { this.SetValue(IsSuspendiingProperty, value); }
    }

    public LoadingState LoadingState {
      get { return this._loadingState; }
    }

    /// <summary>
    /// A ValidationTimestamp change rechecks the needed level and reloads only if it differs,
    /// unless the content is dirty.
    /// </summary>
    private void OnSourceValidate(object sender, DependencyPropertyChangedEventArgs e) {
      this.UpdateImage();
    }

    /// <summary>
    /// A ContentTimestamp change marks the image stale and reloads from scratch; the old image
    /// stays visible until a new one arrives.
    /// </summary>
    private void OnSourceRefresh(object sender, DependencyPropertyChangedEventArgs e) {
      this._isDirty = true;
      this.RefreshImage();
    }

    private void DXThumbnailView_Loaded(object sender, RoutedEventArgs e) {
      if (this._isLoaded) { return; }
      this._isLoaded = true;

      var source = this.ThumbnailSource as IDXThumbnailSource;
      if (source != null) {
        this._refreshTrigger.Subscribe(new Data.Binding {Source = source, Path = new PropertyPath("ContentTimestamp")});
        this._validateTrigger.Subscribe(new Data.Binding {Source = source, Path = new PropertyPath("ValidationTimestamp")});
        var source2 = source as IDXThumbnailSource2;
        if (source2 != null) {
          this._viewSizeTrigger.Subscribe(new Data.Binding {Source = source2, Path = new PropertyPath("ViewSize")});
        }

        this._isSourceReadied = true;
        this.InitializeImage();
      }
    }

    protected override void OnApplyTemplate() {
      base.OnApplyTemplate();

      // If the template has no Image named Content, _content stays null and every image assignment
      // is skipped, but loading still runs.
      this._content = this.GetTemplateChild("Content") as Image;

      this._isTemplateAvailable = true;
      this.InitializeImage();
    }

    /// <summary>
    /// Asks the source for the level matching the render size; while hidden the result is lowered,
    /// so W800 becomes W400, W400 becomes W200, and any other estimate becomes W100.
    /// </summary>
    private MipmapLevel GetLoadingLevel(IDXThumbnailSource source) {
      var loadingLevel = source.EstimateThumbnailMipmapLevel(this._renderSize,
                                                             this.Stretch == Stretch.UniformToFill);
      if (!this._isVisible) {
        // 非表示の間は、一段階落とす
        if (loadingLevel == MipmapLevel.W800) { return MipmapLevel.W400; }
        if (loadingLevel == MipmapLevel.W400) { return MipmapLevel.W200; }
        return MipmapLevel.W100;
      } else {
        return loadingLevel;
      }
    }

    /// <summary>
    /// With no thumbnail image available it clears the display and returns without touching either
    /// loading state or the levels.
    /// </summary>
    private void RegisterLoadTask(IDXThumbnailSource source) {
      if (!source.HasThumbnailImage) {
        if (this._content != null) {
          this._content.Source = null;
        }
        return;
      }
      var loadingLevel = this.GetLoadingLevel(source);
      this._loadingLevel = loadingLevel;
      this.NotifyLoading();

      // A fresh id per registration lets the task and its progress callbacks detect that a newer
      // load or a cancellation has superseded them.
      this._taskId = new Object();
      this._taskHandle = ThumbnailTaskQueue.Enqueue(
          async (id, imageBlenderHost, cancellationToken) => {
            if (id != this._taskId) { return; }
            try {
              // Each progress entry carries the level being processed and the target; the target
              // is always recorded, but the image is shown only if it moves toward that target.
              var progress = new Progress<MipmapProgress>(entry => {
                if (id != this._taskId) { return; }
                this._loadingLevel = entry.TargetLevel;
                if (entry.Image != null) {
                  if (this._displayLevel != null) {
                    if (this._displayLevel.Value == entry.ProcessingLevel) { return; }

                    // Levels compare by their enum int value and must lie between the shown level
                    // and the target inclusive; e.g. with shown at 1 and target at 3, entries at 2
                    // and 3 are shown, 0 or 4 are dropped, and 1 was already returned above.
                    var currentLevelIntValue = (int)this._displayLevel.Value;
                    var intValue = (int)entry.TargetLevel;
                    var min = Math.Min(currentLevelIntValue, intValue);
                    var max = Math.Max(currentLevelIntValue, intValue);
                    var entryIntValue = (int)entry.ProcessingLevel;
                    if ((entryIntValue < min) || (max < entryIntValue)) { return; }
                  }
                  if (this._content != null) {
                    this._content.Source = entry.Image;
                  }
                  // Any shown image, even a partial level, clears _isDirty, so a later failure
                  // keeps it on screen.
                  this._displayLevel = entry.ProcessingLevel;
                  this._isDirty = false;
                }
              });

              await source.GetThumbnailImageAsync(imageBlenderHost, loadingLevel, cancellationToken, progress);
              // A cancellation arriving after the fetch completes still prevents NotifyLoaded.
              cancellationToken.ThrowIfCancellationRequested();
              this.NotifyLoaded();
            } catch (OperationCanceledException) {
              // Cancellation is rethrown rather than handled below, so it never clears the image
              // or reports a failure.
              throw;
            } catch (Exception ex) {
              // Failures from a superseded task are dropped without logging.
              if (id != this._taskId) { return; }

              Log.Warn(ex);
              // The image and levels are cleared only if nothing from the current content was
              // shown; otherwise the older image stays while the failure is reported.
              if (this._isDirty) {
                this._loadingLevel = null;
                this._displayLevel = null;
                if (this._content != null) {
                  this._content.Source = null;
                }
              }
              this.NotifyFailed(ex);
            }
          },
          this._taskId);
    }

    /// <summary>
    /// Replacing _taskId before cancelling makes callbacks already in flight ignore their results;
    /// with no handle nothing happens and _taskId is left as is.
    /// </summary>
    private void CancelLoading() {
      if (this._taskHandle != null) {
        this._taskId = new object();
        this._taskHandle.Cancel();
        this._taskHandle = null;
      }
    }

    /// <summary>
    /// clearDisplay false keeps the current image visible while a replacement loads; both levels
    /// are cleared either way.
    /// </summary>
    private void Reset(bool clearDisplay) {
      this.CancelLoading();

      this._loadingLevel = null;
      this._displayLevel = null;
      if (clearDisplay) {
        if (this._content != null) {
          this._content.Source = null;
        }
      }
      this.NotifyUnloaded();
    }

    /// <summary>
    /// Called from OnApplyTemplate, Loaded and source changes; because every flag must hold and the
    /// internal state must be unloaded, only the last of these to arrive starts the first load.
    /// </summary>
    private void InitializeImage() {
      if (DesignMode.DesignModeEnabled) { return; }
      if (!this._isTemplateAvailable || !this._isSizeAvailable || !this._isLoaded || !this._isSourceReadied || this.IsSuspendiing) { return; }
      var source = this.ThumbnailSource as IDXThumbnailSource;
      if (source == null) { return; }
      if (!this._internalLoadingState.IsUnloaded) { return; }

      if (!this.AlwaysAsyncLoading) {
        try {
          MipmapLevel loadingLevel;
          MipmapLevel displayLevel;
          BitmapImage displayImage;
          // A cache hit shows the cached image at once; if its level already equals the wanted
          // level the load is complete, otherwise a queued load still fetches the wanted level.
          // Cache errors are logged and fall through to that load.
          if (source.TryGetThumbnailCacheImage(this._renderSize,
                                               this.Stretch == Stretch.UniformToFill,
                                               out loadingLevel,
                                               out displayLevel,
                                               out displayImage)) {
            this._loadingLevel = loadingLevel;
            if (this._content != null) {
              this._content.Source = displayImage;
            }
            this._displayLevel = displayLevel;
            this._isDirty = false;
            if (loadingLevel == displayLevel) {
              this.NotifyLoaded();
              return;
            }
          }
        } catch (Exception ex) {
          Log.Warn(ex);
        }
      }
      this.RegisterLoadTask(source);
    }

    /// <summary>
    /// Unlike InitializeImage it does not check the internal state: any running load is cancelled
    /// and a new one starts while the old image stays.
    /// </summary>
    private void RefreshImage() {
      if (DesignMode.DesignModeEnabled) { return; }
      if (!this._isTemplateAvailable || !this._isSizeAvailable || !this._isLoaded || !this._isSourceReadied || this.IsSuspendiing) { return; }
      var source = this.ThumbnailSource as IDXThumbnailSource;
      if (source == null) { return; }

      this.Reset(false);
      this.RegisterLoadTask(source);
    }

    private void UpdateImage() {
      if (DesignMode.DesignModeEnabled) { return; }
      // Dirty content is fully reloaded before the readiness checks, since RefreshImage applies
      // the same checks itself.
      if (this._isDirty) {
        this.RefreshImage();
        return;
      }
      if (!this._isTemplateAvailable || !this._isSizeAvailable || !this._isLoaded || !this._isSourceReadied || this.IsSuspendiing) { return; }
      var source = this.ThumbnailSource as IDXThumbnailSource;
      if (source == null) { return; }

      // With no load yet or a failed one, a new load is registered directly.
      if (this._internalLoadingState.IsUnloaded || this._internalLoadingState.IsFailed) {
        this.RegisterLoadTask(source);
        return;
      }

      // If the level already requested matches what the layout needs now, nothing changes; e.g.
      // hiding a view whose estimate is W400 while W400 is held yields W200, which differs and
      // starts a new load.
      if (this._loadingLevel != null) {
        var loadingLevel = this.GetLoadingLevel(source);
        if (this._loadingLevel.Value == loadingLevel) {
          return;
        }
      }

      // Only a running load needs cancelling; after a finished load the shown image stays while
      // the new level loads.
      if (this._internalLoadingState.IsLoading) {
        this.CancelLoading();
        this.NotifyUnloaded();
      }
      this.RegisterLoadTask(source);
    }

    /// <summary>
    /// The public state is reset only if it is not Loaded, so observers keep seeing Loaded during
    /// reloads that still show an image.
    /// </summary>
    private void NotifyUnloaded() {
      if (!this._loadingState.IsLoaded) {
        this._loadingState.NotifyUnloaded();
      }
      if (!this._internalLoadingState.IsUnloaded) {
        this._internalLoadingState.NotifyUnloaded();
      }
    }

    private void NotifyLoading() {
      // The public state re-enters Loading only when nothing current is shown: the content is
      // dirty or it was never loaded.
      if (this._isDirty || !this._loadingState.IsLoaded) {
        this._loadingState.NotifyLoading();
      }
      this._internalLoadingState.NotifyLoading();
    }

    /// <summary>
    /// The public state moves to Loaded or Failed only from Loading; the internal state always
    /// follows.
    /// </summary>
    private void NotifyLoaded() {
      if (this._loadingState.IsLoading) {
        this._loadingState.NotifyLoaded();
      }
      this._internalLoadingState.NotifyLoaded();
    }

    private void NotifyFailed(Exception ex) {
      if (this._loadingState.IsLoading) {
        this._loadingState.NotifyFailed(ex);
      }
      this._internalLoadingState.NotifyFailed(ex);
    }

    /// <summary>
    /// Repeated calls with the same visibility and a size within Tolerance are ignored, but only
    /// once a size has been accepted, so the first valid call always proceeds.
    /// </summary>
    public void OnLayoutFixed(bool isVisible, Size viewSize) {
      if ((isVisible == this._isVisible) && this._isSizeAvailable &&
          (Math.Abs(viewSize.Width - this._renderSize.Width) < Tolerance) &&
          (Math.Abs(viewSize.Height - this._renderSize.Height) < Tolerance)) {
        return;
      }

      // Sizes flagged by Math2D.IsNaNOrInfinityOrZero are rejected before any state is updated, so
      // loading waits for a usable size.
      if (Math2D.IsNaNOrInfinityOrZero(viewSize.Width, Tolerance) ||
          Math2D.IsNaNOrInfinityOrZero(viewSize.Height, Tolerance)) { return; }
      this._isVisible = isVisible;
      this._renderSize = viewSize;
      this._isSizeAvailable = true;
      this.UpdateImage();
    }
  }
}
