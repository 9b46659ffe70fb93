/*
 * Drives a camera dialog's view: it connects view-model events to a live preview element, a canvas
 * that draws the tap-to-focus square, a captured-photo image, and a media element with a seek
 * slider for captured video. OnLoaded subscribes the handlers and OnClosing removes them, so the
 * view model must raise Closing for them to be released. UpdateLivePreviewElementSize stores the
 * letterboxed image bounds and scale in fields, and the tap handler uses them to map an on-screen
 * square into stream coordinates. Zoom gestures and zoom events clear the focus region before
 * zooming and reapply it afterwards. Video playback state lives in two flags, and the seek slider
 * works in milliseconds.
 */
#region

using System;
using System.Linq;
using QuataTix.ViewModels.DataExchange;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Media.Capture;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Core;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Windows.UI;
using Windows.UI.Popups;

#endregion

namespace QuataTix.Views.Controls
{
	public sealed partial class DravoNiaCameraDialog : UserControl
	{
		/// <summary>
		/// Used by GetAutoFocusRegionForScreen: a preview element of 1000x600 gives a focus square
		/// of 600 * 0.1 = 60 pixels per side.
		/// </summary>
		private const double AutoFocusRegionToPreviewRatio = 0.1; // 直径10%

		private const string YellowKeyBrushKey = "YellowKeyBrush";
		/// <summary>
		/// Read from the control's resources in the constructor, so the resource under
		/// YellowKeyBrushKey must be a SolidColorBrush or the cast fails.
		/// </summary>
		private readonly SolidColorBrush _yellowKeyBrush;

		public DravoNiaCameraDialog()
		{
			InitializeComponent();
			// Runs after InitializeComponent, because the XAML resources are only loaded by that
			// call.
			_yellowKeyBrush = (SolidColorBrush)Resources[YellowKeyBrushKey];
		}
		/// <summary>
		/// True from a play request until a pause, the end of the media or closing; OnPlaybackTick
		/// ignores ticks while it is false.
		/// </summary>
		private bool _isPlaying;
		/// <summary>
		/// Set only when a slider drag paused a playing video, so losing pointer capture resumes
		/// playback only in that case.
		/// </summary>
		private bool _isPausedForSeek;

		/// <summary>
		/// Bounds of the fitted image in control coordinates; they are only updated while live
		/// previewing with a known image size, so otherwise the last values stay.
		/// </summary>
		private Rect _livePreviewImageBounds;
		/// <summary>
		/// Screen pixels per stream pixel; GetAutoFocusRegionForStream divides by it.
		/// </summary>
		private double _livePreviewScale;

		#region プロパティ
		public static readonly DependencyProperty BottomPaddingProperty =
			DependencyProperty.Register("BottomPadding", typeof(double), typeof(DravoNiaCameraDialog), new PropertyMetadata(0.0, OnBottomPaddingPropertyChanged));

		public double BottomPadding
		{
			get { return (double)GetValue(BottomPaddingProperty); }
			set { SetValue(BottomPaddingProperty, value); }
		}

		/// <summary>
		/// Null whenever DataContext is not this interface, which is why every handler checks it
		/// first.
		/// </summary>
		private IDravoNiaCameraDialogViewModel ViewModel
		{
			get { return DataContext as IDravoNiaCameraDialogViewModel; }
		}
		#endregion

		private static void OnBottomPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue == null)
			{
				return;
			}
			var value = (double)e.NewValue;
			if (e.OldValue != null)
			{
				var oldValue = (double)e.OldValue;
				// Double.Epsilon では、小さい数値の比較がうまくできない?
				// 厳密な一致でなくていい場合を考えているので、
				// Double.Epsilon のかわりに Double.Epsilon より少し大きい数をイプシロンにする
				// それでも小さい数値のため、Math.Abs の値渡しで直接比較してもうまくいかない
				// 変数に入れてから判定している
				if (Math.Abs(value - oldValue) < 1E-10)
				{
					return;
				}
			}
			(d as DravoNiaCameraDialog)?.OnBottomPaddingChanged();
		}

		private void OnBottomPaddingChanged()
		{
			// The bottom padding is passed on as the panel's slide length.
			CourseManagementToolResevePanel.SlideLength = BottomPadding;
		}
		
		#region Viewの初期化イベント

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			if (ViewModel == null)
			{
				return;
			}
			// イベントのハンドリング
			ViewModel.Closing += OnClosing;

			ViewModel.LivePreviewSourceChanged += LivePreview_OnSourceChanged;
			ViewModel.LivePreviewEncodingChanged += LivePreview_OnEncodingChanged;
			ViewModel.LivePreviewZoomChanging += LivePreview_OnZoomChanging;
			ViewModel.LivePreviewZoomChanged += LivePreview_OnZoomChanged;

			ViewModel.CapturedPhotoSourceChanged += CapturedPhoto_OnSourceChanged;

			ViewModel.CapturedVideoSourceChanged += CapturedVideo_OnSourceChanged;
			ViewModel.VideoPlaybackStartRequested += VideoPlayback_OnPlayRequested;
			ViewModel.VideoPlaybackPauseRequested += VideoPlaybackPause_OnPauseRequested;
		}

		/// <summary>
		/// Stops playback and detaches every handler that OnLoaded attached.
		/// </summary>
		private void OnClosing(object sender, EventArgs e)
		{
			_isPlaying = false;
			CapturedVideoPreviewMediaElement.Stop();
			// Uses the view model that raised Closing if the sender is one, otherwise the current
			// DataContext.
			var viewModel = sender as IDravoNiaCameraDialogViewModel ?? ViewModel;
			if (viewModel == null)
			{
				return;
			}
			viewModel.Closing -= OnClosing;
			viewModel.LivePreviewSourceChanged -= LivePreview_OnSourceChanged;
			viewModel.LivePreviewEncodingChanged -= LivePreview_OnEncodingChanged;
			viewModel.LivePreviewZoomChanging -= LivePreview_OnZoomChanging;
			viewModel.LivePreviewZoomChanged -= LivePreview_OnZoomChanged;
			viewModel.CapturedPhotoSourceChanged -= CapturedPhoto_OnSourceChanged;
			viewModel.CapturedVideoSourceChanged -= CapturedVideo_OnSourceChanged;
			viewModel.VideoPlaybackStartRequested -= VideoPlayback_OnPlayRequested;
			viewModel.VideoPlaybackPauseRequested -= VideoPlaybackPause_OnPauseRequested;
			// PlaybackTick is attached by a play request rather than in OnLoaded, and it is also
			// removed here in case the dialog closes during playback.
			viewModel.PlaybackTick -= OnPlaybackTick;
		}

		#endregion

		#region LivePreview

		private void LivePreviewElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			ClearAutoFocusRegionRect();
			UpdateLivePreviewElementSize();
		}

		private void LivePreviewElement_OnLoaded(object sender, RoutedEventArgs e)
		{
			UpdateLivePreviewElementSize();
		}

		private void UpdateLivePreviewElementSize()
		{
			if (ViewModel == null || !ViewModel.IsLivePreviewing)
			{
				return;
			}

			if (!ViewModel.LivePreviewImageSize.HasValue)
			{
				return;
			}

			var resolution = ViewModel.LivePreviewImageSize.Value;
			double imageWidth;
			double imageHeight;

			if (ViewModel.IsInPortraitOrientation)
			{
				imageWidth = resolution.Height;
				imageHeight = resolution.Width;
			}
			else
			{
				imageWidth = resolution.Width;
				imageHeight = resolution.Height;
			}

			// Uniform fit: for a 1000x600 control and a 1280x720 landscape image, scale =
			// min(0.78125, 0.833) = 0.78125, which gives a 1000x562.5 image at left 0 and top
			// 18.75.
			var scale = Math.Min(ActualWidth / imageWidth, ActualHeight / imageHeight);

			var imageScaledWidth = imageWidth * scale;
			var imageScaledHeight = imageHeight * scale;

			var imageScaledSize = new Size(imageScaledWidth, imageScaledHeight);

			var imageLeft = (ActualWidth - imageScaledSize.Width) / 2.0;
			var imageTop = (ActualHeight - imageScaledSize.Height) / 2.0;

			var left = new Point(imageLeft, imageTop);

			_livePreviewScale = scale;
			_livePreviewImageBounds = new Rect(left, imageScaledSize);
		}

		private void LivePreview_OnSourceChanged(object sender, EventArgs eventArgs)
		{
			if (ViewModel == null)
			{
				return;
			}
			ClearAutoFocusRegionRect();
			// The source is cleared before the new one is assigned, so the element gets a fresh
			// assignment even when the view model returns the same object.
			LivePreviewElement.Source = null;
			LivePreviewElement.Source = ViewModel.LivePreviewSource;
			UpdateLivePreviewElementSize();
		}

		private void LivePreview_OnEncodingChanged(object sender, EventArgs e)
		{
			ClearAutoFocusRegionRect();
			UpdateLivePreviewElementSize();
		}

		private void EncodingSettingsFlyoutListBox_OnTapped(object sender, TappedRoutedEventArgs e)
		{
			// Closes the flyout once an encoding has been picked from the list.
			EncodingSettingsFlyoutButton?.Flyout?.Hide();
		}

		private void ClearAutoFocusRegion()
		{
			// The drawn square is always removed; the view model is only asked to clear focus when
			// autofocus is supported.
			ClearAutoFocusRegionRect();

			if (ViewModel == null || !ViewModel.IsAutoFocusSupported)
			{
				return;
			}
			ViewModel.ClearAutoFocusRegion();
		}

		private void ReapplyAutoFocus()
		{
			if (ViewModel == null || !ViewModel.IsAutoFocusSupported)
			{
				return;
			}
			ViewModel.ReapplyAutoFocus();
		}

		#region ManipulationEvent
		private void LivePreviewElement_OnManipulationStarted(object sender, ManipulationStartedRoutedEventArgs e)
		{
			// Together with the Completed handler, this brackets a pinch: focus is cleared when it
			// starts and reapplied when it ends.
			ClearAutoFocusRegion();
		}

		private void LivePreviewElement_OnManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
		{
			if (ViewModel == null || !ViewModel.IsZoomSupported)
			{
				return;
			}
			// A delta scale of exactly 1, such as a pan without a pinch, does not call ScaleZoom.
			if (Math.Abs(e.Delta.Scale - 1.0f) < float.Epsilon)
			{
				return;
			}
			ViewModel.ScaleZoom(e.Delta.Scale);
		}

		private void LivePreviewElement_OnManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
		{
			ReapplyAutoFocus();
		}

		#endregion

		protected override void OnPointerWheelChanged(PointerRoutedEventArgs e)
		{
			base.OnPointerWheelChanged(e);
			if (e.Handled)
			{
				return;
			}

			if (ViewModel == null || !ViewModel.IsZoomSupported)
			{
				return;
			}

			// One wheel notch reports 120; the integer division turns a partial delta below 120
			// into 0.
			var delta = e.GetCurrentPoint(this).Properties.MouseWheelDelta/120;

			// With ZoomMin 1, ZoomMax 5 and ZoomStep 0.01, the step is max(0.01, 0.1) = 0.1, so
			// one notch up from 2.0 gives 2.1.
			var mouseWheelZooomStepMax = (ViewModel.ZoomMax - ViewModel.ZoomMin)/40;
			var step = Math.Max(ViewModel.ZoomStep, mouseWheelZooomStepMax);

			var nextZoom = ViewModel.Zoom + delta * step;
			// A zoom outside the range is ignored rather than clamped, so the wheel cannot reach
			// the exact limit unless the steps land on it.
			if (nextZoom < ViewModel.ZoomMin || nextZoom > ViewModel.ZoomMax)
			{
				return;
			}
			ViewModel.Zoom = nextZoom;
		}

		private void LivePreview_OnZoomChanging(object sender, EventArgs e)
		{
			ClearAutoFocusRegion();
		}

		private void LivePreview_OnZoomChanged(object sender, EventArgs e)
		{
			ReapplyAutoFocus();
		}

		private void LivePreviewElement_OnTapped(object sender, TappedRoutedEventArgs e)
		{
			if (ViewModel == null)
			{
				return;
			}

			var uiElement = sender as UIElement;
			if (uiElement == null)
			{
				return;
			}

			// The position is relative to the tapped element, and the square is drawn in that same
			// space before it is converted for the stream.
			var touchPosition = e.GetPosition(uiElement);

			var region = GetAutoFocusRegionForScreen(touchPosition, _livePreviewImageBounds, LivePreviewElement.ActualWidth, LivePreviewElement.ActualHeight);
			DrawAutoFocusRegionRect(region);
			var streamRect = GetAutoFocusRegionForStream(region, _livePreviewImageBounds, ViewModel.CurrentOrientation, _livePreviewScale);
			ViewModel.SetAutoFocusRegionCommand.Execute(streamRect);
		}
		// プレビュー画面上での、一定の割合の有効領域の矩形を返す
		// タッチした位置を中心に、プレビュー画像領域からはみ出さないように、
		// 固定比率の四角形をつくる
		private Rect GetAutoFocusRegionForScreen(
			Point tap, Rect bounds, double controlWidth, double controlHeight)
		{
			// Tap (980, 300) with diameter 60 and bounds from x 0 to 1000: left is 950 and is
			// limited to 1000 - 60 = 940, top stays 270. Because Max is applied last, Left and Top
			// win when the bounds are smaller than the square.
			var regionDiameter = Math.Max(Math.Min(controlWidth, controlHeight) * AutoFocusRegionToPreviewRatio, 1);
			var screenLeft = tap.X - regionDiameter / 2.0;
			var screenTop = tap.Y - regionDiameter / 2.0;
			var x = Math.Max(Math.Min(screenLeft, bounds.Right - regionDiameter), bounds.Left);
			var y = Math.Max(Math.Min(screenTop, bounds.Bottom - regionDiameter), bounds.Top);
			return new Rect(x, y, regionDiameter, regionDiameter);
		}
		// プレビュー画像に対して、regionの矩形の返したい座標系上の矩形を返す
		private Rect GetAutoFocusRegionForStream(
			Rect region, Rect previewBounds, DisplayOrientations orientation, double scale)
		{
			var regionX = region.X;
			var regionY = region.Y;
			var regionSide = region.Width;
			double x, y;
			// The four orientations rotate or mirror the square relative to the control's
			// ActualWidth and ActualHeight; DisplayOrientations.None or a combination of flags
			// reaches the default case and throws.
			switch (orientation)
			{
				case DisplayOrientations.Landscape :
					x = regionX - previewBounds.Left;
					y = regionY - previewBounds.Top;
					break;
				case DisplayOrientations.Portrait :
					x = regionY - previewBounds.Top;
					y = ActualWidth - regionX - regionSide - previewBounds.Left;
					break;
				case DisplayOrientations.LandscapeFlipped :
					x = ActualWidth - regionX - regionSide - previewBounds.Left;
					y = ActualHeight - regionY - regionSide - previewBounds.Top;
					break;
				case DisplayOrientations.PortraitFlipped :
					x = ActualHeight - regionY - regionSide - previewBounds.Top;
					y = regionX - previewBounds.Left;
					break;
				default :
					throw new ArgumentOutOfRangeException("orientation", orientation, null);
			}
			// Landscape example: square (940, 270, 60), top 18.75, scale 0.78125 gives x 1203.2, y
			// 321.6 and side 76.8 in stream pixels.
			var scaledX = x / scale;
			var scaledY = y / scale;
			var scaledSize = regionSide / scale;
			return new Rect(scaledX, scaledY, scaledSize, scaledSize);
		}
		
		private void DrawAutoFocusRegionRect(Rect region)
		{
			var regionGeometry = new RectangleGeometry {Rect = region};
			var rectanglePath = new Path
			{
				Stroke = _yellowKeyBrush,
				StrokeThickness = 1.0,
				Data = regionGeometry,
			};
			// Clearing first keeps at most one focus square on the canvas.
			AutoFocusRegionDisplayCanvas.Children.Clear();
			AutoFocusRegionDisplayCanvas.Children.Add(rectanglePath);
		}

		private void ClearAutoFocusRegionRect()
		{
			AutoFocusRegionDisplayCanvas.Children.Clear();
		}

		#endregion

		#region Capture画像のプレビュー
		private void CapturedPhoto_OnSourceChanged(object sender, EventArgs eventArgs)
		{
			if (ViewModel == null)
			{
				return;
			}
			CapturedPhotoPreviewImage.Source = ViewModel.CapturedPhotoSourceBitmap;
		}
		#endregion

		#region キャプチャーした動画を表示

		private void CapturedVideo_OnSourceChanged(object sender, VideoSourceChangedEventArgs e)
		{
			// Playback is stopped before the source changes so the old video does not keep
			// playing.
			CapturedVideoPreviewMediaElement.Stop();
			if (e.SourceExists)
			{
				if (ViewModel?.CapturedVideoUri == null)
				{
					return;
				}
				CapturedVideoPreviewMediaElement.Source = ViewModel.CapturedVideoUri;
				// The slider goes back to the start for the new video.
				PlaybackSeekSlider.Value = 0;
			}
			else
			{
				CapturedVideoPreviewMediaElement.Source = null;
			}
		}

		private void VideoPlayback_OnPlayRequested(object sender, EventArgs e)
		{
			if (ViewModel != null)
			{
				// Subscribed on each play request and removed on pause, at the end of the media
				// and on closing.
				ViewModel.PlaybackTick += OnPlaybackTick;
			}

			_isPlaying = true;
			CapturedVideoPreviewMediaElement.Play();
		}

		private void OnPlaybackTick(object sender, EventArgs e)
		{
			if (!_isPlaying)
			{
				// 再生中ではない
				return;
			}

			var currentPosition = CapturedVideoPreviewMediaElement.Position;

			var position = currentPosition.TotalMilliseconds;
			// Setting Value raises ValueChanged, but SeekSlider_OnValueChanged only seeks when the
			// media is paused or stopped, so these updates during playback do not seek.
			PlaybackSeekSlider.Value = position;
		}

		private void VideoPlaybackPause_OnPauseRequested(object sender, EventArgs e)
		{
			// If the media cannot pause, nothing changes and _isPlaying stays true.
			if (!CapturedVideoPreviewMediaElement.CanPause)
			{
				return;
			}
			_isPlaying = false;
			CapturedVideoPreviewMediaElement.Pause();
			if (ViewModel != null)
			{
				ViewModel.PlaybackTick -= OnPlaybackTick;
			}
		}

		private void CapturedVideoPreviewMediaElement_OnMediaEnded(object sender, RoutedEventArgs e)
		{
			_isPlaying = false;
			CapturedVideoPreviewMediaElement.Stop();
			if (ViewModel != null)
			{
				ViewModel.PlaybackTick -= OnPlaybackTick;
			}
			// Lets the view model reset its own playing state now that the media has ended.
			ViewModel?.ResetIsPlaying();

			PlaybackSeekSlider.Value = 0;
		}

		private void SeekSlider_OnValueChanged(object sender, RangeBaseValueChangedEventArgs e)
		{
			var state = CapturedVideoPreviewMediaElement.CurrentState;
			// Only user moves while the video is not playing seek; while playing, the slider just
			// follows the ticks.
			if (state == MediaElementState.Paused || state == MediaElementState.Stopped)
			{
				SetPreviewSeekPosition(e.NewValue);
			}
		}

		private void PlaybackSeekSlider_OnManipulationStarting(object sender, ManipulationStartingRoutedEventArgs e)
		{
			// A drag on a playing video pauses it so ValueChanged can seek, and the pause is
			// recorded so it can resume afterwards.
			if (CapturedVideoPreviewMediaElement.CurrentState == MediaElementState.Playing &&
				CapturedVideoPreviewMediaElement.CanPause)
			{
				_isPausedForSeek = true;
				CapturedVideoPreviewMediaElement.Pause();
			}
		}

		private void SetPreviewSeekPosition(double newValue)
		{
			var duration = CapturedVideoPreviewMediaElement.NaturalDuration;
			// Slider values beyond the video's duration are ignored.
			if (newValue > duration.TimeSpan.TotalMilliseconds)
			{
				return;
			}
			CapturedVideoPreviewMediaElement.Position = TimeSpan.FromMilliseconds(newValue);
		}

		private void PlaybackSeekSlider_OnPointerCaptureLost(object sender, PointerRoutedEventArgs e)
		{
			if (_isPausedForSeek)
			{
				_isPausedForSeek = false;
				CapturedVideoPreviewMediaElement.Play();
			}
		}

		private void CapturedVideoPreviewMediaElement_OnMediaOpened(object sender, RoutedEventArgs e)
		{
			var duration = CapturedVideoPreviewMediaElement.NaturalDuration;
			var timeSpan = duration.TimeSpan;
			// The slider range is set in milliseconds so that its Value matches
			// Position.TotalMilliseconds from OnPlaybackTick.
			PlaybackSeekSlider.Maximum = timeSpan.TotalMilliseconds;
			PlaybackSeekSlider.Minimum = 0.0;
		}

		#endregion
	}
}
