/*
 * Templated control that asks an IDynamicLabelSource for text and writes it into an outlined text
 * block. Present is called from three places, a Source change, the first Loaded and
 * OnApplyTemplate, and starts a load only once a template part, the load event and a source are
 * all present and the loading state is unloaded. Each load gets a fresh Guid; queued work compares
 * its id with the current one, and Reset replaces the id and cancels the handle, so superseded
 * work stops.
 */
using System;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI.Lite;
using Windows.ApplicationModel;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// The outlined-text form of DynamicLabel: the text comes from an IDynamicLabelSource, fetched on
    /// a shared queue once both the template and the Loaded event have arrived, and is shown by the
    /// template part "Content", a DXTextBlock.
    /// </summary>
    public sealed class DXDynamicLabel : Control
    {
        /// <summary>
        /// One queue shared by every instance, so fetches from all labels go through the same
        /// TaskQueue.
        /// </summary>
        private static readonly TaskQueue TaskQueue = new TaskQueue(4);

        /// <summary>
        /// A change calls OnSourceChanged on the instance, which cancels the old source's load and
        /// starts one for the new source.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(object), typeof(DXDynamicLabel),
            new PropertyMetadata(null, (d, e) => ((DXDynamicLabel)d).OnSourceChanged(e)));
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(DXDynamicLabel),
            new PropertyMetadata(TextAlignment.Center));
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(Color), typeof(DXDynamicLabel),
            new PropertyMetadata(Colors.White));
        public static readonly DependencyProperty StrokeColorProperty = DependencyProperty.Register("StrokeColor", typeof(Color), typeof(DXDynamicLabel),
            new PropertyMetadata(Colors.Black));

        private readonly LoadingState _loadingState = new LoadingState();
        private DXTextBlock _content;
        private bool _isTemplateAvailable;
        private bool _isLoaded;
        /// <summary>
        /// Identifies the current load; Reset and each Present replace it, making earlier queued
        /// work stale.
        /// </summary>
        private Guid _taskId;
        private IQueuedTaskHandle _taskHandle;

        public DXDynamicLabel()
        {
            DefaultStyleKey = typeof(DXDynamicLabel);
            Loaded += DXDynamicLabel_Loaded;
        }

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        public LoadingState LoadingState => _loadingState;

        private void OnSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // A new source tears down any running load before a fresh one starts.
            if (e.OldValue == e.NewValue) return;
            // Reset returns early when no load was registered, so replacing a source before
            // loading began changes nothing.
            if (e.OldValue is IDynamicLabelSource) Reset();
            // Present may still do nothing here if the template or Loaded event has not arrived;
            // those call Present themselves later.
            if (e.NewValue is IDynamicLabelSource) Present();
        }

        private void DXDynamicLabel_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded counts, so being re-added to the tree does not start another
            // load.
            if (_isLoaded) return;
            _isLoaded = true;
            Present();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A template without a DXTextBlock named Content leaves _content null, and Present
            // then never loads.
            _content = GetTemplateChild("Content") as DXTextBlock;
            _isTemplateAvailable = true;
            Present();
        }

        private void Present()
        {
            if (DesignMode.DesignModeEnabled) return;
            if (!_isTemplateAvailable || !_isLoaded || _content == null) return;
            var source = Source as IDynamicLabelSource;
            // A load starts only while the loading state reports unloaded; Reset calls
            // NotifyUnloaded after cancelling.
            if (source == null || !_loadingState.IsUnloaded) return;

            _loadingState.NotifyLoading();
            // A task whose id no longer matches belongs to a replaced or reset source and must not
            // touch the text.
            _taskId = Guid.NewGuid();
            _taskHandle = TaskQueue.Register(async (id, cancellationToken) =>
            {
                // id is the value passed to Register; if Reset or a newer Present replaced _taskId
                // before the queue ran this, the work is skipped.
                if (id != _taskId) return;
                try
                {
                    var label = await source.GetLabelTextAsync(cancellationToken);
                    // A cancel that arrives as the fetch completes still prevents the write, since
                    // the token is checked again before the text is touched.
                    cancellationToken.ThrowIfCancellationRequested();
                    _content.Text = label;
                    _loadingState.NotifyLoaded();
                }
                catch (OperationCanceledException) { }
                catch (Exception ex)
                {
                    // A failure from a superseded load is dropped without logging or changing the
                    // state.
                    if (id != _taskId) return;
                    Log.Warn(ex);
                    _loadingState.NotifyFailed(ex);
                }
            }, _taskId);
        }

        private void Reset()
        {
            if (_taskHandle == null) return;
            // The id changes before Cancel, so queued work that has not started yet sees a
            // mismatch and exits at once.
            _taskId = Guid.NewGuid();
            _taskHandle.Cancel();
            _taskHandle = null;
            _content.Text = string.Empty;
            _loadingState.NotifyUnloaded();
        }
    }
}
