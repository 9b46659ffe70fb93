/*
 * Backs the version-information settings flyout. It reads the app's display name, publisher and
 * version once, from the package information service, when it is built. It also offers a command
 * that opens the privacy policy page in the system browser. The address of that page is read from
 * string resources.
 */
using System;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Services;
using Prism.Mvvm;
using Prism.Windows;
using Prism.Windows.AppModel;

namespace QuataTix.ViewModels
{
    public sealed class VersionInformationSettingsFlyoutViewModel : BindableBase, IFlyoutViewModel,
                                                                     IVersionInformationSettingsFlyoutViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private Action _closeFlyout;

        public VersionInformationSettingsFlyoutViewModel(
            IResourceLoader resourceLoader,
            IAppPackageInformationService appPackageInformationService,
            ISafeCommandFactory safeCommandFactory)
        {
            _resourceLoader = resourceLoader;
            ApplicationName = appPackageInformationService.GetAppDisplayName();
            PublisherName = appPackageInformationService.GetPublisherDisplayName();
            VersionString = appPackageInformationService.GetVersionString();
            // A new ProcessState is passed here and nothing else holds it, so no view can bind to
            // its busy state.
            LaunchPrivacyPolicyCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), LaunchPrivacyPolicyPage);
        }

        public string ApplicationName { get; private set; }

        public string PublisherName { get; private set; }

        public string VersionString { get; private set; }

        /// <summary>
        /// Stored through SetProperty so bindings are notified when the action changes.
        /// </summary>
        public Action CloseFlyout
        {
            get { return _closeFlyout; }
            set { SetProperty(ref _closeFlyout, value); }
        }

        public ICommand LaunchPrivacyPolicyCommand { get; private set; }

        /// <summary>
        /// The address is read each time the command runs. The launch is not awaited by the
        /// command, so the command's state does not follow the browser launch.
        /// </summary>
        private async void LaunchPrivacyPolicyPage()
        {
            await
                Windows.System.Launcher.LaunchUriAsync(new Uri(_resourceLoader.GetString("Code_PrivacyPolicyPageUri")));
        }
    }
}
