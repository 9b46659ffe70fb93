/*
 * Contract for a camera dialog that previews live from a MediaCapture, takes photos or records
 * video, and previews or plays back the result. It raises events for changes to the preview
 * source, encoding and zoom, for the captured photo and video sources, for playback start, pause
 * and tick, and on closing. ShowDialogAsync runs the dialog for a note session and returns a
 * DialogResult of the capture result. Interrupt and Resume pause and continue the dialog.
 */
using DravoNia.UI;
using QuataTix.Services.Sessions;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Media.Capture;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.ViewModels.DataExchange
{
    public interface IDravoNiaCameraDialogViewModel
    {
        event EventHandler LivePreviewSourceChanged;
        event EventHandler LivePreviewEncodingChanged;
        /// <summary>
        /// Zoom has both a Changing and a Changed event, so subscribers can act before and after a
        /// zoom change.
        /// </summary>
        event EventHandler LivePreviewZoomChanging;
        event EventHandler LivePreviewZoomChanged;
        event EventHandler CapturedPhotoSourceChanged;
        event EventHandler<VideoSourceChangedEventArgs> CapturedVideoSourceChanged;
        event EventHandler VideoPlaybackStartRequested;
        event EventHandler VideoPlaybackPauseRequested;

        event EventHandler Closing;
        event EventHandler PlaybackTick;

        void ClearAutoFocusRegion();
        void ReapplyAutoFocus();

        void ScaleZoom(float scale);

        void ResetIsPlaying();

        /// <summary>
        /// ZoomMin, ZoomMax and ZoomStep describe the zoom range. Zoom can be set directly, while
        /// ScaleZoom takes a float scale factor.
        /// </summary>
        bool IsZoomSupported { get; }
        double ZoomMax { get; }
        double ZoomMin { get; }
        double ZoomStep { get; }
        double Zoom { get; set; }


        bool IsPreviewMirrored { get; }


        bool HasMultipleVideoDevices { get; }
        bool IsAutoFocusSupported { get; }

        bool IsInPhotoCaptureMode { get; }
        bool IsRecording { get; }
        bool IsLivePreviewing { get; }
        bool IsPreviewingCapturedPhoto { get; }
        bool IsPreviewingCapturedVideo { get; }
        bool IsPlaying { get; }

        /// <summary>
        /// Nullable, so the live preview image size can be unknown.
        /// </summary>
        Size? LivePreviewImageSize { get; }

        bool IsInPortraitOrientation { get; }
        DisplayOrientations CurrentOrientation { get; }

        ICollectionView EncodingProfilesView { get; }

        MediaCapture LivePreviewSource { get; }
        BitmapImage CapturedPhotoSourceBitmap { get; }
        Uri CapturedVideoUri { get; }

        Task<DialogResult<CameraCaptureResult>> ShowDialogAsync(INoteSession noteSession);
        void Interrupt();
        void Resume();

        ICommand PhotoShutterCommand { get; }
        ICommand VideoShutterCommand { get; }
        ICommand ResetCameraCommand { get; }
        ICommand NextCameraCommand { get; }
        ICommand CancelCommand { get; }
        ICommand UseCapturedImageCommand { get; }
        ISyncCommand<Rect> SetAutoFocusRegionCommand { get; }
        ICommand PhotoCaptureModeCommand { get; }
        ICommand VideoCaptureModeCommand { get; }
        ICommand TogglePlaybackCommand { get; }
    }
}
