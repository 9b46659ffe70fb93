namespace QuataTix.Repositories
{
    /// <summary>
    /// Interface to RemoteServerRepository for LanguageSettingsViewModel.
    /// </summary>
    public interface ILanguageSettingsRepository
    {
        /// <summary>
        /// Save last saved language index to local settings.
        /// </summary>
        /// <param name="languageOptionIndex">Zero-based language option list index</param>
        void SaveLanguageOptionIndex(int languageOptionIndex);

        /// <summary>
        /// Gets last saved language index by <see cref="SaveLanguageOptionIndex(int)"/>.
        /// </summary>
        /// <returns>Zero-based language option list index</returns>
        int GetLanguageOptionIndexSettings();
        
        /// <summary>
        /// Remove last saved setting by <see cref="SaveLanguageOptionIndex(int)"/>.
        /// </summary>
        void ClearLanguageOptionIndexSettings();

        /// <summary>
        /// Selected option index at application startup.
        /// </summary>
        int LanguageOptionIndexAtStartup { get; }

        /// <summary>
        /// Language resources have not been applied.
        /// </summary>
        bool IsLanguageChangePending { get; }
    }
}
