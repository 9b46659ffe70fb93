/*
 * Opens the system camera capture UI for a JPEG photo or an MP4 video and returns the captured
 * file, with the wait cancellable through the given token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using Windows.Media.Capture;
using Windows.Storage;

namespace QuataTix.Logic.Services
{
    /// <summary>
    /// カメラを起動するユーティリティクラスです。
    /// </summary>
    public static class CameraLauncher
    {
        /// <summary>
        /// システムに紐づけられたカメラを起動するようシステムに要求します。
        /// </summary>
        /// <param name="cancellationToken">操作のキャンセル要求を受け取るキャンセル トークンです。</param>
        /// <returns>作成されたファイルを表すストレージ ファイルを返す、非同期の操作。</returns>
        public static async Task<StorageFile> CaptureFileAsync(CancellationToken cancellationToken)
        {
            var dialog = new CameraCaptureUI();
            dialog.PhotoSettings.Format = CameraCaptureUIPhotoFormat.Jpeg;
            dialog.PhotoSettings.MaxResolution = CameraCaptureUIMaxPhotoResolution.Large3M;
            // When the OS version cannot be read, version is null and the else branch enables
            // cropping.
            Version version = OSVersion.TryGetOSVersion();
            if (version != null && version.Major >= 10)
            {
                // Windows10以降はトリミングをサポートしていないので、無効化する。
                dialog.PhotoSettings.AllowCropping = false;
            }
            else
            {
                dialog.PhotoSettings.AllowCropping = true;
            }
            dialog.VideoSettings.Format = CameraCaptureUIVideoFormat.Mp4;
            dialog.VideoSettings.MaxDurationInSeconds = 1200; // 20 mins
            dialog.VideoSettings.MaxResolution = CameraCaptureUIMaxVideoResolution.StandardDefinition;

            // AsTask ties the token to the asynchronous capture; the file is null when the user
            // closes the UI without capturing.
            return await dialog.CaptureFileAsync(CameraCaptureUIMode.PhotoOrVideo).AsTask(cancellationToken);
        }
    }
}
