/*
 * Wraps one Windows MediaCapture camera for live preview, zoom, region-based autofocus, rotated
 * JPEG photo capture and MP4 recording. A static factory initializes the capture and applies an
 * initial encoding profile, then hands the ready capture to the private constructor, which reads
 * the zoom and focus capabilities. Most device work runs through ExecuteSeriallyAsync, which
 * passes each step to one shared TaskRunner with a token linked from the shared context and the
 * caller. Autofocus requests first go through their own TaskQueue. Display orientation is turned
 * into a preview rotation, a photo orientation tag or a recording rotation property, and a flag
 * suppresses preview rotation while a photo or recording is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.Foundation;
using Windows.Devices.Enumeration;

using QuataTix.Services.Sessions;

using DravoNia.Foundation;
using DravoNia.Logging;

namespace QuataTix.Services
{
    /// <summary>
    /// Holds a camera after CreateImageRecorderAsync; DisposeAsync stops any recording and preview
    /// and then disposes the capture, after which UnsafeMediaCapture is null.
    /// </summary>
    public class ImageRecorder
    {
		/// <summary>
		/// Last zoom value the device accepted, stored as requested rather than as the clamped and
		/// aligned value sent to the device.
		/// </summary>
		private double _zoom;
		private readonly DisplayInformation _displayInformation;
        private readonly DeviceInformation _deviceInformation;
		/// <summary>
		/// Temporary file that receives the current recording, set only after
		/// StartRecordToStorageFileAsync succeeds.
		/// </summary>
		private TemporaryFile _videoFile; // 動画に追加
		private bool _isRecording; // 動画に追加
		/// <summary>
		/// True once autofocus regions were applied, so ClearAutoFocusRegionOfInterest can skip
		/// clearing when nothing was set.
		/// </summary>
		private bool _hasAutoFocusRegion;
        /// <summary>
        /// Set after the preview starts and cleared before it stops; the autofocus methods and the
        /// orientation handler do nothing while it is false.
        /// </summary>
        private bool _isLivePreviewing;

        /// <summary>
        /// Posting is preceded by CancelAll in the set and clear methods, so a newer focus request
        /// cancels one that is still pending.
        /// </summary>
        private readonly TaskQueue _autoFocusTaskQueue;
        /// <summary>
        /// Every device step runs through this runner with an argument of 1, either directly or
        /// through ExecuteSeriallyAsync.
        /// </summary>
        private readonly TaskRunner _serialExecutor;
        private readonly CancellationTokenContext _cancellationTokenContext;

		private bool _isDisposed;

        // HACK: 回転中も OrientationChanged のイベントがなぜか飛んでくるので小細工
        private bool _canIgnoreOrientationChanges;

        private const string PhotoFileExtension = ".jpg"; // .jpeg から変更
		private const string VideoFileExtension = ".mp4"; // 動画に追加
        private const string BitmapPropSetOrientationKey = "System.Photo.Orientation";
        private const string EncodingPropsRotationKey = "C380465D-2271-428C-9B83-ECEA3B4A85C1";
        /// <summary>
        /// Bitrate tiers are chosen by the shorter side of the frame: up to 480, up to 720, up to
        /// 1080, and above that.
        /// </summary>
        private const uint SmallResUpperLimit = 480;
        private const uint MediumResUpperLimit = 720;
        private const uint LargeResUpperLimit = 1080;
        private const uint SmallBitrate = 1000000;
        private const uint MediumBitrate = 2500000;
        private const uint LargeBitrate = 5000000;
        private const uint ExtraLargeBitrate = 8000000;
        /// <summary>
        /// Aspect ratio and heights are passed to FindDefaultProfile when the caller gives no
        /// encoding profile: 1080 for photos, 480 for other stream types.
        /// </summary>
        private const double SixteenNineAspectRatio = (16.0 / 9.0);
        private const int SdQualityVideoHeight = 480;
        private const int FullHdQualityVideoHeight = 1080;
        private readonly MediaStreamType _mediaStreamType;

        private ImageRecorder(DeviceInformation deviceInformation,
                              MediaStreamType mediaStreamType,
                              MediaCapture mediaCapture,
                              MediaStreamEncodingPropertyProfile currentEncodingProfile,
                              Size livePreviewImageSize)
        {
            _deviceInformation = deviceInformation;
            _mediaStreamType = mediaStreamType;

            // The capture arrives already initialized, and its encoding properties are already set
            // by the factory.
            UnsafeMediaCapture = mediaCapture;
            CurrentEncodingPropertyProfile = currentEncodingProfile;
            LivePreviewImageSize = livePreviewImageSize;

            // Tied to the current view, so the instance has to be created on a thread that has
            // one.
            _displayInformation = DisplayInformation.GetForCurrentView();

            _autoFocusTaskQueue = new TaskQueue();
            _serialExecutor = new TaskRunner(1);
            _cancellationTokenContext = new CancellationTokenContext();

            // Region autofocus needs both auto focus support and at least one region slot.
            var regionsOfInterestControl = mediaCapture.VideoDeviceController.RegionsOfInterestControl;
            IsAutoFocusRegionSupported = regionsOfInterestControl.AutoFocusSupported &&
                                         regionsOfInterestControl.MaxRegions > 0;

            var zoomCapabilities = mediaCapture.VideoDeviceController.Zoom.Capabilities;
            IsZoomSupported = zoomCapabilities.Supported;
            // If zoom is unsupported, ZoomMax, ZoomMin, ZoomStep and Zoom stay 0 and the device is
            // never asked to zoom.
            if (!IsZoomSupported) return;

            ZoomMax = zoomCapabilities.Max;
            ZoomMin = zoomCapabilities.Min;
            ZoomStep = zoomCapabilities.Step;
            // Goes through the Zoom setter, so the device is set to its minimum zoom right away.
            Zoom = zoomCapabilities.Min;
        }

        /// <summary>
        /// Creates a new instance of <see cref="ImageRecorder"/> from the specified device,
        /// initialized with the given media capture source type and encoding properties profile.
        /// </summary>
        public static async Task<ImageRecorder> CreateImageRecorderAsync(DeviceInformation device,
                                                                         MediaStreamType mediaStreamType,
                                                                         MediaStreamEncodingPropertyProfile requestedEncodingProfile,
                                                                         CancellationToken cancellationToken)
        {
            // The capture stays in the container until Detach at the end, so an exception during
            // initialization or profile setup leaves it with the container's using block rather
            // than with a new ImageRecorder.
            using (var mediaCaptureContainer = new Detachable<MediaCapture>(new MediaCapture()))
            {
                var settings = new MediaCaptureInitializationSettings();
                // With an empty device id no VideoDeviceId is set, and InitializeAsync uses its
                // default camera.
                if (!String.IsNullOrEmpty(device.Id))
                {
                    settings.VideoDeviceId = device.Id;
                }

                var mediaCapture = mediaCaptureContainer.Ref;
                await mediaCapture.InitializeAsync(settings) // NOTE: separate awaitable
                                  .AsTask(cancellationToken);

                var maxResolutionTargetVideoHeight = (mediaStreamType == MediaStreamType.Photo
                                                      ? FullHdQualityVideoHeight
                                                      : SdQualityVideoHeight);

                // A caller-supplied profile wins; otherwise a 16:9 default is looked up, capped at
                // 1080 high for Photo and 480 high for other stream types.
                var encodingProfile =
                    requestedEncodingProfile ??
                    mediaCapture.FindDefaultProfile(mediaStreamType, SixteenNineAspectRatio,
                                                    maxResolutionTargetVideoHeight);

                // Picks the widest preview mode with the same aspect ratio that is no wider than
                // the chosen profile. For a 1920x1080 profile and 16:9 previews of 2560, 1920 and
                // 1280 wide, the descending order gives 2560, 1920, 1280, and the first that fits
                // is 1920. The result is null when no preview mode matches.
                var exactDefaultEncodingPropertiesProfile =
                    mediaCapture.VideoDeviceController.GetAvailableMediaStreamProperties(MediaStreamType.VideoPreview)
                        .Select(item => new MediaStreamEncodingPropertyProfile(item, MediaStreamType.VideoPreview))
                        .Where(item => item.HasAspectRatioEqualTo(encodingProfile.AspectRatio))
                        .OrderByDescending(item => item.Width)
                        .FirstOrDefault(item => item.Width <= encodingProfile.Width);

                await mediaCapture.UnsafeSetInitialEncodingPropertiesProfileAsync(
                    mediaStreamType,
                    exactDefaultEncodingPropertiesProfile,
                    encodingProfile,
                    cancellationToken);

                // When no matching preview mode exists, the encoding profile's size is reported as
                // the preview size instead.
                var appliedPreviewProfile = exactDefaultEncodingPropertiesProfile ?? encodingProfile;
                var livePreviewImageSize = new Size(appliedPreviewProfile.Width, appliedPreviewProfile.Height);
                return new ImageRecorder(device, mediaStreamType, mediaCaptureContainer.Detach(), encodingProfile,
                                         livePreviewImageSize);
            }
        }

		/// <summary>
		/// Free resources held by the receiver asynchronously.
		/// In normal use this should be called by the detachment target to free resources before detaching.
		/// </summary>
		public async Task DisposeAsync()
		{
			// Runs on the runner directly with no linked token, so cancelling the shared context
			// does not skip it.
			await _serialExecutor.RunAsync(async () =>
			{
				// A second call finds the capture already null and returns.
				if (UnsafeMediaCapture == null) return;

				try
				{
					// Recording is stopped before the preview, and the finally block still
					// disposes the video file and the capture if either stop throws.
					if (_isRecording)
					{
						await UnsafeStopVideoCaptureAsync(CancellationToken.None);
					}

					await UnsafeStopLivePreviewAsync();
				}
				finally
				{
					if (_videoFile != null) // 動画に追加
					{
						await _videoFile.DisposeAsync();
						_videoFile = null;
					}

					UnsafeMediaCapture.Dispose();
					UnsafeMediaCapture = null;
				}
			}, CancellationToken.None);
        }

        public bool IsZoomSupported { get; }
        public double ZoomMax { get; }
        public double ZoomMin { get; }
        public double ZoomStep { get; }

		public double Zoom {
			get => _zoom;
			// When the device rejects the value, the stored zoom stays as it was.
			set {
				if (TrySetDeviceZoom(value)) _zoom = value;
			}
		}

		private bool TrySetDeviceZoom(double zoom)
		{
			// Values outside the range are clamped; values inside are rounded down to a multiple
			// of ZoomStep. With Min 1, Max 4 and Step 0.5, a request of 2.7 gives 2.7 % 0.5 = 0.2
			// and sends 2.5, while 5 sends 4.
			var alignedZoom = (zoom < ZoomMin ? ZoomMin : (zoom > ZoomMax ? ZoomMax : zoom - (zoom % ZoomStep)));
			return UnsafeMediaCapture.VideoDeviceController.Zoom.TrySetValue(alignedZoom);
		}

        /// <summary>
        /// スケールに比例してズーム倍率を変更する。
        /// （log をとって線形にする。このスケールの２倍のスケールに対応。）
        /// </summary>
        /// <param name="scale"></param>
        public void ScaleZoom(float scale)
        {
            // A scale of 1 gives no change, and doubling or halving moves the zoom by the same
            // amount in opposite directions. With a range of 1 to 4, scale 2 adds log10(2) x 3 ≈
            // 0.90 and scale 0.5 subtracts the same amount.
            var relativeZoom = Math.Log10(scale) * (ZoomMax - ZoomMin);
            var newZoom = Zoom + relativeZoom;
            // The result is clamped to the range before the setter aligns it to the step.
            Zoom = Math.Max(Math.Min(newZoom, ZoomMax), ZoomMin);
        }

        public bool IsAutoFocusRegionSupported { get; }

        /// <summary>
        /// カメラに自動フォーカス領域を設定するメソッド。（QRコード専用）
        /// </summary>
        /// <param name="region"></param>
        public void SetAutoFocusRegionOfInterest(Rect region)
        {
            // Requests made before the preview starts, or on devices without region focus, are
            // dropped instead of queued.
            if (!IsAutoFocusRegionSupported || !_isLivePreviewing) return;

            // Only the newest region request is kept; earlier ones still waiting or running in the
            // queue are cancelled.
            _autoFocusTaskQueue.CancelAll();

            _autoFocusTaskQueue.Post(
                async ct =>
                {
                    // The queued work then waits its turn on the shared runner, so focus changes
                    // never overlap preview, photo or recording steps.
                    await ExecuteSeriallyAsync(async funcCancelToken =>
                    {
                        funcCancelToken.ThrowIfCancellationRequested();

                        var focusControl = UnsafeMediaCapture.VideoDeviceController.FocusControl;
                        // Falls back to the first supported preset when Auto is missing; First
                        // throws if the list is empty.
                        var presetController = focusControl.SupportedPresets.Contains(FocusPreset.Auto)
                            ? FocusPreset.Auto
                            : focusControl.SupportedPresets.First();

                        // The preset is applied before the region so that the region and the
                        // FocusAsync that follows take effect under it.
                        await focusControl.SetPresetAsync(presetController, true);

                        var roi = new RegionOfInterest
                        {
                            AutoFocusEnabled = true,
                            AutoExposureEnabled = true, // これも忘れると、暗くなるとだめ
                            Bounds = region
                        };

                        //Bounds:画面中央の左上(x,y) = (0,0),右下(x,y) = (1,1)として指定

                        var regionsOfInterestControl =
                            UnsafeMediaCapture.VideoDeviceController.RegionsOfInterestControl;
                        await regionsOfInterestControl.SetRegionsAsync(new[] { roi }, true).AsTask(funcCancelToken);
                        // Set before focusing, so a later clear still removes the region even if
                        // FocusAsync is cancelled or fails.
                        _hasAutoFocusRegion = true;

                        //ここからオートフォーカス実行
                        await focusControl.FocusAsync().AsTask(funcCancelToken);

                    }, ct);

                }, null);
        }

        /// <summary>
        /// カメラの自動フォーカス領域を取り消すメソッド。
        /// </summary>
        public void ClearAutoFocusRegionOfInterest()
        {
            if (!IsAutoFocusRegionSupported || !_isLivePreviewing) return;

            // A clear request cancels any pending region request, so a set followed quickly by a
            // clear cannot apply the region afterwards.
            _autoFocusTaskQueue.CancelAll();

            _autoFocusTaskQueue.Post(
                async ct =>
                {
                    // Checked once before waiting for the runner and again inside, because the
                    // queue can run before an earlier set has finished on the runner.
                    if (!_hasAutoFocusRegion) return;

                    await ExecuteSeriallyAsync(async funcCancelToken =>
                    {
                        if (!_hasAutoFocusRegion) return;

                        funcCancelToken.ThrowIfCancellationRequested();

                        var regionsOfInterestControl =
                            UnsafeMediaCapture.VideoDeviceController.RegionsOfInterestControl;
                        // Cleared before the await, so the region counts as removed even if
                        // ClearRegionsAsync is cancelled.
                        _hasAutoFocusRegion = false;
                        await regionsOfInterestControl.ClearRegionsAsync().AsTask(funcCancelToken);
                    }, ct);
                }, null);
        }

        public void ReapplyAutoFocus()
        {
            if (!IsAutoFocusRegionSupported || !_isLivePreviewing) return;

            // Unlike set and clear, this does not cancel earlier requests, so a refocus queues
            // behind any pending region change.
            _autoFocusTaskQueue.Post(async ct =>
            {
                await ExecuteSeriallyAsync(async funcCancelToken =>
                {
                    funcCancelToken.ThrowIfCancellationRequested();

                    // フォーカスを更新
                    await UnsafeMediaCapture.VideoDeviceController.FocusControl.FocusAsync().AsTask(funcCancelToken);

                }, ct);
            }, null);
        }


        public MediaStreamEncodingPropertyProfile CurrentEncodingPropertyProfile { get; }
        /// <summary>
        /// Lists profiles for the stream type the recorder was created with, not for the current
        /// preview.
        /// </summary>
        public IList<MediaStreamEncodingPropertyProfile> GetEncodingProfiles() => UnsafeMediaCapture.GetEncodingProfilesByMediaStreamType(_mediaStreamType);

        /// <summary>
        /// False when the device has no enclosure information, which also turns off the mirrored
        /// rotation values.
        /// </summary>
        public bool IsCurrentDeviceFrontFacing => _deviceInformation?.EnclosureLocation?.Panel == Panel.Front;

        /// <summary>
        /// async void, so every exception is caught and logged here; an exception left to escape
        /// would not reach any awaiting caller.
        /// </summary>
        private async void DisplayInfo_OnOrientationChanged(DisplayInformation sender, object args)
        {
            try
            {
                // Windows 回転開始時に Orientation Changed が発火することへの対策
                if (!_isLivePreviewing || _canIgnoreOrientationChanges) return;

                // Do not block this, we may block the underlying message pump.
                await SetPreviewRotationAsync(CancellationToken.None);
            }
            catch (Exception exception)
            {
                Log.Warn(exception.ToString());
            }
        }

        private async Task SetPreviewRotationAsync(CancellationToken cancellationToken)
        {
            await ExecuteSeriallyAsync(async funcCancelToken =>
            {
                funcCancelToken.ThrowIfCancellationRequested();
                await UnsafeSetPreviewRotationAsync(funcCancelToken);
            }, cancellationToken);
        }

        private async Task UnsafeSetPreviewRotationAsync(CancellationToken cancellationToken)
        {
            // A camera with an unknown panel gets no preview rotation at all.
            var isPanelExists = (_deviceInformation?.EnclosureLocation?.Panel ?? Panel.Unknown) != Panel.Unknown;
            // CurrentOrientation is an enum, so this is false only when _displayInformation is
            // null.
            var isOrientationExists = _displayInformation?.CurrentOrientation != null;
            if (!isPanelExists || !isOrientationExists) return;

            var displayOrientation = _displayInformation.CurrentOrientation;
            var isMirroring = IsCurrentDeviceFrontFacing;

            // Example: a back camera in Portrait gives 90, and a front camera gives 270, because
            // the mirrored preview turns the other way.
            var clockwiseOrientationDegrees =
                    ConvertDisplayOrientationToClockwiseDegrees(displayOrientation, isMirroring);

            var mediaEncodingProperties =
                UnsafeMediaCapture.VideoDeviceController.GetMediaStreamProperties(MediaStreamType.VideoPreview);

            var rotationKey = new Guid(EncodingPropsRotationKey);

            // The key is removed before it is added again, because Add on a key that is already
            // present would throw.
            if (mediaEncodingProperties.Properties.ContainsKey(rotationKey))
                mediaEncodingProperties.Properties.Remove(rotationKey);

            mediaEncodingProperties.Properties.Add(rotationKey, clockwiseOrientationDegrees);
            await
                UnsafeMediaCapture.SetEncodingPropertiesAsync(MediaStreamType.VideoPreview, mediaEncodingProperties,
                                                              null).AsTask(cancellationToken);
        }

        /// <summary>
        /// Photo orientation tags for the same cases as the degree mapping below: a back camera in
        /// Portrait is tagged Rotate270 where the preview uses 90, and the front camera is tagged
        /// Rotate90.
        /// </summary>
        private PhotoOrientation ConvertDisplayOrientationToPhotoOrientation(DisplayOrientations orientation,
                                                                             bool isMirroring)
        {
            switch (orientation)
            {
                case DisplayOrientations.Portrait:
                    return isMirroring ? PhotoOrientation.Rotate90 : PhotoOrientation.Rotate270;

                case DisplayOrientations.LandscapeFlipped:
                    return PhotoOrientation.Rotate180;

                case DisplayOrientations.PortraitFlipped:
                    return isMirroring ? PhotoOrientation.Rotate270 : PhotoOrientation.Rotate90;

                case DisplayOrientations.Landscape:
                case DisplayOrientations.None:
                    return PhotoOrientation.Normal;

                // DisplayOrientations is a flags enum, so a combined value lands here and throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(orientation), orientation, null);
            }
        }

        /// <summary>
        /// Degrees used both for the preview and for the recording profile; Landscape and None need
        /// no rotation.
        /// </summary>
        private int ConvertDisplayOrientationToClockwiseDegrees(DisplayOrientations orientation, bool isMirroring)
        {
            switch (orientation)
            {
                case DisplayOrientations.Portrait:
                    return isMirroring ? 270 : 90;

                case DisplayOrientations.LandscapeFlipped:
                    return 180;

                case DisplayOrientations.PortraitFlipped:
                    return isMirroring ? 90 : 270;

                case DisplayOrientations.Landscape:
                case DisplayOrientations.None:
                    return 0;

                default:
                    throw new ArgumentOutOfRangeException(nameof(orientation), orientation, null);
            }
        }


        public Size LivePreviewImageSize { get; }

        public MediaCapture UnsafeMediaCapture { get; private set; }


        public async Task<bool> TryStartLivePreviewAsync(CancellationToken cancellationToken)
        {
            // A token already cancelled throws before the try block; a failure or cancellation
            // during start or rotation returns false instead.
            return await ExecuteSeriallyAsync<bool>(async funcCancelToken =>
            {
                funcCancelToken.ThrowIfCancellationRequested();

                //ここから先が実行される順序が保障される。
                try
                {
                    await UnsafeMediaCapture.StartPreviewAsync().AsTask(funcCancelToken);
                    // Set right after the preview starts so that the rotation and the focus
                    // methods see the preview as running.
                    _isLivePreviewing = true;

                    await UnsafeSetPreviewRotationAsync(funcCancelToken);

                    // The handler is added on each successful start and removed when the preview
                    // stops, so it is attached at most once.
                    _displayInformation.OrientationChanged -= DisplayInfo_OnOrientationChanged;
                    _displayInformation.OrientationChanged += DisplayInfo_OnOrientationChanged;

                    return true;
                }
                catch
                {
                    return false;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Goes through the runner, so the stop waits for any photo, recording or focus step
        /// already queued.
        /// </summary>
        public async Task StopLivePreviewAsync(CancellationToken cancellationToken)
        {
            await ExecuteSeriallyAsync(async funcCancelToken =>
            {
                funcCancelToken.ThrowIfCancellationRequested();
                await UnsafeStopLivePreviewAsync();
            }, cancellationToken);
        }

        private async Task UnsafeStopLivePreviewAsync()
        {
            // HACK: If the Media Capture Dispose method is called, and then the StopPreviewAsync
            // method is called too, the app will crash with exception
            if (!_isLivePreviewing) return;

            // The flag is cleared and the handler removed before the await, so no rotation is
            // queued while the preview is stopping.
            _isLivePreviewing = false;
            _displayInformation.OrientationChanged -= DisplayInfo_OnOrientationChanged;
            // Takes no token, so once started the stop cannot be cancelled.
            await UnsafeMediaCapture.StopPreviewAsync();
        }


        /// <summary>
        /// 画像撮影機能<br/>
        /// この関数が実行中は、自動フォーカスの onOrientationChanged が実行されるとまずいので、
        /// 実行中は UnsafeSetPreviewRotationAsync が実行されないように、フラグを立てる。
        /// </summary>
        /// <param name="noteSession"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<StorageFile> CapturePhotoToFileWithOrientationAsync(INoteSession noteSession,
                                                                              CancellationToken cancellationToken)
        {
            // Captures to one temporary file, then transcodes into a second one that carries the
            // orientation tag. The second file is detached and returned, and both containers are
            // disposed on every path.
            return await ExecuteSeriallyAsync(async funcCancelToken =>
            {
                funcCancelToken.ThrowIfCancellationRequested();

                var capturingImageProperties = ImageEncodingProperties.CreateJpeg();

                //キャプチャした写真を一旦テンポラリファイルに書き込む。
                TemporaryFile capturingFileContainer =
                    await noteSession.CreateUserTemporaryFileAsync(PhotoFileExtension, funcCancelToken);

                // Set only after the first temporary file exists; if creating it throws, the flag
                // is never raised, and the finally block below clears it in every other case.
                _canIgnoreOrientationChanges = true;

                try
                {
                    //コンテナの中身をreadWrite権限で開く
                    using (var readWriteStream = await capturingFileContainer.Ref.OpenAsync(FileAccessMode.ReadWrite)
                                                                             .AsTask(funcCancelToken))
                    {
                        //写真をキャプチャ
                        await
                            UnsafeMediaCapture.CapturePhotoToStreamAsync(capturingImageProperties, readWriteStream)
                                              .AsTask(funcCancelToken);

                        //内部にも含めてflushする。
                        await readWriteStream.FlushAsync();
                    }

                    //ランダムアクセスストリームを開く
                    using (IRandomAccessStreamWithContentType randomAccessStream =
                        await capturingFileContainer.Ref.OpenReadAsync()
                                                    .AsTask(funcCancelToken))
                    {
                        // 読み込み専用のストリームからbitmapDecoderを作成
                        var filetertmp = await BitmapDecoder.CreateAsync(randomAccessStream)
                                                            .AsTask(funcCancelToken);

                        // 最終的に保存するファイルを作成。（元のものには方向データが持てない）
                        TemporaryFile capturedTemporaryFile =
                            await noteSession.CreateUserTemporaryFileAsync(PhotoFileExtension, funcCancelToken);

                        // Assigned only after the encoder flushes, so any earlier exception leaves
                        // it unset and skips the return.
                        StorageFile capturedFile;
                        try
                        {
                            var renderData = await capturedTemporaryFile.Ref.OpenAsync(FileAccessMode.ReadWrite)
                                                                        .AsTask(funcCancelToken);

                            using (renderData)
                            {
                                var bitmapEncoder = await BitmapEncoder.CreateForTranscodingAsync(renderData, filetertmp)
                                                                       .AsTask(funcCancelToken);

                                // The orientation is read when encoding, not when the shutter
                                // fired, so turning the device in between changes the tag.
                                var displayOrientation = _displayInformation.CurrentOrientation;

                                // The orientation property is written as a UInt16 value.
                                var reencodePropertyGraph = new BitmapTypedValue(
                                    ConvertDisplayOrientationToPhotoOrientation(displayOrientation,
                                                                                IsCurrentDeviceFrontFacing),
                                    PropertyType.UInt16);

                                var propertySet = new BitmapPropertySet();
                                propertySet.Add(BitmapPropSetOrientationKey, reencodePropertyGraph);

                                await bitmapEncoder.BitmapProperties.SetPropertiesAsync(propertySet)
                                                   .AsTask(funcCancelToken);

                                await bitmapEncoder.FlushAsync();

                                capturedFile = capturedTemporaryFile.Detach();
                            }
                        }
                        finally
                        {
                            // Runs whether or not Detach was reached, so on failure the
                            // half-written second file is handed back to its container's disposal.
                            await capturedTemporaryFile.DisposeAsync();
                        }

                        return capturedFile;
                    }
                }
                finally
                {
                    // Cleared before the first temporary file is disposed, so orientation events
                    // are handled again once the capture is written.
                    _canIgnoreOrientationChanges = false;
                    await capturingFileContainer.DisposeAsync();
                }
            }, cancellationToken);
        }

		/// <summary>
		/// 動画キャプチャ開始処理 
		/// </summary>
		/// <param name="noteSession"></param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public async Task StartVideoCaptureAsync(INoteSession noteSession, CancellationToken cancellationToken)
		{
			await ExecuteSeriallyAsync(async funcCancelToken =>
			{
				// 自動フォーカスの onOrientationChanged が実行されるとまずいので、実行中は UnsafeSetPreviewRotationAsync が実行されないように、フラグを立てる。
				funcCancelToken.ThrowIfCancellationRequested();

				// Both flags are raised before any await, so a rotation event arriving during
				// setup is ignored; the catch block below lowers them again on failure.
				_isRecording = true;
				_canIgnoreOrientationChanges = true;

				// The recording size comes from the device's current record stream, not from the
				// encoding profile chosen at creation.
				var currentVideoProperties = UnsafeMediaCapture.VideoDeviceController.GetMediaStreamProperties(MediaStreamType.VideoRecord);
				var currentVideoProfile = new MediaStreamEncodingPropertyProfile(currentVideoProperties, MediaStreamType.VideoRecord);

				// 動画の bitrateを決める。 width、height は外から与えない。
				var bitrate = GetBitrate(currentVideoProfile.Width, currentVideoProfile.Height);
				// プロファイルを取得
				MediaEncodingProfile profile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.HD720p);

				if (profile?.Video != null)
				{
					// 以下のパラメータを調べて、十分な品質ではあるが、極力重くなりすぎないものを選択すること
					profile.Video.Bitrate = bitrate;
					profile.Video.Width = currentVideoProfile.Width;
					profile.Video.Height = currentVideoProfile.Height;
				}

				// The rotation is set once, at start; turning the device during recording does not
				// change it.
				if (profile?.Video?.Properties != null)
				{
					// 端末向きを取得
					var displayOrientation = _displayInformation.CurrentOrientation;
					// カメラが縦横・表裏どちらの向きに写っているか判定
					var clockwiseOrientationDegrees = ConvertDisplayOrientationToClockwiseDegrees(displayOrientation, IsCurrentDeviceFrontFacing);
					// KeyとValueを定義
					Guid rotationKey = new(EncodingPropsRotationKey);
					// Key と Value をセット
					profile.Video.Properties.Add(rotationKey, PropertyValue.CreateInt32(clockwiseOrientationDegrees));
				}

				var videoFileContainer = await noteSession.CreateUserTemporaryFileAsync(VideoFileExtension, funcCancelToken);

				try
				{
					await UnsafeMediaCapture.StartRecordToStorageFileAsync(profile, videoFileContainer.Ref).AsTask(funcCancelToken);
					// The file moves into a new container held in _videoFile, so the finally below
					// disposes only the emptied original container.
					_videoFile = new TemporaryFile(videoFileContainer.Detach());
				}
				catch
				{
					// Flags are lowered only on failure; after a successful start they stay raised
					// until UnsafeStopVideoCaptureAsync runs.
					_isRecording = false;
					_canIgnoreOrientationChanges = false;
					throw;
				}
				finally
				{
					await videoFileContainer.DisposeAsync();
				}
			}, cancellationToken);
		}

		/// <summary>
		/// Example: 1280x720 has a shorter side of 720 and gets MediumBitrate (2.5 Mbps); 1920x1080
		/// gets 5 Mbps; 3840x2160 gets 8 Mbps.
		/// </summary>
		public static uint GetBitrate(uint width, uint height)
		{
			uint min = Math.Min(width, height);
			if (min <= SmallResUpperLimit) return SmallBitrate;
			else if (min <= MediumResUpperLimit) return MediumBitrate;
			else if (min <= LargeResUpperLimit) return LargeBitrate;
			else return ExtraLargeBitrate;
		}

		public static void ReportVideoDeviceCurrentStreamProperties(IMediaEncodingProperties properties, MediaStreamType mediaStreamType)
		{
			// 以下はデバッグ用
			var profile = new MediaStreamEncodingPropertyProfile(properties, mediaStreamType);

			// One row of six fields, in the same order as the cells that RenderLine lays out.
			var view = new string[]
			{
				profile.PropertyType.ToString(),
				profile.EncodingProperties.Subtype,
				profile.FrameRate.ToString(),
				profile.Width.ToString(),
				profile.Height.ToString(),
				profile.FriendlyAspectRatio
			};
		}


		/// <summary>
		/// Each cell becomes two spaces, the text padded to 10 characters, and a bar, so "1920"
		/// gives "  1920      |". Longer text is not cut, and a null cell throws.
		/// </summary>
		private static string RenderLine(string[] strings)
		{
			var sb = new StringBuilder();
			for (var i = 0; i < strings.Length; i++)
			{
				var str = strings[i];
				sb.Append($"  {str.PadRight(10)}|");
			}

			return sb.ToString();
		}

		public static void ReportStreamPropertiesList(IEnumerable<MediaStreamEncodingPropertyProfile> properties, string msg = "")
		{
			// An empty sequence returns at once; otherwise the sequence is enumerated a second
			// time by the loop.
			if (!properties.Any())
			{
				return;
			}

			foreach (var item in properties)
			{
				var view = new string[]
				{
					item.FrameRate.ToString(),
					item.Width.ToString(),
					item.Height.ToString(),
					item.FriendlyAspectRatio,
					$"{item.Width * item.Height / 1000000.0:F2}",
					item.PropertyType.ToString(),
					item.SubType
				};
			}
		}

		public async Task<StorageFile> EndVideoCaptureAsync(CancellationToken cancellationToken)
		{
			return await ExecuteSeriallyAsync(async funcCancelToken =>
			{
				funcCancelToken.ThrowIfCancellationRequested();

				try
				{
					await UnsafeStopVideoCaptureAsync(funcCancelToken);

					// On success the file is detached and returned to the caller, who then owns
					// it.
					var cloudFile = _videoFile.Detach();
					return cloudFile;
				}
				catch (Exception)
				{
					// On failure the recording file is disposed and cleared before the exception
					// is rethrown.
					await _videoFile.DisposeAsync();
					_videoFile = null;
					throw;
				}
			}, cancellationToken);
		}

		private async Task UnsafeStopVideoCaptureAsync(CancellationToken cancellationToken)
		{
			// HACK: If this method is awaited at app termination, the video may not turn out to be rendered correctly
			// (not symmetrical behavior of UnsafeSetPreviewRotationAsync)
			if (_isRecording)
			{
				// Flags are lowered before StopRecordAsync, so they stay lowered even if the stop
				// is cancelled or throws; calling it when no recording is running does nothing.
				_isRecording = false;
				_canIgnoreOrientationChanges = false;
				await UnsafeMediaCapture.StopRecordAsync().AsTask(cancellationToken);
			}
		}


		private async Task ExecuteSeriallyAsync(Func<CancellationToken, Task> func, CancellationToken cancellationToken)
        {
            // The work gets a token that is cancelled when either the context's token or the
            // caller's token is, and the runner receives the same token.
            using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
            using (var linkedTokenSource =
                   CancellationTokenSource.CreateLinkedTokenSource(tokenProvider.Token, cancellationToken))
            {
                // Both token sources are disposed only after the awaited run has finished, so the
                // work never holds a token whose source was already disposed.
                await _serialExecutor.RunAsync(async () =>
                {
                    await func(linkedTokenSource.Token);
                }, linkedTokenSource.Token);
            }
        }

        /// <summary>
        /// Execute sync
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<T> ExecuteSeriallyAsync<T>(Func<CancellationToken, Task<T>> func,
                                                      CancellationToken cancellationToken)
        {
            using (var tokenProvider = _cancellationTokenContext.GetTokenProvider())
            using (var linkedTokenSource =
                   CancellationTokenSource.CreateLinkedTokenSource(tokenProvider.Token, cancellationToken))
            {
                // Same ordering and cancellation as the method above, with the work's result
                // passed back to the caller.
                return await _serialExecutor.RunAsync(async () => { return await func(linkedTokenSource.Token); },
                                                      linkedTokenSource.Token);
            }
        }
    }
}
