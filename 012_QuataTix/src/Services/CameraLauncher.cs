/*
 * Opens the system camera capture dialog for either a photo or a video and returns the file the
 * user captured. Photos are JPEG at the highest available resolution, and video is MP4 in standard
 * definition up to 1200 seconds. Cropping is offered only when the OS major version is below 10 or
 * cannot be read.
 */
using DravoNia.Foundation;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Media.Capture;
using Windows.Storage;

namespace QuataTix.Services
{
    public static class CameraLauncher
    {
        public static async Task<StorageFile> CaptureFileAsync(CancellationToken cancellationToken)
        {
            var captureUI = new CameraCaptureUI();
            captureUI.PhotoSettings.Format = CameraCaptureUIPhotoFormat.Jpeg;
            captureUI.PhotoSettings.MaxResolution = CameraCaptureUIMaxPhotoResolution.HighestAvailable;

            var osVersion = OSVersion.TryGetOSVersion();
            if (osVersion != null && osVersion.Major >= 10)
            {
                // Windows 10 の CameraCaptureUI のクロップ UI は機能しないので使わない
                // http://social.msdn.microsoft.com/Forums/ja-JP/7f02e499-08ae-4cd5-9cd1-019b7a3fdcfc/15063489789bc7a648d5d5109e50c7d6d?forum=winappsjajp
                captureUI.PhotoSettings.AllowCropping = false;
            }
            else
            {
                captureUI.PhotoSettings.AllowCropping = true;
            }

            captureUI.VideoSettings.Format = CameraCaptureUIVideoFormat.Mp4;
            captureUI.VideoSettings.MaxDurationInSeconds = 1200.0f;
            captureUI.VideoSettings.MaxResolution = CameraCaptureUIMaxVideoResolution.StandardDefinition;

            // AsTask ties the cancellation token to the dialog operation, so cancelling the token
            // cancels the capture.
            var storageFile = await captureUI.CaptureFileAsync(CameraCaptureUIMode.PhotoOrVideo).AsTask(cancellationToken);
            return storageFile;
        }
    }
}
