/*
 * Displays text fetched asynchronously from a Source that implements IDynamicLabelSource, writing
 * it into the TextBlock named "Content" in the control template. A fetch starts only when three
 * things hold: the template is applied, the control has loaded, and Source is such a source.
 * OnApplyTemplate, Loaded and Source changes each call Present, so whichever comes last starts the
 * fetch. Progress goes to LoadingState, and fetches run on a task queue shared by all instances.
 * Each fetch carries a Guid; replacing _taskId makes an older fetch skip its work or drop its
 * result.
 */
using System;
using DravoNia.Foundation;
using DravoNia.Logging;
using Windows.ApplicationModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using LiteTaskQueue = DravoNia.Foundation.TaskQueue;

namespace DravoNia.UI.Lite
{
    public sealed class DynamicLabel : Control
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(object), typeof(DynamicLabel), new PropertyMetadata(null, OnSourcePropertyChanged));

        /// <summary>
        /// The static callback forwards to the instance so the old/new logic can use per-control
        /// state.
        /// </summary>
        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = d as DynamicLabel;
            if (sender == null)
                return;
            sender.OnSourceChanged(e);
        }

        private void OnSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue) return;
            // Reset does something only if a fetch handle is held, so an old source that never
            // started loading changes nothing.
            if (e.OldValue != null && e.OldValue is IDynamicLabelSource) Reset();
            // Before Loaded fires, the fetch is left to the Loaded handler.
            if (e.NewValue != null && e.NewValue is IDynamicLabelSource && _isLoaded) Present();
        }

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty TextBlockStyleProperty =
            DependencyProperty.Register("TextBlockStyle", typeof(Style), typeof(DynamicLabel), new PropertyMetadata(null));

        public Style TextBlockStyle
        {
            get { return (Style)GetValue(TextBlockStyleProperty); }
            set { SetValue(TextBlockStyleProperty, value); }
        }

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(DynamicLabel), new PropertyMetadata(TextAlignment.Center));

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        private bool _isTemplateAvailable;
        private bool _isLoaded;
        private readonly LoadingState _loadingState;
        public LoadingState LoadingState { get { return _loadingState; } }

        public DynamicLabel()
        {
            DefaultStyleKey = typeof(DynamicLabel);
            _loadingState = new LoadingState();
            Loaded += UserNameLabel_Loaded;
        }

        private void UserNameLabel_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is never cleared, so only the first Loaded triggers Present.
            if (_isLoaded) return;
            _isLoaded = true;
            Present();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This is null when the template has no TextBlock named "Content".
            _content = GetTemplateChild("Content") as TextBlock;
            _isTemplateAvailable = true;
            Present();
        }

        private void Present()
        {
            if (DesignMode.DesignModeEnabled) return;
            if (!_isTemplateAvailable || !_isLoaded) return;
            var source = Source as IDynamicLabelSource;
            if (source == null) return;
            // OnApplyTemplate, Loaded and Source changes can all reach this point. Reset calls
            // NotifyUnloaded before a new Source is presented.
            if (!LoadingState.IsUnloaded) return;
            RegisterLoadTask(source);
        }

        private Guid _taskId;
        private IQueuedTaskHandle _taskHandle;
        private TextBlock _content;
        /// <summary>
        /// This queue is static, so every DynamicLabel shares it.
        /// </summary>
        private static readonly LiteTaskQueue TaskQueue = new LiteTaskQueue(4);

        private void RegisterLoadTask(IDynamicLabelSource source)
        {
            LoadingState.NotifyLoading();
            _taskId = Guid.NewGuid();
            _taskHandle = TaskQueue.Register(async (id, cancellationToken) =>
            {
                // If Reset or a newer registration replaced _taskId before the queue ran this
                // task, it does nothing.
                if (id != _taskId) return;
                try
                {
                    var label = await source.GetLabelTextAsync(cancellationToken);
                    // A fetch that finishes after cancellation leaves the text and state
                    // unchanged.
                    cancellationToken.ThrowIfCancellationRequested();
                    _content.Text = label;
                    LoadingState.NotifyLoaded();
                }
                catch (OperationCanceledException) { }
                catch (Exception e)
                {
                    // Failures of a superseded fetch are neither logged nor reported.
                    if (id != _taskId) return;
                    Log.Warn(e);
                    LoadingState.NotifyFailed(e);
                }
            }, _taskId);
        }

        private void Reset()
        {
            if (_taskHandle != null)
            {
                // The id is replaced before cancelling, so the task's id checks fail even if it
                // has not yet observed the token.
                _taskId = Guid.NewGuid();
                _taskHandle.Cancel();
                _taskHandle = null;
                _content.Text = string.Empty;
                LoadingState.NotifyUnloaded();
            }
        }
    }
}
