namespace QuataTix.Services
{
    /// <summary>
    /// Contains information about current app.
    /// </summary>
    public interface IAppPackageInformationService
    {
        /// <summary>
        /// Gets current application version string.
        /// </summary>
        /// <returns>Application version string.</returns>
        string GetVersionString();

        /// <summary>
        /// Gets application package name.
        /// </summary>
        /// <returns>Application package name.</returns>
        string GetAppDisplayName();

        /// <summary>
        /// Gets publisher display name of application.
        /// </summary>
        /// <returns>Publisher display name.</returns>
        string GetPublisherDisplayName();

        /// <summary>
        /// Gets store namespace name for window placement for subscribing international edition config.
        /// </summary>
        /// <returns>World unique name.</returns>
        string GetAppName();
    }
}
