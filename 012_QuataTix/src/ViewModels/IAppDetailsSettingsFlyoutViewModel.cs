/*
 * Backs an app settings flyout: the server address with its setting command, notification status
 * and settings command, reset, generic sign-in state with a sign-out command and its availability,
 * and a quick-sendback flag.
 */
using System.Windows.Input;

namespace QuataTix.ViewModels
{
    public interface IAppDetailsSettingsFlyoutViewModel
    {
        string ServerUri { get; }
        ICommand ServerSettingCommand { get; }
        bool SignOutRequired { get; }
        string NotificationAcceralationStatus { get; }
        ICommand NotificationSettingCommand { get; }
        ICommand ResetCommand { get; }

        bool IsGenericSignedIn { get; }
        ICommand GenericSignOutCommand { get; }
        bool CanGenericSignOut { get; }

        bool IsQuickSendbackEnabled { get; }
    }
}
