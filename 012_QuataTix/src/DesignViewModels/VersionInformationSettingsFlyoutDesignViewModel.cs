/*
 * Fills the version information flyout with a fixed application name, publisher and version
 * string. The privacy policy command is never assigned, so it stays null.
 */
using System.Windows.Input;
using QuataTix.ViewModels;

namespace QuataTix.DesignViewModels
{
    public sealed class VersionInformationSettingsFlyoutDesignViewModel : IVersionInformationSettingsFlyoutViewModel
    {
        public VersionInformationSettingsFlyoutDesignViewModel()
        {
            ApplicationName = "ロイロノート";
            PublisherName = "DravoNia, inc.";
            VersionString = "1.2.3.4";
        }

        public string ApplicationName { get; private set; }

        public string PublisherName { get; private set; }

        public string VersionString { get; private set; }

        public ICommand LaunchPrivacyPolicyCommand { get; private set; }
    }
}
