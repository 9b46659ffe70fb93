namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents local settings of image source device.
    /// </summary>
    public interface IImageRecorderSettingsRepository
    {
        /// <summary>
        /// Save device id for image recording.
        /// </summary>
        /// <param name="deviceId">System device id to be saved.</param>
        void SaveImageRecorderDeviceId(string deviceId);

        /// <summary>
        /// Get current selected image device id for image recording.
        /// </summary>
        /// <returns>Device id; empty string if system device is targeted.</returns>
        string GetSelectedImageRecorderDeviceId();

        /// <summary>
        /// Clear settings.
        /// </summary>
        void ClearImageRecorderDeviceId();
    }
}
