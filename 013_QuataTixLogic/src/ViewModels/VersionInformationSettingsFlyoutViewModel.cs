/*
 * Backs the version-information settings flyout. The application name, publisher name and version
 * string are read once from the package information service in the constructor and exposed as
 * read-only values for binding. A single command opens the privacy policy page through the system
 * launcher, taking the address from a localized resource string. CloseFlyout holds the
 * host-supplied action that closes the flyout.
 */
namespace QuataTix.Logic.ViewModels
{
    using System;
    using System.Windows.Input;
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Logic.Services;
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.Mvvm.Interfaces;
    using Microsoft.Practices.Prism.StoreApps.Interfaces;
    using Windows.System;

    /// <summary>
    /// バージョン情報の拡張画面のViewModelを表します。
    /// </summary>
    public sealed class VersionInformationSettingsFlyoutViewModel : BindableBase, IFlyoutViewModel, IVersionInformationSettingsFlyoutViewModel
    {
        private readonly IResourceLoader _resourceLoader;
        private Action _closeFlyout;

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="resourceLoader"><see cref="IResourceLoader"/>。</param>
        /// <param name="appPackageInformationService"><see cref="IAppPackageInformationService"/>。</param>
        /// <param name="safeCommandFactory"><see cref="ISafeCommandFactory"/>。</param>
        public VersionInformationSettingsFlyoutViewModel(
            IResourceLoader resourceLoader,
            IAppPackageInformationService appPackageInformationService,
            ISafeCommandFactory safeCommandFactory)
        {
            this._resourceLoader = resourceLoader;
            // These values are captured once, and their private setters raise no change
            // notification, so bindings see only these initial values.
            this.ApplicationName = appPackageInformationService.GetAppDisplayName();
            this.PublisherName = appPackageInformationService.GetPublisherDisplayName();
            this.VersionString = appPackageInformationService.GetVersionString();

            // The synchronous handler starts an async void launch and returns at its first await,
            // so the command does not wait for the launcher to finish.
            this.LaunchPrivacyPolicyCommand =
                safeCommandFactory.FromSyncHandler(new ProcessState(), this.LaunchPrivacyPolicyPage);
        }

        /// <summary>
        /// アプリケーション名を取得します。
        /// </summary>
        /// <value>アプリケーション名。</value>
        public string ApplicationName { get; private set; }

        /// <summary>
        /// 発行者の名前を取得します。
        /// </summary>
        /// <value>発行者の名前。</value>
        public string PublisherName { get; private set; }

        /// <summary>
        /// バージョン文字列を取得します。
        /// </summary>
        /// <value>バージョン文字列。</value>
        public string VersionString { get; private set; }

        /// <summary>
        /// プライバシーポリシーページ表示コマンドを取得します。
        /// </summary>
        /// <value>プライバシーポリシーページ表示コマンド。</value>
        public ICommand LaunchPrivacyPolicyCommand { get; private set; }

        /// <summary>
        /// プライバシーポリシーページを表示します。
        /// </summary>
        private async void LaunchPrivacyPolicyPage()
        {
            // The resource value must parse as a URI. The Uri constructor throws on a string it
            // cannot parse, before any launch is attempted.
            await Launcher.LaunchUriAsync(
                new Uri(this._resourceLoader.GetString("Code_PrivacyPolicyPageUri")));
        }

        /// <summary>
        /// フライアウトを閉じる処理を取得または設定します。
        /// </summary>
        /// <value>フライアウトを閉じる処理。</value>
        public Action CloseFlyout
        {
            get
            {
                return this._closeFlyout;
            }
            set
            {
                // SetProperty notifies bindings when the host replaces the close action.
                SetProperty(ref this._closeFlyout, value);
            }
        }
    }
}
