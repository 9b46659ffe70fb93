/*
 * Fills in the sign-in page with a sample credential, built from a parsed sign-in id and a
 * clear-text password, and gives it a fresh ProcessState. Credential can be replaced through its
 * public setter. The sign-in and sign-up commands, the trial entry view model and the other two
 * process states stay null.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.ViewModels;
using QuataTix.ViewModels.Trial;

namespace QuataTix.DesignViewModels
{
    public sealed class SignInPageDesignViewModel : ISignInPageViewModel
    {
        public SignInPageDesignViewModel()
        {
            this.ProcessState = new ProcessState();
            this.Credential = Credential.FromClearPassword(SignInId.Parse("user@school.example"), "hogehoge");
        }

        public Credential Credential { get; set; }

        public IAsyncCommand<Credential> SignInCommand { get; private set; }

        public ProcessState ProcessState { get; private set; }

        public string AppVersionString => "N.N.N(NNN)";

        public ICommand LaunchSignUpPageCommand { get; private set; }

        public ITrialSchoolEntryViewViewModel TrialSchoolEntryViewViewModel { get; private set; }

        public ProcessState ShowProgressState { get; private set; }

        public ProcessState DialogState { get; private set; }
    }
}
