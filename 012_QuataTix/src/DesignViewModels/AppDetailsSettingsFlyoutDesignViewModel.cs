/*
 * Supplies fixed sample data for the app details settings flyout at design time. The constructor
 * fills only the server URI and the notification status text. Most other members keep their
 * defaults for the life of the instance: null commands and strings, and false flags.
 */
using System;
using System.Windows.Input;
using QuataTix.ViewModels;

namespace QuataTix.DesignViewModels
{
    /// <summary>
    /// アプリケーション詳細設定 Flyout 用のデザイン時用 ViewModel です。
    /// </summary>
    public sealed class AppDetailsSettingsFlyoutDesignViewModel : IAppDetailsSettingsFlyoutViewModel
    {
        public AppDetailsSettingsFlyoutDesignViewModel()
        {
            ServerUri = "https://notes.example";
            NotificationAcceralationStatus = "有効";
        }

        public string ServerUri { get; set; }

        public ICommand ServerSettingCommand { get; private set; }

        public bool SignOutRequired { get; private set; }

        public string NotificationAcceralationStatus { get; private set; }

        public ICommand NotificationSettingCommand { get; private set; }

        public ICommand ResetCommand { get; private set; }

        public bool IsGenericSignedIn { get; private set; }

        public ICommand GenericSignOutCommand { get; private set; }

        public bool CanGenericSignOut { get; private set; }

        /// <summary>
        /// Get-only with no initializer, so this flag and the language members below never leave
        /// their defaults.
        /// </summary>
        public bool IsQuickSendbackEnabled { get; }

        public ICommand ToggleQuickSendbackEnabled { get; }

        public ICommand LanguageSettingCommand { get; }

        public string CurrentLanguageSetting { get; }

        public bool IsLanguageChangePending { get; }

        /// <summary>
        /// Computed from Guid.Empty on every read instead of being stored.
        /// </summary>
        public string ClientId => Guid.Empty.ToString();
    }
}
