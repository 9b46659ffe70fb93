/*
 * Shows a thumbnail image from an IThumbnailSource, loading it asynchronously through a static
 * TaskRunner that all instances share. A load starts only when three gates are met: the template
 * is applied, a positive size is known, and the control is loaded. Present, Refresh and Validate
 * each check these gates and then act on LoadingState. Bindings to the source's ContentTimestamp
 * and ValidationTimestamp feed the refresh and validate triggers. Each queued load carries a fresh
 * _taskId object, so a task that has been replaced discards its outcome.
 */
using System;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;


namespace QuataTix.UI.Controls
{
	public sealed class ThumbnailView : Control
	{
		public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch",
			typeof(Stretch), typeof(ThumbnailView),
			new PropertyMetadata(Stretch.Uniform));

		public static readonly DependencyProperty ThumbnailSourceProperty = DependencyProperty.Register("ThumbnailSource",
			typeof(object), typeof(ThumbnailView),
			new PropertyMetadata(null, OnThumbnailSourcePropertyChanged));

		/// <summary>
		/// Static, so one queue serves every ThumbnailView instance.
		/// </summary>
		private static readonly TaskRunner ThumbnailTaskQueue = new TaskRunner(4);

		private readonly DependencyPropertyReference _refreshTrigger;
		private readonly DependencyPropertyReference _varidateTrigger;
		private Image _content;
		private bool _isLoaded;
		private bool _isSizeAvailable;
		private bool _isTemplateAvailable;
		private Size _renderSize;
		private ICancellable _taskHandle;
		/// <summary>
		/// Identity token for the current load; RegisterLoadTask and Reset replace it, and a task
		/// whose id no longer matches returns without touching the image or state.
		/// </summary>
		private object _taskId;

		public Stretch Stretch
		{
			get { return (Stretch) GetValue(StretchProperty); }
			set { SetValue(StretchProperty, value); }
		}

		public object ThumbnailSource
		{
			get { return GetValue(ThumbnailSourceProperty); }
			set { SetValue(ThumbnailSourceProperty, value); }
		}

		public LoadingState LoadingState { get; }

		private static void OnThumbnailSourcePropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			(d as ThumbnailView)?.OnThumbnailSourceChanged(e);
		}

		private void OnThumbnailSourceChanged(DependencyPropertyChangedEventArgs e)
		{
			// This is a reference comparison, so re-setting the same source object does nothing.
			if (e.OldValue == e.NewValue)
				return;

			// The old source's triggers are dropped and its load cancelled before the new source
			// is wired up. If the control is not loaded yet, subscription waits for
			// ThumbnailView_Loaded.
			if (e.OldValue != null && e.OldValue is IThumbnailSource)
			{
				_refreshTrigger.Unsubscribe();
				_varidateTrigger.Unsubscribe();
				Reset();
			}

			if (e.NewValue != null)
			{
				var newSource = e.NewValue as IThumbnailSource;
				if (newSource != null)
				{
					if (_isLoaded)
					{
						_refreshTrigger.Subscribe(new Binding
						{
							Source = newSource,
							Path = new PropertyPath(nameof(IThumbnailSource.ContentTimestamp))
						});
						_varidateTrigger.Subscribe(new Binding
						{
							Source = newSource,
							Path = new PropertyPath(nameof(IThumbnailSource.ValidationTimestamp))
						});
						Present();
					}
				}
			}
		}

		private void OnSourceValidate(object sender, DependencyPropertyChangedEventArgs e)
		{
			Validate();
		}

		private void OnSourceRefresh(object sender, DependencyPropertyChangedEventArgs e)
		{
			Refresh();
		}

		private void ThumbnailView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Zero or negative sizes are ignored, so _isSizeAvailable stays false until a real
			// size arrives; _renderSize becomes the size requested from the source.
			if (e.NewSize.Width <= 0 || e.NewSize.Height <= 0)
				return;
			_renderSize = e.NewSize;
			_isSizeAvailable = true;
			Refresh();
		}

		private void ThumbnailView_Loaded(object sender, RoutedEventArgs e)
		{
			// Prevents a second Loaded from subscribing the triggers twice.
			if (_isLoaded)
				return;
			_isLoaded = true;
			var source = ThumbnailSource as IThumbnailSource;
			if (source != null)
			{
				_refreshTrigger.Subscribe(new Binding
				{
					Source = source,
					Path = new PropertyPath(nameof(IThumbnailSource.ContentTimestamp))
				});
				_varidateTrigger.Subscribe(new Binding
				{
					Source = source,
					Path = new PropertyPath(nameof(IThumbnailSource.ValidationTimestamp))
				});
			}
			Present();
		}

		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_content = GetTemplateChild("Content") as Image;
			_isTemplateAvailable = true;

			Present();
		}

		private void Present()
		{
			if (DesignMode.DesignModeEnabled)
				return;
			if (!_isTemplateAvailable || !_isSizeAvailable || !_isLoaded)
				return;
			var source = ThumbnailSource as IThumbnailSource;
			if (source == null)
				return;
			// Only an unloaded state starts a load, so the several callers of Present cannot queue
			// duplicates.
			if (!LoadingState.IsUnloaded)
				return;

			RegisterLoadTask(source);
		}

		private void RegisterLoadTask(IThumbnailSource source)
		{
			// With no image, the content is cleared and LoadingState is left unchanged.
			if (!source.HasThumbnailImage)
			{
				_content.Source = null;
				return;
			}

			LoadingState.NotifyLoading();
			_taskId = new object();
			_taskHandle = ThumbnailTaskQueue.Enqueue(async (id, cancellationToken) =>
			{
				if (id != _taskId)
					return;
				try
				{
					// Passes true when Stretch is UniformToFill.
					var image = await source.GetThumbnailImageAsync(_renderSize, Stretch == Stretch.UniformToFill,
						cancellationToken,
						new Progress<AmountOfDataTransferred>());
					// A cancellation that arrives after the await completes throws here instead of
					// assigning a stale image.
					cancellationToken.ThrowIfCancellationRequested();
					_content.Source = image;
					LoadingState.NotifyLoaded();
				}
				catch (OperationCanceledException)
				{
					// Rethrown so a cancellation is neither logged nor reported through
					// NotifyFailed.
					throw;
				}
				catch (Exception e)
				{
					if (id != _taskId)
						return;
					Log.Warn(e);
					LoadingState.NotifyFailed(e);
				}
			}, _taskId, null);
		}

		/// <summary>
		/// Acts only if a task was registered. _taskId is replaced before Cancel, so a task that
		/// has not started yet fails its id check.
		/// </summary>
		private void Reset()
		{
			if (_taskHandle != null)
			{
				_taskId = new object();
				_taskHandle.Cancel();
				_taskHandle = null;
				_content.Source = null;
				LoadingState.NotifyUnloaded();
			}
		}

		private void Refresh()
		{
			if (DesignMode.DesignModeEnabled)
				return;
			if (!_isTemplateAvailable || !_isSizeAvailable || !_isLoaded)
				return;
			var source = ThumbnailSource as IThumbnailSource;
			if (source == null)
				return;

			// Unloaded starts a load, and Loading cancels and restarts. Loaded or Failed queues a
			// new load without Reset, so the previous image stays visible until the new one is
			// assigned.
			if (LoadingState.IsUnloaded)
			{
				Present();
			}
			else if (LoadingState.IsLoading)
			{
				Reset();
				Present();
			}
			else
			{
				RegisterLoadTask(source);
			}
		}

		private void Validate()
		{
			if (DesignMode.DesignModeEnabled)
				return;
			if (!_isTemplateAvailable || !_isSizeAvailable || !_isLoaded)
				return;
			var source = ThumbnailSource as IThumbnailSource;
			if (source == null)
				return;

			// Validation only retries a load that failed.
			if (!LoadingState.IsFailed)
				return;

			RegisterLoadTask(source);
		}
	}
}
