namespace QuataTix.Repositories
{
    /// <summary>
    /// Represents quick sendback toggle switch settings.
    /// </summary>
    public interface IQuickSendbackSettingsRepository
    {
        /// <summary>
        /// Saves the persisted settings.
        /// </summary>
        /// <param name="isEnabled">Value for quick share menu.</param>
        void SaveQuickSendbackSettings(bool isEnabled);

        /// <summary>
        /// Gets persisted settings.
        /// </summary>
        /// <returns>Save setting.</returns>
        bool IsQuickSendbackEnabled();

        /// <summary>
        /// Remove persisted setting.
        /// </summary>
        void ClearQuickSendbackSettings();
    }
}
