/*
 * Version information flyout data: application, publisher and version strings plus a command to
 * launch the privacy policy.
 */
using System.Windows.Input;

namespace QuataTix.ViewModels
{
    public interface IVersionInformationSettingsFlyoutViewModel
    {
        string ApplicationName { get; }
        string PublisherName { get; }
        string VersionString { get; }
        ICommand LaunchPrivacyPolicyCommand { get; }
    }
}
