/*
 * Returns package details as strings: the version, the display names and the app name.
 */
namespace QuataTix.Logic.Services
{
    public interface IAppPackageInformationService
    {
        string GetVersionString();
        string GetAppDisplayName();
        string GetPublisherDisplayName();
        string GetAppName();
    }
}
