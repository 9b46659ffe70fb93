/*
 * Extension methods on MediaCapture list a camera's stream formats with one entry per resolution,
 * pick a default close to a target aspect ratio and height, and apply chosen formats to the video
 * device. FindDefaultProfile builds on GetEncodingProfilesByMediaStreamType, and the setter
 * applies the preview format before the main stream's format.
 */
using System;
using Windows.Media.Capture;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Media.MediaProperties;

namespace QuataTix.Services
{
    public static class MediaCaptureExtensions
    {
        public static async Task UnsafeSetInitialEncodingPropertiesProfileAsync(this MediaCapture mediaCapture, MediaStreamType mediaStreamType, MediaStreamEncodingPropertyProfile previewEncodingProfile, MediaStreamEncodingPropertyProfile encodingProfile, CancellationToken cancellationToken)
        {
            // The preview profile is optional; when it is null, only the requested stream's
            // properties are set.
            if (previewEncodingProfile != null)
                await mediaCapture.VideoDeviceController.SetMediaStreamPropertiesAsync(MediaStreamType.VideoPreview, previewEncodingProfile.EncodingProperties).AsTask(cancellationToken);

            await mediaCapture.VideoDeviceController.SetMediaStreamPropertiesAsync(mediaStreamType, encodingProfile.EncodingProperties).AsTask(cancellationToken);
        }

        public static System.Collections.Generic.IList<MediaStreamEncodingPropertyProfile> GetEncodingProfilesByMediaStreamType(this MediaCapture mediaCapture, MediaStreamType mediaStreamType)
        {
            var availableProfilesList = mediaCapture.VideoDeviceController.GetAvailableMediaStreamProperties(mediaStreamType)
                .Select(item => new MediaStreamEncodingPropertyProfile(item, mediaStreamType))
                .GroupBy(item => new Windows.Foundation.Size(item.Width, item.Height))
                .Select(group => group.OrderByDescending(groupItem => groupItem.FrameRate).ThenByDescending(RateSubType).First())
                .OrderByDescending(item => item?.Height)
                .ThenByDescending(item => item?.Width * item?.Height)
                .ToList();

            return availableProfilesList;
        }

        public static MediaStreamEncodingPropertyProfile FindDefaultProfile(this MediaCapture mediaCapture, MediaStreamType mediaStreamType, double targetAspectRatio, int targetHeight)
        {
            var availableProfilesList = mediaCapture.GetEncodingProfilesByMediaStreamType(mediaStreamType);

            // The counter records each profile's position in the sorted list before reordering, so
            // the winner can be looked up in the original list.
            var index = 0;
            // Aspect-ratio distance decides first; for equal ratios, target height 720 against
            // heights 720 and 1080 gives distances 0 and 360, so 720 wins. An empty list makes
            // First throw.
            var defaultIndex = availableProfilesList
                .Select(item => new { Index = index++, MediaStreamEncodingPropertyProfile = item })
                .OrderBy(item => System.Math.Abs(item.MediaStreamEncodingPropertyProfile.AspectRatio - targetAspectRatio))
                .ThenBy(item => System.Math.Abs((int)item.MediaStreamEncodingPropertyProfile.Height - targetHeight))
                .ThenByDescending(item => item.MediaStreamEncodingPropertyProfile.AspectRatio)
                .First()
                .Index;

            return availableProfilesList[defaultIndex];
        }

        private static int RateSubType(MediaStreamEncodingPropertyProfile profile)
        {
            if (profile == null) 
                return 0;

            // A subtype containing "mjpg" in any case scores 1 and every other subtype scores 0.
            return !profile.SubType.ToLowerInvariant().Contains("mjpg") ? 0 : 1;
        }
    }
}
