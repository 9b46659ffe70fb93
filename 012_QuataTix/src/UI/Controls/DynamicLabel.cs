/*
 * Shows label text that is fetched asynchronously from an IDynamicLabelSource bound to Source. A
 * load starts only once the template part "Content" has been found and the control is loaded, and
 * it runs on a static TaskRunner. Each load is tagged with a fresh _taskId object, and a queued or
 * running task compares its id with the current _taskId and stops when they differ. Changing
 * Source or resetting therefore turns earlier loads stale. LoadingState is told when a load
 * starts, succeeds, fails or is reset.
 */
using System;
using Windows.ApplicationModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

using DravoNia.Foundation;
using DravoNia.Logging;

namespace QuataTix.UI.Controls
{
    public sealed class DynamicLabel : Control
    {
        /// <summary>
        /// Because this field is static, every DynamicLabel instance enqueues its loads here.
        /// </summary>
        private static readonly TaskRunner TaskQueue = new TaskRunner(4);

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(object), typeof(DynamicLabel),
                new PropertyMetadata(null, OnSourcePropertyChanged));

        public static readonly DependencyProperty TextBlockStyleProperty =
            DependencyProperty.Register("TextBlockStyle", typeof(Style), typeof(DynamicLabel), new PropertyMetadata(null));

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(DynamicLabel), new PropertyMetadata(TextAlignment.Left));

        private TextBlock _content;
        private bool _isLoaded;
        private bool _isTemplateAvailable;
        /// <summary>
        /// Handle of the pending load, which Reset uses to cancel it. It is null when no load has
        /// been registered since the last reset.
        /// </summary>
        private ICancellable _taskHandle;
        /// <summary>
        /// Identity token of the current load; replacing it marks every earlier task as stale.
        /// </summary>
        private object _taskId;

        public object Source
        {
            get
            {
                return GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        public Style TextBlockStyle
        {
            get
            {
                return (Style)GetValue(TextBlockStyleProperty);
            }
            set
            {
                SetValue(TextBlockStyleProperty, value);
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(TextAlignmentProperty);
            }
            set
            {
                SetValue(TextAlignmentProperty, value);
            }
        }

        public LoadingState LoadingState
        {
            get;
        }

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DynamicLabel)?.OnSourceChanged(e);
        }

        private void OnSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }
            // The text is cleared and the pending load cancelled only when the old value was a
            // label source. Reset itself does nothing if no task was registered.
            if (e.OldValue != null && e.OldValue is IDynamicLabelSource)
            {
                Reset();
            }
            // A new source is loaded at once only after the control is loaded; otherwise a later
            // Present call picks it up.
            if (e.NewValue != null && e.NewValue is IDynamicLabelSource && _isLoaded)
            {
                Present();
            }
        }

        private void UserNameLabel_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                return;
            }
            _isLoaded = true;
            Present();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _content = GetTemplateChild("Content") as TextBlock;
            // Present is called here as well as on load because either may happen first; it
            // proceeds only once both flags are set.
            _isTemplateAvailable = true;
            Present();
        }

        private void Present()
        {
            if (DesignMode.DesignModeEnabled)
            {
                return;
            }
            if (!_isTemplateAvailable || !_isLoaded)
            {
                return;
            }
            var source = Source as IDynamicLabelSource;
            if (source == null)
            {
                return;
            }
            // A load starts only from the unloaded state, so a load in progress or already
            // finished is not started twice. Reset returns the state to unloaded.
            if (!LoadingState.IsUnloaded)
            {
                return;
            }
            RegisterLoadTask(source);
        }

        private void RegisterLoadTask(IDynamicLabelSource source)
        {
            LoadingState.NotifyLoading();
            // A new token is created before enqueuing, and the same object is passed to Enqueue as
            // the task's id.
            _taskId = new object();
            _taskHandle = TaskQueue.Enqueue(async (id, cancellationToken) =>
            {
                // The task exits without work if a newer registration or a Reset replaced the
                // token while it waited in the queue.
                if (id != _taskId)
                {
                    return;
                }
                try
                {
                    var label = await source.GetLabelTextAsync(cancellationToken);
                    // Cancellation may be requested while the await is completing; checking again
                    // here keeps the text from being written after Reset.
                    cancellationToken.ThrowIfCancellationRequested();
                    _content.Text = label;
                    LoadingState.NotifyLoaded();
                }
                catch (OperationCanceledException)
                {
                    // Rethrown so that cancellation is neither logged nor reported to LoadingState
                    // as a failure.
                    throw;
                }
                catch (Exception ex)
                {
                    // A failure from a load that has since been replaced is dropped so that it
                    // cannot mark the newer load as failed.
                    if (id != _taskId)
                    {
                        return;
                    }
                    Log.Warn(ex);
                    LoadingState.NotifyFailed(ex);
                } 
            }, _taskId, null);
        }

        private void Reset()
        {
            if (_taskHandle != null)
            {
                // Replacing the token before cancelling makes the running task treat itself as
                // stale even if it does not observe the cancellation token.
                _taskId = new object();
                _taskHandle.Cancel();
                _taskHandle = null;
                _content.Text = string.Empty;
                LoadingState.NotifyUnloaded();
            }
        }
    }
}
