/*
 * Runs a camera dialog that captures either a photo or a video clip for a note session and returns
 * the captured file, or an error, as the dialog result. Commands from the view run private async
 * handlers that work through ImageRecorderManager for device choice, live preview, capture and
 * encoding profiles, then update bindable flags and raise events the view reacts to. Each camera
 * start or restart goes through StartRecorderAsync, which stops the preview, rebuilds the
 * recorder, reloads the profile list and restarts the preview. ShowDialogAsync must run first; it
 * starts the camera and attaches window-visibility and timer handlers, which OnReleaseDialogAsync
 * detaches before it disposes the recorder and deletes leftover captures. Unrecoverable failures
 * end up in Submit as an error result, or wait in _interruptException while the window is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Media.Capture;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.ViewModels.DataExchange
{
    public sealed partial class DravoNiaCameraDialogViewModel : DialogSource<CameraCaptureResult>, IDravoNiaCameraDialogViewModel
    {
        /// <summary>
        /// Every command below shares _showProcessState, so while any handler runs, the process
        /// state reports busy through both the camera state and the view-switch progress bar.
        /// </summary>
        private readonly IResourceLoader _resourceLoader;
        private readonly IMessageDialogService _messageDialogService;
        private readonly ImageRecorderManager _imageRecorderManager;
        private readonly ISignedInUser _signedInUser;
        private readonly DisplayInformation _displayInformation;
        private MediaCapture _livePreviewSource;
        private BitmapImage _capturedPhotoSourceBitmap;
        /// <summary>
        /// Holds the captured photo; a non-null Ref marks a capture waiting to be used or retaken,
        /// which ResumeAsync checks before restarting the camera.
        /// </summary>
        private TemporaryFile _photoFile;
        /// <summary>
        /// Same role as _photoFile for the recorded clip; set only when EndVideoRecordingAsync
        /// succeeds.
        /// </summary>
        private TemporaryFile _videoFile;
        private bool _isPreviewingCapturedPhoto;
        private bool _isPreviewingCapturedVideo;
        private bool _isRecording;
        private readonly IProcessState _showProcessState;
        private bool _isInPhotoCaptureMode;
        private bool _isPlaying;
        private bool _isPreviewMirrored;
        private readonly CollectionViewSource _encodingProfilesViewSource;
        private readonly DispatcherTimer _recordingDurationUpdateTimer;
        /// <summary>
        /// Wall-clock start of the current recording; each recording-timer tick derives TimeElapsed
        /// from it rather than adding up tick intervals.
        /// </summary>
        private DateTime _recordingTimerStart;
        private readonly DispatcherTimer _playbackDurationUpdateTimer;
        /// <summary>
        /// Recording length allowed by the user's file-size capability at the current bitrate, set
        /// by UpdateVideoDurationLimit and checked on each recording tick.
        /// </summary>
        private TimeSpan _videoFileMaxLength;
        private TimeSpan _timeElapsed;
        /// <summary>
        /// True once a live preview has been started and nothing has been captured yet; cleared
        /// when a photo is taken or a recording begins.
        /// </summary>
        private bool _isPreCapture;
        private INoteSession _noteSession;
        private bool _isLivePreviewing;
        private bool _isClosing;
        /// <summary>
        /// Failure that happened while the window was hidden; ResumeAsync rethrows it so Resume can
        /// report it once the window is visible again.
        /// </summary>
        private Exception _interruptException;

        public DravoNiaCameraDialogViewModel(
            IResourceLoader resourceLoader,
            IMessageDialogService messageDialogService,
            ISafeCommandFactory safeCommandFactory,
            IProcessState viewSwitchProgressBarState,
            IUserSettingsRepository userSettingsRepository,
            ISignedInUser signedInUser)
        {
            _resourceLoader = resourceLoader;
            _messageDialogService = messageDialogService;
            _imageRecorderManager = new ImageRecorderManager(_resourceLoader, userSettingsRepository);
            _signedInUser = signedInUser;
            _displayInformation = DisplayInformation.GetForCurrentView();
            // CameraProcessState is wrapped together with the view-switch progress state, so
            // command execution is reflected in both.
            CameraProcessState = new ProcessState();
            _showProcessState = new ProgressProcessState(CameraProcessState, viewSwitchProgressBarState);
            // The dialog opens in photo mode; this decides which stream type StartCameraAsync asks
            // for in ShowDialogAsync.
            IsInPhotoCaptureMode = true;
            _encodingProfilesViewSource = new CollectionViewSource();
            // Manager events can arrive off the UI thread; both handlers post their work to the UI
            // dispatcher before touching bound state.
            _imageRecorderManager.Failed += OnMediaCaptureFailed;
            _imageRecorderManager.RecordLimitationExceeded += OnMediaCaptureLimitationExceeded;

            PhotoShutterCommand = safeCommandFactory.FromAsyncHandler(
                _showProcessState,
                CapturePhotoAsync);

            VideoShutterCommand = safeCommandFactory.FromAsyncHandler(
                _showProcessState,
                CaptureVideoAsync);

            ResetCameraCommand = safeCommandFactory.FromAsyncHandler(
                _showProcessState,
                ResetCameraAsync);

            NextCameraCommand = safeCommandFactory.FromAsyncHandler(
                _showProcessState,
                StartNextCameraAsync);

            UseCapturedImageCommand = safeCommandFactory.FromSyncHandler(
                _showProcessState,
                SubmitImageData);

            CancelCommand = safeCommandFactory.FromSyncHandler(
                _showProcessState,
                Cancel);

            SetAutoFocusRegionCommand = safeCommandFactory.FromSyncHandler<Rect>(
                _showProcessState,
                SetAutoFocusRegion);

            PhotoCaptureModeCommand = safeCommandFactory.FromAsyncHandler(
                _showProcessState,
                async () =>
                {
                    await SetCaptureModeAsync(true);
                });

            VideoCaptureModeCommand = safeCommandFactory.FromAsyncHandler(
                _showProcessState,
                async () =>
                {
                    await SetCaptureModeAsync(false);
                });

            TogglePlaybackCommand = safeCommandFactory.FromSyncHandler(
                _showProcessState,
                TogglePlayback);

            IncreaseZoomCommand = safeCommandFactory.FromSyncHandler(
                _showProcessState,
                IncreaseZoom);

            DecreaseZoomCommand = safeCommandFactory.FromSyncHandler(
                _showProcessState,
                DecreaseZoom);

            // Half-second ticks update the shown recording time and check the length limit, so a
            // recording can overrun the limit by up to about one interval.
            _recordingDurationUpdateTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(500),
            };

            // Playback ticks are relayed to the view as PlaybackTick; this timer starts only when
            // playback starts.
            _playbackDurationUpdateTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(333),
            };
        }

        public event EventHandler LivePreviewSourceChanged;

        public event EventHandler LivePreviewEncodingChanged;

        public event EventHandler LivePreviewZoomChanging;

        public event EventHandler LivePreviewZoomChanged;

        public event EventHandler CapturedPhotoSourceChanged;

        public event EventHandler<VideoSourceChangedEventArgs> CapturedVideoSourceChanged;

        public event EventHandler VideoPlaybackStartRequested;

        public event EventHandler VideoPlaybackPauseRequested;

        public event EventHandler Closing;

        public event EventHandler PlaybackTick;

        public IProcessState CameraProcessState { get; }

        public DisplayOrientations CurrentOrientation
        {
            get { return _displayInformation.CurrentOrientation; }
        }

        /// <summary>
        /// True for both portrait and flipped portrait, so the view can treat either as portrait.
        /// </summary>
        public bool IsInPortraitOrientation
        {
            get
            {
                return _displayInformation.CurrentOrientation == DisplayOrientations.Portrait
                    || _displayInformation.CurrentOrientation == DisplayOrientations.PortraitFlipped;
            }
        }

        public bool HasMultipleVideoDevices
        {
            get { return _imageRecorderManager.DeviceCount > 1; }
        }

        public bool IsAutoFocusSupported
        {
            get { return _imageRecorderManager.IsAutoFocusSupported; }
        }

        public bool IsZoomSupported
        {
            get { return _imageRecorderManager.IsZoomSupported; }
        }

        public double ZoomMax
        {
            get { return _imageRecorderManager.ZoomMax; }
        }

        public double ZoomMin
        {
            get { return _imageRecorderManager.ZoomMin; }
        }

        public double ZoomStep
        {
            get { return _imageRecorderManager.ZoomStep; }
        }
        public double Zoom
        {
            get { return _imageRecorderManager.Zoom; }
            set
            {
                // Setting a value equal to the current zoom raises no events, which keeps a
                // two-way binding from echoing the change back into the camera.
                if (Math.Abs(_imageRecorderManager.Zoom - value) <= double.Epsilon) return;
                // Changing is raised before the manager is updated and Changed after, so
                // subscribers can bracket the zoom change.
                LivePreviewZoomChanging?.Invoke(this, EventArgs.Empty);
                _imageRecorderManager.Zoom = value;
                OnPropertyChanged();
                LivePreviewZoomChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds one step through the Zoom setter, for example 1.0 with a step of 0.5 becomes 1.5;
        /// any clamping to ZoomMin and ZoomMax is left to the manager.
        /// </summary>
        public void IncreaseZoom()
        {
            Zoom += ZoomStep;
        }

        public void DecreaseZoom()
        {
            Zoom -= ZoomStep;
        }

        public Size? LivePreviewImageSize
        {
            get { return _imageRecorderManager.LivePreviewImageSize; }
        }

        public MediaCapture LivePreviewSource
        {
            get { return _livePreviewSource; }
            // LivePreviewSourceChanged fires only when SetProperty reports a new value, so
            // assigning the same MediaCapture again does not rebind the preview.
            private set
            {
                if (SetProperty(ref _livePreviewSource, value))
                {
                    LivePreviewSourceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public BitmapImage CapturedPhotoSourceBitmap
        {
            get { return _capturedPhotoSourceBitmap; }
            private set
            {
                if (SetProperty(ref _capturedPhotoSourceBitmap, value))
                {
                    CapturedPhotoSourceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Plain auto property, so every setter in this class raises PropertyChanged for it by
        /// hand.
        /// </summary>
        public Uri CapturedVideoUri { get; private set; }

        public bool IsPreviewMirrored
        {
            get { return _isPreviewMirrored; }
            private set { SetProperty(ref _isPreviewMirrored, value); }
        }

        public bool IsInPhotoCaptureMode
        {
            get { return _isInPhotoCaptureMode; }
            private set { SetProperty(ref _isInPhotoCaptureMode, value); }
        }

        public bool IsRecording
        {
            get { return _isRecording; }
            private set { SetProperty(ref _isRecording, value); }
        }

        public bool IsLivePreviewing
        {
            get { return _isLivePreviewing; }
            private set { SetProperty(ref _isLivePreviewing, value); }
        }

        public bool IsPreviewingCapturedPhoto
        {
            get { return _isPreviewingCapturedPhoto; }
            private set { SetProperty(ref _isPreviewingCapturedPhoto, value); }
        }

        public bool IsPreviewingCapturedVideo
        {
            get { return _isPreviewingCapturedVideo; }
            private set { SetProperty(ref _isPreviewingCapturedVideo, value); }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            private set { SetProperty(ref _isPlaying, value); }
        }

        public bool IsPreCapture
        {
            get { return _isPreCapture; }
            private set { SetProperty(ref _isPreCapture, value); }
        }

        public bool IsClosing
        {
            get { return _isClosing; }
            set { SetProperty(ref _isClosing, value); }
        }

        public ICollectionView EncodingProfilesView
        {
            get { return _encodingProfilesViewSource.View; }
        }

        /// <summary>
        /// Profile choice is worth offering only when there are at least two; a list of one or none
        /// gives false.
        /// </summary>
        public bool HasMultipleEncodingProfiles
        {
            get { return _encodingProfilesViewSource.View.Count > 1; }
        }

        public ICommand PhotoShutterCommand { get; }

        public ICommand VideoShutterCommand { get; }

        public ICommand ResetCameraCommand { get; }

        public ICommand NextCameraCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand UseCapturedImageCommand { get; }

        public ISyncCommand<Rect> SetAutoFocusRegionCommand { get; }

        public ICommand PhotoCaptureModeCommand { get; }

        public ICommand VideoCaptureModeCommand { get; }

        public ICommand TogglePlaybackCommand { get; }

        public ICommand IncreaseZoomCommand { get; }

        public ICommand DecreaseZoomCommand { get; }

        private void OnMediaCaptureFailed(object sender, MediaCaptureFailedEventArgs e)
        {
            UIThreadDispatcher.Post(() =>
            {
                // The error code is formatted as hex and parsed back to an int so it can be
                // compared with the HResults constants.
                var hexErrorCode = e.Code.ToString("X");
                var uintError = Convert.ToInt32(hexErrorCode, 16);
                Log.Error($"MediaCapture Failed: {e.Code} ({hexErrorCode}), {e.Message}");

                string resourceCode = null;
                // A failed stream start is reported as the camera already being in use and access
                // denied as a camera and microphone permission problem; any other code keeps the
                // platform message.
                if (uintError == HResults.MF_E_HW_MFT_FAILED_START_STREAMING)
                {
                    resourceCode = _resourceLoader.GetString("Code_ErrorCameraAlreadyInUse");
                }
                else if (uintError == HResults.E_ACCESSDENIED)
                {
                    resourceCode = _resourceLoader.GetString("Code_RequestCameraMicAccessCheck");
                }
                else
                {
                    resourceCode = e.Message;
                }
                var exception = new Exception(resourceCode);
                // With the window visible the failure ends the dialog at once; when hidden it is
                // stored and rethrown by ResumeAsync once the window shows again.
                if (Window.Current.Visible)
                {
                    Submit(CameraCaptureResult.CreateWithError(exception));
                }
                else
                {
                    _interruptException = exception;
                }
            });
        }

        private void OnMediaCaptureLimitationExceeded(MediaCapture sender)
        {
            UIThreadDispatcher.Post(HandleLimitationExceeded);
        }

        /// <summary>
        /// Hiding the window finishes any recording and stops the preview; showing it again
        /// restarts the camera unless a capture is waiting.
        /// </summary>
        private void CurrentWindow_OnVisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            if (e.Visible)
            {
                Resume();
            }
            else
            {
                Interrupt();
            }
        }

        public async Task<DialogResult<CameraCaptureResult>> ShowDialogAsync(
            INoteSession noteSession)
        {
            // The lambda is run by the base dialog with its cancellation token as the dialog's
            // start-up step.
            return await ShowDialogAsync(async cancellationToken =>
            {
                _noteSession = noteSession;
                using (_showProcessState.BeginProcessing())
                {
                    // The visibility and timer handlers are attached only after the camera starts,
                    // so a failed start leaves none of them attached.
                    await StartCameraAsync(cancellationToken);
                    var window = Window.Current;
                    window.VisibilityChanged += CurrentWindow_OnVisibilityChanged;
                    _recordingDurationUpdateTimer.Tick += RecordingDurationUpdateTimer_OnTick;
                    _playbackDurationUpdateTimer.Tick += PlaybackDurationUpdateTimer_OnTick;
                }
            });
        }

        /// <summary>
        /// アプリケーションの有効切り替え前にUI以外のリソースを確定します
        /// </summary>
        private async Task InterruptAsync()
        {
            // Playback is paused through TogglePlayback, so the view gets the pause request and
            // IsPlaying is cleared.
            if (IsPlaying)
            {
                TogglePlayback();
            }
            // A failure to stop the preview is only logged, so an in-progress recording below is
            // still finished.
            if (IsLivePreviewing)
            {
                try
                {
                    await StopLivePreviewAsync();
                }
                catch (Exception ex)
                {
                    Log.Warn($"{ex}");
                }
            }
            // A recording in progress is ended and shown as the captured clip, so the footage is
            // kept rather than lost while the app is inactive.
            if (IsRecording)
            {
                await EndVideoRecordingAsync();
                StartCapturedVideoPreview();
            }
        }

        /// <summary>
        /// アプリケーションの有効切り替え後にUI以外のリソースをリセットします
        /// </summary>
        private async Task ResumeAsync()
        {
            // Wrapping keeps the stored failure as the inner exception; Resume turns it into the
            // dialog's error result.
            if (_interruptException != null)
            {
                throw new Exception(_interruptException.Message, _interruptException);
            }
            // The camera restarts only when neither a photo nor a video is waiting, so a captured
            // preview stays on screen across the switch.
            if (_photoFile?.Ref == null && _videoFile?.Ref == null)
            {
                if (IsInPhotoCaptureMode)
                {
                    await ResetPhotoCameraAsync();
                }
                else
                {
                    await ResetVideoCameraAsync();
                }
            }
        }

        /// <summary>
        /// アプリケーションが非アクティブに切り替わるときのイベントハンドラーです
        /// </summary>
        public async void Interrupt()
        {
            // When the base dialog is not enabled, the window switch is ignored.
            if (!IsEnabled) return;
            // Any earlier stored failure is cleared, so only failures from this interruption, or
            // camera failures reported while the window stays hidden, reach Resume.
            _interruptException = null;
            try
            {
                await InterruptAsync();
            }
            catch (Exception ex)
            {
                _interruptException = ex;
            }
        }

        /// <summary>
        /// アプリケーションがアクティブになったときのイベントハンドラーです
        /// </summary>
        public async void Resume()
        {
            if (!IsEnabled) return;
            try
            {
                await ResumeAsync();
            }
            catch (Exception ex)
            {
                Submit(CameraCaptureResult.CreateWithError(ex));
            }
        }

        private async Task<bool> TryStartLivePreviewAsync(CancellationToken cancellationToken)
        {
            // The assignment passes the manager's result through, so IsLivePreviewing and the
            // returned value always agree.
            return IsLivePreviewing = await _imageRecorderManager.TryStartLivePreviewAsync(cancellationToken);
        }

        private async Task StopLivePreviewAsync()
        {
            using (var cts = TryGetDialogCancellationToken())
            {
                // Without a dialog token the method returns at once and IsLivePreviewing keeps its
                // value.
                if (cts == null) return;
                try
                {
                    await _imageRecorderManager.StopLivePreviewAsync(cts.Token);
                }
                finally
                {
                    // The flag is cleared even when stopping throws, so later calls do not try to
                    // stop the preview again.
                    IsLivePreviewing = false;
                }
            }
        }

        private void ReportCameraControlPropertiesChanged()
        {
            // The preview is mirrored exactly when the active device faces the user.
            IsPreviewMirrored = _imageRecorderManager.IsCurrentDeviceFrontFacing;
            OnPropertyChanged("HasMultipleVideoDevices");
            OnPropertyChanged("IsZoomSupported");
            // Zoom range and value are refreshed only when the new device supports zoom, so
            // bindings are not asked for values an unsupported camera has no use for.
            if (IsZoomSupported)
            {
                OnPropertyChanged("ZoomMax");
                OnPropertyChanged("ZoomMin");
                OnPropertyChanged("ZoomStep");
                OnPropertyChanged("Zoom");
            }

            OnPropertyChanged("IsAutoFocusSupported");
        }

        private async Task ResetCameraAsync()
        {
            try
            {
                if (IsInPhotoCaptureMode)
                {
                    await ResetPhotoCameraAsync();
                }
                else
                {
                    // In video mode a retake discards the recorded clip, so the user confirms
                    // first; the Ids false and true become the result cast below.
                    var messages = new List<ResourceDialogCommand>
                    {
                        new ResourceDialogCommand
                        {
                            Id = false,
                            Label = new ResourceStringResolver("Code_Cancel"),
                        },
                        new ResourceDialogCommand
                        {
                            Id = true,
                            Label = new ResourceStringResolver("Code_Ok"),
                        },
                    };

                    var result = await _messageDialogService.ShowResourceAsync(
                        new ResourceStringResolver("Code_ConfirmRetakeVideoData"),
                        messages);
                    // Choosing cancel returns with the clip and its preview kept.
                    if (!(bool) result) return;

                    await ResetVideoCameraAsync();
                }
            }
            catch (Exception ex)
            {
                // Any failure during a reset, including the confirmation dialog, becomes the
                // dialog's error result.
                Submit(CameraCaptureResult.CreateWithError(ex));
            }
        }

        private void SubmitImageData()
        {
            // IsClosing is raised before the result is submitted so the view can react while the
            // dialog closes.
            IsClosing = true;
            // Precondition: a file has been captured in the current mode, because the chosen field
            // is used without a null check; the detached file is the one placed in the result.
            var file = IsInPhotoCaptureMode ? _photoFile.Detach() : _videoFile.Detach();
            Submit(CameraCaptureResult.CreateWithFile(file));
        }

        private async Task SetCaptureModeAsync(bool isInPhotoMode)
        {
            // The mode is set first because CurrentMediaStreamType, read inside
            // StartCurrentCameraAsync, depends on it.
            IsInPhotoCaptureMode = isInPhotoMode;
            try
            {
                using (var ctp = TryGetDialogCancellationToken())
                {
                    if (ctp == null) return;
                    // A null profile restarts the current device with its stored profile.
                    await StartCurrentCameraAsync(null, ctp.Token);
                    if (isInPhotoMode) return;
                    var encoding = EncodingProfilesView.CurrentItem as MediaStreamEncodingPropertyProfile;
                    if (encoding == null) return;
                    // Only video mode needs a length limit, computed from the profile now current
                    // in the list that StartRecorderAsync just rebuilt.
                    var bitrate = ImageRecorder.GetBitrate(encoding.Width, encoding.Height);
                    UpdateVideoDurationLimit(bitrate);
                }
            }
            catch (Exception ex)
            {
                Submit(CameraCaptureResult.CreateWithError(ex));
                // Returning here skips the encoding-changed event and the timer reset, since the
                // camera did not restart.
                return;
            }
            LivePreviewEncodingChanged?.Invoke(this, EventArgs.Empty);
            // Resetting TimeElapsed clears any duration left from a previous recording after a
            // mode switch.
            TimeElapsed = TimeSpan.Zero;
        }

        private void SetAutoFocusRegion(Rect region)
        {
            _imageRecorderManager.SetAutoFocusRegion(region);
        }

        public void ClearAutoFocusRegion()
        {
            _imageRecorderManager.ClearAutoFocusRegion();
        }

        public void ReapplyAutoFocus()
        {
            _imageRecorderManager.ReapplyAutoFocus();
        }

        /// <summary>
        /// Pinch scaling goes straight to the manager and only Zoom is re-announced, so unlike the
        /// Zoom setter it raises no LivePreviewZoomChanging or LivePreviewZoomChanged.
        /// </summary>
        public void ScaleZoom(float scale)
        {
            if (!IsZoomSupported) return;
            _imageRecorderManager.ScaleZoom(scale);
            OnPropertyChanged("Zoom");
        }

        /// <summary>
        /// Runs when the user picks another profile; StartRecorderAsync detaches it while it
        /// repositions the list, so the camera's own rebuild does not trigger a second restart.
        /// </summary>
        private async void EncodingProfilesView_OnCurrentChanged(object sender, object e)
        {
            try
            {
                using (_showProcessState.BeginProcessing())
                {
                    var profile = EncodingProfilesView.CurrentItem as MediaStreamEncodingPropertyProfile;
                    if (profile == null) return;
                    // Errors from the restart are caught below and become the dialog's error
                    // result, because an async void handler cannot pass them to a caller.
                    await SetImageRecorderEncodingPropertiesProfileAsync(profile);
                }
            }
            catch (Exception ex)
            {
                Submit(CameraCaptureResult.CreateWithError(ex));
            }
        }

        private async Task SetImageRecorderEncodingPropertiesProfileAsync(MediaStreamEncodingPropertyProfile profile)
        {
            using (var cts = TryGetDialogCancellationToken())
            {
                if (cts == null) return;
                await StartCurrentCameraAsync(profile, cts.Token);
                if (!IsInPhotoCaptureMode)
                {
                    // Switching profile changes resolution and therefore bitrate, so the video
                    // length limit is recomputed; photo mode has no limit.
                    UpdateVideoDurationLimit(ImageRecorder.GetBitrate(profile.Width, profile.Height));
                }
                LivePreviewEncodingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private async Task<bool> TryDeletePhotoFileAsync()
        {
            // The bitmap is cleared before the file is deleted, so the preview image no longer
            // points at it.
            CapturedPhotoSourceBitmap = null;
            // Nothing to delete counts as success.
            if (_photoFile?.Ref == null) return true;

            try
            {
                await _photoFile.DisposeAsync();
                _photoFile = null;
                return true;
            }
            catch (Exception ex)
            {
                Log.Warn($"{ex}");
                // On failure _photoFile is kept and the caller gets false; no caller in this class
                // acts on the result.
                return false;
            }
        }

        private async Task CapturePhotoAsync()
        {
            // The photo shutter does nothing in video mode.
            if (!IsInPhotoCaptureMode) return;

            try
            {
                await CapturePhotoToFileAsync();
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex;
                Log.Warn($"{ex}");
                // A capture failure is shown to the user and the camera is reset for another try;
                // only a failed reset closes the dialog with an error.
                await _messageDialogService.ShowAsync(exceptionMessage.Message);
                try
                {
                    await ResetPhotoCameraAsync();
                }
                catch (Exception ex2)
                {
                    Submit(CameraCaptureResult.CreateWithError(ex2));
                }
            }
        }

        private async Task CapturePhotoToFileAsync()
        {
            using (var cts = TryGetDialogCancellationToken())
            {
                if (cts == null) return;

                var photo = await _imageRecorderManager.CapturePhotoToFileWithOrientationAsync(_noteSession, cts.Token);
                // The photo is wrapped at once so that a failure in the steps below still leaves
                // it for the retake or release steps to delete.
                _photoFile = new TemporaryFile(photo);

                IsPreCapture = false;
                // The photo is already saved, so a failure to stop the preview is only logged and
                // the captured image is still shown.
                try
                {
                    await StopLivePreviewAsync();
                }
                catch (Exception ex)
                {
                    Log.Warn($"{ex}");
                }
                CapturedPhotoSourceBitmap = new BitmapImage(new Uri(_photoFile.Ref.Path));
                IsPreviewingCapturedPhoto = true;
            }
        }

        private async Task ResetPhotoCameraAsync()
        {
            // The old photo is removed first; StartCameraAsync then clears the captured-photo
            // preview flag and restarts the live preview.
            await TryDeletePhotoFileAsync();

            using (var cts = TryGetDialogCancellationToken())
            {
                if (cts == null) return;

                await StartCameraAsync(cts.Token);
            }
        }

        /// <summary>
        /// Mirrors TryDeletePhotoFileAsync, clearing the bound video URI before the file is
        /// deleted.
        /// </summary>
        private async Task<bool> TryDeleteVideoFileAsync()
        {
            CapturedVideoUri = null;
            OnPropertyChanged("CapturedVideoUri");
            if (_videoFile?.Ref == null) return true;

            try
            {
                await _videoFile.DisposeAsync();
                _videoFile = null;
                return true;
            }
            catch (Exception ex)
            {
                Log.Warn($"{ex}");
                return false;
            }
        }

        /// <summary>
        /// The video shutter toggles: while recording it finishes and shows the clip, otherwise it
        /// starts a recording.
        /// </summary>
        private async Task CaptureVideoAsync()
        {
            if (IsRecording)
            {
                try
                {
                    await EndVideoRecordingAsync();
                    StartCapturedVideoPreview();
                }
                catch (Exception ex)
                {
                    var exceptionMessage = ex;
                    Log.Warn($"{ex}");
                    await _messageDialogService.ShowAsync(exceptionMessage.Message);
                    try
                    {
                        await ResetVideoCameraAsync();
                    }
                    catch (Exception ex2)
                    {
                        Submit(CameraCaptureResult.CreateWithError(ex2));
                    }
                }

                // The live preview is stopped after either outcome above, since the view now shows
                // the recorded clip or the reset camera.
                try
                {
                    await StopLivePreviewAsync();
                }
                catch (Exception ex)
                {
                    Log.Warn($"{ex}");
                }

                return;
            }

            try
            {
                await StartVideoRecordingAsync();
            }
            catch (Exception ex)
            {
                // A failure to start recording closes the dialog with an error instead of offering
                // a retry.
                Submit(CameraCaptureResult.CreateWithError(ex));
            }
        }

        private async Task StartVideoRecordingAsync()
        {
            if (IsRecording) return;
            // Pre-capture is cleared before the start is awaited; the catch below restores it if
            // starting fails.
            IsPreCapture = false;

            try
            {
                using (var cts = TryGetDialogCancellationToken())
                {
                    if (cts == null) return;
                    await _imageRecorderManager.StartVideoCaptureAsync(_noteSession, cts.Token);
                }

                // The elapsed time and its start are set only after the manager has started
                // recording, so the shown time starts near the real recording start.
                TimeElapsed = TimeSpan.Zero;
                _recordingTimerStart = DateTime.Now;
                _recordingDurationUpdateTimer.Start();
                IsRecording = true;
            }
            catch
            {
                IsRecording = false;
                IsPreCapture = true;
                _recordingDurationUpdateTimer.Stop();
                // The flags are put back to the pre-recording state and the exception rethrown, so
                // CaptureVideoAsync can report it.
                throw;
            }
        }

        private async Task EndVideoRecordingAsync()
        {
            if (!IsRecording) return;

            try
            {
                using (var cts = TryGetDialogCancellationToken())
                {
                    // Even this early return runs the finally block, so the recording flags are
                    // cleared without a file being kept.
                    if (cts == null) return;

                    var video = await _imageRecorderManager.EndVideoCaptureAsync(cts.Token);
                    // The clip is wrapped at once so later deletion paths can find it through
                    // _videoFile.
                    _videoFile = new TemporaryFile(video);
                    var uri = new Uri(_videoFile.Ref.Path);
                    CapturedVideoUri = uri;
                    OnPropertyChanged("CapturedVideoUri");
                }
            }
            finally
            {
                // Recording state and its timer are cleared even when ending fails, so a later
                // shutter press starts a new recording instead of trying to end this one again.
                IsRecording = false;
                _recordingDurationUpdateTimer.Stop();
            }
        }

        private void StartCapturedVideoPreview()
        {
            IsPreviewingCapturedVideo = true;
            // The true argument tells subscribers a captured clip is now available;
            // ResetVideoCameraAsync sends false when it goes away.
            CapturedVideoSourceChanged?.Invoke(this, new VideoSourceChangedEventArgs(true));
        }

        private void TogglePlayback()
        {
            if (IsPlaying)
            {
                VideoPlaybackPauseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                VideoPlaybackStartRequested?.Invoke(this, EventArgs.Empty);
                // Only starting playback starts the tick timer; pausing leaves it running until
                // its next tick sees IsPlaying false and stops it.
                _playbackDurationUpdateTimer.Start();
            }

            // The flag flips after the request is raised, so handlers of the start or pause
            // request still see the previous state.
            IsPlaying = !IsPlaying;
        }

        /// <summary>
        /// Lets the view clear the playing state, for example when playback reaches the end; the
        /// playback timer then stops on its next tick.
        /// </summary>
        public void ResetIsPlaying()
        {
            IsPlaying = false;
        }

        private async Task ResetVideoCameraAsync()
        {
            // Subscribers are told the clip is gone and playback state is cleared before the file
            // is deleted.
            CapturedVideoSourceChanged?.Invoke(this, new VideoSourceChangedEventArgs(false));
            IsPlaying = false;

            await TryDeleteVideoFileAsync();

            using (var cts = TryGetDialogCancellationToken())
            {
                if (cts == null) return;

                await StartCameraAsync(cts.Token);
            }
        }

        public TimeSpan TimeElapsed
        {
            get { return _timeElapsed; }
            private set { SetProperty(ref _timeElapsed, value); }
        }

        /// <summary>
        /// Reached from the manager's limit event and from the recording timer; stopping the timer
        /// first keeps further ticks from calling it again while it awaits.
        /// </summary>
        private async void HandleLimitationExceeded()
        {
            _recordingDurationUpdateTimer.Stop();

            try
            {
                await EndVideoRecordingAsync();
                StartCapturedVideoPreview();
            }
            catch (Exception ex)
            {
                var exceptionMessage = ex;
                Log.Warn($"{ex}");
                await _messageDialogService.ShowAsync(exceptionMessage.Message);
                try
                {
                    await ResetVideoCameraAsync();
                }
                catch (Exception ex2)
                {
                    Submit(CameraCaptureResult.CreateWithError(ex2));
                }
                // After a failed end the camera has been reset, so the limit message is not shown.
                return;
            }

            try
            {
                await StopLivePreviewAsync();
            }
            catch (Exception ex)
            {
                Log.Warn($"{ex}");
            }

            // The limit message is shown only after the clip has been saved and the preview
            // stopped.
            var limitationExceededMessage = _resourceLoader.GetString("Code_VideoRecordLimitationExceeded");
            await _messageDialogService.ShowAsync(limitationExceededMessage);
        }

        private void RecordingDurationUpdateTimer_OnTick(object sender, object e)
        {
            var elapsed = DateTime.Now.Subtract(_recordingTimerStart);
            TimeElapsed = elapsed;
            var elapsedSeconds = elapsed.TotalSeconds;
            // Fires once the elapsed time reaches the limit: with a 90-second limit a tick at 90.3
            // seconds leaves a remainder of -0.3, which is at most epsilon.
            if ((_videoFileMaxLength.TotalSeconds - elapsedSeconds) <= double.Epsilon)
            {
                HandleLimitationExceeded();
            }
        }

        private void PlaybackDurationUpdateTimer_OnTick(object sender, object e)
        {
            // The timer stops on the first tick after playback ends, but that tick is still
            // relayed so the view can show the final position.
            if (!IsPlaying)
            {
                _playbackDurationUpdateTimer.Stop();
            }

            PlaybackTick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts the camera of the current mode on the camera used last, else the back camera.
        /// </summary>
        private Task StartCameraAsync(CancellationToken cancellationToken)
        {
            return StartRecorderAsync(ct => _imageRecorderManager.CreateImageRecorderForFirstDeviceAsync(CurrentMediaStreamType, ct), cancellationToken);
        }

        /// <summary>
        /// Restarts the current camera in the current mode; a null profile takes the camera's stored one.
        /// </summary>
        private Task StartCurrentCameraAsync(MediaStreamEncodingPropertyProfile profile, CancellationToken cancellationToken)
        {
            return StartRecorderAsync(ct => _imageRecorderManager.CreateImageRecorderForCurrentDeviceAsync(CurrentMediaStreamType, profile, ct), cancellationToken);
        }

        /// <summary>
        /// Moves to the next device in the current mode; failures close the dialog with an error
        /// because no device is then running.
        /// </summary>
        private async Task StartNextCameraAsync()
        {
            try
            {
                using (var cts = TryGetDialogCancellationToken())
                {
                    if (cts == null) return;
                    await StartRecorderAsync(ct => _imageRecorderManager.CreateImageRecorderForNextDeviceAsync(CurrentMediaStreamType, ct), cts.Token);
                }
            }
            catch (Exception ex)
            {
                Submit(CameraCaptureResult.CreateWithError(ex));
            }
        }

        private MediaStreamType CurrentMediaStreamType => IsInPhotoCaptureMode ? MediaStreamType.Photo : MediaStreamType.VideoRecord;

        /// <summary>
        /// Stops the live preview, creates the recorder, shows its encoding profiles and starts
        /// the live preview of the new recorder.
        /// </summary>
        private async Task StartRecorderAsync(Func<CancellationToken, Task> createRecorder, CancellationToken cancellationToken)
        {
            // The running preview is stopped before the recorder is replaced; a failure to stop
            // propagates to the caller and no new recorder is created.
            if (IsLivePreviewing)
            {
                await StopLivePreviewAsync();
            }
            // Both captured-preview flags are cleared up front, so the view leaves any captured
            // preview while the camera restarts.
            IsPreviewingCapturedPhoto = false;
            IsPreviewingCapturedVideo = false;
            await createRecorder(cancellationToken);
            if (EncodingProfilesView != null)
            {
                // The selection handler is detached while the list is replaced and repositioned;
                // otherwise moving the current item would restart the camera from inside this
                // restart.
                EncodingProfilesView.CurrentChanged -= EncodingProfilesView_OnCurrentChanged;
            }
            _encodingProfilesViewSource.Source = _imageRecorderManager.GetEncodingProfiles().ToList();
            // The list selection follows the profile the new recorder reports as in use.
            EncodingProfilesView.MoveCurrentToPosition(_imageRecorderManager.CurrentProfileIndex);
            EncodingProfilesView.CurrentChanged += EncodingProfilesView_OnCurrentChanged;
            OnPropertyChanged(nameof(EncodingProfilesView));
            OnPropertyChanged(nameof(HasMultipleEncodingProfiles));
            LivePreviewSource = _imageRecorderManager.GetLivePreviewSource();
            ReportCameraControlPropertiesChanged();
            await TryStartLivePreviewAsync(cancellationToken);
            // Pre-capture is set even when TryStartLivePreviewAsync returns false;
            // IsLivePreviewing then tells the two cases apart.
            IsPreCapture = true;
        }

        /// <summary>
        /// Undoes what ShowDialogAsync attached, releases the camera and deletes what was captured
        /// and not handed over.
        /// </summary>
        protected override async Task OnReleaseDialogAsync()
        {
            // The window and timer handlers are detached first, so no visibility change or tick
            // runs against a recorder that is being disposed.
            Window.Current.VisibilityChanged -= CurrentWindow_OnVisibilityChanged;
            _recordingDurationUpdateTimer.Stop();
            _playbackDurationUpdateTimer.Stop();
            _recordingDurationUpdateTimer.Tick -= RecordingDurationUpdateTimer_OnTick;
            _playbackDurationUpdateTimer.Tick -= PlaybackDurationUpdateTimer_OnTick;
            // Closing is raised while the preview source is still set, before the flags and source
            // are cleared below.
            Closing?.Invoke(this, EventArgs.Empty);
            IsRecording = false;
            IsLivePreviewing = false;
            LivePreviewSource = null;
            // Disposal uses CancellationToken.None, so the dialog's token cannot cut it short
            // during release.
            await _imageRecorderManager.DisposeImageRecorderAsync(CancellationToken.None);
            await TryDeletePhotoFileAsync();
            await TryDeleteVideoFileAsync();
            IsClosing = false;
        }

        private void UpdateVideoDurationLimit(uint bitrate)
        {
            var freeMaxVideoBytes = _signedInUser.GetCapabilities().GetMaxVideoFileBytes();
            // Bytes are turned into bits and divided by the bitrate, keeping 90 percent: with
            // 100,000,000 bytes and a bitrate of 8,000,000 the limit is 0.9 × 800,000,000 /
            // 8,000,000 = 90 seconds.
            var maxSeconds = 0.9 * freeMaxVideoBytes.Item1 * 8 / bitrate;
            _videoFileMaxLength = TimeSpan.FromSeconds(maxSeconds);
        }
    }
}
