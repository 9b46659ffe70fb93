/*
 * Sign-in page state: a Credential and an async sign-in command typed on it, a sign-up launch
 * command, a trial school entry view model, separate process, progress and dialog states, and the
 * app version text.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Trial;
using QuataTix.Models.Remote;

namespace QuataTix.ViewModels
{
    public interface ISignInPageViewModel
    {
        Credential Credential { get; }
        IAsyncCommand<Credential> SignInCommand { get; }
        ProcessState ProcessState { get; }
        ICommand LaunchSignUpPageCommand { get; }
        ITrialSchoolEntryViewViewModel TrialSchoolEntryViewViewModel { get; }
        ProcessState ShowProgressState { get; }
        ProcessState DialogState { get; }
        string AppVersionString { get; }
    }
}
