namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents local camera service settings.
    /// </summary>
    public interface ICameraServiceSettingsRepository
    {
        /// <summary>
        /// System requires restart application for changing internal camera usage.
        /// </summary>
        bool CanChangeInternalCameraEnabled { get; }

        /// <summary>
        /// Get whether it's set to use.
        /// </summary>
        /// <returns><c>true</c> to use internal camera.</returns>
        bool GetInternalCameraEnabledSetting();

        /// <summary>
        /// Save the setting of using internal camera.
        /// </summary>
        /// <param name="isEnabled"><c>true</c> to use internal camera.</param>
        void SaveInternalCameraEnabledSetting(bool isEnabled);
    }
}
